/*
 * Holds one employee of a payroll in the common model: personal and employment details, pay, tax,
 * NI and pension settings, and lists of child records such as leave, rates, benefits, loans, car
 * allocations, notes and P11 history. The payroll and company are reached through the parent link
 * and are not written to JSON. Get fetches the employee's own record from the product unless it
 * came with the payroll's list, then loads the child lists one after another.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    /// <summary>
    /// An employee of a payroll with the details, settings and year-to-date values the source holds.
    /// </summary>
    [Serializable]
    public class CommonEmployee : CommonData
    {
        /// <summary>
        /// Creating the nested objects here lets callers fill fields such as Address.Postcode or
        /// BankAccount.AccountNo on a new employee without null checks; Department and
        /// PensionerPayroll are not created and stay null until set.
        /// </summary>
        public CommonEmployee()
        {
            Address = new CommonAddress();
            BankAccount = new CommonBankAccount();
            EmploymentDates = new CommonDateRange();
            EmployeeHolidaySettings = new CommonEmployeeHolidaySettings();
            PensionDetails = new CommonEmployeePensionDetails();
            PensionContributions = new CommonPensionContributions();
            EVCSettings = new CommonEmployeeEVCSettings();
            CISDetails = new CommonEmployeeCISDetails();
            WorkingPattern = new CommonEmployeeWorkingPattern();
            StudentLoan = new CommonEmployeeStudentLoan();
            PostgraduateLoan = new CommonEmployeeStudentLoan();
            Partner = new CommonEmployeePartner();
            // The year-to-date values are handed this employee, unlike the plain settings objects
            // above.
            YearToDateValues = new CommonEmployeeYearToDateValues(this);
            Tags = new List<CommonTag>();
            WarningsToAdd = new List<CommonMessage>();
            // Each child list is built with this employee passed in as its owner; a list put in
            // place later through its setter carries whatever owner it was built with.
            StatutoryLeaves = new CommonDataList<CommonEmployeeStatutoryLeave, CommonEmployee>(this);
            EmployeeNonStatutoryLeaves = new CommonDataList<CommonEmployeeNonStatutoryLeave, CommonEmployee>(this);
            EmployeeRates = new CommonDataList<CommonEmployeeRate, CommonEmployee>(this);
            EmployeeAdjustments = new CommonDataList<CommonEmployeeAdjustment, CommonEmployee>(this);
            Benefits = new CommonDataList<CommonEmployeeBenefit, CommonEmployee>(this);
            Loans = new CommonDataList<CommonEmployeeLoan, CommonEmployee>(this);
            Attachments = new CommonDataList<CommonEmployeeAttachment, CommonEmployee>(this);
            CarAllocations = new CommonDataList<CommonCarAllocation, CommonEmployee>(this);
            EmployeeNotes = new CommonDataList<CommonEmployeeNote, CommonEmployee>(this);
            P11Histories = new CommonDataList<CommonP11History, CommonEmployee>(this);
        }

        #region Parent
        [JsonIgnore]
        public CommonPayroll Payroll => this.GetParent<CommonPayroll>();

        /// <summary>
        /// Null when the employee has no payroll, since the null-conditional stops the lookup
        /// there.
        /// </summary>
        [JsonIgnore]
        public CommonCompany Company => Payroll?.Company;
        #endregion

        #region Personal
        public string Title { get; set; }
        public string Initials { get; set; }
        public string Forename { get; set; }
        public string Middlenames { get; set; }
        public string Surname { get; set; }
        public string PreviousSurname { get; set; }
        /// <summary>
        /// A plain DateTime, so an unset birth date is DateTime.MinValue, as are the other unset
        /// DateTime fields below.
        /// </summary>
        public DateTime BirthDate { get; set; }
        public bool IsMale { get; set; }
        /// <summary>
        /// Starts as Unknown until a source sets a status.
        /// </summary>
        public MaritalStatus MaritalStatus { get; set; } = MaritalStatus.Unknown;
        public string NINo { get; set; }
        public string PassportNo { get; set; }
        public string Email { get; set; }
        public string Telephone { get; set; }
        public string Mobile { get; set; }
        public CommonAddress Address { get; set; }
        public CommonEmployeePartner Partner { get; set; }
        public bool Deceased { get; set; }
        public bool EmailPayslip { get; set; }
        public bool PasswordProtectPayslip { get; set; }
        public string PdfPassword { get; set; }
        #endregion

        #region Employment
        public string EmployeeNo { get; set; }

        /// <summary>
        /// The source's own name for the pay group the employee is paid in.
        /// </summary>
        public string SourceProductPayGroup { get; set; }

        /// <summary>
        /// IsALeaver and IsAPreviousYearLeaver read To from this range, so it must not be set to
        /// null or both throw.
        /// </summary>
        public CommonDateRange EmploymentDates { get; set; }

        /// <summary>
        /// An employee with a leaving date has left.
        /// </summary>
        public bool IsALeaver => EmploymentDates.To.Populated();

        /// <summary>
        /// Left before the tax year that starts in taxYear.
        /// </summary>
        public bool IsAPreviousYearLeaver(int taxYear) => IsALeaver && EmploymentDates.To < taxYear.TaxYearStartDate();

        public string JobTitle { get; set; }
        public CommonDepartment Department { get; set; }
        public List<CommonTag> Tags { get; set; }
        public string WorkplacePostcode { get; set; }
        public string StarterDeclaration { get; set; }
        public bool P45Sent { get; set; }
        public bool OnHold { get; set; }
        public bool Apprentice { get; set; }
        /// <summary>
        /// Created inline rather than in the constructor; both ends start at DateTime.MinValue.
        /// </summary>
        public CommonDateRange ApprenticeshipDates { get; set; } = new CommonDateRange();
        public int DirectorshipPeriod { get; set; }
        public bool PayAnnually { get; set; }
        public decimal WeeklyContractedHours { get; set; }
        public bool IsDirector { get; set; }
        public bool IsAlternativeDirector { get; set; }
        /// <summary>
        /// DirectorStartDate and DirectorEndDate cannot be null, so an unset date is
        /// DateTime.MinValue.
        /// </summary>
        public DateTime DirectorStartDate { get; set; }
        public DateTime DirectorEndDate { get; set; }
        public bool IsVeteran { get; set; }
        public DateTime FirstCivilianEmploymentDate { get; set; }
        public bool OffPayrollWorker { get; set; }
        public bool IrregularPayment { get; set; }
        public bool RTIPaymentnonIndividual { get; set; }
        public bool PayAfterLeaving { get; set; }
        public bool IsWorkingInFreeport { get; set; }
        public bool IsWorkingInInvestmentZone { get; set; }
        public bool Seconded { get; set; }
        public OverseasSecondmentStatus OverseasSecondmentStatus { get; set; }
        public bool EEACitizen { get; set; }
        public bool EPM6Scheme { get; set; }
        /// <summary>
        /// Defaults to MoreThan30 when a source does not set it.
        /// </summary>
        public HoursNormallyWorked HoursNormallyWorked { get; set; } = HoursNormallyWorked.MoreThan30;
        public CommonEmployeeCISDetails CISDetails { get; set; }
        public CommonEmployeeEVCSettings EVCSettings { get; set; }
        public CommonEmployeeHolidaySettings EmployeeHolidaySettings { get; set; }
        public CommonEmployeeWorkingPattern WorkingPattern { get; set; }
        #endregion

        #region Pay
        /// <summary>
        /// Defaults to Monthly when a source does not set it.
        /// </summary>
        public PayBasis PayBasis { get; set; } = PayBasis.Monthly;
        public PaymentMethod PaymentMethod { get; set; }
        public CommonBankAccount BankAccount { get; set; }
        public decimal PeriodSalary { get; set; }
        public string DefaultHoursPayCode { get; set; }
        public decimal DefaultHourlyAmount { get; set; }
        public decimal DefaultHoursWorkedInPeriod { get; set; }
        public bool DefaultHoursWorkedInPeriodAdjusted { get; set; }
        public bool AutoAdjustForLeave { get; set; }
        public bool WithholdTaxRefundIfPayIsZero { get; set; }
        #endregion

        #region Tax and NI
        public string TaxCode { get; set; }
        public bool IsWeek1Month1 { get; set; }
        /// <summary>
        /// Starts at CommonUtils.DefaultNILetter; CommonUtils also has IsNoNISufferedLetter and
        /// IsApprenticeNILetter, which compare a letter ignoring case and surrounding spaces.
        /// </summary>
        public string NILetter { get; set; } = CommonUtils.DefaultNILetter;
        public bool ErsNINotPayable { get; set; }
        public bool ForeignTaxCredit { get; set; }
        public CommonEmployeeStudentLoan StudentLoan { get; set; }
        /// <summary>
        /// The postgraduate loan uses the same type as the student loan and gets its own object in
        /// the constructor.
        /// </summary>
        public CommonEmployeeStudentLoan PostgraduateLoan { get; set; }
        public decimal PreviousEmploymentGrossTaxable { get; set; }
        public decimal PreviousEmploymentTaxPaid { get; set; }
        public CommonEmployeeYearToDateValues YearToDateValues { get; set; }
        #endregion

        #region Pension
        public CommonEmployeePensionDetails PensionDetails { get; set; }
        public CommonPensionContributions PensionContributions { get; set; }
        /// <summary>
        /// Not created by the constructor, so it is null on a new employee until a source sets it.
        /// </summary>
        public CommonEmployeePensionerPayroll PensionerPayroll { get; set; }
        #endregion

        public List<CommonMessage> WarningsToAdd { get; set; }

        #region Children
        public CommonDataList<CommonEmployeeStatutoryLeave, CommonEmployee> StatutoryLeaves { get; set; }
        public CommonDataList<CommonEmployeeNonStatutoryLeave, CommonEmployee> EmployeeNonStatutoryLeaves { get; set; }
        public CommonDataList<CommonEmployeeRate, CommonEmployee> EmployeeRates { get; set; }
        public CommonDataList<CommonEmployeeAdjustment, CommonEmployee> EmployeeAdjustments { get; set; }
        public CommonDataList<CommonEmployeeBenefit, CommonEmployee> Benefits { get; set; }
        public CommonDataList<CommonEmployeeLoan, CommonEmployee> Loans { get; set; }
        public CommonDataList<CommonEmployeeAttachment, CommonEmployee> Attachments { get; set; }
        public CommonDataList<CommonCarAllocation, CommonEmployee> CarAllocations { get; set; }
        public CommonDataList<CommonEmployeeNote, CommonEmployee> EmployeeNotes { get; set; }
        public CommonDataList<CommonP11History, CommonEmployee> P11Histories { get; set; }
        #endregion

        /// <summary>
        /// With recursive set the employee's own details came with the payroll's list, and only its
        /// children are fetched; a failed list skips every list after it.
        /// </summary>
        public override bool Get(IProductAPI productAPI, bool getChildren = true, bool recursive = false)
        {
            // With recursive true the own-record fetch is skipped and success starts true;
            // otherwise base.Get runs with getChildren and recursive both false, leaving the child
            // lists to the block below.
            bool success = recursive || base.Get(productAPI, false, false);

            // With getChildren false the result is that of the own-record fetch alone, or true
            // when recursive was set.
            if (success && getChildren)
            {
                // Each list is called with recursive true, the flag this method reads as own
                // details already loaded, and with getChildren passed on; StatutoryLeaves is asked
                // first and P11Histories last.
                success = StatutoryLeaves.Get(productAPI, getChildren, true)
                          && EmployeeNonStatutoryLeaves.Get(productAPI, getChildren, true)
                          && EmployeeRates.Get(productAPI, getChildren, true)
                          && EmployeeAdjustments.Get(productAPI, getChildren, true)
                          && Benefits.Get(productAPI, getChildren, true)
                          && Loans.Get(productAPI, getChildren, true)
                          && Attachments.Get(productAPI, getChildren, true)
                          && CarAllocations.Get(productAPI, getChildren, true)
                          && EmployeeNotes.Get(productAPI, getChildren, true)
                          && P11Histories.Get(productAPI, getChildren, true);
            }

            return success;
        }
    }
}
