/*
 * Carries one National Insurance letter's year-to-date earnings bands and contributions as a JSON
 * model. Populate builds it from a CommonNILetterYTDTotals and zeroes three earnings bands for
 * letters that CommonUtils.IsNoERsNISufferedLetter flags. Equals checks an instance against
 * another, treating the fields left null on the calling side as matching anything. The summary
 * comment on Populate describes a list of these objects being used together to set an employee's
 * letters.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using Newtonsoft.Json;
using System;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class NicSummary : IEquatable<NicSummary>
    {
        [JsonProperty("niTable", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public string NiTable { get; set; }

        [JsonProperty("grossEarningsForNics", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? GrossEarningsForNics { get; set; }

        [JsonProperty("earningsAtLel", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EarningsAtLel { get; set; }

        [JsonProperty("earningsAboveLelToPt", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EarningsAboveLelToPt { get; set; }

        [JsonProperty("earningsAbovePtToUap", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EarningsAbovePtToUap { get; set; }

        [JsonProperty("earningsAboveUapToUel", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EarningsAboveUapToUel { get; set; }

        [JsonProperty("employeeNics", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmployeeNics { get; set; }

        [JsonProperty("employerNics", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmployerNics { get; set; }

        [JsonProperty("hasValues", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? HasValues { get; set; }

        /// <summary>
        /// Equality is one-sided. Each field that is null on this instance is skipped, and each
        /// field that has a value must equal the other's value. For example, this {NiTable "A", all
        /// else null} equals any other whose NiTable is "A", but not the reverse if the other has
        /// figures set. AsDirector and Employee are never compared.
        /// </summary>
        public bool Equals(NicSummary other)
        {
            if(other!=null)
            {
                // String == compares ordinally and is case-sensitive, so "a" and "A" do not match.
                if ((NiTable==null || NiTable== other.NiTable))
                {
                    // Nullable decimal Equals compares by value, so 1.0 equals 1.00. A value here
                    // against null on the other side gives false.
                    if ((!GrossEarningsForNics.HasValue || GrossEarningsForNics.Equals(other.GrossEarningsForNics)))
                    {
                        if ((!EarningsAtLel.HasValue || EarningsAtLel.Equals(other.EarningsAtLel)))
                        {
                            if ((!EarningsAboveLelToPt.HasValue || EarningsAboveLelToPt.Equals(other.EarningsAboveLelToPt)))
                            {
                                if ((!EarningsAbovePtToUap.HasValue || EarningsAbovePtToUap.Equals(other.EarningsAbovePtToUap)))
                                {
                                    if ((!EarningsAboveUapToUel.HasValue || EarningsAboveUapToUel.Equals(other.EarningsAboveUapToUel)))
                                    {
                                        if ((!EmployeeNics.HasValue || EmployeeNics.Equals(other.EmployeeNics)))
                                        {
                                            if ((!EmployerNics.HasValue || EmployerNics.Equals(other.EmployerNics)))
                                            {
                                                if ((!HasValues.HasValue || HasValues.Equals(other.HasValues)))
                                                {
                                                    return true;
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        [JsonProperty("asDirector", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? AsDirector { get; set; }

        [JsonProperty("employee", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Item Employee { get; set; }

        /// <summary>
        /// Given a CommonNILetterYDT will return a NicSummary based off of that
        /// Note: This is the way the API requires us to update the ni letters for the employee. It is a multiobjectupdater, so takes a list of NicSummary and sets up the employee ni
        /// accordingly.
        /// </summary>
        /// <param name="commonNIYTD"></param>
        /// <returns></returns>
        public static NicSummary Populate(CommonNILetterYTDTotals commonNIYTD)
        {
            return new NicSummary()
            {
                GrossEarningsForNics = commonNIYTD.GrossNIable,
                EmployeeNics = commonNIYTD.NIEE,
                EmployerNics = commonNIYTD.NIER,
                EarningsAtLel = CommonUtils.IsNoERsNISufferedLetter(commonNIYTD.NILetter) ?  0.0M : commonNIYTD.NIEarnings1A,
                EarningsAboveLelToPt = CommonUtils.IsNoERsNISufferedLetter(commonNIYTD.NILetter) ? 0.0M : commonNIYTD.NIEarnings1B,
                EarningsAbovePtToUap = CommonUtils.IsNoERsNISufferedLetter(commonNIYTD.NILetter) ? 0.0M : commonNIYTD.NIEarnings1C,
                NiTable = commonNIYTD.NILetter,
                AsDirector = commonNIYTD.AsDirector
            };
        }
    }
}
