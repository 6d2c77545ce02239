/*
 * Models an occupational sick pay policy as a tree in which a policy owns service bands and each
 * band owns entitlement bands. Each owning class creates its child list in its constructor with
 * itself as owner. Get loads the record through the base class. If that worked and children are
 * wanted, it then loads each child list with recursive set and reports a progress step to the
 * company. Service bands reach the company through their parent policy, so the tree must be
 * attached to a company before Get runs.
 */
using System;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    public class CommonOccupationalPolicy : CommonData, IDisposable
    {
        #region Non Instance Props

        public OccupationalPolicyType Type { get; set; }
        public OccupationalPolicyEntitlement Entitlement { get; set; }

        /// <summary>
        ///     This is relating to whether it is worked out who is sick and then calculated to the end of the sickness,
        ///     or if it is calculated for every empoloyee from the start of the calculation year and is just calculated for
        ///     that year rather than their sickness spell.
        /// </summary>
        public OccupationalPolicySicknessYear SicknessYear { get; set; }

        public CalendarMonth? PolicyStartMonth { get; set; }

        #endregion

        #region Synced Instance Props

        public CommonDataList<CommonServiceBand, CommonOccupationalPolicy> ServiceBands { get; set; }

        #endregion

        #region Unsynced Instance Props

        public CommonCompany Company => this.GetParent<CommonCompany>();
        public OccupationalPolicyPayCalculatedOn? PayCalculatedOn { get; set; }
        public int? PayCodeSetUniqueId { get; set; }
        public bool? UseAggregatedServiceDate { get; set; }

        #endregion

        public CommonOccupationalPolicy()
        {
            ServiceBands = new CommonDataList<CommonServiceBand, CommonOccupationalPolicy>(this);
        }

        /// <summary>
        /// When recursive is true the short-circuit skips the base load and got starts true.
        /// Otherwise the base load runs without children. Progress is reported whether or not
        /// loading succeeded.
        /// </summary>
        public override bool Get(IProductAPI productAPI, bool getChildren = true, bool recursive = false)
        {
            var dtBase = DateTime.Now;
            var got = recursive || base.Get(productAPI, false, false);
            "Getting Occupational Policies".DoTrace(dtBase);
            Getter(productAPI, ServiceBands, ref got, getChildren);
            var strProgressStep = "Loading Occupational Policies";
            Company.StartReportProgress(new EventArguments.MigrationProgressArgs
            {
                ProgTask = ProgressTask.ProgressStep,
                StepName = strProgressStep
            });
            return got;
        }

        /// <summary>
        /// Loads a child list only when everything so far succeeded and children are wanted,
        /// and-ing its result into got. A false got skips the load, but the trace still runs.
        /// </summary>
        private void Getter<T>(IProductAPI productAPI,
            CommonDataList<T, CommonOccupationalPolicy> commonData, ref bool got, bool getChildren)
            where T : CommonData, new()
        {
            var dtBase = DateTime.Now;
            if (got && getChildren)
                got &= commonData.Get(productAPI, getChildren, true);
            ("Getting Occupational Policy [" + Code + "] " + typeof(T).Name).DoTrace(dtBase);
        }
    }

    public class CommonServiceBand : CommonData, IDisposable
    {
        public int From { get; set; }
        public int To { get; set; }

        public CommonDataList<CommonEntitlementBand, CommonServiceBand> EntitlementBands { get; set; }

        public CommonOccupationalPolicy OccupationalPolicy => this.GetParent<CommonOccupationalPolicy>();

        public CommonServiceBand()
        {
            EntitlementBands = new CommonDataList<CommonEntitlementBand, CommonServiceBand>(this);
        }

        /// <summary>
        /// Follows the same flow as the policy's Get, but it loads entitlement bands and reports
        /// progress through the parent policy's company.
        /// </summary>
        public override bool Get(IProductAPI productAPI, bool getChildren = true, bool recursive = false)
        {
            var dtBase = DateTime.Now;
            var got = recursive || base.Get(productAPI, false, false);
            "Getting Occupational Policies".DoTrace(dtBase);
            Getter(productAPI, EntitlementBands, ref got, getChildren);
            var strProgressStep = "Loading Pay Spines";
            OccupationalPolicy.Company.StartReportProgress(new EventArguments.MigrationProgressArgs
            {
                ProgTask = ProgressTask.ProgressStep,
                StepName = strProgressStep
            });
            return got;
        }

        private void Getter<T>(IProductAPI productAPI,
            CommonDataList<T, CommonServiceBand> commonData, ref bool got, bool getChildren)
            where T : CommonData, new()
        {
            var dtBase = DateTime.Now;
            if (got && getChildren)
                got &= commonData.Get(productAPI, getChildren, true);
            ("Getting Occupational Policy [" + Code + "] " + typeof(T).Name).DoTrace(dtBase);
        }
    }

    /// <summary>
    /// One entitlement step within a service band: the percent of pay for a period, whether SSP is
    /// paid on top, and an Order value.
    /// </summary>
    public class CommonEntitlementBand : CommonData, IDisposable
    {
        public decimal PercentOfPay { get; set; }
        public int Period { get; set; }
        public bool PaySspInAddition { get; set; }
        public int Order { get; set; }
    }
}
