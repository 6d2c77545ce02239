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
        /// The level and the help link are optional: an entry without a level is a warning, and one without a help link carries no category.
        /// </summary>
        void Add(IAPIAuditCompany company, string message, APIAuditLevel level = APIAuditLevel.Warning, HelpCentreCategory? helpCentreCategory = null);
        /// <summary>
        /// This overload has no company and no help link, so it suits messages that apply to the
        /// whole upgrade.
        /// </summary>
        void Add(string message, APIAuditLevel level);
        void Add(List<IAPIAuditUpgradeLog> auditEntries);
        void Clear();
    }
}
