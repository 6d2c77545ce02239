/*
 * Stores and finds one company's migration audit row in Azure Table storage, through the
 * repository handed to the base class. A row is matched on the current PartitionKey together with
 * Licence, Name, TaxYear and SourceId. LogRecord then either updates that row or adds a new one,
 * and OverrideObjectWithExistingRecordIfExists copies the row back into this object through the
 * base Fill. PropertiesToDictionary and FillProperties are the two directions of the field mapping
 * that ToTableEntity and Fill rely on. Failures inside the lookups and the mappings are passed to
 * Handle rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Repositories;
using Microsoft.WindowsAzure.Storage.Table;

namespace BRAROZO.Payroll.Migration.CommonAPI.Audit
{
  public class APIAuditCompany : BaseAPIAuditItem, IAPIAuditCompany
  {
    #region [Construction]

    public APIAuditCompany() : base(new CompanyRepository())
    {
    }

    public APIAuditCompany(IRepository<DynamicTableEntity> repository) : base(repository)
    {

    }

    #endregion

    /// <summary>
    /// Loads the stored record into this object when one matches. It returns false, leaving the
    /// object unchanged, when there is no repository, Name is blank or nothing matches.
    /// </summary>
    public bool OverrideObjectWithExistingRecordIfExists()
    {
      if (_repository != null && !string.IsNullOrWhiteSpace(Name))
      {
        var entity = GetCompanyAuditEntityIfExists();

        if (entity != null)
        {
          Fill(entity);
          return true;
        }
      }

      return false;
    }
    #region [Logging]

    public override bool LogRecord()
    {
      if (_repository != null)
      {
        // A blank Name skips the write but still returns true, so the result only reports whether
        // a repository was present.
        if (!Name.IsBlank())
        {
          var entity = GetCompanyAuditEntityIfExists();

          if (entity != null)
          {
            // Copying the stored keys and ETag makes the Update target the existing row instead of
            // creating another one.
            RowKey = entity.RowKey;
            PartitionKey = entity.PartitionKey;
            ETag = entity.ETag;
            TimeStamp = entity.Timestamp;

            _repository.Update(this.ToTableEntity());
            return true;
          }

          // A new row gets a fresh GUID as its RowKey and is partitioned by SourceProduct.
          RowKey = Guid.NewGuid().ToString();
          PartitionKey = SourceProduct;

          _repository.Add(this.ToTableEntity());
        }
        return true;
      }
      return false;
    }

    #endregion

    /// <summary>
    /// Returns whatever the repository's Get yields for the combined filter. It returns null when
    /// there is no repository or the query throws.
    /// </summary>
    private DynamicTableEntity GetCompanyAuditEntityIfExists()
    {
      DynamicTableEntity entity = null;

      try
      {
        if (_repository != null)
        {
          var partition = TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, PartitionKey);
          var licence = TableQuery.GenerateFilterCondition("Licence", QueryComparisons.Equal, Licence);
          var name = TableQuery.GenerateFilterCondition("Name", QueryComparisons.Equal, Name);
          var taxYear = TableQuery.GenerateFilterConditionForInt("TaxYear", QueryComparisons.Equal, TaxYear);
          var sourceId = TableQuery.GenerateFilterCondition("SourceId", QueryComparisons.Equal, SourceID);

          // Each CombineFilters call wraps the running filter with one more condition, so a row
          // must meet all five conditions.
          var localFilter = TableQuery.CombineFilters(partition, TableOperators.And, licence);

          localFilter = TableQuery.CombineFilters(localFilter, TableOperators.And, name);
          localFilter = TableQuery.CombineFilters(localFilter, TableOperators.And, taxYear);
          localFilter = TableQuery.CombineFilters(localFilter, TableOperators.And, sourceId);

          return _repository.Get(localFilter);
        }

      }
      catch (Exception ex)
      {
        this.Handle(ex);
      }

      return entity;
    }

    /// <summary>
    /// Matches the partition and the UpgradeKey property, not RowKey. Returns null when there is no
    /// repository or the query throws.
    /// </summary>
    private IEnumerable<DynamicTableEntity> GetCompanyRecords(string partitionKey, string upgradeKey)
    {
      try
      {
        if (_repository != null)
        {
          var partition = TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, partitionKey);
          var rowkey = TableQuery.GenerateFilterCondition("UpgradeKey", QueryComparisons.Equal, upgradeKey);

          var localFilter = TableQuery.CombineFilters(partition, TableOperators.And, rowkey);


          return _repository.All(localFilter);
        }

      }
      catch (Exception ex)
      {
        this.Handle(ex);
      }

      return null;

    }

    public void DeleteCompanyRecords(string partitionKey, string rowkey)
    {
      try
      {
        // ToList reads every match before the first delete. Any failure, including a null result
        // from the lookup, ends the loop in the catch block.
        foreach (var item in GetCompanyRecords(partitionKey, rowkey).ToList())
        {
          _repository.Delete(item);
        }
      }
      catch (Exception ex)
      {
        this.Handle(ex);
      }
    }

    #region [Properties]
    public string SourceProduct { get; set; }

    public string Licence { get; set; }

    public int TaxYear { get; set; }

    public string SourceID { get; set; }

    public string Name { get; set; }

    public string DestinationId { get; set; }

    public UpgradeStatus Status { get; set; }

    public string UpgradeKey { get; set; }



    #endregion

    #region [Table Storage]
    protected override IDictionary<string, EntityProperty> PropertiesToDictionary()
    {
      try
      {
        // Status is stored as its enum name and TaxYear as an integer. PartitionKey and RowKey
        // travel separately on the entity.
        return new Dictionary<string, EntityProperty>
         {
           {"Name", new EntityProperty(Name)},
           {"SourceId", new EntityProperty(SourceID)},
           {"DestinationId", new EntityProperty(DestinationId)},
           {"SourceProduct",new EntityProperty(SourceProduct)},
           {"Licence",new EntityProperty(Licence)},
           {"TaxYear",new EntityProperty(TaxYear)},
           {"Status",new EntityProperty(Status.ToString())},
           {"UpgradeKey",new EntityProperty(UpgradeKey)}
         };
      }
      catch (Exception ex)
      {
        this.Handle(ex);
        return null;
      }
    }

    protected override void FillProperties(IDictionary<string, EntityProperty> properties)
    {
      try
      {
        // Missing columns fall back to an empty string, to 0, or to UpgradeStatus.Pending.
        Name = properties.ContainsKey("Name") ? properties["Name"].StringValue : "";
        SourceID = properties.ContainsKey("SourceId") ? properties["SourceId"].StringValue : "";
        DestinationId = properties.ContainsKey("DestinationId") ? properties["DestinationId"].StringValue : "";
        SourceProduct = properties.ContainsKey("SourceProduct") ? properties["SourceProduct"].StringValue : "";
        Licence = properties.ContainsKey("Licence") ? properties["Licence"].StringValue : "";
        TaxYear = properties.ContainsKey("TaxYear") ? properties["TaxYear"].Int32Value ?? 0 : 0;
        // A stored status name that UpgradeStatus does not define throws here, so UpgradeKey below
        // keeps its previous value.
        Status = properties.ContainsKey("Status") ? (UpgradeStatus)Enum.Parse(typeof(UpgradeStatus), properties["Status"].StringValue) : UpgradeStatus.Pending;
        UpgradeKey = properties.ContainsKey("UpgradeKey") ? properties["UpgradeKey"].StringValue : "";
      }
      catch (Exception ex)
      {
        this.Handle(ex);
      }
    }
    #endregion
  }

}
