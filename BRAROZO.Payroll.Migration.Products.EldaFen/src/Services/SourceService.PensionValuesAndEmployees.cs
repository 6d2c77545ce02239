/*
 * Reads employee, pension, attachment, benefit and note data for one payroll from the source
 * database over OLE DB and writes it into the common migration objects. GetEmployees builds a
 * SELECT whose columns and FROM clause grow with the company's database year version. For each
 * returned row, PopulateEmployee fills one employee through a chain of helpers. The pension
 * helpers find the employee's fund in the company's fund list, take an adjustment number from that
 * fund, and run one shared query for that employee and adjustment, writing the result into
 * PensionContributions. PopulateEmployeeAEPensionNetNotNet reads the YTD contributions already
 * held in PensionContributions, so those values must be set before it runs. Attachments and
 * benefits are appended one per row, while notes are added to a list.
 */
using System;
using System.Data.OleDb;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.Products.EldaFen.Extensions;

namespace BRAROZO.Payroll.Migration.Products.EldaFen.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Copies both YTD contributions into YearToDateValues, then splits the employee amount
        /// between NetPension and NotNetPension. When the fund is found and is not taxable but is
        /// niable, the whole amount goes to NetPension and NotNetPension gets zero; any other found
        /// fund gives the reverse. For example, EmployeesPension 120 with Taxable false and Niable
        /// true gives Net 120 and NotNet 0, while Taxable true gives Net 0 and NotNet 120. When no
        /// fund is found, NetPension takes the whole amount and NotNetPension is left as it was.
        /// </summary>
        private void PopulateEmployeeAEPensionNetNotNet(CommonEmployee commonEmployee)
        {
            commonEmployee.YearToDateValues.EmployeesPension = commonEmployee.PensionContributions.EmployeeContributionYTD;
            commonEmployee.YearToDateValues.EmployersPension = commonEmployee.PensionContributions.EmployerContributionYTD;
            var pensionFund = commonEmployee.Payroll.Company.PensionFunds.FirstOrDefault(fund => fund.Id == commonEmployee.PensionDetails?.PensionFundNo);
            if (pensionFund != null)
            {
                commonEmployee.YearToDateValues.NetPension = pensionFund.Taxable == false && pensionFund.Niable ? commonEmployee.YearToDateValues.EmployeesPension : decimal.Zero;
                commonEmployee.YearToDateValues.NotNetPension = pensionFund.Taxable == false && pensionFund.Niable ? decimal.Zero : commonEmployee.YearToDateValues.EmployeesPension;
            }
            else
            {
                commonEmployee.YearToDateValues.NetPension = commonEmployee.YearToDateValues.EmployeesPension;
            }
        }

        /// <summary>
        /// Totals the employee pension adjustments to date through SQLForPensionSumYTD and reads
        /// the single value back by the same alias that the query names its column.
        /// </summary>
        private decimal EmployeePensionYTD(int employeeId)
        {
            var alias = "SumToDate";
            var query = SQLForPensionSumYTD(employeeId, AdjustmentReportGroup.PenEmployee, alias);
            return (decimal)_connection.ReadValueQuery<decimal>(query, alias);
        }

        /// <summary>
        /// Same as EmployeePensionYTD, but for the employer pension report group.
        /// </summary>
        private decimal EmployerPensionYTD(int employeeId)
        {
            var alias = "SumToDate";
            var query = SQLForPensionSumYTD(employeeId, AdjustmentReportGroup.PenEmployer, alias);
            return (decimal)_connection.ReadValueQuery<decimal>(query, alias);
        }

        /// <summary>
        /// Sums ValueToDate over classification 2 standard adjustments for one employee and report
        /// group, then flips the sign, so stored values of -50 and -30 come back as 80. The report
        /// group is inserted as its integer value.
        /// </summary>
        private string SQLForPensionSumYTD(int employeeId, AdjustmentReportGroup reportGroup, string alias)
        {
            return $@"SELECT -1 * SUM(ValueToDate) AS {alias} 
                          FROM EmployeeStandardAdjustments INNER JOIN
                               CompanyAdjustments ON (EmployeeStandardAdjustments.AdjustmentNo = CompanyAdjustments.AdjustmentNo)
                          WHERE Classification = 2                      AND
                                EmployeeNo     = {employeeId}           AND
                                ReportGroup    = {(int)reportGroup} ";
        }

        /// <summary>
        /// Runs only when the employee's fund exists. It takes the fund's AVC adjustment number and
        /// lets PopulateItem pass the matching row to PopulateEmployeeAVCValue.
        /// </summary>
        private void PopulateEmployeeAEAVCValues(CommonEmployee commonEmployee)
        {
            if (PensionFundExists(commonEmployee.PensionDetails.PensionFundNo, commonEmployee.Payroll.Company.PensionFunds))
            {
                var adjustmentId = commonEmployee.Payroll.Company.PensionFunds.Item(commonEmployee.PensionDetails.PensionFundNo).AVCAdjustmentId;
                this.PopulateItem<CommonPensionContributions>(commonEmployee.PensionContributions, SQLForPensionValues(commonEmployee.Id, adjustmentId), PopulateEmployeeAVCValue);
            }
        }

        private bool PopulateEmployeeAVCValue(CommonPensionContributions pensionContribution, OleDbDataReader dataReader)
        {
            // A CalculationBasis of 2 marks the amount as a percentage. Unlike the employee and
            // employer callbacks, Standard is stored in a single field whatever the basis is.
            pensionContribution.AdditionalVoluntaryContributionIsPercentage = dataReader.Read<int>("CalculationBasis") == 2;
            pensionContribution.AdditionalVoluntaryContribution = dataReader.Read<decimal>("Standard");
            return true;
        }

        /// <summary>
        /// Uses the fund's employee adjustment number to load the employee contribution rate or
        /// amount.
        /// </summary>
        private void PopulateEmployeeAEPensionValues(CommonEmployee commonEmployee)
        {
            if (PensionFundExists(commonEmployee.PensionDetails.PensionFundNo, commonEmployee.Payroll.Company.PensionFunds))
            {
                var adjustmentId = commonEmployee.Payroll.Company.PensionFunds.Item(commonEmployee.PensionDetails.PensionFundNo).EmployeesAdjustmentId;
                this.PopulateItem<CommonPensionContributions>(commonEmployee.PensionContributions, SQLForPensionValues(commonEmployee.Id, adjustmentId), PopulateEmployeeAEPensionValue);
            }
        }

        private bool PopulateEmployeeAEPensionValue(CommonPensionContributions pensionContribution, OleDbDataReader dataReader)
        {
            // Standard goes into either the percentage field or the flat field, and the other
            // field is set to zero, so at most one holds a value. For example, basis 2 with
            // Standard 5 gives percentage 5 and flat 0, and any other basis with Standard 40 gives
            // flat 40.
            pensionContribution.EmployeeContributionIsPercentage = dataReader.Read<int>("CalculationBasis") == 2;

            if (pensionContribution.EmployeeContributionIsPercentage)
            {
                pensionContribution.EmployeeContributionPercentageValue = dataReader.Read<decimal>("Standard");
                pensionContribution.EmployeeContributionFlatValue = decimal.Zero;
            }
            else
            {
                pensionContribution.EmployeeContributionPercentageValue = decimal.Zero;
                pensionContribution.EmployeeContributionFlatValue = dataReader.Read<decimal>("Standard");
            }
            return true;
        }

        /// <summary>
        /// Uses the fund's employer adjustment number to load the employer contribution rate or
        /// amount.
        /// </summary>
        private void PopulateEmployerAEPensionValues(CommonEmployee commonEmployee)
        {
            if (PensionFundExists(commonEmployee.PensionDetails.PensionFundNo, commonEmployee.Payroll.Company.PensionFunds))
            {
                var adjustmentId = commonEmployee.Payroll.Company.PensionFunds.Item(commonEmployee.PensionDetails.PensionFundNo).EmployersAdjustmentId;
                this.PopulateItem<CommonPensionContributions>(commonEmployee.PensionContributions, SQLForPensionValues(commonEmployee.Id, adjustmentId), PopulateEmployerAEPensionValue);
            }
        }

        private bool PopulateEmployerAEPensionValue(CommonPensionContributions pensionContribution, OleDbDataReader dataReader)
        {
            // Mirrors the employee callback: basis 2 puts Standard into the employer percentage
            // field, and any other basis puts it into the employer flat amount, zeroing the other
            // field.
            pensionContribution.EmployerContributionIsPercentage = dataReader.Read<int>("CalculationBasis") == 2;

            if (pensionContribution.EmployerContributionIsPercentage)
            {
                pensionContribution.EmployerContributionPercentageValue = dataReader.Read<decimal>("Standard");
                pensionContribution.EmployerContributionFlatValue = decimal.Zero;
            }
            else
            {
                pensionContribution.EmployerContributionPercentageValue = decimal.Zero;
                pensionContribution.EmployerContributionFlatValue = dataReader.Read<decimal>("Standard");
            }
            return true;
        }

        /// <summary>
        /// Shared by the AVC, employee, employer and NI savings lookups. It returns the employee's
        /// Standard value and the adjustment's CalculationBasis for one adjustment number.
        /// </summary>
        private string SQLForPensionValues(int employeeId, int adjustmentId)
        {
            return $@"SELECT EmployeeStandardAdjustments.Standard AS Standard, 
                    CompanyAdjustments.CalculationBasis  AS CalculationBasis 
               FROM EmployeeStandardAdjustments INNER JOIN 
                    CompanyAdjustments ON (EmployeeStandardAdjustments.AdjustmentNo = CompanyAdjustments.AdjustmentNo)
               WHERE EmployeeStandardAdjustments.EmployeeNo = {employeeId} AND CompanyAdjustments.AdjustmentNo = {adjustmentId} ";
        }

        /// <summary>
        /// Uses the fund's employer NI saving adjustment number. Only the Standard column of the
        /// row is used.
        /// </summary>
        private void PopulateEmployerEmployerNISavings(CommonEmployee commonEmployee)
        {
            if (PensionFundExists(commonEmployee.PensionDetails.PensionFundNo, commonEmployee.Payroll.Company.PensionFunds))
            {
                var adjustmentId = commonEmployee.Payroll.Company.PensionFunds.Item(commonEmployee.PensionDetails.PensionFundNo).EmployersNISavingAdjustmentId;
                this.PopulateItem<CommonPensionContributions>(commonEmployee.PensionContributions, SQLForPensionValues(commonEmployee.Id, adjustmentId), PopulateEmployerEmployerNISavingSetting);
            }
        }

        private bool PopulateEmployerEmployerNISavingSetting(CommonPensionContributions pensionContribution, OleDbDataReader dataReader)
        {
            // Any non-zero Standard turns NI savings on and applies 100 percent of them; a zero
            // Standard turns them off and applies 0.
            pensionContribution.EmployerNISavings = dataReader.Read<decimal>("Standard") != 0;
            pensionContribution.PercentageOfEmployersNISavingApplied = pensionContribution.EmployerNISavings ? 100 : decimal.Zero;
            return true;
        }

        /// <summary>
        /// Fund numbers below 1 and a null list both count as no fund. Otherwise the result depends
        /// on Item returning a non-null fund for that number, and callers then call Item again to
        /// read the adjustment numbers.
        /// </summary>
        public bool PensionFundExists(int pensionFundId, CommonDataList<CommonPensionFund, CommonCompany> pensionFunds)
        {
            if (pensionFundId < 1 || pensionFunds == null)
            {
                return false;
            }
            return pensionFunds.Item(pensionFundId) != null;
        }

        /// <summary>
        /// Loads classification 1 adjustments for the employee as attachment orders. Each row is
        /// passed to PopulateEmployeeAttachment, and the result of PopulateItems is returned.
        /// </summary>
        public bool GetEmployeeAttachments(CommonEmployee commonEmployee)
        {
            var sql = $@"SELECT CA.Description, 
                                   CA.SubClassification,
                                   CA.Classification, 
                                   ESA.EmployeeNo, 
                                   ESA.ValueToDate, 
                                   ESA.IssueDate, 
                                   ESA.DeductionAmount, 
                                   ESA.OutstandingBalance, 
                                   ESA.PENormal, 
                                   ESA.PEForward, 
                                   ESA.PEDeductionForward, 
                                   ESA.AdminFee, 
                                   ESA.AgencyRef, 
                                   ESA.StopDate,
                                   ESA.OriginalAmount, 
                                   ESA.ValueToDate, 
                                   ESA.HiLimit,
                                   ESA.Agency
                          FROM EmployeeStandardAdjustments AS ESA INNER JOIN CompanyAdjustments AS CA ON ESA.AdjustmentNo = CA.AdjustmentNo
                          WHERE ESA.EmployeeNo = {commonEmployee.Id} AND CA.Classification = 1";

            return this.PopulateItems<CommonEmployee>(commonEmployee, sql, PopulateEmployeeAttachment);
        }

        private bool PopulateEmployeeAttachment(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // Skips an order whose StopDate is set and falls on or before 6 April of the payroll
            // year. For year 2024, a stop date of 6 April 2024 is skipped and 7 April 2024 is
            // kept, and an unset date equal to DateTime.MinValue is kept. Returning true lets
            // reading continue with the next row.
            if (dataReader.Read<DateTime>("StopDate") > DateTime.MinValue && dataReader.Read<DateTime>("StopDate") <= new DateTime(((CommonPayroll)commonEmployee.Parent).Year, 4, 6))
            {
                return true;
            }

            // Each kept row is stored under the next number after the current count, so skipped
            // rows leave no gaps.
            var commonAttachment = commonEmployee.Attachments.Item(commonEmployee.Attachments.Count + 1, true);
            commonAttachment.Description = dataReader.Read<string>("Description");
            // The order type comes from SubClassification, refined by the HiLimit text through the
            // extension method.
            commonAttachment.Type = ((AttachmentOrderType)dataReader.Read<int>("SubClassification")).ToAttachmentOrderType(dataReader.Read<string>("HiLimit"));
            commonAttachment.PayeeId = dataReader.Read<int>("Agency");
            commonAttachment.Deduction = dataReader.Read<decimal>("DeductionAmount");
            // The amount already paid is the original amount less the outstanding balance; for
            // example, 1000 and 400 give 600.
            commonAttachment.AmountPreviouslyPaid = dataReader.Read<decimal>("OriginalAmount") - dataReader.Read<decimal>("OutstandingBalance");
            commonAttachment.TotalAmountToPay = dataReader.Read<decimal>("OriginalAmount");
            commonAttachment.ProtectedEarnings = dataReader.Read<decimal>("PENormal");
            commonAttachment.IssueDate = dataReader.Read<DateTime>("IssueDate");
            // IssueDate serves as both the issue date and the date the order applies from.
            commonAttachment.ApplyFrom = dataReader.Read<DateTime>("IssueDate");
            commonAttachment.ApplyUntil = dataReader.Read<DateTime>("StopDate");
            commonAttachment.Reference = dataReader.Read<string>("AgencyRef");
            commonAttachment.ChargeAdminFee = dataReader.Read<bool>("AdminFee");
            // Student loan plans 1 and 2 use the Standard payment method, and every other type
            // uses Percentage.
            commonAttachment.DeductionPaymentMethod = commonAttachment.Type == CommonAPI.AttachmentOrderType.StudentLoanPlan1 || commonAttachment.Type == CommonAPI.AttachmentOrderType.StudentLoanPlan2
                ? AttachmentPaymentMethod.Standard
                : AttachmentPaymentMethod.Percentage;

            // This call must come after Type and ProtectedEarnings are set, because for some types
            // it replaces the PENormal amount.
            PopulateProtectedEarningsIsPercentageAndAmount(commonAttachment);
            return true;
        }

        /// <summary>
        /// For council tax orders and student loan plans 1 and 2, protected earnings become a
        /// percentage of 60, replacing the PENormal amount. Other types keep the amount read from
        /// the row, and their percentage flag is not touched.
        /// </summary>
        private void PopulateProtectedEarningsIsPercentageAndAmount(CommonEmployeeAttachment commonEmployeeAttachment)
        {
            switch (commonEmployeeAttachment.Type)
            {
                case CommonAPI.AttachmentOrderType.Ctaeo:
                case CommonAPI.AttachmentOrderType.CtaeoWales:
                case CommonAPI.AttachmentOrderType.StudentLoanPlan1:
                case CommonAPI.AttachmentOrderType.StudentLoanPlan2:
                    commonEmployeeAttachment.ProtectedEarningsIsPercentage = true;
                    commonEmployeeAttachment.ProtectedEarnings = 60;
                    break;
            }
        }

        /// <summary>
        /// Selects non-car benefit-in-kind adjustments with classification 0 for the employee,
        /// adding one benefit per row.
        /// </summary>
        public bool GetEmployeeBenefits(CommonEmployee commonEmployee)
        {
            var sql = $@"SELECT CompanyAdjustments.Description, 
                         CompanyAdjustments.P11dCategory, 
                         EmployeeStandardAdjustments.Standard,
                         EmployeeStandardAdjustments.ValueToDate
                  FROM CompanyAdjustments INNER JOIN EmployeeStandardAdjustments ON CompanyAdjustments.AdjustmentNo = EmployeeStandardAdjustments.AdjustmentNo
                  WHERE CompanyAdjustments.CarBenefit = false AND 
                        CompanyAdjustments.BenefitInKind AND 
                        CompanyAdjustments.Classification = 0 AND 
                        EmployeeStandardAdjustments.EmployeeNo = {commonEmployee.Id}";

            return this.PopulateItems<CommonEmployee>(commonEmployee, sql, PopulateEmployeeBenefit);
        }

        private bool PopulateEmployeeBenefit(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            var commonBenefit = commonEmployee.Benefits.Item(commonEmployee.Benefits.Count + 1, true);
            commonBenefit.Description = dataReader.Read<string>("Description");
            // Annualises the per-period Standard by multiplying it by the number of pay periods in
            // a year for the payroll's frequency. For example, 50 on a frequency paid 12 times a
            // year gives 600.
            commonBenefit.Value = dataReader.Read<decimal>("Standard") *
                                  ((CommonPeriod)commonEmployee.Payroll).Frequency.ToTimesPaidInYear();
            commonBenefit.P11dCategory = ((IPB_P11dCategory)dataReader.Read<int>("P11dCategory")).ToCommonP11DCategory();
            commonBenefit.TaxYear = ((CommonPayroll)commonEmployee.Parent).Year;
            // The value already taken to date becomes the benefit's opening balance.
            commonBenefit.OpeningBalance = dataReader.Read<decimal>("ValueToDate");
            return true;
        }

        /// <summary>
        /// The query has no ORDER BY, so notes are added in whatever order the database returns
        /// them.
        /// </summary>
        public bool GetEmployeeNotes(CommonEmployee commonEmployee)
        {
            var sql = $@"SELECT 
                  DateStamp,
                  Note,
                  EmployeeNo
                  FROM
                  EmployeeNotes WHERE EmployeeNo = {commonEmployee.Id}";

            return this.PopulateItems<CommonEmployee>(commonEmployee, sql, PopulateEmployeeNotes);
        }

        private bool PopulateEmployeeNotes(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            commonEmployee.EmployeeNotes.Add(new CommonEmployeeNote()
            {
                NoteDate = dataReader.Read <DateTime>("DateStamp"), 
                NoteText = dataReader.Read<string>("Note"),
            });

            return true;
        }

        /// <summary>
        /// The SQL is built in a fixed order: the default columns, then year-specific columns that
        /// each begin with a comma, then FROM, then WHERE. Versions below 2024 read only Employees.
        /// From 2024 a LEFT JOIN to Employees2 is added, because the 2024 and 2025 columns come
        /// from that table. For example, version 2023 gives the default columns plus the 2022
        /// columns from Employees, and version 2025 gives all three sets with the join.
        /// </summary>
        public bool GetEmployees(CommonPayroll commonPayroll)
        {
            var sql = $"SELECT {EmployeeDefaultFields()}";

            sql += EmployeeAdditionalFieldsForYear(commonPayroll.Company.DatabaseYearVersion);

            sql += commonPayroll.Company.DatabaseYearVersion < 2024 ? " FROM Employees " : " FROM(Employees LEFT JOIN Employees2 ON Employees.EmployeeNo = Employees2.EmployeeNo) ";

            sql += EmployeeWhereClause(commonPayroll);

            return this.PopulateItems<CommonPayroll>(commonPayroll, sql, PopulateEmployee);
        }

        private string EmployeeWhereClause(CommonPayroll commonPayroll)
        {
            // Limits employees to the payroll's pay frequency, comparing it as a double-quoted
            // text value.
            return $" WHERE IPBPayFrequency = \"{((CommonPeriod)commonPayroll).Frequency.ToPayFrequency()}\"";
        }

        /// <summary>
        /// The checks add up, so a later year includes every earlier set; for example, 2024 gets
        /// the 2022 and 2024 columns but not the 2025 one.
        /// </summary>
        private string EmployeeAdditionalFieldsForYear(int taxYear)
        {
            var results = "";
            if (taxYear >= 2022)
            {
                results += AdditionalFieldsFor2022();
            }

            if (taxYear >= 2024)
            {
                results += AdditionalFieldsFor2024();
            }

            if (taxYear >= 2025)
            {
                results += AdditionalFieldsFor2025();
            }

            return results;
        }

        private string AdditionalFieldsFor2022()
        {
            return ", Employees.FirstCivilianEmploymentDate, Employees.WorkingInFreeport ";
        }

        private string AdditionalFieldsFor2024()
        {
            return ", Employees2.WorkingInInvestmentZone ";
        }

        private string AdditionalFieldsFor2025()
        {
            return ", Employees2.WorkplacePostcode ";
        }

        private bool PopulateEmployee(CommonPayroll commonPayroll, OleDbDataReader dataReader)
        {
            // Gets or creates the employee under the source EmployeeNo, trims the code, and sets
            // EmployeeNo to the text form of that number.
            var commonEmployee = commonPayroll.Employees.Item(dataReader.Read<int>("EmployeeNo"), true);
            commonEmployee.Code = dataReader.Read<string>("EmployeeCode").Trim();
            commonEmployee.EmployeeNo = commonEmployee.Id.ToString();

            PopulateEmployeeBasicDetails(commonEmployee, dataReader);
            PopulateEmployeeEmploymentDetails(commonPayroll.Company, commonEmployee, dataReader);
            PopulateEmployeePreviousEmployment(commonEmployee, dataReader);
            PopulateEmployeeYearToDates(commonEmployee, dataReader);
            PopulateEmployeeHolidaySetup(commonEmployee, dataReader);
            PopulateEmployeePayOptions(commonEmployee, dataReader);
            PopulateEmployeeAEDetails(commonEmployee);
            PopulateEmployeeEvcSettings(commonEmployee);
            // The bank account is matched against the company's bank list using values from the
            // current row.
            commonEmployee.BankAccount = EmployeeBankAccount(commonPayroll.Company.Banks, dataReader);

            // These two values are set after every helper has run, so they replace anything the
            // helpers set for them.
            commonEmployee.PayBasis = PayBasis.Hourly;
            commonEmployee.DefaultHoursWorkedInPeriodAdjusted = false;

            return true;
        }

        /// <summary>
        /// Reads taxable gross pay and tax paid in a previous employment from the current employee
        /// row.
        /// </summary>
        private void PopulateEmployeePreviousEmployment(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            commonEmployee.PreviousEmploymentGrossTaxable = dataReader.Read<decimal>("PreviousEmploymentGross");
            commonEmployee.PreviousEmploymentTaxPaid = dataReader.Read<decimal>("PreviousEmploymentTaxPaid");
        }
        
    }
}
