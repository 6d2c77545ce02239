/*
 * Defines serializable payroll migration models built on CommonData, CommonObject and
 * CommonPeriod. CommonProduct is the root shown here: it owns a company list, and its Get passes
 * the product API down to that list, forcing a recursive load. Car allocations, employee rates,
 * tags and adjustments reach their owning employee or company through GetParent-based properties
 * marked JsonIgnore, so serialized output does not carry the parent. State aid and bank override
 * Populated to report whether any meaningful field is set.
 */
using System;
using System.Linq;
using System.Security;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using Newtonsoft.Json;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll;

#region Spinal
/// <summary>
/// US8452 SPA/Spinal Limits - Common Spinal Table
/// </summary>
[Serializable]
public class CommonSpinalPoint : CommonData
{
    #region Accessors
    public int? Number { get; set; }
    public decimal? AnnualValue { get; set; }
    /// <summary>
    /// Each annual value has an AltMax partner, and every value here is nullable, so a value that
    /// is absent stays distinct from zero.
    /// </summary>
    public decimal? AnnualValueAltMax { get; set; }
    public decimal? AnnualValueLAInner { get; set; }
    public decimal? AnnualValueLAInnerAltMax { get; set; }
    public decimal? AnnualValueLAOuter { get; set; }
    public decimal? AnnualValueLAOuterAltMax { get; set; }
    public decimal? AnnualValueLAFringe { get; set; }
    public decimal? AnnualValueLAFringeAltMax { get; set; }
    public DateTime? EffectiveDate { get; set; }
    #endregion
}
#endregion

#region StateAid

/// <summary>
/// US8233 State Aid - Common State Aid
/// </summary>
public class CommonStateAid : CommonObject
{
    #region Accessors
    public bool NotApplicable { get; set; }
    public bool Agriculture { get; set; }
    public bool FisheriesAndAquaCulture { get; set; }
    public bool RoadTransport { get; set; }
    public bool Industial { get; set; }

    /// <summary>
    /// Any single flag is enough, so RoadTransport alone gives true; with all five flags false the
    /// state aid counts as unpopulated, even though NotApplicable is an explicit choice.
    /// </summary>
    public override bool Populated => NotApplicable || Agriculture || FisheriesAndAquaCulture || RoadTransport || Industial;
    #endregion
}

#endregion

#region US2058 Cars and fuel v5 pension - Common Car Allocation (For Payroll)
[Serializable]
public class CommonCarAllocation : CommonData
{
    #region Constructors
    /// <summary>
    /// Starts with no car but with empty, non-null allocation and fuel ranges, so callers can set
    /// dates without null checks.
    /// </summary>
    public CommonCarAllocation()
    {
        Car = null;
        AllocationDates = new CommonDateRange();
        FuelDates = new CommonDateRange();
    }
    #endregion

    #region Accessors

    /// <summary>
    /// Found through the parent chain when read; JsonIgnore leaves it out of JSON, so it is not
    /// stored on this object.
    /// </summary>
    [JsonIgnore]
    public CommonEmployee Employee => this.GetParent<CommonEmployee>();

    public CommonCar Car { get; set; }
    public CommonDateRange AllocationDates { get; set; }

    public decimal PriceOfAccessories { get; set; }

    public decimal CarContribution { get; set; }

    public decimal UsageContribution { get; set; }

    public decimal CarCashEquivalent { get; set; }

    public CommonDateRange FuelDates { get; set; }

    public decimal FuelCashEquivalent { get; set; }
    public bool IncludeInNextFPS { get; set; }

    public bool Fuel { get; set; }
    /// <summary>
    /// Defaults to Paye, so an allocation created without an explicit declaration type is treated
    /// as PAYE.
    /// </summary>
    public BenefitDeclarationType BenefitDeclarationType { get; set; } = BenefitDeclarationType.Paye;
    public decimal Paid { get; set; }
    public bool? FreeFuelReinstated { get; set; }
    #endregion
}
#endregion

#region Product

[Serializable]
public class CommonProduct : CommonData
{
    #region Accessors
    public CommonDataList<CommonCompany, CommonProduct> Companies { get; set; }
    public string SourceInstallLocation { get; set; }
    #endregion

    #region Constructors

    public CommonProduct()
    {
        // The list is built with this product as its owner argument, giving each company a parent
        // of type CommonProduct.
        Companies = new CommonDataList<CommonCompany, CommonProduct>(this);
    }

    #endregion

    #region Functions
    /// <summary>
    /// LINQ Single throws when no company has the id and also when two share it, so ids must be
    /// unique within Companies.
    /// </summary>
    public CommonCompany Company(int id) => Companies.Single(c => c.Id.Equals(id));

    /// <summary>
    /// The match uses invariant culture and ignores case, so "Data\A" matches "DATA\a"; as with
    /// Company, zero or several matches throw.
    /// </summary>
    public CommonCompany CompanyFromFileLocation(string fileName) =>
        Companies.Single(c => c.FileLocation.Equals(fileName, StringComparison.InvariantCultureIgnoreCase));
    #endregion

    public int LoginUserId { get; set; }

    public string SqlDatabasePassword { get; set; }

    public string RebrandName { get; set; }

    /// <summary>
    /// The result is whatever Companies.Get returns; getChildren is passed through, but recursive
    /// is always sent as true, whatever the caller supplied.
    /// </summary>
    public override bool Get(IProductAPI productAPI, bool getChildren = false, bool recursive = false)
    {
        var success = true;

        if (success)
        {
            success &= Companies.Get(productAPI, getChildren, recursive: true);
        }
        return success;
    }
}

