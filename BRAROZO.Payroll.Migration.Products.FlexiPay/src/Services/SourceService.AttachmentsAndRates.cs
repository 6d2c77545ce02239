/*
 * Copies one source attachment record, read by column name from a dynamic row, onto a new
 * attachment added to the employee's attachment collection. It then chooses the protected-earnings
 * rule from the order type. The Type must be assigned before that helper runs, because the helper
 * switches on it.
 */
using System;
using System.Resources;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.FlexiPay.Extensions;


namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    public partial class SourceService
    {
        #region Private

        private bool PopulateEmployeeAttachment(CommonEmployee commonEmployee, dynamic fpAttachment)
        {
            // Asks for the position one past the current count (3 when two attachments exist), so
            // the new entry follows any added earlier.
            CommonEmployeeAttachment commonEmployeeAttachment =
                commonEmployee.Attachments.Item(commonEmployee.Attachments.Count + 1, true, true);
            commonEmployeeAttachment.EmployeeID = commonEmployee.EmployeeNo;
            commonEmployeeAttachment.Reference = (String) fpAttachment["reference"].Value;
            commonEmployeeAttachment.Type =
                ((String) fpAttachment["type"].Value).ToAttachmentOrderType();
            commonEmployeeAttachment.Description = (String) fpAttachment["description"].Value;
            // A null date is stored as DateTime.MinValue rather than left empty.
            commonEmployeeAttachment.ApplyFrom = (DateTime?) fpAttachment["start_date"].Value ?? DateTime.MinValue;
            commonEmployeeAttachment.ApplyUntil = (DateTime?) fpAttachment["end_date"].Value ?? DateTime.MinValue;
            commonEmployeeAttachment.IssueDate = (DateTime?) fpAttachment["issue_date"].Value ?? DateTime.MinValue;
            // The whole outstanding balance counts as still owed, because the amount previously
            // paid is set to zero.
            commonEmployeeAttachment.TotalAmountToPay = (decimal) fpAttachment["outstanding_balance"].Value;
            commonEmployeeAttachment.AmountPreviouslyPaid = 0;
            commonEmployeeAttachment.DeductionPaymentMethod = AttachmentPaymentMethod.SpreadEqually;
            commonEmployeeAttachment.Deduction = (decimal) fpAttachment["deduction"].Value;

            PopulateProtectedEarningsIsPercentageAndAmount(commonEmployeeAttachment, (decimal) fpAttachment["protected_earnings"].Value);
            return true;
        }

        /// <summary>
        /// Only IRD and both Maintenance types ignore the stored value and get a fixed 60 percent.
        /// Every other type uses the stored value as an amount. For example, a stored 150 on a
        /// Maintenance order becomes 60 percent, while on a garnishee order it becomes an amount of
        /// 150.
        /// </summary>
        private void PopulateProtectedEarningsIsPercentageAndAmount(CommonEmployeeAttachment commonEmployeeAttachment,decimal ProtectedEarningsFromDb)
        {
            switch (commonEmployeeAttachment.Type)
            {
                case AttachmentOrderType.IRD:
                case AttachmentOrderType.Maintenance:
                case AttachmentOrderType.Maintenance2:
                    commonEmployeeAttachment.ProtectedEarningsIsPercentage = true;
                    commonEmployeeAttachment.ProtectedEarnings = 60;
                    break;

                case AttachmentOrderType.GarnisheeOrderTwo:
                case AttachmentOrderType.GarnisheeOrder:
                default:
                    commonEmployeeAttachment.ProtectedEarningsIsPercentage = false;
                    commonEmployeeAttachment.ProtectedEarnings = ProtectedEarningsFromDb;
                    break;

            }
        }

        #endregion

        #region Public

        public bool GetEmployeeRates(CommonEmployee commonEmployee)
        {
            return true;
        }

        #endregion
    }
}
