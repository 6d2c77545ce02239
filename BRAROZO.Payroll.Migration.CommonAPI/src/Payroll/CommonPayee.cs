/*
 * Describes a payee with a bank account, which the constructor creates so it is not null on a new
 * payee, and a flag for including bank details.
 */
using System;
using BRAROZO.Payroll.Migration.CommonAPI.Base;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    [Serializable]
    public class CommonPayee : CommonData, IDisposable
    {
        public CommonPayee()
        {
            BankAccount = new CommonBankAccount();
        }
        public CommonBankAccount BankAccount { get; set; }
        public bool IncludeBankDetails { get; set; }
    }
}
