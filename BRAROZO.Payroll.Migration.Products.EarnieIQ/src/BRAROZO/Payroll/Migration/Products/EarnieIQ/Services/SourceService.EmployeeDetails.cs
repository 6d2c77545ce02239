/*
 * Copies the columns of the SqlDataReader's current row into the common payroll model for one
 * employee: year-to-date totals, bank account, employment and NI details, pensioner payroll,
 * working pattern, personal details, EVC settings, pay options and tax settings. Each method reads
 * named columns through the Read<T> extension and writes onto objects the caller passes in, so the
 * reader must already sit on a row holding those columns. Order matters for the NI letter:
 * employment details set it from the row, and pension handling may then overwrite it with the
 * no-NI letter. If pension details ran first, the later PopulateNILetter call would replace that
 * forced letter.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.Products.EarnieIQ.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using System;
using System.Data.SqlClient;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;

namespace BRAROZO.Payroll.Migration.Products.EarnieIQ.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Source column names don't always match the target properties, e.g. ASPP feeds ShPP,
        /// StudentLoanUndergrad feeds StudentLoan and GrossTaxable feeds TaxableGross.
        /// </summary>
        private void PopulateEmployeeYearToDates(CommonEmployeeYearToDateValues YearToDates, SqlDataReader dataReader)
        {
            YearToDates.TaxableGross = dataReader.Read<decimal>("GrossTaxable");
            YearToDates.TaxPaid = dataReader.Read<decimal>("TaxPaid");
            YearToDates.NetPay = dataReader.Read<decimal>("NetPay");
            YearToDates.SMP = dataReader.Read<decimal>("SMP");
            YearToDates.SPP = dataReader.Read<decimal>("SPP");
            YearToDates.SAP = dataReader.Read<decimal>("SAP");
            YearToDates.ShPP = dataReader.Read<decimal>("ASPP");
            YearToDates.SPBP = dataReader.Read<decimal>("SPBP");
            YearToDates.SNCP = dataReader.Read<decimal>("SNCP");
            YearToDates.StudentLoan = dataReader.Read<decimal>("StudentLoanUndergrad");
            YearToDates.PostgraduateLoan = dataReader.Read<decimal>("StudentLoanPostgrad");
            YearToDates.Class1A = dataReader.Read<decimal>("Class1A");
            YearToDates.TotalSportingTestimonial = dataReader.Read<decimal>("SportingTestimonialPay");
            YearToDates.TotalTermination = dataReader.Read<decimal>("TerminationPay");
        }

        /// <summary>
        /// Returns a new account rather than filling an existing one. Bank is looked up by sort
        /// code in the supplied list: with no match it is null, and with duplicate sort codes the
        /// first entry wins. The lambda re-reads SortCode for every bank compared, which works
        /// because FirstOrDefault runs at once, while the reader is still on this row.
        /// </summary>
        private CommonBankAccount EmployeeBankAccount(CommonDataList<CommonBank, CommonCompany> banks, SqlDataReader dataReader)
        {
            var bankDetails = new CommonBankAccount
            {
                AccountName = dataReader.Read<string>("AccountName"),
                AccountNo = dataReader.Read<string>("AccountNo"),
                Reference1 = dataReader.Read<string>("BankReference1"),
                Bank = banks.FirstOrDefault(b => b.SortCode == dataReader.Read<string>("SortCode")),
                BuildingSocietyRollNumber = dataReader.Read<string>("BACSReference")
            };
            return bankDetails;
        }

        /// <summary>
        /// EmploymentDates and WorkingPattern are filled in place, so the caller must have created
        /// them.
        /// </summary>
        private void PopulateEmployeeEmploymentDetails(CommonCompany commonCompany, CommonEmployee commonEmployee, SqlDataReader dataReader)
        {
            commonEmployee.EmploymentDates.From = dataReader.Read<DateTime>("StartDate");
            commonEmployee.EmploymentDates.To = dataReader.Read<DateTime>("FinishDate");
            commonEmployee.Code = dataReader.Read<string>("Code").Trim();
            commonEmployee.StarterDeclaration = dataReader.Read<string>("Declaration");
            commonEmployee.OnHold = dataReader.Read<bool>("OnHold");
            commonEmployee.HoursNormallyWorked = dataReader.Read<decimal>("NormalHoursPerWeek").ToHoursNormallyWorked();
            PopulateEmployeeWorkingPattern(commonEmployee.WorkingPattern, dataReader);
            commonEmployee.OverseasSecondmentStatus = dataReader.Read<string>("ExpatDeclaration").ToOverseasSecondmentStatus();
            commonEmployee.EEACitizen = dataReader.Read<bool>("EEACitizen");
            commonEmployee.EPM6Scheme = dataReader.Read<bool>("EPM6ModScheme");
            commonEmployee.Seconded = dataReader.Read<bool>("IsSeconded");
            commonEmployee.IsDirector = dataReader.Read<bool>("IsDirector");
            commonEmployee.IsAlternativeDirector = dataReader.Read<bool>("DirectorNormalNI");
            // DirectorStartDate is set only for directors and comes from the row's period number
            // through the company's year version; for other employees it is left as it was.
            if (commonEmployee.IsDirector)
                commonEmployee.DirectorStartDate = commonCompany.DatabaseYearVersion.TaxWeekStartDate(dataReader.Read<int>("directorStartPeriod"));
            // Must run before the IsVeteran line, which derives veteran status from the NILetter
            // set here.
            PopulateNILetter(commonEmployee, dataReader);
            commonEmployee.IsWorkingInFreeport = dataReader.Read<bool>("WorkingInAFreeport");
            commonEmployee.FirstCivilianEmploymentDate = dataReader.Read<DateTime>("VeteransFirstCivilianEmploymentDate");
            commonEmployee.IsVeteran = CommonUtils.IsVeteranNILetter(commonEmployee.NILetter);
            // Only an EmploymentStatus value of 4 marks the employee deceased; every other value
            // sets Deceased to false.
            commonEmployee.Deceased = dataReader.Read<int>("EmploymentStatus") == 4;
            commonEmployee.IsWorkingInInvestmentZone = dataReader.Read<bool>("WorkingInAnInvestmentZone");
            commonEmployee.WorkplacePostcode = dataReader.Read<string>("WorkplacePostcode");
        }

        /// <summary>
        /// The trimmed rate code becomes the NI letter, unless CommonUtils treats it as a letter
        /// where employer NI is not suffered. In that case ErsNINotPayable is set and the letter is
        /// swapped for CommonUtils.DefaultNILetter.
        /// </summary>
        private static void PopulateNILetter(CommonEmployee commonEmployee, SqlDataReader dataReader)
        {
            commonEmployee.NILetter = dataReader.Read<string>("NIRateCode").Trim();
            commonEmployee.ErsNINotPayable = CommonUtils.IsNoERsNISufferedLetter(dataReader.Read<string>("NIRateCode").Trim());
            if (commonEmployee.ErsNINotPayable)
                commonEmployee.NILetter = CommonUtils.DefaultNILetter;
        }

        /// <summary>
        /// Pensioner data is written only when at least one of the three values is non-default.
        /// With bereaved false, amount 0 and pension false, PensionerPayroll is left untouched,
        /// possibly null. An existing PensionerPayroll object is reused, not replaced.
        /// </summary>
        private void PopulateEmployeePensionPayrollDetails(CommonEmployee commonEmployee, SqlDataReader dataReader)
        {
            var bereaved = dataReader.Read<bool>("RecentlyBereaved");
            var amount = dataReader.Read<decimal>("AnnualPension");
            var pension = dataReader.Read<bool>("ReceivingPension");

            if (bereaved || amount != 0.0m || pension)
            {
                if (commonEmployee.PensionerPayroll == null)
                    commonEmployee.PensionerPayroll = new CommonEmployeePensionerPayroll();
                commonEmployee.PensionerPayroll.Bereaved = bereaved;
                commonEmployee.PensionerPayroll.Amount = amount;
                commonEmployee.PensionerPayroll.InReceiptOfPension = pension;

                // Runs after PensionerPayroll is known to exist, which ForceChangeNILetterToNoNI
                // depends on when it sets its flag.
                if (pension)
                {
                    ForceChangeNILetterToNoNI(commonEmployee);
                }
            }
        }

        /// <summary>
        /// Leaves a letter that is already a no-NI letter unchanged, so ForcedNILetterChangeToX is
        /// set only when a different letter was actually replaced.
        /// </summary>
        private void ForceChangeNILetterToNoNI(CommonEmployee commonEmployee)
        {
            // X is the only valid NI Letter when in receipt of pension
            if (!CommonUtils.IsNoNISufferedLetter(commonEmployee.NILetter))
            {
                commonEmployee.NILetter = CommonUtils.NoNISufferedLetter;
                commonEmployee.PensionerPayroll.ForcedNILetterChangeToX = true;
            }
        }

        /// <summary>
        /// Each weekday flag comes from the column of the same name.
        /// </summary>
        private void PopulateEmployeeWorkingPattern(CommonEmployeeWorkingPattern workingPattern, SqlDataReader dataReader)
        {
            workingPattern.Monday = dataReader.Read<bool>("Monday");
            workingPattern.Tuesday = dataReader.Read<bool>("Tuesday");
            workingPattern.Wednesday = dataReader.Read<bool>("Wednesday");
            workingPattern.Thursday = dataReader.Read<bool>("Thursday");
            workingPattern.Friday = dataReader.Read<bool>("Friday");
            workingPattern.Saturday = dataReader.Read<bool>("Saturday");
            workingPattern.Sunday = dataReader.Read<bool>("Sunday");

        }



        private void PopulateEmployeeBasicDetails(CommonEmployee commonEmployee, SqlDataReader dataReader)
        {
            commonEmployee.Title = dataReader.Read<string>("Title");
            commonEmployee.Forename = dataReader.Read<string>("Forename");
            commonEmployee.Middlenames = dataReader.Read<string>("Othernames");
            commonEmployee.Surname = dataReader.Read<string>("Surname");
            commonEmployee.BirthDate = dataReader.Read<DateTime>("DateOfBirth");
            // The Gender column is read as a bool and stored directly as IsMale.
            commonEmployee.IsMale = dataReader.Read<bool>("Gender");
            commonEmployee.MaritalStatus = dataReader.Read<string>("MaritalStatus").ToMaritalStatus();
            commonEmployee.Email = dataReader.Read<string>("eMail");
            commonEmployee.Telephone = dataReader.Read<string>("PhoneNo");
            commonEmployee.PassportNo = dataReader.Read<string>("PassportNo");
            commonEmployee.NINo = dataReader.Read<string>("NationalInsuranceNo");
            commonEmployee.Address.Line1 = dataReader.Read<string>("Address1");
            commonEmployee.Address.Line2 = dataReader.Read<string>("Address2");
            commonEmployee.Address.Line3 = dataReader.Read<string>("Address3");
            commonEmployee.Address.Line4 = dataReader.Read<string>("Address4");
            commonEmployee.Address.Postcode = dataReader.Read<string>("PostCode");
            commonEmployee.Address.Country = dataReader.Read<string>("Country");

            // A non-empty email turns on both payslip emailing and password protection. A null or
            // empty email leaves both flags at their existing values rather than clearing them.
            if (!string.IsNullOrEmpty(commonEmployee.Email))
            {
                commonEmployee.EmailPayslip = true;
                commonEmployee.PasswordProtectPayslip = true;
            }
        }

        /// <summary>
        /// RightToRestrict is the inverse of IncludeInEVC. The delete and SAR rights are true when
        /// their last-sent date is anything other than DateTime.MinValue, so a recorded date means
        /// the right was exercised. The method returns true in every case.
        /// </summary>
        private bool PopulateEmployeeEvcDetails(CommonEmployeeEVCSettings evcSettings, SqlDataReader dataReader)
        {
            evcSettings.EvcId = dataReader.Read<string>("GUID");
            evcSettings.RightToRestrict = !dataReader.Read<bool>("IncludeInEVC");
            evcSettings.RightToRestrictLastActioned = dataReader.Read<DateTime>("EVCRestrictLastSent");
            evcSettings.RightToDeleteLastActioned = dataReader.Read<DateTime>("EVCDeleteLastSent");
            evcSettings.RightToSARLastActioned = dataReader.Read<DateTime>("EVCSARLastSent");
            evcSettings.RightToDelete = !evcSettings.RightToDeleteLastActioned.IsMinValue();
            evcSettings.RightToSAR = !evcSettings.RightToSARLastActioned.IsMinValue();
            return true;
        }

        private void PopulateEmployeePayOptions(CommonEmployee commonEmployee, SqlDataReader dataReader)
        {
            commonEmployee.PeriodSalary = dataReader.Read<decimal>("BasicSalary");


            // PayBasis is set to Monthly whatever the row holds.
            commonEmployee.PayBasis = CommonAPI.PayBasis.Monthly;
            commonEmployee.OffPayrollWorker = dataReader.Read<bool>("OffPayrollWorker");
            // Only a plan type above zero enables the loan and records the type. Zero or a
            // negative value leaves the existing StudentLoan settings unchanged.
            if (dataReader.Read<int>("StudentLoanType") > 0)
            {
                commonEmployee.StudentLoan.Enabled = true;
                commonEmployee.StudentLoan.PlanType = dataReader.Read<int>("StudentLoanType");
            }
            commonEmployee.PostgraduateLoan.Enabled = dataReader.Read<bool>("HasPostgradLoan");
            // The stored integer is cast to eIQPaymentMethod and then mapped to the common payment
            // method by the extension.
            commonEmployee.PaymentMethod = ((eIQPaymentMethod)dataReader.Read<int>("PayMethod")).ToCommomPaymentMethod();
            commonEmployee.IrregularPayment = dataReader.Read<bool>("IrregularPayments");
        }

        private void PopulateEmployeeTaxDetails(CommonEmployee commonEmployee, SqlDataReader dataReader)
        {
            commonEmployee.TaxCode = dataReader.Read<string>("TaxCode");
            commonEmployee.IsWeek1Month1 = dataReader.Read<bool>("IsWeek1");
        }

        private void PopulateEmployeeOtherPersonalDetails(CommonEmployee commonEmployee, SqlDataReader dataReader)
        {
        }
    }
}
