using System.Collections.Generic;

namespace BRAROZO.Payroll.Migration.CommonAPI.Audit
{
    public interface IAPIAuditUpgrade : IAPIAuditItem
    {
        /// <summary>
        /// Entries build up through the Add overloads until Clear is called.
        /// </summary>
        List<IAPIAuditUpgradeLog> AuditEntries { get; }
        string DestinationUser { get; set; }
        string SourceUser { get; set; }
        string PSUser { get; set; }
        void Add(IAPIAuditUpgradeLog auditEntry);
        /// <summary>
        /// The help link is optional; when it is omitted, the entry carries no category.
        /// </summary>
        void Add(IAPIAuditCompany company, string message, APIAuditLevel level, HelpCentreCategory? HelpCentreLinkId = null);
        /// <summary>
        /// This overload has no company and no help link, so it suits messages that apply to the
        /// whole upgrade.
        /// </summary>
        void Add(string message, APIAuditLevel level);
        void Add(List<IAPIAuditUpgradeLog> auditEntries);
        void Clear();
    }
}
