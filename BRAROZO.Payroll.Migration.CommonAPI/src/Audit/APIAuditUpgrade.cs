/*
 * Keeps the log of one upgrade run in memory and maps the run's user names to and from table
 * storage properties. Every Add overload ends in the single-entry Add, which appends to
 * AuditEntries and then raises EntryAdded, so listeners find each entry already in the list.
 * Entries built here are given the run's RowKey.
 */
using System;
using System.Collections.Generic;
using BRAROZO.Payroll.Migration.CommonAPI.EventArguments;
using BRAROZO.Payroll.Migration.CommonAPI.Repositories;
using Microsoft.WindowsAzure.Storage.Table;

namespace BRAROZO.Payroll.Migration.CommonAPI.Audit
{
  /// <summary>
  /// The record of one upgrade run; its RowKey is the key of every entry logged for it.
  /// </summary>
  public class APIAuditUpgrade : BaseAPIAuditItem, IAPIAuditUpgrade
  {
    public APIAuditUpgrade() : base(new UpgradeRepository())
    {
      // The run gets a new key and, through the next line, a partition of its own named by that
      // key.
      RowKey = NewRowKey();
      PartitionKey = RowKey;
    }

    /// <summary>
    /// Raised for every entry as it is added.
    /// </summary>
    public event EventHandler<APIAuditEntryEventArgs> EntryAdded;

    #region [Properties]
    public List<IAPIAuditUpgradeLog> AuditEntries { get; } = new List<IAPIAuditUpgradeLog>();

    public string DestinationUser { get; set; }

    public string SourceUser { get; set; }

    public string PSUser { get; set; }
    #endregion

    public void Add(IAPIAuditUpgradeLog auditEntry)
    {
      AuditEntries.Add(auditEntry);
      EntryAdded?.Invoke(this, new APIAuditEntryEventArgs(auditEntry));
    }

    public void Add(IAPIAuditCompany company, string message, APIAuditLevel level = APIAuditLevel.Warning, HelpCentreCategory? helpCentreCategory = null)
    {
      // The run's RowKey goes to the entry's constructor, while the entry gets a fresh RowKey of
      // its own; with no company, CompanyKey is null.
      Add(new APIAuditUpgradeLog(RowKey, company, message, level, helpCentreCategory)
      {
        RowKey = NewRowKey(),
        CompanyKey = company?.RowKey
      });
    }

    public void Add(string message, APIAuditLevel level)
    {
      // Passes a null company, so the entry is logged against the run and has no CompanyKey.
      Add(null, message, level);
    }

    public void Add(List<IAPIAuditUpgradeLog> auditEntries)
    {
      // Goes through the single-entry Add, so EntryAdded fires once for each entry, in list order.
      auditEntries.ForEach(Add);
    }

    public override void Clear()
    {
      // Empties only the in-memory entries; the user names and keys stay.
      AuditEntries.Clear();
    }

    #region [Table Storage]
    protected override IDictionary<string, EntityProperty> PropertiesToDictionary()
    {
      return new Dictionary<string, EntityProperty>
      {
        {"DestinationUser", new EntityProperty(DestinationUser)},
        {"SourceUser", new EntityProperty(SourceUser)},
        {"PSUser", new EntityProperty(PSUser)}
      };
    }

    protected override void FillProperties(IDictionary<string, EntityProperty> properties)
    {
      // A name missing from the stored properties reads back as an empty string, not null.
      DestinationUser = properties.ContainsKey("DestinationUser") ? properties["DestinationUser"].StringValue : "";
      SourceUser = properties.ContainsKey("SourceUser") ? properties["SourceUser"].StringValue : "";
      PSUser = properties.ContainsKey("PSUser") ? properties["PSUser"].StringValue : "";
    }
    #endregion
  }
}
