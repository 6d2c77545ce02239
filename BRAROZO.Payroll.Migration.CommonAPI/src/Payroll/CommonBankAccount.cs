/*
 * A bank account with its bank, names, references and building society roll number; the
 * constructor sets a new CommonBank, so Bank is not null on a new account.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    [Serializable]
    public class CommonBankAccount : CommonData
    {
        public CommonBankAccount()
        {
            Bank = new CommonBank();
        }

        public CommonBank Bank { get; set; }
        public string AccountNo { get; set; }
        public string AccountName { get; set; }
        public string Reference1 { get; set; }
        public string Reference2 { get; set; }
        public string BuildingSocietyRollNumber { get; set; }

        /// <summary>
        /// Counts as filled when the account number or the account name is set; references, roll
        /// number or bank alone do not count.
        /// </summary>
        public override bool Populated => AccountNo.Populated() || AccountName.Populated();
    }
}
