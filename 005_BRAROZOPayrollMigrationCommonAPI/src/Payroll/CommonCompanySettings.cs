using BRAROZO.Payroll.Migration.CommonAPI.Base;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    [Serializable]
    public class CommonAutoEnrolmentSettings : CommonObject
    {
    }

    [Serializable]
    public class CommonCompanyOpeningBalances : CommonObject
    {
    }

    [Serializable]
    public class CommonCompanyEVCSettings : CommonObject
    {
    }
}
