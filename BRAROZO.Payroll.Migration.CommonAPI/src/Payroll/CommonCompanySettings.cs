/*
 * Holds three settings objects of a company in the common model: its automatic enrolment duties,
 * the amounts it has already recovered or claimed in the tax year, and its EVC settings. Each is a
 * plain holder of values with no logic of its own, apart from the defaults set inline.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    /// <summary>
    /// The company's automatic enrolment duties: its staging and re-enrolment dates, how long new
    /// starters and eligible jobholders are postponed, and the scheme it enrols into.
    /// </summary>
    [Serializable]
    public class CommonAutoEnrolmentSettings : CommonObject
    {
        /// <summary>
        /// These dates are plain DateTime values, so one that is unset holds DateTime.MinValue.
        /// </summary>
        public DateTime StagingDate { get; set; }
        public DateTime ReEnrolmentDate { get; set; }
        public DateTime PreviousReEnrolmentDate { get; set; }
        /// <summary>
        /// Each DeferralPeriod is paired with an int length in the field after it, first for new
        /// starters and then for eligible jobholders.
        /// </summary>
        public DeferralPeriod DeferralPeriodNewStarter { get; set; }
        public int DeferralPeriodNewStarterLength { get; set; }
        public DeferralPeriod DeferralPeriodEligibleJobholder { get; set; }
        public int DeferralPeriodEligibleJobholderLength { get; set; }
        /// <summary>
        /// Created inline so a new settings object has a fund ready to fill.
        /// </summary>
        public CommonPensionFund PensionFund { get; set; } = new CommonPensionFund();
        public bool IncludeNonPensionedEmployeesInSubmission { get; set; }
    }

    /// <summary>
    /// What the company has already claimed and recovered this tax year.
    /// </summary>
    [Serializable]
    public class CommonCompanyOpeningBalances : CommonObject
    {
        /// <summary>
        /// Each statutory payment has a pair of decimal values, the amount recovered and the
        /// compensation, both zero until set.
        /// </summary>
        public decimal SmpRecovered { get; set; }
        public decimal SmpCompensation { get; set; }
        public decimal SppRecovered { get; set; }
        public decimal SppCompensation { get; set; }
        public decimal SapRecovered { get; set; }
        public decimal SapCompensation { get; set; }
        public decimal ShppRecovered { get; set; }
        public decimal ShppCompensation { get; set; }
        public decimal SpbpRecovered { get; set; }
        public decimal SpbpCompensation { get; set; }
        public decimal SncpRecovered { get; set; }
        public decimal SncpCompensation { get; set; }
        public decimal CISDeductionsSuffered { get; set; }
        public decimal ApprenticeshipLevy { get; set; }
        /// <summary>
        /// CommonUtils.GetEmploymentAllowance gives the most an employer can claim in a tax year,
        /// for example 5000 for a year starting in 2023.
        /// </summary>
        public decimal EmploymentAllowance { get; set; }
    }

    [Serializable]
    public class CommonCompanyEVCSettings : CommonObject
    {
        public string EvcId { get; set; }
        /// <summary>
        /// Opted in by default, so a new settings object counts as opted in until a source sets it
        /// otherwise.
        /// </summary>
        public bool OptIn { get; set; } = true;
        /// <summary>
        /// Nullable, so it is null when no change date is set.
        /// </summary>
        public DateTime? LastOptInStatusChanged { get; set; }
    }
}
