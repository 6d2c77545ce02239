/*
 * Event data carrying one upgrade log entry. The constructor sets it once and it is read-only
 * afterwards.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.EventArguments
{
  public class APIAuditEntryEventArgs : EventArgs
  {
    public IAPIAuditUpgradeLog AuditEntry { get; }

    public APIAuditEntryEventArgs(IAPIAuditUpgradeLog auditEntry)
    {
      AuditEntry = auditEntry;
    }
  }
}
