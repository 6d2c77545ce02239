/*
 * One audit message with an APIAuditLevel, an optional HelpCentreCategory, and the company it
 * concerns, both by key and as an IAPIAuditCompany.
 */
namespace BRAROZO.Payroll.Migration.CommonAPI.Audit
{
    public interface IAPIAuditUpgradeLog : IAPIAuditItem
    {
        APIAuditLevel Level { get; set; }
        string Message { get; set; }
        string CompanyKey { get; set; }
        IAPIAuditCompany Company { get; set; }
        bool Processed { get; set; }
        HelpCentreCategory? HelpCentreLinkId { get; set; }
        string HelpCentreLink { get; }
    }
}
