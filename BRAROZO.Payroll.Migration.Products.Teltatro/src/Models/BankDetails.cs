/*
 * Converts a common bank account into a JSON bank details model, building one only when the
 * account number and sort code both pass validation. An account that fails validation but holds
 * data gets an audit warning that names its owner by source type, and null is returned. Equals
 * compares all eight fields exactly.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class BankDetails : IEquatable<BankDetails>
    {
        [JsonProperty("bankName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(100)]
        public string BankName { get; set; }

        [JsonProperty("bankBranch", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(100)]
        public string BankBranch { get; set; }

        [JsonProperty("bankReference", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(100)]
        public string BankReference { get; set; }

        [JsonProperty("accountName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(100)]
        public string AccountName { get; set; }

        [JsonProperty("accountNumber", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(100)]
        public string AccountNumber { get; set; }

        [JsonProperty("sortCode", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(100)]
        public string SortCode { get; set; }

        [JsonProperty("note", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(200)]
        public string Note { get; set; }

        /// <summary>
        /// The attributes require one to eighteen characters of letters, digits, whitespace, slash,
        /// dot or hyphen, so Populate turns an empty roll number into null rather than an empty
        /// string.
        /// </summary>
        [JsonProperty("buildingSocietyRollNumber", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(18, MinimumLength = 1)]
        [RegularExpression("^[a-zA-Z0-9\\s\\/\\.-]+$")]
        public string BuildingSocietyRollNumber { get; set; }

        /// <summary>
        /// Plain ordinal string equality across all eight fields, so null matches only null and
        /// case differences count; a null argument is unequal.
        /// </summary>
        public bool Equals(BankDetails details)
        {
            return details != null && BankName == details.BankName && BankBranch == details.BankBranch && BankReference == details.BankReference && AccountName == details.AccountName && AccountNumber == details.AccountNumber && SortCode == details.SortCode && Note == details.Note && BuildingSocietyRollNumber == details.BuildingSocietyRollNumber;
        }

        /// <summary>
        /// Returns null for a null account, for one that fails validation and for one with no
        /// populated data; source decides the warning wording, and sourceCode is shown only for
        /// employees and pension funds.
        /// </summary>
        public static BankDetails Populate(CommonBankAccount commonBankAccount, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany, Type source, string sourceCode = "")
        {
            // When Bank is null the chained check yields null, which is not true, so the account
            // is treated as invalid.
            if (commonBankAccount != null && commonBankAccount.AccountNo.BankAccountNumberIsValid() && commonBankAccount?.Bank?.SortCode.SortCodeIsValid() == true)
            {
                return new BankDetails
                {
                    BankName = commonBankAccount?.Bank?.Name,
                    BankBranch = commonBankAccount?.Bank?.BranchName,
                    SortCode = commonBankAccount?.Bank?.SortCode,
                    AccountNumber = commonBankAccount?.AccountNo,
                    AccountName = commonBankAccount?.AccountName,
                    BankReference = commonBankAccount?.Reference1,
                    BuildingSocietyRollNumber = (commonBankAccount?.BuildingSocietyRollNumber ?? string.Empty) == string.Empty ? null : commonBankAccount?.BuildingSocietyRollNumber
                };
            }
            else if (commonBankAccount != null && (commonBankAccount.Populated || commonBankAccount?.Bank?.Populated == true))
            {
                RaiseAWarningForInvalidBankAccount(audit, auditCompany, source, sourceCode);
            }
            return null;
        }

        /// <summary>
        /// Any source type other than CommonEmployee, CommonCompany or CommonPensionFund leaves
        /// message empty, so no audit entry is written. Example: an employee with code E1 gives
        /// "Employee [E1] has an invalid sort code and/or account number...".
        /// </summary>
        private static void RaiseAWarningForInvalidBankAccount(IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany, Type source, string sourceCode)
        {
            string message = "";
            if (source == typeof(CommonEmployee))
            {
                message = "Employee [" + sourceCode + "]";
            }
            else if (source == typeof(CommonCompany))
            {
                message = "Company";
            }
            else if (source == typeof(CommonPensionFund))
            {
                message = "Pension Fund [" + sourceCode + "]";
            }

            if(!string.IsNullOrWhiteSpace(message))
            {
                audit.Add(auditCompany, $"{message} has an invalid sort code and/or account number.  The bank account has not been upgraded.");
            }
        }
    }
}
