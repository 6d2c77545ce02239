/*
 * Copies one employee row from an OleDb data reader into the common employee model, plus a bank
 * account built from the same row. Each helper reads named columns through the Read<T> extension
 * and writes them onto CommonEmployee or one of its child objects. The entry points are
 * PopulateEmployeeBasicDetails, PopulateEmployeeEmploymentDetails, PopulateEmployeePayOptions,
 * PopulateEmployeeHolidaySetup and EmployeeBankAccount, and all of them read from the reader's
 * current row. Call order matters: PopulateEmployeeNIDetails overwrites NILetter without any
 * condition. A no-NI letter forced by the pension step therefore survives only if basic details
 * are populated before employment details.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.Products.EldaFen.Extensions;
using System;
using System.Linq;

namespace BRAROZO.Payroll.Migration.Products.EldaFen.Services
{
  public partial class SourceService
  {
    /// <summary>
    /// Builds a new account from the bank columns of the current row. Bank is the first entry in
    /// banks whose SortCode equals the row's BankSortCode. If no bank matches, Bank is left at its
    /// default value.
    /// </summary>
    private CommonBankAccount EmployeeBankAccount(CommonDataList<CommonBank, CommonCompany> banks,
      System.Data.OleDb.OleDbDataReader dataReader)
    {
      return new CommonBankAccount
      {
        AccountName = dataReader.Read<string>("BankAccountName"),
        AccountNo = dataReader.Read<string>("BankAccountNo"),
        BuildingSocietyRollNumber = dataReader.Read<string>("BankReference"),
        Reference1 = dataReader.Read<string>("BankSpare1"),
        Reference2 = dataReader.Read<string>("BankSpare2"),
        Bank = banks.FirstOrDefault(b => b.SortCode == dataReader.Read<string>("BankSortCode"))
      };
    }

    /// <summary>
    /// Updates the employee in place in five steps. The working pattern step writes into the
    /// existing commonEmployee.WorkingPattern object, so that object must already exist.
    /// </summary>
    private void PopulateEmployeeEmploymentDetails(CommonCompany commonCompany, CommonEmployee commonEmployee,
      System.Data.OleDb.OleDbDataReader dataReader)
    {
      PopulateEmployeeThisEmployment(commonCompany, commonEmployee, dataReader);
      PopulateEmployeeForeignDetails(commonEmployee, dataReader);
      PopulateEmployeeWorkingPattern(commonEmployee.WorkingPattern, dataReader);
      PopulateEmployeeStarterDeclaration(commonEmployee, dataReader);
      PopulateEmployeeDirectorship(commonEmployee, dataReader);
    }

    /// <summary>
    /// IsAlternativeDirector is taken from the DirNormalNI column. DirectorStartDate is set only
    /// when CurrentDirector is true; for non-directors it keeps whatever value it had.
    /// </summary>
    private void PopulateEmployeeDirectorship(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
    {
      commonEmployee.IsDirector = dataReader.Read<bool>("CurrentDirector");
      commonEmployee.IsAlternativeDirector = dataReader.Read<bool>("DirNormalNI");
      if (commonEmployee.IsDirector)
      {
        int startPeriod = dataReader.Read<int>("DirectorSince");
        // A DirectorSince value of 0, for example, counts as doubtful, so the start date falls
        // back to 6 April of commonEmployee.Company.Year.
        if (IsDoubtfulStartPeriod(startPeriod))
        {
          commonEmployee.DirectorStartDate = new DateTime(commonEmployee.Company.Year, 4, 6);
        }
        else
        {
          commonEmployee.DirectorStartDate = TaxWeekStartDateFromPeriod(startPeriod);
        }
      }
    }

    /// <summary>
    /// The boundary is strict: 999 is doubtful and 1000 is not.
    /// </summary>
    private bool IsDoubtfulStartPeriod(int startPeriod)
    {
      return startPeriod < 1000;
    }

    private void PopulateEmployeeThisEmployment(CommonCompany commonCompany, CommonEmployee commonEmployee,
      System.Data.OleDb.OleDbDataReader dataReader)
    {
      commonEmployee.JobTitle = dataReader.Read<string>("P45JobTitle");
      commonEmployee.OnHold = dataReader.Read<bool>("IsOnHold");
      PopulateEmployeeDepartment(commonCompany, commonEmployee, dataReader);
      PopulateEmployeePensionPayrollDetails(commonEmployee, dataReader);
      // The workplace postcode is read only when DatabaseYearVersion is greater than 2024. A value
      // of 2024 skips it and 2025 reads it; when skipped, WorkplacePostcode is left untouched.
      if (commonCompany.DatabaseYearVersion > 2024)
      {
        commonEmployee.WorkplacePostcode = dataReader.Read<string>("WorkplacePostcode");
      }
    }

    private void PopulateEmployeeDepartment(CommonCompany commonCompany, CommonEmployee commonEmployee,
      System.Data.OleDb.OleDbDataReader dataReader)
    {
      int departmentID = dataReader.Read<int>("DepartmentNo");
      // If no department has this Id, Department is set to the default value, which replaces any
      // earlier assignment.
      commonEmployee.Department = commonCompany.Departments.FirstOrDefault((CommonDepartment x) => x.Id == departmentID);
    }

    private void PopulateEmployeePensionPayrollDetails(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
    {
      bool isBereaved = dataReader.Read<bool>("P46PenRecentlyBereaved");
      decimal amount = dataReader.Read<decimal>("P46PenAnnualPension");
      bool isInReceiptOfPension = dataReader.Read<bool>("P46PenReceivingPension");
      // Any one of the three indicators is enough. If all are false or zero, PensionerPayroll is
      // neither created nor cleared, so an existing object keeps its old values.
      if (isBereaved || amount > decimal.Zero || isInReceiptOfPension)
      {
        if (commonEmployee.PensionerPayroll == null)
        {
          commonEmployee.PensionerPayroll = new CommonEmployeePensionerPayroll();
        }
        commonEmployee.PensionerPayroll.Bereaved = isBereaved;
        commonEmployee.PensionerPayroll.Amount = amount;
        commonEmployee.PensionerPayroll.InReceiptOfPension = isInReceiptOfPension;
        if (isInReceiptOfPension)
        {
          // Receiving a pension forces the NI letter. Being bereaved or having an amount alone
          // does not.
          ForceChangeNILetterToNoNI(commonEmployee);
        }
      }
    }

    /// <summary>
    /// If the current letter is already a no-NI letter, neither the letter nor
    /// ForcedNILetterChangeToX is changed. The flag is set only when this method actually replaces
    /// the letter.
    /// </summary>
    private void ForceChangeNILetterToNoNI(CommonEmployee commonEmployee)
    {
      if (!CommonUtils.IsNoNISufferedLetter(commonEmployee.NILetter))
      {
        commonEmployee.NILetter = CommonUtils.NoNISufferedLetter;
        commonEmployee.PensionerPayroll.ForcedNILetterChangeToX = true;
      }
    }

    private void PopulateEmployeeForeignDetails(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
    {
      commonEmployee.OverseasSecondmentStatus = OverseasStatusFromBusiness(dataReader.Read<string>("P46ExPatSection"));
      commonEmployee.EEACitizen = dataReader.Read<bool>("EEACitizen");
      commonEmployee.EPM6Scheme = dataReader.Read<bool>("EPM6ModScheme");
      // Seconded is worked out from the same three columns read just above. See
      // IsEmployeeSeconded.
      commonEmployee.Seconded = IsEmployeeSeconded(dataReader);
    }

    private void PopulateEmployeeStarterDeclaration(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
    {
      commonEmployee.StarterDeclaration = StarterDeclarationFromEmployee(dataReader.Read<string>("P46Section"));
    }

    private void PopulateEmployeeWorkingPattern(CommonEmployeeWorkingPattern workingPattern, System.Data.OleDb.OleDbDataReader dataReader)
    {
      // BusinessWorkingDays interprets the SSPQualifyingPattern string, and the seven day values
      // are copied one by one into the existing pattern object.
      BusinessWorkingDays workingDays = new BusinessWorkingDays(dataReader.Read<string>("SSPQualifyingPattern"));
      workingPattern.Monday = workingDays.Monday;
      workingPattern.Tuesday = workingDays.Tuesday;
      workingPattern.Wednesday = workingDays.Wednesday;
      workingPattern.Thursday = workingDays.Thursday;
      workingPattern.Friday = workingDays.Friday;
      workingPattern.Saturday = workingDays.Saturday;
      workingPattern.Sunday = workingDays.Sunday;
    }

    /// <summary>
    /// Steps run in this order. The NI step sets NILetter, and later NI-derived flags in that step
    /// depend on it.
    /// </summary>
    private void PopulateEmployeeBasicDetails(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
    {
      PopulateEmployeeName(commonEmployee, dataReader);
      PopulateEmployeeAddress(commonEmployee.Address, dataReader);
      PopulateEmployeeOtherContactDetails(commonEmployee, dataReader);
      PopulateEmployeeOtherPersonalDetails(commonEmployee, dataReader);
      PopulateEmployeeTaxNIDetails(commonEmployee, dataReader);
      PopulateEmployeeEmploymentDates(commonEmployee.EmploymentDates, dataReader);
    }

    private void PopulateEmployeePayOptions(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
    {
      commonEmployee.PeriodSalary = dataReader.Read<decimal>("CurrentSalary");
      commonEmployee.OffPayrollWorker = dataReader.Read<bool>("OffPayrollWorker");
      // The student loan is enabled only when SLPlan is greater than 0, and PlanType stores that
      // raw number. A value of 0 or less leaves StudentLoan as it was rather than disabling it.
      if (dataReader.Read<int>("SLPlan") > 0)
      {
        commonEmployee.StudentLoan.Enabled = true;
        commonEmployee.StudentLoan.PlanType = dataReader.Read<int>("SLPlan");
      }
      commonEmployee.PostgraduateLoan.Enabled = dataReader.Read<bool>("HasPGL");
      commonEmployee.PaymentMethod = dataReader.Read<int>("CurrentPayMethod").ToCommomPaymentMethod();
      commonEmployee.HoursNormallyWorked = dataReader.Read<decimal>("WeeklyContractedHours").ToHoursNormallyWorked();
      commonEmployee.IrregularPayment = dataReader.Read<bool>("IrregularPayments");
    }

    private void PopulateEmployeeName(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
    {
      commonEmployee.Title = dataReader.Read<string>("Title");
      commonEmployee.Forename = dataReader.Read<string>("Forename1");
      commonEmployee.Middlenames = dataReader.Read<string>("Forename2");
      commonEmployee.Surname = dataReader.Read<string>("Surname");
    }

    private void PopulateEmployeeAddress(CommonAddress commonAddress, System.Data.OleDb.OleDbDataReader dataReader)
    {
      commonAddress.Line1 = dataReader.Read<string>("Address1");
      commonAddress.Line2 = dataReader.Read<string>("Address2");
      commonAddress.Line3 = dataReader.Read<string>("Address3");
      commonAddress.Line4 = dataReader.Read<string>("Address4");
      // The source has five address columns, but the fifth holds the postcode. Line5 is therefore
      // always blanked.
      commonAddress.Line5 = "";
      commonAddress.Postcode = dataReader.Read<string>("Address5");
      commonAddress.Country = dataReader.Read<string>("Country");
    }

    private void PopulateEmployeeOtherContactDetails(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
    {
      commonEmployee.Email = dataReader.Read<string>("EmailAddress");
      // Emailing payslips and password protection are both switched on exactly when an email
      // address is populated, and both are switched off when it is not.
      commonEmployee.EmailPayslip = commonEmployee.Email.Populated();
      commonEmployee.PasswordProtectPayslip = commonEmployee.Email.Populated();
      commonEmployee.Telephone = dataReader.Read<string>("PhoneNo");
      commonEmployee.Mobile = dataReader.Read<string>("MobileNo");
    }

    private void PopulateEmployeeTaxNIDetails(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
    {
      PopulateEmployeeTaxDetails(commonEmployee, dataReader);
      PopulateEmployeeNIDetails(commonEmployee, dataReader);
    }

    private void PopulateEmployeeTaxDetails(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
    {
      commonEmployee.TaxCode = dataReader.Read<string>("CurrentTaxCode");
      commonEmployee.IsWeek1Month1 = dataReader.Read<bool>("Week1");
    }

    private void PopulateEmployeeNIDetails(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
    {
      commonEmployee.NINo = dataReader.Read<string>("NINo");
      // If the source rate is a letter for which no employer NI is suffered, the default letter is
      // stored and ErsNINotPayable becomes true. Otherwise the rate is copied unchanged.
      // Apprentice is judged on the stored letter, so it follows the default letter in the
      // replaced case.
      commonEmployee.NILetter = CommonUtils.IsNoERsNISufferedLetter(dataReader.Read<string>("CurrentNIRate")) ? CommonUtils.DefaultNILetter : dataReader.Read<string>("CurrentNIRate");
      commonEmployee.Apprentice = CommonUtils.IsApprenticeNILetter(commonEmployee.NILetter);
      commonEmployee.ErsNINotPayable = CommonUtils.IsNoERsNISufferedLetter(dataReader.Read<string>("CurrentNIRate"));
      // The year checks add up. A 2024 company gets both the 2022 and the 2024 fields, while a
      // 2021 company gets neither and keeps its existing values.
      if (commonEmployee.Payroll.Company.Year >= 2022)
      {
        PopulateEmployeeNIDetailsFor2022Onwards(commonEmployee, dataReader);
      }
      if (commonEmployee.Payroll.Company.Year >= 2024)
      {
        PopulateEmployeeNIDetailsFor2024Onwards(commonEmployee, dataReader);
      }
    }

    private void PopulateEmployeeNIDetailsFor2022Onwards(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
    {
      commonEmployee.FirstCivilianEmploymentDate = dataReader.Read<DateTime>("FirstCivilianEmploymentDate");
      // IsVeteran depends on the NILetter that PopulateEmployeeNIDetails has just set, so this
      // must run after it.
      commonEmployee.IsVeteran = CommonUtils.IsVeteranNILetter(commonEmployee.NILetter);
      commonEmployee.IsWorkingInFreeport = dataReader.Read<bool>("WorkingInFreeport");
    }

    private void PopulateEmployeeNIDetailsFor2024Onwards(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
    {
      commonEmployee.IsWorkingInInvestmentZone = dataReader.Read<bool>("WorkingInInvestmentZone");
    }

    private void PopulateEmployeeOtherPersonalDetails(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
    {
      // Only EmploymentStatus 6 marks the employee as deceased. Every other value gives false.
      commonEmployee.Deceased = dataReader.Read<int>("EmploymentStatus") == 6;
      commonEmployee.BirthDate = dataReader.Read<DateTime>("DOB");
      commonEmployee.IsMale = dataReader.Read<bool>("Male");
      commonEmployee.MaritalStatus = MaritalStatusFromEmployee(dataReader.Read<string>("MaritalStatus"));
      commonEmployee.PassportNo = dataReader.Read<string>("PassportNo");
    }

    private void PopulateEmployeeHolidaySetup(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
    {
      // A non-zero HOLIDAYALLOWANCE takes both allowance and remaining days from the row;
      // allowance 25 and HolidayLeft 10 give 25 and 10. A zero allowance sets both to the company
      // default and ignores HolidayLeft.
      commonEmployee.EmployeeHolidaySettings = new CommonEmployeeHolidaySettings
      {
        HolidayAllowance = dataReader.Read<decimal>("HOLIDAYALLOWANCE") != decimal.Zero ? dataReader.Read<decimal>("HOLIDAYALLOWANCE") : commonEmployee.Payroll.Company.DefaultHolidayAllowance,
        HolidayLeft = dataReader.Read<decimal>("HOLIDAYALLOWANCE") != decimal.Zero ? dataReader.Read<decimal>("HolidayLeft") : commonEmployee.Payroll.Company.DefaultHolidayAllowance,
        HolidayPeriod = dataReader.Read<string>("HolidayPeriod").ToCommonHolidayPeriodType(),
        HolidayDaysRepresentedByDiaryEntry = dataReader.Read<decimal>("HolidayDiaryValue")
      };
    }

    /// <summary>
    /// Both dates are copied as read and are not checked for order.
    /// </summary>
    private void PopulateEmployeeEmploymentDates(CommonDateRange dateRange, System.Data.OleDb.OleDbDataReader dataReader)
    {
      dateRange.From = dataReader.Read<DateTime>("StartDate");
      dateRange.To = dataReader.Read<DateTime>("FinishDate");
    }

    /// <summary>
    /// Matching is exact and case-sensitive. P, U and O map to Unknown, and so does any other
    /// value, including null, which matches no case.
    /// </summary>
    private MaritalStatus MaritalStatusFromEmployee(string maritalStatus)
    {
      switch (maritalStatus)
      {
        case "S":
          return MaritalStatus.Single;
        case "M":
          return MaritalStatus.Married;
        case "D":
          return MaritalStatus.Divorced;
        case "W":
          return MaritalStatus.Widowed;
        case "P":
          return MaritalStatus.Unknown;
        case "U":
          return MaritalStatus.Unknown;
        case "O":
          return MaritalStatus.Unknown;
      }
      return MaritalStatus.Unknown;
    }

    /// <summary>
    /// A, B and C pass through unchanged. N, any other value and null all become the text
    /// "Unknown".
    /// </summary>
    private string StarterDeclarationFromEmployee(string businessStarterDeclaration)
    {
      switch (businessStarterDeclaration)
      {
        case "A":
          return "A";
        case "B":
          return "B";
        case "C":
          return "C";
        case "N":
          return "Unknown";
      }
      return "Unknown";
    }

    /// <summary>
    /// A blank or unrecognised code returns MoreThan183Days, the same result as "A". Only the
    /// Seconded flag tells a real "A" apart from no data.
    /// </summary>
    private OverseasSecondmentStatus OverseasStatusFromBusiness(string businessExpat)
    {
      switch (businessExpat)
      {
        case "A":
          return CommonAPI.OverseasSecondmentStatus.MoreThan183Days;
        case "B":
          return CommonAPI.OverseasSecondmentStatus.LessThan183Days;
        case "C":
          return CommonAPI.OverseasSecondmentStatus.BothInAndOutOfUK;
      }
      return CommonAPI.OverseasSecondmentStatus.MoreThan183Days;
    }

    /// <summary>
    /// True when P46ExPatSection is not blank or when either the EEACitizen or EPM6ModScheme flag
    /// is set. Any one of the three is enough.
    /// </summary>
    private bool IsEmployeeSeconded(System.Data.OleDb.OleDbDataReader dataReader)
    {
      return !dataReader.Read<string>("P46ExPatSection").IsBlank() ||
        dataReader.Read<bool>("EEACitizen") ||
        dataReader.Read<bool>("EPM6ModScheme");
    }

    /// <summary>
    /// Splits the full payroll period number into a tax year and a period number with the integer
    /// extensions. It then passes both to DateExtensions.TaxWeekStartDate to get the date.
    /// </summary>
    private DateTime TaxWeekStartDateFromPeriod(int period)
    {
      int year = period.TaxYearFromFullPayrollPeriodNumber();
      int periodNo = period.PeriodNumberFromFullPayrollPeriodNumber();
      return DateExtensions.TaxWeekStartDate(year, periodNo);
    }

  }
}
