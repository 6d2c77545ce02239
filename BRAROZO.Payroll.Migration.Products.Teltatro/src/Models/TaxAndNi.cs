/*
 * Converts NI and tax settings into the API's tax-and-NI section, either for one employee or from
 * a company's defaults, and compares two such sections. The employee overload copies the NI
 * letter, tax code and flags, and adds loan settings only when the source loan is enabled. The
 * company overload takes the first defaults entry, or returns null when there is none. Equals
 * skips any field left null on the calling side, so a sparsely filled instance acts as a pattern.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public partial class TaxAndNi : IEquatable<TaxAndNi>
    {
        /// <summary>
        /// Required.Always requires the key with a non-null value when deserializing.
        /// AllowEmptyStrings lets an empty string pass annotation validation.
        /// </summary>
        [JsonProperty("niTable", Required = Required.Always)]
        [Required(AllowEmptyStrings = true)]
        public string NiTable { get; set; }

        [JsonProperty("secondaryClass1NotPayable", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? SecondaryClass1NotPayable { get; set; }

        [JsonProperty("postgradLoan", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? PostgradLoan { get; set; }

        [JsonProperty("studentLoan", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public StudentLoan? StudentLoan { get; set; }

        [JsonProperty("taxCode", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(12)]
        public string? TaxCode { get; set; }

        [JsonProperty("week1Month1", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? Week1Month1 { get; set; }

        [JsonProperty("foreignTaxCredit", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? ForeignTaxCredit { get; set; }

        /// <summary>
        /// ForeignTaxCredit is never compared. For example, an instance with only NiTable "A" set
        /// equals any other whose NiTable is "A", whatever its other fields hold.
        /// </summary>
        public bool Equals(TaxAndNi? other)
        {
            // If parameter is null, return false.
            if (other is not null)
            {
                return
                (NiTable is null || NiTable == other.NiTable) &&
                (!SecondaryClass1NotPayable.HasValue || EqualityComparer<bool?>.Default.Equals(SecondaryClass1NotPayable, other.SecondaryClass1NotPayable)) &&
                (!PostgradLoan.HasValue || EqualityComparer<bool?>.Default.Equals(PostgradLoan, other.PostgradLoan)) &&
                (!StudentLoan.HasValue || EqualityComparer<StudentLoan?>.Default.Equals(StudentLoan, other.StudentLoan)) &&
                (TaxCode is null || TaxCode == other.TaxCode) &&
                (!Week1Month1.HasValue || EqualityComparer<bool?>.Default.Equals(Week1Month1, other.Week1Month1));
            }
            return false;
        }

        public static TaxAndNi Populate(CommonEmployee commonEmployee)
        {
            TaxAndNi taxNI = new TaxAndNi
            {
                NiTable = commonEmployee.NILetter,
                TaxCode = commonEmployee.TaxCode,
                Week1Month1 = commonEmployee.IsWeek1Month1,
                SecondaryClass1NotPayable = commonEmployee.ErsNINotPayable,
                ForeignTaxCredit = commonEmployee.ForeignTaxCredit,
            };
            // An absent or disabled loan leaves PostgradLoan null, so it is omitted from the JSON
            // rather than sent as false. When it is set, it is always true.
            if (commonEmployee.PostgraduateLoan is not null && commonEmployee.PostgraduateLoan.Enabled)
            {
                taxNI.PostgradLoan = commonEmployee.PostgraduateLoan.Enabled;
            }

            if (commonEmployee.StudentLoan is not null && commonEmployee.StudentLoan.Enabled)
            {
                // PlanType is mapped through ToStudentLoan. As with the postgraduate loan, a
                // missing or disabled plan leaves the field null.
                taxNI.StudentLoan = commonEmployee.StudentLoan.PlanType.ToStudentLoan();
            }
            return taxNI;
        }
        public static TaxAndNi? Populate(CommonCompany commonCompany)
        {
            if (commonCompany.EmployeeDefaults is not null && commonCompany.EmployeeDefaults.Any())
            {
                // Only the first defaults entry is used and any others are ignored. TaxCode, both
                // loans and ForeignTaxCredit stay null on the result.
                var employeeDefaults = commonCompany.EmployeeDefaults.First();
                return new TaxAndNi
                {
                    NiTable = employeeDefaults.NIRate,
                    SecondaryClass1NotPayable = employeeDefaults.ErsNINotPayable,
                    Week1Month1 = employeeDefaults.Week1
                };
            }
            return null;
        }
    }
}
