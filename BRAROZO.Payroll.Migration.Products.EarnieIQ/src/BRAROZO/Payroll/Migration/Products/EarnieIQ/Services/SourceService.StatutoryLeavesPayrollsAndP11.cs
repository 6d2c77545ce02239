/*
 * Maps rows from the source payroll database into the common migration model: statutory leave rows
 * become employee leave records, and queries build P11 history, pay schedules with their first
 * period, and pension fund settings. The public Get methods build SQL and pass it, with a per-row
 * callback, to PopulateItems or PopulateItem, and the private Populate methods copy one reader row
 * onto the target object. Leave rows that hold two leave periods become two records, with
 * AmountPaid split so the two opening balances add back to the total. GetPayrollPeriods reads
 * IsConfiguredInSource, which PopulatePayroll sets from the calendar check in GetPayrolls, so
 * payrolls must be loaded before their periods are requested.
 */
using System;
using System.Data.SqlClient;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.Products.EarnieIQ.Extensions;

namespace BRAROZO.Payroll.Migration.Products.EarnieIQ.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Turns one shared parental leave row into a single leave record whose opening balance is
        /// the whole AmountPaid.
        /// </summary>
        private bool PopulateEmployeeShppLeaves(CommonEmployee commonEmployee, SqlDataReader dataReader)
        {
            // Count + 1 is used as the key, so the key follows on from the number of leaves the
            // employee already holds across every leave type.
            var statutoryLeave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
            statutoryLeave.StatutoryLeaveType = StatutoryLeaveType.SharedParental;
            statutoryLeave.LeaveDates.From = dataReader.Read("StartDate", DateTime.MinValue);
            statutoryLeave.LeaveDates.To = dataReader.Read("EndDate", DateTime.MinValue);
            statutoryLeave.Notes = string.Empty;
            statutoryLeave.PayFrequency = StatutoryPayFrequency.DaysInPeriod;
            statutoryLeave.OpeningBalance = dataReader.Read("AmountPaid", 0m);
            statutoryLeave.OffsetPay = dataReader.Read("HasContra", false);
            return true;
        }

        /// <summary>
        /// Turns one bereavement row into one record, or two when the row also holds a second leave
        /// period, splitting AmountPaid between them.
        /// </summary>
        private bool PopulateEmployeeSpbpLeaves(CommonEmployee commonEmployee, SqlDataReader dataReader)
        {
            var statutoryLeave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
            statutoryLeave.StatutoryLeaveType = StatutoryLeaveType.Bereavement;
            statutoryLeave.LeaveDates.From = dataReader.Read("FirstLeaveStartDate", DateTime.MinValue);
            statutoryLeave.LeaveDates.To = dataReader.Read("FirstLeaveEndDate", DateTime.MinValue);
            statutoryLeave.ChildDeathDate = dataReader.Read("DeathDate", DateTime.MinValue);
            statutoryLeave.AverageEarnings = dataReader.Read("AveragePay", 0m);
            statutoryLeave.Notes = string.Empty;
            statutoryLeave.PayFrequency = StatutoryPayFrequency.DaysInPeriod;
            statutoryLeave.OffsetPay = dataReader.Read("HasContra", false);

            var secondStartDate = dataReader.Read("SecondLeaveStartDate", DateTime.MinValue);
            // A second start on or before 1 Jan 1900 is treated as no second leave; this includes
            // the DateTime.MinValue default passed to Read.
            if (secondStartDate <= new DateTime(1900, 1, 1))
            {
                statutoryLeave.OpeningBalance = dataReader.Read("AmountPaid", 0m);
            }
            else
            {
                // The second record takes its dates from the Second columns but copies the death
                // date, average earnings and offset flag from the first record.
                var statutoryLeave2 = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                statutoryLeave2.StatutoryLeaveType = StatutoryLeaveType.Bereavement;
                statutoryLeave2.LeaveDates.From = secondStartDate;
                statutoryLeave2.LeaveDates.To = dataReader.Read("SecondLeaveEndDate", DateTime.MinValue);
                statutoryLeave2.ChildDeathDate = statutoryLeave.ChildDeathDate;
                statutoryLeave2.AverageEarnings = statutoryLeave.AverageEarnings;
                statutoryLeave2.Notes = string.Empty;
                statutoryLeave2.PayFrequency = StatutoryPayFrequency.DaysInPeriod;
                statutoryLeave2.OffsetPay = statutoryLeave.OffsetPay;

                var totalAmount = dataReader.Read("AmountPaid", 0m);
                // Only the first half is rounded and the second takes the remainder, so the two
                // balances always sum to AmountPaid; for 100.01, Math.Round(50.005, 2) gives 50.00
                // under the default to-even rounding, and the second leave gets 50.01.
                var firstHalf = Math.Round(totalAmount / 2, 2);
                statutoryLeave.OpeningBalance = firstHalf;
                statutoryLeave2.OpeningBalance = totalAmount - firstHalf;
            }
            return true;
        }

        /// <summary>
        /// Creates a tier 1 neonatal care record when the first start date is not the database
        /// minimum date and a tier 2 record when the second one is not, so a row can yield zero,
        /// one or two records.
        /// </summary>
        private bool PopulateEmployeeSncpLeaves(CommonEmployee commonEmployee, SqlDataReader dataReader)
        {
            // Both start dates are read up front because each block checks the other leave's date
            // to decide whether AmountPaid is split.
            var firstStartDate = dataReader.Read("FirstLeaveStartDate", DateTime.MinValue);
            var secondStartDate = dataReader.Read("SecondLeaveStartDate", DateTime.MinValue);

            if (!firstStartDate.IsDatabaseMinDate())
            {
                var statutoryLeave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                statutoryLeave.StatutoryLeaveType = StatutoryLeaveType.NeonatalCare;
                statutoryLeave.LeaveDates.From = dataReader.Read("FirstLeaveStartDate", DateTime.MinValue);
                statutoryLeave.LeaveDates.To = dataReader.Read("FirstLeaveEndDate", DateTime.MinValue);
                statutoryLeave.BabyBornDate = dataReader.Read("Birthdate", DateTime.MinValue);
                statutoryLeave.NeonatalCareDate = dataReader.Read("NeonatalCareDate", DateTime.MinValue);
                statutoryLeave.AverageEarnings = dataReader.Read("AveragePay", 0m);
                statutoryLeave.Notes = string.Empty;
                statutoryLeave.PayFrequency = StatutoryPayFrequency.DaysInPeriod;
                statutoryLeave.OffsetPay = dataReader.Read("HasContra", false);
                statutoryLeave.SncpPaymentTier = 1;
                statutoryLeave.OpeningBalance = dataReader.Read("AmountPaid", 0m);

                // When both leaves exist, this record is given half of AmountPaid, rounded to
                // pence, and the tier 2 record takes the remainder.
                if (!secondStartDate.IsDatabaseMinDate())
                {
                    statutoryLeave.OpeningBalance = Math.Round(statutoryLeave.OpeningBalance / 2, 2);
                }
            }

            // If only the second leave exists, the tier 2 record keeps the whole AmountPaid,
            // because the split below runs only when the first leave exists too.
            if (!secondStartDate.IsDatabaseMinDate())
            {
                var statutoryLeave2 = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                statutoryLeave2.StatutoryLeaveType = StatutoryLeaveType.NeonatalCare;
                statutoryLeave2.LeaveDates.From = secondStartDate;
                statutoryLeave2.LeaveDates.To = dataReader.Read("SecondLeaveEndDate", DateTime.MinValue);
                statutoryLeave2.BabyBornDate = dataReader.Read("Birthdate", DateTime.MinValue);
                statutoryLeave2.NeonatalCareDate = dataReader.Read("NeonatalCareDate", DateTime.MinValue);
                statutoryLeave2.AverageEarnings = dataReader.Read("AveragePay", 0m);
                statutoryLeave2.Notes = string.Empty;
                statutoryLeave2.PayFrequency = StatutoryPayFrequency.DaysInPeriod;
                statutoryLeave2.OffsetPay = dataReader.Read("HasContra", false);
                statutoryLeave2.SncpPaymentTier = 2;
                statutoryLeave2.OpeningBalance = dataReader.Read("AmountPaid", 0m);

                // This record takes what remains after the tier 1 half, so the split only happens
                // when the first leave exists too.
                if (!firstStartDate.IsDatabaseMinDate())
                {
                    // Subtracting the same rounded half that tier 1 kept makes the two balances
                    // sum to AmountPaid; for 100.01 tier 1 gets 50.00 and tier 2 gets 50.01.
                    statutoryLeave2.OpeningBalance = statutoryLeave2.OpeningBalance - Math.Round(statutoryLeave2.OpeningBalance / 2, 2);
                }
            }
            
            return true;
        }

        /// <summary>
        /// Turns one paternity row into one record, or two when a second leave period is present,
        /// with the same AmountPaid split as the bereavement rows.
        /// </summary>
        private bool PopulateEmployeeSppLeaves(CommonEmployee commonEmployee, SqlDataReader dataReader)
        {
            var statutoryLeave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
            statutoryLeave.StatutoryLeaveType = StatutoryLeaveType.Paternity;
            statutoryLeave.LeaveDates.From = dataReader.Read("StartDate", DateTime.MinValue);
            // The first leave starts at StartDate but ends at FirstLeaveEndDate.
            statutoryLeave.LeaveDates.To = dataReader.Read("FirstLeaveEndDate", DateTime.MinValue);
            statutoryLeave.AverageEarnings = dataReader.Read("AveragePay", 0m);
            statutoryLeave.BabyDueDate = dataReader.Read("BabyDueDate", DateTime.MinValue);
            statutoryLeave.BabyBornDate = dataReader.Read("BirthDate", DateTime.MinValue);
            statutoryLeave.Notes = string.Empty;
            statutoryLeave.PayFrequency = StatutoryPayFrequency.DaysInPeriod;
            statutoryLeave.OffsetPay = dataReader.Read("HasContra", false);
            
            var secondStartDate = dataReader.Read("SecondLeaveStartDate", DateTime.MinValue);
            // The same 1 Jan 1900 threshold as the bereavement rows decides whether a second leave
            // exists.
            if (secondStartDate <= new DateTime(1900, 1, 1))
            {
                statutoryLeave.OpeningBalance = dataReader.Read("AmountPaid", 0m);
            }
            else
            {
                var statutoryLeave2 = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                statutoryLeave2.StatutoryLeaveType = StatutoryLeaveType.Paternity;
                statutoryLeave2.LeaveDates.From = secondStartDate;
                statutoryLeave2.LeaveDates.To = dataReader.Read("SecondLeaveEndDate", DateTime.MinValue);
                // The second record copies earnings, due and birth dates and the offset flag from
                // the first; only its own dates come from the Second columns.
                statutoryLeave2.AverageEarnings = statutoryLeave.AverageEarnings;
                statutoryLeave2.BabyDueDate = statutoryLeave.BabyDueDate;
                statutoryLeave2.BabyBornDate = statutoryLeave.BabyBornDate;
                statutoryLeave2.Notes = string.Empty;
                statutoryLeave2.PayFrequency = StatutoryPayFrequency.DaysInPeriod;
                statutoryLeave2.OffsetPay = statutoryLeave.OffsetPay;

                var totalAmount = dataReader.Read("AmountPaid", 0m);
                // As with bereavement, the first record gets the rounded half and the second the
                // remainder, so nothing is lost to rounding.
                var firstHalf = Math.Round(totalAmount / 2, 2);
                statutoryLeave.OpeningBalance = firstHalf;
                statutoryLeave2.OpeningBalance = totalAmount - firstHalf;
            }
            return true;
        }

        public bool GetNominalCodes(CommonCompany commonCompany)
        {
            return true;
        }

        #region P11History

        public bool GetP11Histories(CommonEmployee commonEmployee)
        {
            // The LEFT JOIN keeps every payment row even when no NICumulatedEarnings row matches
            // that employee and period, in which case GrossNIable comes back null.
            const string sqlQueryString = @"SELECT Payments.PayFrequency, Payments.PeriodNo, NICumulatedEarnings.GrossNIable, PaymentDate
                            FROM Payments
                            LEFT JOIN NICumulatedEarnings ON Payments.EmployeeID = NICumulatedEarnings.EmployeeID AND Payments.PeriodNo = NICumulatedEarnings.Period
                            WHERE PaymentDate >= '{0}' AND Payments.EmployeeID = {1}";

            // The cutoff is eight months before today and is written as yyyy-MM-dd into the quoted
            // date literal of the query.
            var threeMonthsAgo = DateTime.Today.AddMonths(-8);
            // The employee Id is placed into the query text unquoted, so it is compared as a
            // number.
            var sqlQuery = string.Format(sqlQueryString, threeMonthsAgo.ToString("yyyy-MM-dd"), commonEmployee.Id);
            return PopulateItems(commonEmployee, sqlQuery, PopulateP11History);
        }

        private bool PopulateP11History(CommonEmployee commonEmployee, SqlDataReader dataReader)
        {
            // PeriodNo is a full payroll period number; the two extension methods derive from it
            // both the period within the year and the tax year.
            var period = dataReader.Read("PeriodNo", 0);
            // Each payment row appends one history entry, keyed by the current count plus one.
            var p11History = commonEmployee.P11Histories.Item(commonEmployee.P11Histories.Count + 1, true, true);
            p11History.EmployeeNiableThisPeriod = dataReader.Read("GrossNIable", 0m);
            p11History.PayFrequency = dataReader.Read<string>("PayFrequency");
            p11History.PeriodNumber = period.PeriodNumberFromFullPayrollPeriodNumber();
            p11History.TaxYear = period.TaxYearFromFullPayrollPeriodNumber();
            p11History.PayDate = dataReader.Read("PaymentDate", DateTime.MinValue);
            return true;
        }

        #endregion P11History

        #region Payees

        public bool GetPayees(CommonCompany commonCompany)
        {
            return true;
        }

        private bool PopulatePayees(CommonCompany commonCompany, SqlDataReader dataReader)
        {
            var payee = commonCompany.Payees.Item(dataReader.Read("AgencyID", 0), true);
            payee.Name = dataReader.Read<string>("AgencyName");
            payee.BankAccount.Bank.Name = dataReader.Read<string>("BankName");
            payee.BankAccount.Bank.BranchName = dataReader.Read<string>("BankBranch");
            payee.BankAccount.Bank.SortCode = dataReader.Read<string>("SortCode");
            payee.BankAccount.AccountNo = dataReader.Read<string>("AccountNo");
            payee.BankAccount.AccountName = dataReader.Read<string>("AccountName");
            payee.BankAccount.Reference1 = dataReader.Read<string>("BankSpare1");
            payee.BankAccount.BuildingSocietyRollNumber = dataReader.Read<string>("BuildSocRef");
            return true;
        }

        #endregion Payees

        /// <summary>
        /// Adds the first period of a payroll's year from the source calendar, and does nothing for
        /// payrolls whose calendar was not set up in the source.
        /// </summary>
        public bool GetPayrollPeriods(CommonPayroll commonPayroll)
        {
            if (!commonPayroll.IsConfiguredInSource)
            {
                return true;
            }
            // PeriodNo / 1000 is integer division, so for Year 7 it matches PeriodNo 7000 through
            // 7999; ordering by EndDate with TOP 1 picks the earliest period that has an end date.
            var sqlQuery = $@"SELECT top 1
                            PeriodNo,
                            EndDate
                        FROM DiaryPayrollPeriods
                        WHERE PeriodNo / 1000 = {commonPayroll.Year} AND
                              PayFrequency = '{commonPayroll.Frequency.ToPayFrequency()}'
                        AND EndDate IS NOT NULL
                        ORDER BY EndDate";
            // The result of PopulateItems is not used; this method reports success whenever it
            // runs the query.
            PopulateItems(commonPayroll, sqlQuery, PopulatePayrollPeriod);
            return true;
        }

        private bool PopulatePayrollPeriod(CommonPayroll commonPayroll, SqlDataReader dataReader)
        {
            // One period is added per returned row, and the query returns at most one row.
            var period = commonPayroll.PayrollPeriods.Item(commonPayroll.PayrollPeriods.Count + 1, true, true);
            // Only the end date is known from the source row, so the range is built with a null
            // start.
            period.PeriodDates = new CommonDateRange(null, dataReader.Read("EndDate", DateTime.MinValue));
            period.Calculated = false;
            period.Finalised = false;
            return true;
        }

        /// <summary>
        /// Builds one payroll for each distinct PayFrequency used by any employee, flagged by
        /// whether the source calendar for the company's database year has any period end dates.
        /// </summary>
        public bool GetPayrolls(CommonCompany commonCompany)
        {
            // MIN(EndDate) ignores nulls, so CalendarSetUp is 0 only when every period for that
            // frequency has a null EndDate; a frequency with no periods in that year gets a null
            // CalendarSetUp from the LEFT JOIN.
            const string sqlQueryString = @"SELECT EmployeeFrequencies.PayFrequency, Calendar.CalendarSetUp 
                            FROM 
                            (SELECT DISTINCT(PayFrequency) AS PayFrequency FROM Employees) AS EmployeeFrequencies
                            LEFT JOIN 
                            (SELECT 
                                PayFrequency, 
                                CASE WHEN MIN(EndDate) IS NULL THEN 0 ELSE 1 END AS CalendarSetUp
                            FROM DiaryPayrollPeriods 
                            WHERE PeriodNo / 1000 = {0}
                            GROUP BY PayFrequency) AS Calendar
                            ON EmployeeFrequencies.PayFrequency = Calendar.PayFrequency";
            var sqlQuery = string.Format(sqlQueryString, commonCompany.DatabaseYearVersion);
            return PopulateItems(commonCompany, sqlQuery, PopulatePayroll);
        }

        private bool PopulatePayroll(CommonCompany commonCompany, SqlDataReader dataReader)
        {
            var payroll = commonCompany.Payrolls.Item(commonCompany.Payrolls.Count + 1, true, true);
            // The same PayFrequency value supplies both the display name and the frequency,
            // through two different extension methods.
            payroll.Name = dataReader.Read<string>("PayFrequency").ToPayFrequencyDescription();
            payroll.Frequency = dataReader.Read<string>("PayFrequency").ToPayFrequency();
            payroll.Year = commonCompany.DatabaseYearVersion;
            // This flag is what GetPayrollPeriods checks before loading a first period for the
            // payroll.
            payroll.IsConfiguredInSource = dataReader.Read("CalendarSetUp", false);
            // A warning is added for every payroll created, whether or not its calendar was set
            // up, asking for the schedule's dates to be checked.
            commonCompany.WarningsToAdd.Add(new CommonMessage
            {
                Message = $"Please check that the 'First Payment Date' and the 'For the period ending' date are correct for the {payroll.Name} pay schedule.",
                Level = APIAuditLevel.Warning,
                HelpCentreCategory = HelpCentreCategory.PaySchedule
            });
            return true;
        }

        #region PensionFunds

        /// <summary>
        /// Runs three queries in turn: company-level pension contact and address, the pension fund
        /// list, then auto-enrolment settings, each passed to its own callback.
        /// </summary>
        public bool GetPensionFunds(CommonCompany commonCompany)
        {
            // When PensionAddrIsCoAddr is 1 each address line and the postcode come from the
            // company address columns, otherwise from the pension-specific ones.
            var sqlQuery = @" SELECT PensionContact
                            , (CASE WHEN PensionAddrIsCoAddr = 1 THEN Address1 ELSE PensionAddress1 END) AS Address1
                            , (CASE WHEN PensionAddrIsCoAddr = 1 THEN Address2 ELSE PensionAddress2 END) AS Address2
                            , (CASE WHEN PensionAddrIsCoAddr = 1 THEN Address3 ELSE PensionAddress3 END) AS Address3
                            , (CASE WHEN PensionAddrIsCoAddr = 1 THEN Address4 ELSE PensionAddress4 END) AS Address4
                            , (CASE WHEN PensionAddrIsCoAddr = 1 THEN PostCode ELSE PensionPostCode END) AS PostCode
                            , PensionCountry, PensionTelephone, PensionEmail, LinkedToOE
                            FROM CompanyDetails";
            PopulateItem(commonCompany, sqlQuery, GetCompanyLevelDetails);

            // FileFormat is NEST only for the fund with DisplayNumber 1 named NEST, and only that
            // fund gets a PaymentSource, taken from the lowest DisplayNumber non-group
            // NESTGroupSources row. Category comes from the lowest-ID pension adjustment
            // definition for the fund that is not a payment and not category 9, and is 0 when
            // there is none.
            sqlQuery = @"SELECT PensionFunds.DisplayNumber, Name, Portal, Website, Telephone, Address1, Address2, Address3, Address4, PostCode
                    , CategoryID AS SchemeCode, PayGroup AS PayCode, UniqueID AS ErCode, QualifyingScheme, LessBasicRateTax
                    , ( CASE WHEN PensionFunds.DisplayNumber = 1 AND Name = 'NEST' THEN 'NEST' ELSE CustomType END) AS FileFormat
                    , PaymentSource.Description AS PaymentSource, PensionFunds.Include
					, ISNULL(Category, 0) AS Category
                    FROM PensionFunds
                    LEFT JOIN (SELECT TOP 1 Description FROM NESTGroupSources WHERE IsGroup = 0 ORDER BY DisplayNumber) AS PaymentSource
                    ON PensionFunds.DisplayNumber = 1 AND Name = 'NEST'
					LEFT JOIN
					(	SELECT PensionFundID, MIN(ID) AS ID FROM AdjustmentDefinitions
						WHERE IsPension = 1 AND IsPayment = 0 AND Category <> 9 GROUP BY PensionFundID) AS EesPensions
					ON EesPensions.PensionFundID = PensionFunds.ID
					LEFT JOIN AdjustmentDefinitions ON AdjustmentDefinitions.ID = EesPensions.ID";
            PopulateItems(commonCompany, sqlQuery, PopulatePensionFunds);

            // Reads the staging, re-enrolment and deferral fields and the default fund id from
            // CompanyDetails, after the funds have been loaded.
            sqlQuery = @"SELECT StagingDate, ReEnrolmentDate, PrevReEnrolDate, DefaultPensionFundID
                    , AEDefferalUnit, AEDefferalValue, AEDefferalUnitEJ, AEDefferalValueEJ
                    FROM CompanyDetails";
            PopulateItems(commonCompany, sqlQuery, PopulatePensionAutoEnrolmentSettings);

            return true;
        }

        #endregion PensionFunds
    }
}
