/*
 * Describes a pay spine with its rounding and divisor settings and two child lists, spinal points
 * and grades, which the constructor creates with the spine as owner. Get loads the spine through
 * the base class, then the spinal points, then the grades, and reports a progress step to the
 * parent company.
 */
using System;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using Newtonsoft.Json;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    [Serializable]
    public class CommonPaySpine : CommonData, IDisposable
    {
        public CommonPaySpine()
        {
            SpinalPoints = new CommonDataList<CommonSpinalPoint, CommonPaySpine>(this);
            PaySpineGrades = new CommonDataList<CommonPaySpineGrade, CommonPaySpine>(this);
        }

        public decimal? FullTimeHours { get; set; }
        public decimal? FullTimeWeeks { get; set; }
        public string SalaryFormula { get; set; }
        public decimal? HourlyDivisor { get; set; }
        public int? HourlyDecimals { get; set; }
        public decimal? DailyDivisor { get; set; }
        public int? DailyDecimals { get; set; }
        public int? AnnualDecimals { get; set; }
        public AnnualRoundingRule? AnnualRoundingRule { get; set; }
        public IncrementRule? IncrementRule { get; set; }
        public bool? RequiresLondonAllowance { get; set; }
        public DateTime? GradeEffectiveDate { get; set; }
        public DateTime? PointEffectiveDate { get; set; }
        /// <summary>
        /// Read from the parent chain. Get uses it, so the spine must belong to a company.
        /// </summary>
        public CommonCompany Company => this.GetParent<CommonCompany>();
        public CommonDataList<CommonPaySpineGrade, CommonPaySpine> PaySpineGrades { get; set; }
        public CommonDataList<CommonSpinalPoint, CommonPaySpine> SpinalPoints { get; set; }

        /// <summary>
        /// Order matters here, because grades load only if spinal points loaded. Example: recursive
        /// is false, the base load returns true and spinal points return false, so got becomes
        /// false, grades are skipped and Get returns false, though progress is still reported.
        /// </summary>
        public override bool Get(IProductAPI productAPI, bool getChildren = true, bool recursive = false)
        {
            var dtBase = DateTime.Now;
            var got = recursive || base.Get(productAPI, false, false);
            "Getting Pay Spines".DoTrace(dtBase);
            Getter(productAPI, SpinalPoints, ref got, getChildren);
            Getter(productAPI, PaySpineGrades, ref got, getChildren);
            var strProgressStep = "Loading Pay Spines";
            Company.StartReportProgress(new EventArguments.MigrationProgressArgs
            {
                ProgTask = ProgressTask.ProgressStep,
                StepName = strProgressStep
            });
            return got;
        }

        /// <summary>
        /// Each call writes a trace naming the child type, even when the load is skipped.
        /// </summary>
        private void Getter<T>(IProductAPI productAPI,
            CommonDataList<T, CommonPaySpine> commonData,
            ref bool got, bool getChildren)
            where T : CommonData, new()
        {
            var dtBase = DateTime.Now;
            if (got && getChildren)
            {
                got &= commonData.Get(productAPI, getChildren, true);
            }

            ("Getting Pay Spine [" + Code + "] " + typeof(T).Name).DoTrace(dtBase);
        }
    }
}