#endregion

#region US24084_Comon_EmployeeRate_Payroll
/// <summary>
/// US24084 Common Employee Rates - Payroll
/// </summary>
[Serializable]
public class CommonEmployeeRate : CommonPeriod, ICommonEmployeePayElement
{
    #region Constructors
    public CommonEmployeeRate()
    {
    }
    #endregion

    #region Accessors
    /// <summary>
    /// Resolved from the parent employee when read and excluded from JSON, like the car
    /// allocation's Employee.
    /// </summary>
    [JsonIgnore]
    public CommonEmployee Employee => this.GetParent<CommonEmployee>();

    public decimal Hours { get; set; }
    public decimal HoursToDate { get; set; }
    public decimal Value { get; set; }
    public decimal ValueToDate { get; set; }
    public bool IsStandard { get; set; }
    public bool IsNetToGross { get; set; }
    /// <summary>
    /// Nullable so a rate with no net-to-gross target can be told apart from a target of zero; it
    /// sits beside the IsNetToGross flag.
    /// </summary>
    public decimal? TargetNetToGrossValue { get; set; }
    #endregion
}
#endregion

[Serializable]
public class CommonTag : CommonData
{
    #region Constructors

    public CommonTag()
    {
    }

    #endregion

    #region Accessors

    /// <summary>
    /// Read from the owning company through the parent chain and left out of serialized output.
    /// </summary>
    [JsonIgnore]
    public CommonCompany Company => this.GetParent<CommonCompany>();

    #endregion
}

#region US10031: Payroll Payments/Deductions Detail Screen
[Serializable]
public class CommonAdjustment : CommonData
{
    #region Constructors
    public CommonAdjustment()
    {
    }
    #endregion

    #region Accessors
    [JsonIgnore]
    public CommonCompany Company => this.GetParent<CommonCompany>();

    public bool AdminFee { get; set; }
    public int Agency { get; set; }
    public bool BenefitInKind { get; set; }
    public CalculationMethod CalculationMethod { get; set; }
    public bool CarBenefit { get; set; }
    public decimal Multiplier { get; set; }
    public bool IsAEBandedPensionType { get; set; }
    public bool IsAPension { get; set; }
    public bool IsAVCPension { get; set; }
    public bool IsAccruedHolidayPay { get; set; }
    public bool IsAnAEO { get; set; }
    public bool IsDeduction { get; set; }
    public bool IsDisplayItemDeduction { get; set; }
    public bool IsDisplayItemPayment { get; set; }
    public bool IsERsNISaving { get; set; }
    public bool IsEmployeesPension { get; set; }
    public bool IsFlexiDdDeathBenefit { get; set; }
    public bool IsFlexiDdPension { get; set; }
    public bool IsFlexiDdStandAloneLumpSum { get; set; }
    public bool IsFlexiDdPensionCommencementExcess { get; set; }
    public bool IsLoan { get; set; }
    public bool IsNetToGross { get; set; }
    /// <summary>
    /// Defaults to true, so a new adjustment counts as NI-able unless this is cleared; IsTaxable
    /// and IsAttachable below also default to true.
    /// </summary>
    public bool IsNiable { get; set; } = true;

    public bool IsNotional { get; set; }
    public bool IsPercentagePension { get; set; }
    public bool IsPostgraduateStudentLoanRefund { get; set; }
    public bool IsSSPContra { get; set; }
    public bool IsSickDays { get; set; }
    public bool IsSportingTestimonial { get; set; }
    public bool IsStudentLoanRefund { get; set; }
    public bool IsSeriousIllHealth { get; set; }
    public bool IsTaxable { get; set; } = true;
    public bool IsTermination { get; set; }

    public bool Pensionable { get; set; }
    public bool Qualifying { get; set; }
    public decimal StandardValue { get; set; }
    public bool SubtractBasicRateTax { get; set; }
    /// <summary>
    /// These trivial commutation flags are nullable, so unset can be told apart from an explicit
    /// false.
    /// </summary>
    public bool? IsTrivialCommutationPaymentTcls { get; set; }
    public bool? IsTrivialCommutationPaymentPersonalPension { get; set; }
    public bool? IsTrivialCommutationPaymentOccPension { get; set; }

    public bool? IsNotContributingToHolidayPay { get; set; }

    public bool HasRangeSetting { get; set; }
    public bool IsLinkedToAnotherAdjustment { get; set; }
    public bool HasUnsupportedCleardownSetting { get; set; }
    public bool IsUnsupportedType { get; set; }
    public string PensionFundCode { get; set; }
    public bool? IsRealTimeClass1aNiable { get; set; }
    public bool IsAttachable { get; set; } = true;
    public PayCodeMultiplierType MultiplierType { get; set; }
    #endregion
}
#endregion

#region US24501: Bank
/// <summary>
/// US24501 Banks - Common Bank
/// </summary>
[Serializable]
public class CommonBank : CommonData
{
    #region Constructors
    public CommonBank()
    {
        // A bank starts with an empty, non-null address so address fields can be filled in
        // directly.
        Address = new CommonAddress();
    }
    #endregion

    #region Accessors
    public string SortCode { get; set; }
    public string BranchName { get; set; }
    public CommonAddress Address { get; set; }

    /// <summary>
    /// Name comes from the base class; the address is not considered, so a bank with only an
    /// address filled in reports as not populated.
    /// </summary>
    public override bool Populated => SortCode.Populated() || Name.Populated() || BranchName.Populated();
    #endregion
}
#endregion
