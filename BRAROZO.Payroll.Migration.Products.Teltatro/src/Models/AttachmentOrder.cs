/*
 * Converts a common employee attachment record into the product's attachment-order API model and
 * supplies the REST paths used to send it. Populate copies and derives fields from the source
 * record, looks up the payee among payees migrated earlier, and fills a missing start or issue
 * date with 6 April of the employer's current year. It writes an audit entry for that fallback,
 * then RaiseAttachmentTypeWarnings picks a check for each source type that may add more entries.
 * The endpoint paths are built from Parent (the employee) and Parent.Parent (the employer), so
 * that chain must be set before any endpoint is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Newtonsoft.Json;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{ 
    /// <summary>
    /// API Representation of AttachmentOrder Object
    /// </summary>
    public class AttachmentOrder : BaseModel, IRestable, ICanReturnId
    {
        /// <summary>
        /// Read and written through a custom enum converter, and with Required.Default the key may
        /// be missing or null.
        /// </summary>
        [JsonProperty("type", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public Enums.AttachmentOrderType? Type { get; set; }

        /// <summary>
        /// Required.DisallowNull lets the key be absent when reading but rejects an explicit JSON
        /// null, and NullValueHandling.Ignore leaves the key out when writing a null value.
        /// </summary>
        [JsonProperty("carryForwardShortfall", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? CarryForwardShortfall { get; set; }

        [JsonProperty("allowProtectedEarnings", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? AllowProtectedEarnings { get; set; }

        [JsonProperty("autoDeduction", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? AutoDeduction { get; set; }

        /// <summary>
        /// StringLength(100) only takes effect where data-annotation validation is run, and
        /// Populate copies the source reference without shortening it.
        /// </summary>
        [JsonProperty("reference", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(100)]
        public string Reference { get; set; }

        /// <summary>
        /// Populate never leaves this null, because a missing source date falls back to 6 April of
        /// the employer's current year.
        /// </summary>
        [JsonProperty("issueDate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? IssueDate { get; set; }

        [JsonProperty("applyFrom", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? ApplyFrom { get; set; }

        /// <summary>
        /// A minimum source date becomes null here and the key is left out, and unlike ApplyFrom no
        /// fallback date is applied.
        /// </summary>
        [JsonProperty("applyUntil", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? ApplyUntil { get; set; }

        /// <summary>
        /// Populate sets this true only for the Percentage payment method, so every other method,
        /// Standard included, gives false.
        /// </summary>
        [JsonProperty("deductionIsPercentage", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? DeductionIsPercentage { get; set; }

        [JsonProperty("deduction", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Deduction { get; set; }

        [JsonProperty("protectedEarningsIsPercentage", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? ProtectedEarningsIsPercentage { get; set; }

        /// <summary>
        /// AllowProtectedEarnings is derived from this amount, so 0 gives false and any non-zero
        /// value, such as 150, gives true.
        /// </summary>
        [JsonProperty("protectedEarnings", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? ProtectedEarnings { get; set; }

        [JsonProperty("chargeAdminFee", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? ChargeAdminFee { get; set; }

        [JsonProperty("shortfall", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Shortfall { get; set; }

        /// <summary>
        /// Set to true whenever the source total is non-zero, so a total of 500 gives true and a
        /// total of 0 gives false.
        /// </summary>
        [JsonProperty("stopWhenTotalPaid", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? StopWhenTotalPaid { get; set; }

        [JsonProperty("totalAmountToPay", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? TotalAmountToPay { get; set; }

        /// <summary>
        /// If this is non-zero while the total is zero, the NHS pension scheme check adds an audit
        /// entry.
        /// </summary>
        [JsonProperty("amountPreviouslyPaid", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AmountPreviouslyPaid { get; set; }

        /// <summary>
        /// Gets/sets whether the order has been (manually) stopped.
        /// </summary>
        [JsonProperty("stopped", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? Stopped { get; set; }

        /// <summary>
        /// StringLength(300) is not applied by Populate, which copies the source notes unchanged.
        /// </summary>
        [JsonProperty("notes", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(300)]
        public string Notes { get; set; }

        /// <summary>
        /// Gets/sets whether the Bank Account Details should be printed on the back of any associated Attachment of Earning reminder.
        /// </summary>
        [JsonProperty("includeBankDetails", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool IncludeBankDetails { get; set; }

        /// <summary>
        /// Populate does not set the bank details, so they stay null and the key is left out of the
        /// JSON.
        /// </summary>
        [JsonProperty("bankDetails", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public BankDetails BankDetails { get; set; }

        /// <summary>
        /// Holds the Id of the migrated payee whose SourceId matches the source PayeeId, and stays
        /// null when no payee matches.
        /// </summary>
        [JsonProperty("payee", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Payee { get; set; }
        /// <summary>
        /// Payments, the document count, documents and the employee item are not set by Populate
        /// and stay null unless filled elsewhere.
        /// </summary>
        [JsonProperty("payments", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<AttachmentOrderPayment> Payments { get; set; }
        [JsonProperty("documentCount", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? DocumentCount { get; set; }
        [JsonProperty("documents", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<Item> Documents { get; set; }
        [JsonProperty("employee", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Item Employee { get; set; }

        /// <summary>
        /// Interpolated into the Get and Put paths, so a null Id leaves those paths ending in
        /// "attachmentorders/".
        /// </summary>
        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        /// <summary>
        /// Employer id E and employee id P give "employers/E/employees/P/", and the other endpoints
        /// add to this path.
        /// </summary>
        [JsonIgnore]
        public string URL => $"employers/{Parent.Parent.Id}/employees/{Parent.Id}/";

        /// <summary>
        /// The Post and GetAll paths target the collection and need no Id.
        /// </summary>
        [JsonIgnore]
        public string PostAPIEndPoint => $"{URL}attachmentorders";

        [JsonIgnore]
        public string PutAPIEndPoint => $"{URL}attachmentorders/{Id}";

        [JsonIgnore]
        public string GetAPIEndPoint => $"{URL}attachmentorders/{Id}";

        [JsonIgnore]
        public string GetAllAPIEndPoint => $"{URL}attachmentorders";

        /// <summary>
        /// Obsolete with error set to true, so any direct use fails at build time, and reading it
        /// by other means throws.
        /// </summary>
        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string DeleteAPIEndPoint => throw new NotImplementedException();

        /// <summary>
        /// Populate an API representation of an attachment order object from a given HR Common one
        /// </summary>
        /// <param name="commonEmployeeAttachment">HR Common employee attachment</param>
        /// <param name="parent">Employee record</param>
        /// <param name="payees">Payees from in memory migration</param>
        /// <param name="audit">Audit object</param>
        /// <param name="auditCompany">Audit object</param>
        /// <returns>Populated attachment object</returns>
        public static AttachmentOrder Populate(CommonEmployeeAttachment commonEmployeeAttachment, Employee parent, List<Payee> payees, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            // NullIfMinDate turns unset source dates into null, which is what the date fallback
            // below checks for.
            var attachment = new AttachmentOrder
            {
                Parent = parent,
                Type = commonEmployeeAttachment.Type.ToAttachmentOrderType(),
                ApplyFrom = commonEmployeeAttachment.ApplyFrom.NullIfMinDate(),
                ApplyUntil = commonEmployeeAttachment.ApplyUntil.NullIfMinDate(),
                TotalAmountToPay = commonEmployeeAttachment.TotalAmountToPay,
                StopWhenTotalPaid = commonEmployeeAttachment.TotalAmountToPay != decimal.Zero,
                AmountPreviouslyPaid = commonEmployeeAttachment.AmountPreviouslyPaid,
                ProtectedEarnings = commonEmployeeAttachment.ProtectedEarnings,
                AllowProtectedEarnings = commonEmployeeAttachment.ProtectedEarnings != decimal.Zero,
                ProtectedEarningsIsPercentage = commonEmployeeAttachment.ProtectedEarningsIsPercentage,
                Reference = commonEmployeeAttachment.Reference,
                Deduction = commonEmployeeAttachment.Deduction,
                DeductionIsPercentage = commonEmployeeAttachment.DeductionPaymentMethod == AttachmentPaymentMethod.Percentage,
                IssueDate = commonEmployeeAttachment.IssueDate.NullIfMinDate(),
                ChargeAdminFee = commonEmployeeAttachment.ChargeAdminFee,
                Shortfall = commonEmployeeAttachment.Shortfall,
                Notes = commonEmployeeAttachment.Notes
            };

            // A PayeeId of zero or less means there is no payee, so the lookup is skipped and
            // Payee stays null.
            if (commonEmployeeAttachment.PayeeId > 0)
            {
                // If several payees share the SourceId, the first one in the list wins.
                var payee = payees.FirstOrDefault(p => p.SourceId == commonEmployeeAttachment.PayeeId);
                // When no payee matches, Payee stays null and no audit entry is written.
                attachment.Payee = payee?.Id;
            }

            // Runs when either date is missing, and the ??= steps below replace only the missing
            // one.
            if (attachment.ApplyFrom == null || attachment.IssueDate == null)
            {
                var year = (int?)((Employer)attachment.Parent.Parent).CurrentYear;
                // A CurrentYear of Y gives 6 April Y, which the warning shows as 06/04/Y.
                var date = new DateTime(year.Value, 4, 6);

                // The message names the employee by payroll code and the order by its source
                // description, so the user can find the record to correct.
                var warning = $"Employee [{((Employee)attachment.Parent).EmploymentDetails.PayrollCode}] Attachment Order [{commonEmployeeAttachment.Description}] has an invalid Start/Issue Date which has been set to {date:dd/MM/yyyy}.Please ensure you amend this date accordingly.";

                attachment.ApplyFrom ??= date;
                attachment.IssueDate ??= date;

                // Only one audit entry is added, even when both dates were missing.
                audit.Add(auditCompany, warning);
            }

            // Runs after the object is built, because the warnings read the employee's payroll
            // code through attachment.Parent.
            RaiseAttachmentTypeWarnings(commonEmployeeAttachment, attachment, audit, auditCompany);

            return attachment;
        }

        private static void RaiseAttachmentTypeWarnings(CommonEmployeeAttachment commonEmployeeAttachment,
            AttachmentOrder attachmentOrder, 
            IAPIAuditUpgrade audit,
            IAPIAuditCompany auditCompany)
        {
            // Switches on the source type rather than the mapped Type, and any type not listed
            // here adds no warning.
            switch (commonEmployeeAttachment.Type)
            {
                // Diplomatic orders are checked for a Standard deduction, which this mapping does
                // not carry over.
                case CommonAPI.AttachmentOrderType.Diplomatic:
                    RaiseStandardDeductionUsedWarningIfNeeded(commonEmployeeAttachment,
                        attachmentOrder,
                        audit,
                        auditCompany);
                    break;
                // NHS pension scheme orders are checked for a previously paid amount given without
                // a total.
                case CommonAPI.AttachmentOrderType.NHSPensionScheme:
                    RaisePreviouslyPaidWarningIfNeeded(commonEmployeeAttachment,
                        attachmentOrder,
                        audit,
                        auditCompany);
                    break;
                // These four types share one check, which warns when the source did not use a
                // Standard deduction.
                case CommonAPI.AttachmentOrderType.Bankruptcy:
                case CommonAPI.AttachmentOrderType.Data:
                case CommonAPI.AttachmentOrderType.ThirdParty:
                case CommonAPI.AttachmentOrderType.InformalDebtAgreement:
                    RaiseStandardDeductionNotUsedWarningIfNeeded(commonEmployeeAttachment,
                        attachmentOrder,
                        audit,
                        auditCompany);
                    break;
            }
        }

        /// <summary>
        /// Warns only when the total is zero and the previously paid amount is not, so total 0 with
        /// paid 120 warns and total 0 with paid 0 does not.
        /// </summary>
        private static void RaisePreviouslyPaidWarningIfNeeded(CommonEmployeeAttachment commonEmployeeAttachment,
            AttachmentOrder attachmentOrder,
            IAPIAuditUpgrade audit,
            IAPIAuditCompany auditCompany)
        {
            if (commonEmployeeAttachment.TotalAmountToPay == decimal.Zero && commonEmployeeAttachment.AmountPreviouslyPaid != decimal.Zero)
            {
                // StopWhenTotalPaid is already false in this case, so both amounts have to be set
                // by hand.
                var warning = $"Employee [{((Employee)attachmentOrder.Parent).EmploymentDetails.PayrollCode}] " +
                              $"Attachment Order [{commonEmployeeAttachment.Description}] has information missing. " +
                              "The 'Total Amount To Pay', and 'Previously Paid' fields will need to be manually set for the attachment.";

                audit.Add(auditCompany, warning, helpCentreCategory: HelpCentreCategory.AEO);
            }
        }
        /// <summary>
        /// A Standard method makes DeductionIsPercentage false in Populate, so the deduction has to
        /// be set by hand.
        /// </summary>
        private static void RaiseStandardDeductionUsedWarningIfNeeded(CommonEmployeeAttachment commonEmployeeAttachment,
            AttachmentOrder attachmentOrder,
            IAPIAuditUpgrade audit,
            IAPIAuditCompany auditCompany)
        {
            if (commonEmployeeAttachment.DeductionPaymentMethod == AttachmentPaymentMethod.Standard)
            {
                var warning = $"Employee [{((Employee)attachmentOrder.Parent).EmploymentDetails.PayrollCode}] " +
                              $"Attachment Order [{commonEmployeeAttachment.Description}] used a 'Standard' deduction. " +
                              "This will need to be manually set for the attachment.";

                audit.Add(auditCompany, warning, helpCentreCategory: HelpCentreCategory.AEO);
            }
        }
        private static void RaiseStandardDeductionNotUsedWarningIfNeeded(CommonEmployeeAttachment commonEmployeeAttachment,
            AttachmentOrder attachmentOrder,
            IAPIAuditUpgrade audit,
            IAPIAuditCompany auditCompany)
        {
            // Both conditions are needed, so a source flagged for the check that already used
            // Standard adds no warning.
            if (commonEmployeeAttachment.WarnIfCalcMethodCanBeStandardInProduct &&
                commonEmployeeAttachment.DeductionPaymentMethod != AttachmentPaymentMethod.Standard)
            {
                // The payment method enum is written into the message by name through
                // interpolation.
                var warning = $"Employee [{((Employee)attachmentOrder.Parent).EmploymentDetails.PayrollCode}] " +
                              $"Attachment Order [{commonEmployeeAttachment.Description}] used a {commonEmployeeAttachment.DeductionPaymentMethod} deduction. " +
                              "This has been changed to use the default for the attachment.";

                // This is the only warning here that passes APIAuditLevel.Warning, while the
                // others leave the level to the default of Add.
                audit.Add(auditCompany, warning, APIAuditLevel.Warning, HelpCentreCategory.AEO);
            }
        }
    }
}
