/*
 * Holds an employer's opening balance figures as a JSON body that can only be sent with PUT, under
 * its parent employer's path. Populate copies each figure from a CommonCompanyOpeningBalances and
 * sets Parent. URL reads Parent's Id to build "employers/{Id}/openingbalances". The other endpoint
 * properties throw, so this resource has no path for create, read or delete.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using Newtonsoft.Json;
using System;
using System.Net.Http;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
#pragma warning disable 1591
    public class EmployerOpeningBalances : BaseModel, IRestable
    {
        /// <summary>
        /// Every figure is a non-nullable decimal, so NullValueHandling.Ignore never drops one; an
        /// unset value is sent as 0.
        /// </summary>
        [JsonProperty("smpRecovered", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal SmpRecovered { get; set; }

        [JsonProperty("sppRecovered", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal SppRecovered { get; set; }

        [JsonProperty("sapRecovered", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal SapRecovered { get; set; }

        [JsonProperty("shPPRecovered", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal ShPPRecovered { get; set; }

        [JsonProperty("spbpRecovered", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal SpbpRecovered { get; set; }

        [JsonProperty("sncpRecovered", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal SncpRecovered { get; set; }

        [JsonProperty("nicCompensationOnSMP", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal NicCompensationOnSMP { get; set; }

        [JsonProperty("nicCompensationOnSPP", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal NicCompensationOnSPP { get; set; }

        [JsonProperty("nicCompensationOnSAP", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal NicCompensationOnSAP { get; set; }

        [JsonProperty("nicCompensationOnShPP", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal NicCompensationOnShPP { get; set; }

        [JsonProperty("nicCompensationOnSPBP", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal NicCompensationOnSPBP { get; set; }

        [JsonProperty("nicCompensationOnSNCP", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal NicCompensationOnSNCP { get; set; }

        [JsonProperty("cisDeductionsSuffered", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal CisDeductionsSuffered { get; set; }

        [JsonProperty("apprenticeshipLevy", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal ApprenticeshipLevy { get; set; }

        [JsonProperty("employmentAllowance", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal EmploymentAllowance { get; set; }

        /// <summary>
        /// Parent is read through dynamic, so Id is looked up at runtime on whatever Parent holds.
        /// A null Parent makes the runtime binder throw; an employer whose Id is set gives
        /// "employers/{Id}/".
        /// </summary>
        [JsonIgnore]
        public string URL => "employers/" + ((dynamic)Parent).Id + "/";

        /// <summary>
        /// JsonIgnore on these throwing getters also keeps the serializer from reading them when
        /// the body is written. Any caller that asks for a POST, GET or DELETE path gets
        /// NotSupportedException.
        /// </summary>
        [JsonIgnore]
        public string PostAPIEndPoint => throw new NotSupportedException();

        /// <summary>
        /// PUT is the only operation with a path, for example "employers/{Id}/openingbalances".
        /// </summary>
        [JsonIgnore]
        public string PutAPIEndPoint => URL + "openingbalances";

        [JsonIgnore]
        public string GetAllAPIEndPoint => throw new NotSupportedException();

        [JsonIgnore]
        public string GetAPIEndPoint => throw new NotSupportedException();

        [JsonIgnore]
        public string DeleteAPIEndPoint => throw new NotSupportedException();

        /// <summary>
        /// parent must be the employer these balances belong to, and its Id must be set by the time
        /// URL is read. Each source XxxCompensation value goes to NicCompensationOnXxx, and
        /// CISDeductionsSuffered goes to CisDeductionsSuffered.
        /// </summary>
        public static EmployerOpeningBalances Populate(CommonCompanyOpeningBalances commonCompanyOpeningBalances, Employer parent)
        {
            return new EmployerOpeningBalances()
            {
                Parent = parent,
                CisDeductionsSuffered = commonCompanyOpeningBalances.CISDeductionsSuffered,
                ApprenticeshipLevy = commonCompanyOpeningBalances.ApprenticeshipLevy,
                EmploymentAllowance = commonCompanyOpeningBalances.EmploymentAllowance,
                NicCompensationOnSAP = commonCompanyOpeningBalances.SapCompensation,
                NicCompensationOnShPP = commonCompanyOpeningBalances.ShppCompensation,
                NicCompensationOnSMP = commonCompanyOpeningBalances.SmpCompensation,
                NicCompensationOnSPBP = commonCompanyOpeningBalances.SpbpCompensation,
                NicCompensationOnSPP = commonCompanyOpeningBalances.SppCompensation,
                NicCompensationOnSNCP = commonCompanyOpeningBalances.SncpCompensation,
                SapRecovered = commonCompanyOpeningBalances.SapRecovered,
                ShPPRecovered = commonCompanyOpeningBalances.ShppRecovered,
                SmpRecovered = commonCompanyOpeningBalances.SmpRecovered,
                SpbpRecovered = commonCompanyOpeningBalances.SpbpRecovered,
                SppRecovered = commonCompanyOpeningBalances.SppRecovered,
                SncpRecovered = commonCompanyOpeningBalances.SncpRecovered
            };
        }
    }
}
