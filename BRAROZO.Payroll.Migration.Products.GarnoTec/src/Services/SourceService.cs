using BRAROZO.Payroll.Migration.CommonAPI.Payroll;

namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Services;

public partial class SourceService
{
    /// <summary>
    /// This category is not used by GarnoTec
    /// </summary>
    public bool GetAnalysisCodes(CommonCompany commonCompany)
    {
        // Always reports success so the shared migration flow carries on without any analysis code
        // data.
        return true;
    }
}
