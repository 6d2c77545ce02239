/*
 * Maps bank account data from FlexiPay JSON records into the common payroll model, for one
 * employee and for the company. The employee path reads the nested "bank_account" object, and on
 * any failure it traces and audits the exception before rethrowing it. The company path reads the
 * shared _fpCompany record and adds an entry to the company's bank account collection.
 */
using System;
using System.Net.Http;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Replaces the employee's account with one built from four fields of "bank_account"; a
        /// missing object or field raises an exception, which the catch block handles.
        /// </summary>
        private void PopulateEmployeeBankAccount(CommonEmployee commonEmployee, dynamic employee)
        {
            try
            {
                commonEmployee.BankAccount = new CommonBankAccount
                {
                    Bank = new CommonBank
                    {
                        Name = employee["bank_account"]["name"].ToString(),
                        SortCode = employee["bank_account"]["account_sort_code"].ToString(),
                    },
                    AccountNo = employee["bank_account"]["account_number"].ToString(),
                    AccountName = employee["bank_account"]["account_name"].ToString()
                };

            }
            catch (Exception e)
            {
                StringExtensions.DoTrace(e.Message + Environment.NewLine + e.StackTrace, DateTime.Now);
                _commonAudit.Add(e.Message + Environment.NewLine + e.StackTrace, APIAuditLevel.Error);
                // Rethrowing keeps the original stack trace, so the caller still sees the failure
                // after it has been logged.
                throw;
            }
        }
        /// <summary>
        /// Reads the company's own bank account from the "bank_account" object of the company
        /// record, with the same four fields as an employee's; a company without one has none.
        /// </summary>
        private bool PopulateBankAccount(CommonCompany commonCompany)
        {
            var bankAccount = _fpCompany?["bank_account"];
            // A missing key and a JSON null both mean no company account, and both count as
            // success.
            if (bankAccount == null || bankAccount.Type == Newtonsoft.Json.Linq.JTokenType.Null)
                return true;

            // The index is one past the current count, for example 3 when two accounts already
            // exist.
            var commonBankAccount = commonCompany.BankAccounts.Item(commonCompany.BankAccounts.Count + 1, true, true);
            commonBankAccount.Bank = new CommonBank
            {
                Name = bankAccount["name"].ToString(),
                SortCode = bankAccount["account_sort_code"].ToString(),
            };
            commonBankAccount.AccountNo = bankAccount["account_number"].ToString();
            commonBankAccount.AccountName = bankAccount["account_name"].ToString();
            return true;
        }

        #region Private

        private static bool IsEmployeePensionSet(int fundNo)
        {
            // Only a positive fund number counts as set, so 0 or a negative value returns false.
            return fundNo > 0 ? true : false;
        }
        #endregion
    }
}
