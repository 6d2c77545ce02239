/*
 * Builds the starter section of an employee record for the API from the common employee model, and
 * compares two such sections. Populate always fills the start date and declaration. It adds
 * overseas-employer and pensioner-payroll details only when the source calls for them. Equals
 * treats those optional parts as wildcards when they are null on the calling side.
 */
using System;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public partial class StarterDetails : IEquatable<StarterDetails>
    {
        /// <summary>
        /// Required.Always means the JSON must contain a non-null value. The data-annotation
        /// Required never fails on a DateTime or enum, because value types cannot be null.
        /// </summary>
        [JsonProperty("startDate", Required = Required.Always)]
        [Required(AllowEmptyStrings = true)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime StartDate { get; set; }

        [JsonProperty("starterDeclaration", Required = Required.Always)]
        [Required(AllowEmptyStrings = true)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public StarterDeclaration StarterDeclaration { get; set; }

        [JsonProperty("overseasEmployerDetails", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public OverseasEmployerDetails? OverseasEmployerDetails { get; set; }

        [JsonProperty("pensionerPayroll", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public PensionerPayroll? PensionerPayroll { get; set; }

        /// <summary>
        /// A null OverseasEmployerDetails or PensionerPayroll here matches any value in other. So
        /// a.Equals(b) can be true while b.Equals(a) is false, for example when only b has
        /// pensioner details.
        /// </summary>
        public bool Equals(StarterDetails? other)
        {
            if (other is not null)
            {
                return
                    StartDate.Equals(other.StartDate) &&
                    StarterDeclaration == other.StarterDeclaration &&
                    (OverseasEmployerDetails is null || EqualityComparer<OverseasEmployerDetails>.Default.Equals(OverseasEmployerDetails, other.OverseasEmployerDetails)) &&
                    (PensionerPayroll is null || EqualityComparer<PensionerPayroll?>.Default.Equals(PensionerPayroll, other.PensionerPayroll));
            }
            return false;
        }

        public static StarterDetails Populate(CommonEmployee commonEmployee, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            StarterDetails starter = new StarterDetails();
            starter.StartDate = commonEmployee.EmploymentDates.From;
            starter.StarterDeclaration = commonEmployee.StarterDeclaration.ToStarterDeclartion();

            // Overseas details are attached only for seconded employees. Otherwise the property
            // stays null and is left out of the JSON.
            if (commonEmployee.Seconded)
            {
                starter.OverseasEmployerDetails = OverseasEmployerDetails.Populate(commonEmployee);
            }
            if (commonEmployee.PensionerPayroll is not null)
            {
                // Qualified with Models. so it names the type rather than this class's property of
                // the same name. The audit and auditCompany arguments are only passed through.
                starter.PensionerPayroll = Models.PensionerPayroll.Populate(commonEmployee, audit, auditCompany);
            }
            return starter;
        }
    }
}
