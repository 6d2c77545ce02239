/*
 * Defines two serializable employee pay records. CommonEmployeeAdjustment is a CommonPeriod pay
 * element that links to a CommonAdjustment and reaches its owning employee through GetParent.
 * CommonEmployeeBenefit is flat CommonData describing a benefit for one tax year, and its nullable
 * fields stay null when a detail is not given.
 */
using System;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using Newtonsoft.Json;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    [Serializable]
    public class CommonEmployeeAdjustment : CommonPeriod, IDisposable,
        ICommonEmployeePayElement
    {
        /// <summary>
        /// Creates the effective date range up front so it is not null on a new adjustment.
        /// </summary>
        public CommonEmployeeAdjustment()
        {
            EffectiveDatesRange = new CommonDateRange();
        }
        /// <summary>
        /// Looked up through the parent chain on each read rather than stored, and kept out of
        /// JSON.
        /// </summary>
        [JsonIgnore]
        public CommonEmployee Employee => this.GetParent<CommonEmployee>();

        public int AdjustmentNo { get; set; }
        public decimal Value { get; set; }
        public decimal ValueToDate { get; set; }
        public DateTime IssueDate { get; set; }
        public bool IsStandard { get; set; }
        public bool IsNetToGross { get; set; }
        public decimal? TargetNetToGrossValue { get; set; }

        public CommonDateRange EffectiveDatesRange { get; set; }
        public CommonAdjustment Adjustment { get; set; }
    }

    [Serializable]
    public class CommonEmployeeBenefit : CommonData, IDisposable
    {
		/// <summary>
		/// Starts as Paye unless a caller sets another value.
		/// </summary>
		public BenefitDeclarationType DeclarationType { get; set; } = BenefitDeclarationType.Paye;

		public CommonEmployeeBenefit()
        {
        }

        public decimal Value { get; set; }
        public int TaxYear { get; set; }
        public P11dCategory P11dCategory { get; set; }
        public decimal? EmployeeContribution { get; set; }
        public BenefitDetailsAssetType? AssetType { get; set; }
        public BenefitDetailsUseOfAssetType? UseOfAssetType { get; set; }
        public BenefitDetailsClass1AType? Class1AType { get; set; }
        public BenefitDetailsNonClass1AType? NonClass1AType { get; set; }
        public BenefitDetailsPaymentType? PaymentType { get; set; }
        public bool? TradingOrganisation { get; set; }
        public decimal? CashEquivalentFuel { get; set; }
        public decimal? OpeningBalance { get; set; }
        
    }
}
