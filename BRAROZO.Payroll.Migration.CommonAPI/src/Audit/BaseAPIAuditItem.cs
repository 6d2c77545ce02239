using System;
using System.Collections.Generic;
using System.Diagnostics;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Repositories;
using Microsoft.WindowsAzure.Storage.Table;

namespace BRAROZO.Payroll.Migration.CommonAPI.Audit
{
  public abstract class BaseAPIAuditItem : CommonDisposable
  {
    protected readonly IRepository<DynamicTableEntity> _repository;

    public BaseAPIAuditItem(IRepository<DynamicTableEntity> respository)
    {
      _repository = respository;
    }

    #region [Properties]

    /// <summary>
    /// Each table has one partition which is often the one the current database is using
    /// </summary>
    public string PartitionKey { get; set; }

    /// <summary>
    /// This must be unique. Guid is an option is not logging errm ade in numerical order
    /// </summary>
    public string RowKey { get; set; }

    /// <summary>
    /// Logged insert or update DateTime. Set by Azure
    /// Given values are ignored
    /// </summary>
    public DateTimeOffset TimeStamp { get; set; }

    /// <summary>
    /// Will be set to "*" by Azure if not known. :(
    /// Could be used to ensure no one else has changed the record since you last got it
    /// </summary>
    public string ETag { get; set; }
    #endregion

    #region [Table Storage]


    public DynamicTableEntity ToTableEntity()
    {
      return new DynamicTableEntity(PartitionKey, RowKey)
      {
        ETag = ETag, // "*" or empty forces update on existing entity. Enter current value to detect if already updated by another user.
        Timestamp = TimeStamp, // if you pass timestamp, azure ignores it
        Properties = PropertiesToDictionary()
      };
    }

    public void Fill(DynamicTableEntity entity)
    {
      PartitionKey = entity.PartitionKey;
      RowKey = entity.RowKey;
      TimeStamp = entity.Timestamp;
      ETag = entity.ETag;
      FillProperties(entity.Properties);
    }

    public virtual void Clear()
    {
      RowKey = null;
      PartitionKey = null;
      ETag = null;
      TimeStamp = DateTimeOffset.MinValue;
    }

    protected abstract IDictionary<string, EntityProperty> PropertiesToDictionary();
    protected abstract void FillProperties(IDictionary<string, EntityProperty> properties);


    #endregion

    #region [Logging]

    public virtual bool LogRecord()
    {
      if (_repository != null)
      {
        _repository.Add(this.ToTableEntity());
        return true;
      }
      return false;
    }

    #endregion

    internal string NewRowKey()
    {
      return Guid.NewGuid().ToString();
    }

    internal void Handle(Exception ex)
    {
#if DEBUG
      Debug.Write(ex);
#endif
    }

  }
}
