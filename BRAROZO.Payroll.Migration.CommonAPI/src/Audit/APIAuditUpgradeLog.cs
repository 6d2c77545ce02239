/*
 * Represents one upgrade log message tied to an audit key. It is written through its own
 * UpgradeLogRepository by the base LogRecord. The constructor fills in the partition, message,
 * level, optional help-centre category and local time, and puts in a placeholder company when none
 * is given. Only Message, Level, CompanyKey and HelpCentreLinkId are mapped to and from the table
 * row.
 */
using System;
using System.Collections.Generic;
using BRAROZO.Payroll.Migration.CommonAPI.Repositories;
using Microsoft.WindowsAzure.Storage.Table;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;

namespace BRAROZO.Payroll.Migration.CommonAPI.Audit
{
  public class APIAuditUpgradeLog : BaseAPIAuditItem, IAPIAuditUpgradeLog
  {
    #region [Construction]

    public APIAuditUpgradeLog(string auditKey, IAPIAuditCompany auditCompany, string message, APIAuditLevel level, HelpCentreCategory? helpCentreLinkId) : base(new UpgradeLogRepository())
    {
      PartitionKey = auditKey;

      if (auditCompany == null)
      {
        // The placeholder has an empty Name and a fixed DestinationId, so Company is not null
        // after construction.
        Company = new APIAuditCompany()
        {
          Name = string.Empty,
          DestinationId = "5545F950-8F7E-46D1-BA4D-003602FA87A7"
        };
      }
      else
      {
        Company = auditCompany;
      }

      PartitionKey = auditKey;
      Message = message;
      TimeStamp = DateTime.Now;
      Level = level;
      HelpCentreLinkId = helpCentreLinkId;
    }

    #endregion

    #region [Properties]
    public APIAuditLevel Level { get; set; }

    public string Message { get; set; }

    public string CompanyKey { get; set; }

    public IAPIAuditCompany Company { get; set; }

    public bool Processed { get; set; }

    public HelpCentreCategory? HelpCentreLinkId { get; set; }

    /// <summary>
    /// Reads the Link of the HelpCentreLink attribute on the chosen category. It is null when no
    /// category is set or no attribute result comes back.
    /// </summary>
    public string HelpCentreLink
    {
      get
      {
        if (HelpCentreLinkId.HasValue)
        {
          var enumType = HelpCentreLinkId.GetValueOrDefault();
          return enumType.GetAttribute<HelpCentreLink>()?.Link;
        }

        return null;
      }
    }



    #endregion

    #region [Table Storage]


    protected override IDictionary<string, EntityProperty> PropertiesToDictionary()
    {
      try
      {
        // The category is stored as a nullable integer, so an unset value stays empty in the row.
        return new Dictionary<string, EntityProperty>
       {
         {"Message", new EntityProperty(Message)},
         {"Level", new EntityProperty(Level.ToString())},
         {"CompanyKey", new EntityProperty(CompanyKey)},
         {"HelpCentreLinkId", new EntityProperty((int?)HelpCentreLinkId)}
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
        Message = properties.ContainsKey("Message") ? properties["Message"].StringValue : "";
        // Level is parsed from its stored name. A missing column means APIAuditLevel.Error, and an
        // unknown name throws to Handle.
        Level = properties.ContainsKey("Level") ? (APIAuditLevel)Enum.Parse(Level.GetType(), properties["Level"].StringValue) : APIAuditLevel.Error;
        CompanyKey = properties.ContainsKey("CompanyKey") ? properties["CompanyKey"].StringValue : "";

        // The stored integer is cast back to the category without checking that it is a defined
        // member.
        var enumToConvert = properties.ContainsKey("HelpCentreLinkId") ? (HelpCentreCategory?)properties["HelpCentreLinkId"].Int32Value : null;
        HelpCentreLinkId = enumToConvert.HasValue ? enumToConvert.GetValueOrDefault() : default(HelpCentreCategory?);
      }
      catch (Exception ex)
      {
        this.Handle(ex);
      }
    }

    #endregion
  }

}
