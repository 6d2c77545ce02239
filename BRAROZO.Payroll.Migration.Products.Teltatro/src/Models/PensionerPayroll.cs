/*
 * Turns a common employee's occupational pension details into a JSON model and compares two such
 * models. Populate returns null when the employee is not in receipt of a pension. Otherwise it
 * logs a warning if the NI letter flag is set, caps the amount and fills in a missing start date,
 * then copies the four values into a new object. The capped amount and the default start date are
 * written back onto the source employee's pension data before that copy, so the caller's object
 * changes too.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using Newtonsoft.Json;
using System;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class PensionerPayroll : IEquatable<PensionerPayroll>
    {
        /// <summary>
        /// True | False
        /// 
        /// Full description: Whether there is an occupational pension scheme associated with the employment
        /// </summary>
        [JsonProperty("inReceiptOfPension", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? InReceiptOfPension { get; set; }

        /// <summary>
        /// True | False
        /// 
        /// Full description: Pensioner bereaved
        /// </summary>
        [JsonProperty("bereaved", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? Bereaved { get; set; }

        /// <summary>
        /// Full description: Monthly Amount In Receipt Of Pension
        /// Max value 9999999.99
        /// </summary>
        [JsonProperty("amount", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Amount { get; set; }

        /// <summary>
        /// Pension start date
        /// </summary>
        [JsonProperty("startDate", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTimeOffset? StartDate { get; set; }

        /// <summary>
        /// True if the object equals another version of the same object.
        /// </summary>
        public bool Equals(PensionerPayroll other)
        {
            // Only fields that are set on this instance are compared, and a null one matches
            // anything. So if this has Amount null and other has 500, the result is true, but
            // other.Equals(this) is false.
            return other != null && (!InReceiptOfPension.HasValue || InReceiptOfPension == other.InReceiptOfPension) && (!Bereaved.HasValue || Bereaved == other.Bereaved) && (!Amount.HasValue || Amount == other.Amount) && (!StartDate.HasValue || StartDate == other.StartDate);
        }

        /// <summary>
        /// Populates the <see cref="PensionerPayroll"/> for upload.
        /// </summary>
        public static PensionerPayroll Populate(CommonEmployee commonEmployee, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            // Employees without a pension produce no block at all, so callers must handle a null
            // result.
            if (!commonEmployee.PensionerPayroll.InReceiptOfPension)
                return null;

            // This flag only adds a warning here; the method does not change the NI letter itself.
            if (commonEmployee.PensionerPayroll.ForcedNILetterChangeToX)
            {
                audit.Add(auditCompany, $"Employee [{commonEmployee.Code}] is in receipt of an occupational pension but did not have NI letter X, this has been changed, please check the NI letter is correct for this employee.", APIAuditLevel.Warning, HelpCentreCategory.PensionPayroll);
            }

            // The cap matches the maximum documented on Amount. For example, 12000000.00 becomes
            // 9999999.99 and a warning is logged with both values formatted as currency in the
            // current culture.
            var maxOpsAmount = (decimal)9999999.99;
            if (commonEmployee.PensionerPayroll.Amount > maxOpsAmount)
            {
                commonEmployee.PensionerPayroll.Amount = maxOpsAmount;
                audit.Add(auditCompany, $"Employee [{commonEmployee.Code}] is in receipt of an occupational pension over {maxOpsAmount:C2}; this is not supported in [NextGenName] and has been changed to {maxOpsAmount:C2}.".ReplaceProductNames(), APIAuditLevel.Warning, HelpCentreCategory.PensionPayroll);
            }

            if(commonEmployee.PensionerPayroll.StartDateNotPopulatedInSource)
            {
                // The default is the later of 6 April in the payroll year and the employment
                // start. Employment from an earlier year gives 6 April, and employment from 1 May
                // of that year gives 1 May.
                var startDate = new DateTime(commonEmployee.Payroll.Year, 04, 06) > commonEmployee.EmploymentDates.From ? new DateTime(commonEmployee.Payroll.Year, 04, 06) : commonEmployee.EmploymentDates.From;
                commonEmployee.PensionerPayroll.StartDate = startDate;
                audit.Add(auditCompany, $"Pension Start Date is populated with {startDate.ToString("dd/MM/yyyy")}. Please amend this date accordingly.", APIAuditLevel.Warning, HelpCentreCategory.PensionPayroll);
            }

            // The values are read after the adjustments above, so the capped amount and any
            // default start date are the ones uploaded.
            return new PensionerPayroll
            {
                InReceiptOfPension = commonEmployee.PensionerPayroll.InReceiptOfPension,
                Amount = commonEmployee.PensionerPayroll.Amount,
                Bereaved = commonEmployee.PensionerPayroll.Bereaved,
                StartDate = commonEmployee.PensionerPayroll.StartDate
            };
        }
    }
}
