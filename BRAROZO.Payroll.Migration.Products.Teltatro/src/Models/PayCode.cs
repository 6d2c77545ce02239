/*
 * Converts a source payroll's rates, adjustments and factors into pay code models that are
 * serialized to JSON and sent to a REST API under an employer. Each Populate overload keeps the
 * source code in SourceRef. If the code clashes with the supplied default pay codes, it appends an
 * underscore, changing the source object too. The adjustment path first writes audit warnings for
 * settings that cannot be carried over, then maps its flags. The factor path fills one rate
 * multiplier after the calculation type is known. Endpoint strings read Parent.Id and Code, so
 * Parent has to be set before they are read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
  /// <summary>
  /// Validation attributes and JSON settings describe the API's pay code shape; members marked
  /// JsonIgnore stay local and are never sent.
  /// </summary>
  public class PayCode : BaseModel, IRestable, IEquatable<PayCode>
  {
    /// <summary>
    /// Required.Always makes deserialization fail when "title" is missing or null, and the 1–100
    /// length range applies when data annotations are validated.
    /// </summary>
    [JsonProperty("title", Required = Required.Always)]
    [Required]
    [StringLength(100, MinimumLength = 1)]
    public string Title { get; set; }

    [JsonProperty("code", Required = Required.Always)]
    [Required]
    [StringLength(20, MinimumLength = 1)]
    public string Code { get; set; }

    /// <summary>
    /// A null value is left out of the JSON written, and an explicit null read back is accepted.
    /// </summary>
    [JsonProperty("defaultValue", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
    public decimal? DefaultValue { get; set; }

    /// <summary>
    /// DisallowNull lets "isDeduction" be absent when reading but rejects an explicit JSON null;
    /// null is left out when writing. The other DisallowNull flags below behave the same way.
    /// </summary>
    [JsonProperty("isDeduction", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
    public bool? IsDeduction { get; set; }

    [JsonProperty("isNiable", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
    public bool? IsNiable { get; set; }

    [JsonProperty("isTaxable", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
    public bool? IsTaxable { get; set; }

    [JsonProperty("isPensionable", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
    public bool? IsPensionable { get; set; }

    [JsonProperty("isAttachable", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
    public bool? IsAttachable { get; set; }

    [JsonProperty("isRealTimeClass1aNiable", Required = Required.DisallowNull,
      NullValueHandling = NullValueHandling.Ignore)]
    public bool? IsRealTimeClass1aNiable { get; set; }

    [JsonProperty("isNotContributingToHolidayPay", Required = Required.DisallowNull,
      NullValueHandling = NullValueHandling.Ignore)]
    public bool? IsNotContributingToHolidayPay { get; set; }

    /// <summary>
    /// Unlike most flags, this one uses Required.Default, so an explicit null in incoming JSON is
    /// accepted.
    /// </summary>
    [JsonProperty("isQualifyingEarningsForAe", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
    public bool? IsQualifyingEarningsForAe { get; set; }

    [JsonProperty("isNotTierable", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
    public bool? IsNotTierable { get; set; }

    [JsonProperty("isTcp_Tcls", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
    public bool? IsTcp_Tcls { get; set; }

    [JsonProperty("isTcp_Pp", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
    public bool? IsTcp_Pp { get; set; }

    [JsonProperty("isTcp_Op", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
    public bool? IsTcp_Op { get; set; }

    [JsonProperty("calculationType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(TolerantEnumConverter))]
    public PayCodeCalculationType? CalculationType { get; set; }

    [JsonProperty("multiplierType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(TolerantEnumConverter))]
    public Enums.PayCodeMultiplierType? MultiplierType { get; set; }

    [JsonProperty("dailyRateMultiplier", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
    public decimal? DailyRateMultiplier { get; set; }

    [JsonProperty("hourlyRateMultiplier", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
    public decimal? HourlyRateMultiplier { get; set; }

    [JsonProperty("isSystemCode", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
    public bool? IsSystemCode { get; set; }

    [JsonProperty("isControlCode", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
    public bool? IsControlCode { get; set; }

    [JsonProperty("flexibleDrawdown", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(TolerantEnumConverter))]
    public FlexibleDrawdown? FlexibleDrawdown { get; set; }

    #region Not actual settings we copy

    /// <summary>
    /// Holds the code as it was in the source data, before any underscore suffix, so the record can
    /// be matched back to its origin.
    /// </summary>
    [JsonIgnore]
    public string SourceRef { get; set; }
    [JsonIgnore] public string URL => "employers/" + Parent.Id + "/";
    [JsonIgnore] public string PostAPIEndPoint => URL + "paycodes";
    /// <summary>
    /// Put, Get and Delete address the pay code by Code. After a default-code clash this is the
    /// suffixed value, for example "employers/{id}/paycodes/BASIC_".
    /// </summary>
    [JsonIgnore] public string PutAPIEndPoint => URL + "paycodes/" + Code;
    [JsonIgnore] public string GetAllAPIEndPoint => URL + "paycodes?verbose=true";
    [JsonIgnore] public string GetAPIEndPoint => URL + "paycodes/" + Code;
    [JsonIgnore] public string DeleteAPIEndPoint => URL + "paycodes/" + Code;

    /// <summary>
    /// Only the adjustment path sets this and IsSportingTestimonialPayment. Neither is serialized
    /// or compared in Equals.
    /// </summary>
    [JsonIgnore] public bool? IsTerminationPayment { get; set; }

    [JsonIgnore] public bool? IsSportingTestimonialPayment { get; set; }

    #endregion

    /// <summary>
    /// These defaults give a new instance values for several fields that Equals then compares.
    /// Object initializers in Populate run after the constructor and override them where they
    /// assign a value.
    /// </summary>
    public PayCode()
    {
      //Defaults
      IsNiable = true;
      IsTaxable = true;
      IsPensionable = true;
      IsAttachable = true;
      IsQualifyingEarningsForAe = true;
      IsDeduction = false;
      CalculationType = PayCodeCalculationType.FixedAmount;
    }

    /// <summary>
    /// Only fields that have a value on this instance are compared; a null here matches anything on
    /// other. For example, if this.DefaultValue is null and other.DefaultValue is 5, they still
    /// count as equal, but not the other way round. Title is compared case-sensitively and Code
    /// ignoring case. FlexibleDrawdown, SourceRef and the JsonIgnore flags take no part.
    /// </summary>
    public bool Equals(PayCode other)
    {
      if (other != null
          && Title == other.Title
          && string.Equals(Code, other.Code, StringComparison.OrdinalIgnoreCase)
          && (!DefaultValue.HasValue || DefaultValue == other.DefaultValue)
          && (!IsDeduction.HasValue || IsDeduction == other.IsDeduction)
          && (!IsNiable.HasValue || IsNiable == other.IsNiable)
          && (!IsTaxable.HasValue || IsTaxable == other.IsTaxable)
          && (!IsPensionable.HasValue || IsPensionable == other.IsPensionable)
          && (!IsAttachable.HasValue || IsAttachable == other.IsAttachable)
          && (!IsRealTimeClass1aNiable.HasValue || IsRealTimeClass1aNiable == other.IsRealTimeClass1aNiable)
          && (!IsNotContributingToHolidayPay.HasValue || IsNotContributingToHolidayPay == other.IsNotContributingToHolidayPay)
          && (!IsQualifyingEarningsForAe.HasValue || IsQualifyingEarningsForAe == other.IsQualifyingEarningsForAe)
          && (!IsNotTierable.HasValue || IsNotTierable == other.IsNotTierable)
          && (!IsTcp_Tcls.HasValue || IsTcp_Tcls == other.IsTcp_Tcls)
          && (!IsTcp_Pp.HasValue || IsTcp_Pp == other.IsTcp_Pp)
          && (!IsTcp_Op.HasValue || IsTcp_Op == other.IsTcp_Op)
          && (!CalculationType.HasValue || CalculationType == other.CalculationType)
          && (!MultiplierType.HasValue || MultiplierType == other.MultiplierType)
          && (!DailyRateMultiplier.HasValue || DailyRateMultiplier == other.DailyRateMultiplier)
          && (!HourlyRateMultiplier.HasValue || HourlyRateMultiplier == other.HourlyRateMultiplier)
          && (!IsSystemCode.HasValue || IsSystemCode == other.IsSystemCode)
          && (!IsControlCode.HasValue || IsControlCode == other.IsControlCode))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Rates always become hourly, fixed-amount and attachable. IsDeduction keeps the constructor's
    /// false because it is not assigned here.
    /// </summary>
    public static PayCode Populate(CommonRate commonRate, Employer parent, List<string> defaultPayCodes)
    {
      // The code is captured before it can be suffixed, so SourceRef keeps the unmodified value.
      string sourceRef = commonRate.Code;

      // A null list means no clash. List Contains is case-sensitive, so "BASIC" in the list turns
      // "BASIC" into "BASIC_" but leaves "basic" unchanged. The source object itself is modified,
      // so a second call with it sees "BASIC_" and adds nothing more.
      if (defaultPayCodes?.Contains(commonRate.Code) == true)
      {
        commonRate.Code = commonRate.Code + "_";
      }

      PayCode toReturn = new PayCode()
      {
        Parent = parent,
        MultiplierType = Enums.PayCodeMultiplierType.Hours,
        CalculationType = PayCodeCalculationType.FixedAmount,
        DefaultValue = commonRate.DefaultValue,
        Code = commonRate.Code,
        SourceRef = sourceRef,
        Title = commonRate.Description,
        IsPensionable = commonRate.IsPensionable,
        IsQualifyingEarningsForAe = commonRate.IsQualifying,
        IsNiable = commonRate.IsNiable,
        IsTaxable = commonRate.IsTaxable,
        IsAttachable = true
      };

      return toReturn;
    }

    /// <summary>
    /// Adjustments carry the most settings: calculation method, multiplier type, deduction,
    /// termination, trivial commutation and flexible drawdown flags are all mapped.
    /// </summary>
    public static PayCode Populate(CommonAdjustment commonAdjustment, Employer parent, List<string> defaultPayCodes,
      IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
    {
      string sourceRef = commonAdjustment.Code;

      // Warnings are written before the object is built and use only Description and flags, so the
      // code suffix does not affect them.
      AddWarningsForAdjustment(commonAdjustment, audit, auditCompany);

      if (defaultPayCodes?.Contains(commonAdjustment.Code) == true)
      {
        commonAdjustment.Code = commonAdjustment.Code + "_";
      }

      PayCode toReturn = new PayCode()
      {
        Parent = parent,
        DefaultValue = commonAdjustment.StandardValue,
        Code = commonAdjustment.Code,
        SourceRef = sourceRef,
        Title = commonAdjustment.Description,
        IsPensionable = commonAdjustment.Pensionable,
        IsQualifyingEarningsForAe = commonAdjustment.Qualifying,
        CalculationType = commonAdjustment.CalculationMethod.ToCalculationType(),
        IsDeduction = commonAdjustment.IsDeduction,
        IsTerminationPayment = commonAdjustment.IsTermination,
        IsSportingTestimonialPayment = commonAdjustment.IsSportingTestimonial,
        IsNiable = commonAdjustment.IsNiable,
        IsTaxable = commonAdjustment.IsTaxable,
        IsAttachable = commonAdjustment.IsAttachable,
        FlexibleDrawdown = GetFlexibleDrawdownSetting(commonAdjustment),
        IsTcp_Tcls = commonAdjustment.IsTrivialCommutationPaymentTcls,
        IsTcp_Pp = commonAdjustment.IsTrivialCommutationPaymentPersonalPension,
        IsTcp_Op = commonAdjustment.IsTrivialCommutationPaymentOccPension,
        IsNotContributingToHolidayPay = commonAdjustment.IsNotContributingToHolidayPay,
        IsRealTimeClass1aNiable = commonAdjustment.IsRealTimeClass1aNiable,
        MultiplierType = commonAdjustment.MultiplierType.ToPayCodeMultiplierType()
      };

      return toReturn;
    }

    /// <summary>
    /// Flags are checked in a fixed order and the first true one wins. An adjustment marked both
    /// pension and death benefit maps to Pension. With no flag set it returns None, so this path
    /// never leaves FlexibleDrawdown null.
    /// </summary>
    private static FlexibleDrawdown GetFlexibleDrawdownSetting(CommonAdjustment commonAdjustment)
    {
      if (commonAdjustment.IsFlexiDdPension) return Enums.FlexibleDrawdown.Pension;
      if (commonAdjustment.IsFlexiDdDeathBenefit) return Enums.FlexibleDrawdown.DeathBenefit;
      if (commonAdjustment.IsSeriousIllHealth) return Enums.FlexibleDrawdown.SeriousIllHealth;
      if (commonAdjustment.IsFlexiDdStandAloneLumpSum) return Enums.FlexibleDrawdown.StandAloneLumpSum;
      if (commonAdjustment.IsFlexiDdPensionCommencementExcess) return Enums.FlexibleDrawdown.PensionCommencementExcess;

      return Enums.FlexibleDrawdown.None;
    }

    /// <summary>
    /// Checks are independent, so one adjustment can log several warnings. The exception is the
    /// notional check, which suppresses the general unsupported-type warning through else-if. Some
    /// warnings pass a null help centre category.
    /// </summary>
    private static void AddWarningsForAdjustment(CommonAdjustment commonAdjustment, IAPIAuditUpgrade audit,
      IAPIAuditCompany auditCompany)
    {
      // Any method other than OnActualValue is warned about, but the conversion still goes ahead
      // using ToCalculationType's result.
      if (commonAdjustment.CalculationMethod != CalculationMethod.OnActualValue)
      {
        audit.Add(auditCompany,
          $"Pay Code [{commonAdjustment.Description}] has a Calculation Method not supported in [NextGenName]. Please check any employees using this Pay Code are paid correctly."
            .ReplaceProductNames(), APIAuditLevel.Warning, HelpCentreCategory.PayCode);
      }

      if (commonAdjustment.IsNotional)
      {
        audit.Add(auditCompany,
          $"Pay Code [{commonAdjustment.Description}] is a notional adjustment, these are not supported in [NextGenName]. Please check any employees using this Pay Code are paid correctly."
            .ReplaceProductNames(), APIAuditLevel.Warning, HelpCentreCategory.PayCode);
      }
      else if (commonAdjustment.WarnOnExportToDestinationForEmployer())
      {
        audit.Add(auditCompany,
          $"Pay Code [{commonAdjustment.Description}] is an adjustment type not supported in [NextGenName]. Please check any employees using this Pay Code are paid correctly."
            .ReplaceProductNames(), APIAuditLevel.Warning, null);
      }

      if (commonAdjustment.HasRangeSetting)
      {
        audit.Add(auditCompany,
          $"Pay Code [{commonAdjustment.Description}] has a range setting, these are not supported in [NextGenName]. Please check any employees using this Pay Code are paid correctly."
            .ReplaceProductNames(), APIAuditLevel.Warning, HelpCentreCategory.PayCode);
      }

      if (commonAdjustment.HasUnsupportedCleardownSetting)
      {
        audit.Add(auditCompany,
          $"Pay Code [{commonAdjustment.Description}] has a cleardown setting that is not supported in [NextGenName]. Please check any employees using this Pay Code are paid correctly."
            .ReplaceProductNames(), APIAuditLevel.Warning, null);
      }

      if (commonAdjustment.IsLinkedToAnotherAdjustment)
      {
        audit.Add(auditCompany,
          $"Pay Code [{commonAdjustment.Description}] is set as 'Linked to another Payment/Deduction', this setting is not supported in [NextGenName]. Please check any employees using this Pay Code are paid correctly."
            .ReplaceProductNames(), APIAuditLevel.Warning, null);
      }
    }

    /// <summary>
    /// Factors set no default value. The tax, NI, pension and qualifying flags keep the
    /// constructor's true values, and IsDeduction stays false.
    /// </summary>
    public static PayCode Populate(CommonFactor commonFactor, Employer parent, List<string> defaultPayCodes)
    {
      string sourceRef = commonFactor.Code;

      if (defaultPayCodes?.Contains(commonFactor.Code) == true)
      {
        commonFactor.Code = commonFactor.Code + "_";
      }

      PayCode toReturn = new PayCode()
      {
        Parent = parent,
        MultiplierType = Enums.PayCodeMultiplierType.None,
        CalculationType = commonFactor.CalculationMethod.ToCalculationType(),
        Code = commonFactor.Code,
        SourceRef = sourceRef,
        Title = commonFactor.Description,
        IsAttachable = true
      };

      // This runs after the initializer because it branches on the CalculationType already
      // assigned there.
      PopulateRateMultiplier(toReturn, commonFactor);

      return toReturn;
    }

    /// <summary>
    /// Only one multiplier is filled, so the other stays null. That keeps it out of the JSON and
    /// out of Equals comparisons on this instance. For example, MultipleOfDailyRate copies
    /// DailyMultiplier, and every other type copies Multiplier into HourlyRateMultiplier.
    /// </summary>
    private static void PopulateRateMultiplier(PayCode paycode, CommonFactor commonFactor)
    {
      if (paycode.CalculationType == PayCodeCalculationType.MultipleOfDailyRate)
      {
        paycode.DailyRateMultiplier = commonFactor.DailyMultiplier;
      }
      else
      {
        paycode.HourlyRateMultiplier = commonFactor.Multiplier;
      }
    }
  }
}
