using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    /// <summary>
    /// Pension and auto-enrolment state for one employee. Unset DateTime fields stay at
    /// DateTime.MinValue, and the rules below treat any date on or before 1 Jan 1900 as "not set".
    /// </summary>
    public class CommonEmployeePensionDetails
    {
        public int PensionFundNo { get; set; }
        /// <summary>
        /// -1 marks that there was no previous fund, since zero could be a real fund number.
        /// </summary>
        public int PerviousPensionFundNo { get; set; } = -1;
        public string PensionFundCode { get; set; }
        public bool IsInAPension { get; set; }
        public AEWorkerStatus AutoEnrolmentStatus { get; set; }

        public string OptOutReferenceNo { get; set; }
        public DateTime PensionEffectiveDate { get; set; }
        public DateTime AutoEnrolmentDate { get; set; }
        public DateTime OptInDate { get; set; }
        public DateTime JoinDate { get; set; }
        public DateTime DeferralDate { get; set; }
        public DateTime OptOutDate { get; set; }
        public DateTime CeaseContributionsDate { get; set; }


        public DateTime ContractualPensionDate { get; set; }
        public bool MemberOfQualifyingScheme { get; set; }


        public string WorkerGroupName { get; set; }
        /// <summary>
        /// Only useful for CY onwards 
        /// </summary>
        public DateTime? AssessmentDate { get; set; }
        public bool WorksOutsideUK { get; set; }
        /// <summary>
        /// If this is true, then the employee does not have to be enrolled into an AE Pension and the settings and values can be hidden in the UI
        /// <para/>See https://www.legislation.gov.uk/uksi/2012/2483/regulation/4.
        /// <para/>Use <see cref="AeExclusionCode"/> for explanation
        /// </summary>
        public bool EmployeeIsExempt { get; set; }
        public AeExclusionCode? AeExclusionCode { get; set; }
        public string MemberNumber { get; set; }
        public TeachersPensionEmploymentType TeachersPensionEmploymentType { get; set; }
        public int? TeachersPensionFullTimeSalary { get; set; }
        public int? TeachersPensionPartTimeSalaryPaid { get; set; }
        public string McrRoleId1 { get; set; }
        public string McrRoleId2 { get; set; }
        public string TeachersPensionAdminNiNumber { get; set; }

        /// <summary>
        /// An opt-out only counts if it is a real date and falls on or after the join, opt-in and
        /// auto-enrolment dates. For example, opting out on 1 May after joining on 1 April counts,
        /// but opting out on 1 March does not.
        /// </summary>
        public bool HasOptedOut => OptOutDate > new DateTime(1900, 1, 1) && OptOutDate >= JoinDate
                                   && OptOutDate >= OptInDate && OptOutDate >= AutoEnrolmentDate;

        /// <summary>
        /// Uses the same rule as HasOptedOut. Ceasing contributions only counts if it is dated
        /// after 1900 and on or after every enrolment date.
        /// </summary>
        public bool HasCeasedContributions => CeaseContributionsDate > new DateTime(1900, 1, 1) && CeaseContributionsDate >= JoinDate
                                                      && CeaseContributionsDate >= OptInDate && CeaseContributionsDate >= AutoEnrolmentDate;

        /// <summary>
        /// True when at least one of the join, opt-in, contractual pension or auto-enrolment dates
        /// is set (after 1900).
        /// </summary>
        public bool EmployeeHasBeenInAEPension => JoinDate.Date > new DateTime(1900, 1, 1) 
                                                  || OptInDate.Date > new DateTime(1900, 1, 1) || ContractualPensionDate.Date > new DateTime(1900, 1, 1)
                                                  || AutoEnrolmentDate.Date > new DateTime(1900, 1, 1);

        public bool EmployeeHasLeftAEPension => HasCeasedContributions || HasOptedOut;
        /// <summary>
        /// True when the employee has been enrolled and has not since left.
        /// </summary>
        public bool EmployeeIsInAEPension => EmployeeHasBeenInAEPension && !(EmployeeHasLeftAEPension);
        
    }
}
