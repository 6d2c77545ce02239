using System;
using BRAROZO.Payroll.Migration.CommonAPI.Base;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    /// <summary>
    /// Court order deduction, such as an attachment of earnings. Shortfall and AmountPreviouslyPaid
    /// carry the state from the previous system.
    /// </summary>
    public class CommonEmployeeAttachment : CommonData, IDisposable
    {
        public string EmployeeID { get; set; }
        public decimal AmountPreviouslyPaid { get; set; }
        public decimal TotalAmountToPay { get; set; }
        public DateTime IssueDate { get; set; }
        public DateTime ApplyFrom { get; set; }
        public DateTime ApplyUntil { get; set; }
        /// <summary>
        /// Decides whether ProtectedEarnings is a percentage or a fixed amount.
        /// </summary>
        public bool ProtectedEarningsIsPercentage { get; set; }
        public decimal ProtectedEarnings { get; set; }
        public AttachmentPaymentMethod DeductionPaymentMethod { get; set; }
        public decimal Deduction { get; set; }
        public string Reference { get; set; }
        public bool Stopped { get; set; }
        public AttachmentOrderType Type { get; set; }
        public bool ChargeAdminFee { get; set; }
        public decimal Shortfall { get; set; }
        public int PayeeId { get; set; }

        /// <summary>
        /// Charge methods can clash with te StandardDeduction for e.g. <see cref="ChargeAttachmentCalcMethod.BenefitsInKindStudentLoan"/>. When this field is true, we need to check that the <see cref="AttachmentType.DeductionCode"/> has a calc
        /// method that is Standard, if it is then we will change the charge method to Standard.
        /// </summary>
        public bool WarnIfCalcMethodCanBeStandardInProduct { get; set; }
        public string Notes { get; set; }


    }
}
