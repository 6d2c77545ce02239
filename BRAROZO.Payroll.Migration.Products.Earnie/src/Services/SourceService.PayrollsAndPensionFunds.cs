/*
 * Reads payroll set-up data from an OLE DB source using Access-style SQL (dates as #yyyy-MM-dd#
 * literals) and copies it into the common migration model: nominal codes, P11 histories, payees,
 * payrolls with their periods, pension funds and auto-enrolment settings. Each public Get method
 * builds a query and passes it, with a per-row callback, to PopulateItems; each callback reads
 * columns through dataReader.Read and fills an item fetched from a keyed collection. State is
 * shared through fields: _connection for side queries, _monthlyPayrollExists set in GetPayrolls,
 * and _lastFinalisedMonth/_lastFinalisedWeek for period status. GetPayrollPeriods relies on
 * IsConfiguredInSource, which is only set while GetPayrolls runs.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.Products.Earnie.Extensions;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Globalization;
using System.Linq;

namespace BRAROZO.Payroll.Migration.Products.Earnie.Services
{
    public partial class SourceService
    {
        #region private methods for GetNominalCodes.

        /// <summary>
        /// Drops the first character of the element column and parses the rest as an integer pay
        /// code, so an element of "A7" gives 7. The element must hold at least one character, or
        /// Remove throws. Rows whose remainder is not an integer, or whose code matches no company
        /// adjustment Id, are skipped. The method still returns true.
        /// </summary>
        private bool PopulateNominalCode(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            var element = dataReader.Read<string>("element").Remove(0, 1);
    
            if (int.TryParse(element, out var payCode))
            {
                var commonAdjustment = commonCompany.CompanyAdjustments.FirstOrDefault(adj => adj.Id == payCode);

                if (commonAdjustment != null)
                {
                    // The nominal code is keyed by the row's ID column, with 0 as the fallback
                    // when it can't be read. Its PayCode comes from the matched adjustment's Code,
                    // not from the parsed number.
                    var commonNominalCode = commonCompany.NominalCodes.Item(dataReader.Read("ID", 0), true);
                    // Name and Code are both taken from the same Nominal column.
                    commonNominalCode.Name = dataReader.Read<string>("Nominal");
                    commonNominalCode.Code = dataReader.Read<string>("Nominal");
                    commonNominalCode.PayCode = commonAdjustment.Code;
                }
            }
            return true;
        }

        #endregion

        #region private methods for GetP11Histories.

        public bool GetP11Histories(CommonEmployee commonEmployee)
        {
            // EmployeeNo is inserted unquoted, so it is compared as a number. The date goes
            // between # delimiters, which is the Access date-literal form.
            const string stmtP11HistoriesForEmployee =
                @"SELECT PayrunPeriodNo, PayrollDate, GrossNIableTP, WeeklyPay, WeeklyPayFrequency
                           FROM EmployeePayments
                            WHERE PayrollDate >= #{0}# AND EmployeeNo = {1}";

            var yearDate = DateTime.Today;
            // The cut-off is today minus eight months. AddMonths clamps to the last valid day, so
            // on the 31st of a month whose target month has 30 days, the 30th is used. Only
            // payments on or after that date are read.
            yearDate = yearDate.AddMonths(-8);
            var queryString = string.Format(stmtP11HistoriesForEmployee, yearDate.ToString("yyyy-MM-dd"), commonEmployee.Id);

            return PopulateItems(commonEmployee, queryString, PopulateP11History);
        }

        private bool PopulateP11History(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            var payrunNumber = dataReader.Read<int>("PayrunPeriodNo");
            // Each row gets the next sequential key (Count + 1). Rows are appended as 1, 2, 3… in
            // reader order, since the query has no ORDER BY.
            var commonP11History = commonEmployee.P11Histories.Item(commonEmployee.P11Histories.Count + 1, true);

            commonP11History.EmployeeNiableThisPeriod = dataReader.Read("GrossNIableTP", default(decimal));
            // If WeeklyPay and WeeklyPayFrequency can't be read, they fall back to false and 0,
            // which FrequencyFromPeriodDetails turns into "M".
            commonP11History.PayFrequency = FrequencyFromPeriodDetails(dataReader.Read("WeeklyPay", false), dataReader.Read("WeeklyPayFrequency", 0));
            // The combined payrun number holds both the period and the tax year. Two extension
            // methods split it into those parts.
            commonP11History.PeriodNumber = payrunNumber.PeriodNumberFromFullPayrollPeriodNumber();
            commonP11History.TaxYear = payrunNumber.TaxYearFromFullPayrollPeriodNumber();
            commonP11History.PayDate = dataReader.Read("PayrollDate", default(DateTime));
            return true;            
        }

        /// <summary>
        /// Maps the two source fields to a frequency code. When weeklyPay is set, 2 gives "2", 4
        /// gives "4" and any other value gives "W". Otherwise 3 gives "Q" and any other value gives
        /// "M". For example, (false, 0) gives "M" and (true, 1) gives "W".
        /// </summary>
        private string FrequencyFromPeriodDetails(bool weeklyPay, int weeklyPayFrequency)
        {
            if (weeklyPay)
            {
                switch (weeklyPayFrequency)
                {
                    case 2:
                        return "2";
                    case 4:
                        return "4";
                    default:
                        return "W";
                }
            }

            if (weeklyPayFrequency == 3)
            {
                return "Q";
            }

            return "M";
        }

        #endregion

        #region private methods for GetPayees.

        public bool GetPayees(CommonCompany commonCompany)
        {
            // Both joins are inner joins, so agencies with no bank account, or whose sort code is
            // missing from Banks, produce no payee. Jet/Access SQL needs the parentheses around
            // the first join when more than one join is used.
            const string stmtSelectMethodOfPayment =
                @"SELECT    
                            A.AgencyNo AS AgencyID,
                            A.Name AS AgencyName,
                            AB.SortCode,
                            B.Name AS BankName,
                            B.Branch AS BankBranch,
                            AB.AccountNo,
                            AB.AccountName,
                            AB.BuildSocRef,
                            AB.BankSpare1
                           FROM 
                            (Agencies AS A
                              INNER JOIN AgencyBankAccounts AS AB ON A.AgencyNo = AB.AgencyNo )
                              INNER JOIN Banks AS B ON AB.SortCode = B.SortCode";

            return PopulateItems(commonCompany, stmtSelectMethodOfPayment, PopulatePayees);
        }

        private bool PopulatePayees(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            // Payees are keyed by AgencyID, with 0 as the fallback.
            var commonPayee = commonCompany.Payees.Item(dataReader.Read("AgencyID", 0), true);
            commonPayee.Name = dataReader.Read<string>("AgencyName");
            commonPayee.BankAccount.Bank.Name = dataReader.Read<string>("BankName");
            commonPayee.BankAccount.Bank.BranchName = dataReader.Read<string>("BankBranch");
            commonPayee.BankAccount.Bank.SortCode = dataReader.Read<string>("SortCode");
            commonPayee.BankAccount.AccountNo = dataReader.Read<string>("AccountNo");
            commonPayee.BankAccount.AccountName = dataReader.Read<string>("AccountName");
            // BankSpare1 becomes Reference1, and BuildSocRef is stored as the building society
            // roll number.
            commonPayee.BankAccount.Reference1 = dataReader.Read<string>("BankSpare1");
            commonPayee.BankAccount.BuildingSocietyRollNumber = dataReader.Read<string>("BuildSocRef");

            return true;
        }
        #endregion

        #region private methods for GetPayrollPeriods.

        public bool GetPayrollPeriods(CommonPayroll commonPayroll)
        {
            // IsConfiguredInSource is set by PopulatePayrollPayDateConfiguration. A payroll with
            // no pay-dated calendar rows for its year and frequency gets no periods, and the call
            // still reports success.
            if (!commonPayroll.IsConfiguredInSource) 
            { 
                return true;
            }

            // Year and frequency go through EscapeSqlLiteral before being placed in quotes.
            // PayDate > 0 leaves out calendar rows with no pay date. Ordering by StartDate makes
            // the Count + 1 keys below follow date order.
            var stmtSelectPayrollPeriods =
                $@"SELECT 
                            PayPeriod,
                            EndDate,
                            PayDate,
                            StartDate,
                            TaxEndDate,
                            TaxStartDate
                        FROM PayrollCalendar
                        WHERE TaxYear = '{EscapeSqlLiteral(commonPayroll.Year)}' AND
                              PayFrequency = '{EscapeSqlLiteral(commonPayroll.Frequency.ToPayFrequency())}' AND
                              PayDate > 0
                        ORDER BY StartDate";

            // The result of PopulateItems is ignored here, so GetPayrollPeriods returns true
            // whatever happens while populating.
            PopulateItems(commonPayroll, stmtSelectPayrollPeriods, PopulatePayrollPeriod);

            return true;
        }

        private bool PopulatePayrollPeriod(CommonPayroll commonPayroll, OleDbDataReader dataReader)
        {
            // Periods get sequential keys in StartDate order. The source PayPeriod number is
            // stored separately in Period.
            var commonPayrollPeriod = commonPayroll.PayrollPeriods.Item(commonPayroll.PayrollPeriods.Count + 1, true);
            commonPayrollPeriod.Period = dataReader.Read("PayPeriod", 0);
            commonPayrollPeriod.PayDate = dataReader.Read("PayDate", default(DateTime));
            commonPayrollPeriod.TaxDates = new CommonDateRange(
                dataReader.Read("TaxStartDate", default(DateTime)),
                dataReader.Read("TaxEndDate", default(DateTime)));
            commonPayrollPeriod.PeriodDates = new CommonDateRange(
                dataReader.Read("StartDate", default(DateTime)),
                dataReader.Read("EndDate", default(DateTime)));
            // A period counts as finalised when its number is at or below the last finalised
            // counter for its frequency. Calculated is set to the same value.
            commonPayrollPeriod.Finalised = IsPeriodFinalised(commonPayroll, commonPayrollPeriod.Period);
            commonPayrollPeriod.Calculated = commonPayrollPeriod.Finalised;
            return true;
        }

        /// <summary>
        /// Monthly ("M") and quarterly ("Q") payrolls are checked against _lastFinalisedMonth, and
        /// every other frequency against _lastFinalisedWeek. For example, with _lastFinalisedWeek =
        /// 10, weekly period 10 is finalised and period 11 is not.
        /// </summary>
        private bool IsPeriodFinalised(CommonPayroll commonPayroll, int payPeriod)
        {
            var freq = commonPayroll.Frequency;

            if (freq == "M" || freq == "Q")
            {
                return _lastFinalisedMonth >= payPeriod;
            }

            return _lastFinalisedWeek >= payPeriod;
        }

        #endregion

        #region private methods for GetPayrolls.

        public bool GetPayrolls(CommonCompany commonCompany)
        {
            // One payroll is created for each distinct CurrentPayFrequency value found on
            // employees.
            const string stmtSelectPayFrequency =
            @"SELECT Distinct CurrentPayFrequency FROM Employees";

            // The doubled quotes in the verbatim string produce "M" in the SQL, which Access
            // accepts as a string literal.
            const string stmtSelectPayFrequencyForMonthly =
            @"SELECT COUNT(CurrentPayFrequency) FROM Employees WHERE CurrentPayFrequency = ""M""";

            // This is computed before PopulateItems because PopulatePayroll reads
            // _monthlyPayrollExists for each row.
            _monthlyPayrollExists = DataExtensions.SelectDBValue(ref _connection, stmtSelectPayFrequencyForMonthly, 0) > 0;

            return PopulateItems(commonCompany, stmtSelectPayFrequency, PopulatePayroll);
        }

        private bool PopulatePayroll(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            // Payrolls get sequential keys in the order the distinct frequencies are returned.
            var commonPayroll = commonCompany.Payrolls.Item(commonCompany.Payrolls.Count + 1, true);
            commonPayroll.Name = dataReader.Read<string>("CurrentPayFrequency").ToPayFrequencyDescription();
            // Name and Frequency come from the same column through two separate mappings.
            // Frequency is compared below and reused in the period and configuration queries.
            commonPayroll.Frequency = dataReader.Read<string>("CurrentPayFrequency").ToPayFrequency();
            // The company's DatabaseYearVersion becomes the payroll year. Later calendar queries
            // filter TaxYear by it.
            commonPayroll.Year = commonCompany.DatabaseYearVersion;

            // The comparison with "OnHold" ignores case.
            var isOnHold = commonPayroll.Frequency.Equals("OnHold", StringComparison.CurrentCultureIgnoreCase);

            // An on-hold payroll gets OccurenceOfFrequency 2 only when at least one employee is
            // paid monthly.
            if (isOnHold && _monthlyPayrollExists)
            {
                commonPayroll.OccurenceOfFrequency = 2;
            }

            // For CIS companies, every payroll adds an information message to the company, on-hold
            // payrolls included.
            if (commonPayroll.Company.IsCISCompany)
            {
                AddCISPayrollWarning(commonPayroll);
            }

            // On-hold payrolls skip the calendar check, so their IsConfiguredInSource and
            // PaymentDateType are never read from the source here.
            if (!isOnHold)
            {
                PopulatePayrollPayDateConfiguration(commonPayroll);
            }
            
            return true;
        }

        /// <summary>
        /// Queues an information-level message under the pay schedule help category in the
        /// company's WarningsToAdd, naming the payroll.
        /// </summary>
        private static void AddCISPayrollWarning(CommonPayroll commonPayroll)
        {
            var warning = new CommonMessage
            {
                Message = $"Please check that the 'First Payment Date' and 'For the period ending' date is correct for Pay Schedule {commonPayroll.Name}.",
                Level = APIAuditLevel.Information,
                HelpCentreCategory = HelpCentreCategory.PaySchedule
            };
            commonPayroll.Company.WarningsToAdd.Add(warning);
        }

        private void PopulatePayrollPayDateConfiguration(CommonPayroll commonPayroll)
        {
            // TOP 1 is enough because only whether any pay-dated calendar row exists is used.
            var stmtSelectPayrollConfiguration = $@"SELECT TOP 1 PayPeriod FROM PayrollCalendar 
                            WHERE PayFrequency = '{EscapeSqlLiteral(commonPayroll.Frequency)}' and TaxYear = '{EscapeSqlLiteral(commonPayroll.Year)}' and PayDate > 0";

            commonPayroll.IsConfiguredInSource = _connection.HasRows(stmtSelectPayrollConfiguration);

            // The monthly pay-date option is only looked up for monthly payrolls that have
            // pay-dated calendar rows. The stored integer is mapped to a payment date type.
            if (commonPayroll.IsMonthly() && commonPayroll.IsConfiguredInSource)
            {
                stmtSelectPayrollConfiguration = "SELECT MonthPayDateOption FROM PayrollCalendarConfig WHERE PayFrequency = '" + EscapeSqlLiteral(commonPayroll.Frequency) + "'";
                commonPayroll.PaymentDateType = _connection.ReadValueQuery<int>(stmtSelectPayrollConfiguration, "MonthPayDateOption").ToPaymentDateTypeFromE32();
            }
        }

        /// <summary>
        /// Formats the value with the invariant culture, so numbers don't depend on the machine's
        /// locale. It then doubles single quotes so the value stays one SQL string literal; for
        /// example, it's becomes it''s.
        /// </summary>
        private static string EscapeSqlLiteral(object value) => Convert.ToString(value, CultureInfo.InvariantCulture)?.Replace("'", "''");

        #endregion
        #region private methods for GetPensionFunds

        public bool GetPensionFunds(CommonCompany commonCompany)
        {
            // PensionFunds is cross-joined with Company, so each fund row also carries the
            // company's PC* contact columns. With one Company row, this gives one row per fund.
            const string stmtSelectPensionFund =
                @"SELECT AddERCodeToPayrollNo,
                P.Address1,
                P.Address2,
                P.Address3,
                P.Address4,
                P.BankAccountName,
                P.BankAccountNo,
                P.BankAddress1,
                P.BankAddress2,
                P.BankAddress3,
                P.BankAddress4,
                P.BankName,
                P.BankPostcode,
                P.BankRef1,
                P.BankRef2,
                P.BankSortCode,
                P.Contact,
                P.CustomCombo1,
                P.CustomField1,
                P.CustomField2,
                P.DefaultCategory,
                P.DefaultPayGroup,
                P.DefaultWorkerGroupID,
                P.FundIncludeType,
                P.FundNo,
                P.FundUniqueID,
                P.IncludeInBACS,
                P.MinContributionMetByER,
                P.Name,
                P.NestEmpRefNum,
                P.OnlinePassword,
                P.OnlineUserName,
                P.OptOutPeriod,
                P.OutputFile,
                P.PFCombineContributions,
                P.PFEmail,
                P.PFEmployeePortal,
                P.PFIgnoreReduced,
                P.PFQualifyingScheme,
                P.PFSchemeType,
                P.PFWebsite,
                P.Postcode,
                P.ProviderID,
                P.SchemeRef,
                P.SCONNo,
                P.Telephone,
                C.PCAddress1,
                C.PCAddress2,
                C.PCAddress3,
                C.PCAddress4,
                C.PCCountry,
                C.PCEmail,
                C.PCName,
                C.PCPostcode,
                C.PCSignatory,
                C.PCTelephone
            FROM PensionFunds AS P, Company AS C";

            // Funds must be loaded before the auto-enrolment query, because that callback looks
            // funds up by FundNo in commonCompany.PensionFunds.
            PopulateItems(commonCompany, stmtSelectPensionFund, PopulatePensionFunds);

            // The LEFT JOIN keeps the company row even when its FundNo matches no fund;
            // FundIncludeType is then null.
            const string stmtSelectPensionAutoEnrolmentSettings = @"SELECT 
                        C.FundNo,
                        C.StagingDate,
                        C.ReEnrolmentDate,
                        C.PreviousReEnrolmentDate,
                        C.PostponementType,
                        C.PostponementLength,
                        C.PostponeStagingType,
                        C.PostponeStagingLength,
                        P.FundIncludeType
                   FROM Company AS C
                   LEFT JOIN PensionFunds AS P ON C.FundNo = P.FundNo";

            // Each returned row replaces commonCompany.AutoEnrolmentSettings, so if Company has
            // several rows, the last one read wins.
            PopulateItems(commonCompany, stmtSelectPensionAutoEnrolmentSettings, PopulatePensionAutoEnrolmentSettings);

            return true;
        }

        private bool PopulatePensionAutoEnrolmentSettings(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            var commonAutoEnrolmentSettings = new CommonAutoEnrolmentSettings();
            commonAutoEnrolmentSettings.StagingDate = dataReader.Read("StagingDate", default(DateTime));
            commonAutoEnrolmentSettings.ReEnrolmentDate = dataReader.Read("ReEnrolmentDate", default(DateTime));
            commonAutoEnrolmentSettings.PreviousReEnrolmentDate = dataReader.Read("PreviousReEnrolmentDate", default(DateTime));
            // The postponement type codes become deferral periods through ToDeferralPeriod. The
            // lengths fall back to 0 when they can't be read.
            commonAutoEnrolmentSettings.DeferralPeriodNewStarter = dataReader.Read<int>("PostponeStagingType").ToDeferralPeriod();
            commonAutoEnrolmentSettings.DeferralPeriodNewStarterLength = dataReader.Read("PostponeStagingLength", 0);
            commonAutoEnrolmentSettings.DeferralPeriodEligibleJobholder = dataReader.Read<int>("PostponementType").ToDeferralPeriod();
            commonAutoEnrolmentSettings.DeferralPeriodEligibleJobholderLength = dataReader.Read("PostponementLength", 0);
            // The fund is matched by Id against the company's FundNo. It is null when no fund
            // matches, and the next line then gives false.
            commonAutoEnrolmentSettings.PensionFund = commonCompany.PensionFunds.FirstOrDefault(pf => pf.Id == dataReader.Read("FundNo", 0));
            commonAutoEnrolmentSettings.IncludeNonPensionedEmployeesInSubmission = commonAutoEnrolmentSettings.PensionFund?.IncludeNonPensionedEmployeesInSubmission ?? false;

            commonCompany.AutoEnrolmentSettings = commonAutoEnrolmentSettings;

            return true;
        }

        private bool PopulatePensionFunds(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            // The provider is worked out once here for the output-file fields.
            // PopulateProviderDetails works it out again from the same ProviderID column.
            E32PensionProvider e32PensionProvider = ToE32PensionProvider(dataReader.Read("ProviderID", 0));
            
            // Funds are keyed by FundNo, with 0 as the fallback.
            var commonPensionFund = commonCompany.PensionFunds.Item(dataReader.Read("FundNo", 0), true);
            commonPensionFund.Name = dataReader.Read<string>("Name");
            commonPensionFund.Description = dataReader.Read<string>("Name");
            commonPensionFund.QualifyingScheme = dataReader.Read("PFQualifyingScheme", false);
            commonPensionFund.DisableAeLetters = false;
            commonPensionFund.CompanyBasedWorkerGroups = true;
            // The raw FundIncludeType integer is cast to FileTypeInclude before being mapped by
            // FileTypeIncludeFromEarnie.
            commonPensionFund.FileTypeInclude = FileTypeIncludeFromEarnie((FileTypeInclude)dataReader.Read("FundIncludeType", 0));

            PopulateProviderDetails(dataReader, commonPensionFund);
            PopulateOutputFileFields(e32PensionProvider, commonPensionFund, dataReader);
            PopulateAdministratorContact(dataReader, commonPensionFund);
            PopulateBankAccount(dataReader, commonPensionFund);

            // This runs after all the row fields and the bank account have been set on the fund.
            PopulateDetailsFromEesandErsPayments(commonCompany, commonPensionFund);

            // The custom fields are only mapped as local authority number and school employer type
            // for teachers' pension funds. For other funds they are ignored.
            if (commonPensionFund.IsATeachersPension)
            {
                commonPensionFund.LocalAuthorityNumber = dataReader.Read<string>("CustomField1");
                commonPensionFund.SchoolEmployerType = dataReader.Read<string>("CustomField2");
            }
            
            return true;
        }

        private void PopulateBankAccount(OleDbDataReader dataReader, CommonPensionFund commonPensionFund)
        {
            // A new bank account object replaces any existing one. Reference1 uses BankRef1 unless
            // it is null, empty or whitespace, in which case BankRef2 is used.
            commonPensionFund.BankAccount = new CommonBankAccount
            {
                Bank = new CommonBank
                {
                    Name = dataReader.Read<string>("BankName"),
                    SortCode = dataReader.Read<string>("BankSortCode")
                },
                AccountNo = dataReader.Read<string>("BankAccountNo"),
                AccountName = dataReader.Read<string>("BankAccountName"),
                Reference1 = string.IsNullOrWhiteSpace(dataReader.Read<string>("BankRef1")) ? dataReader.Read<string>("BankRef2") : dataReader.Read<string>("BankRef1")
            };

            // A fund whose bank account counts as populated is paid by BACS; otherwise it is paid
            // by cheque.
            commonPensionFund.PayMethod = commonPensionFund.BankAccount.Populated ? PaymentMethod.Bacs : PaymentMethod.Cheque;
        }

        private void PopulateProviderDetails(OleDbDataReader dataReader, CommonPensionFund commonPensionFund)
        {
            commonPensionFund.OptOutWindowIsMonths = true; // true always for E32;
            // OptOutPeriod falls back to 0 when it can't be read.
            commonPensionFund.OptOutPeriod = dataReader.Read("OptOutPeriod", 0);
            commonPensionFund.PensionProvider = ToCommonPensionProvider(ToE32PensionProvider(dataReader.Read("ProviderID", 0)));
            commonPensionFund.Website = dataReader.Read<string>("PFWebsite");
            commonPensionFund.EmployeePortal = dataReader.Read<string>("PFEmployeePortal");
            commonPensionFund.ProviderContact.Address.Line1 = dataReader.Read<string>("Address1");
            commonPensionFund.ProviderContact.Address.Line2 = dataReader.Read<string>("Address2");
            commonPensionFund.ProviderContact.Address.Line3 = dataReader.Read<string>("Address3");
            commonPensionFund.ProviderContact.Address.Line4 = dataReader.Read<string>("Address4");
            commonPensionFund.ProviderContact.Address.Postcode = dataReader.Read<string>("PostCode");
            commonPensionFund.ProviderContact.Telephone = dataReader.Read<string>("Telephone");

            // Only Nest funds get a payment source. It is the first Description in NESTPaySource,
            // or null when none is found.
            if (commonPensionFund.PensionProvider == PensionProvider.Nest)
            {
                commonPensionFund.PaymentSource = DataExtensions.SelectDBValue(ref _connection, "SELECT TOP 1 Description FROM NESTPaySource", (string)null);
            }
        }

        /// <summary>
        /// These PC* columns come from the Company table through the cross join. Every fund built
        /// from the same company row gets the same administrator contact.
        /// </summary>
        private void PopulateAdministratorContact(OleDbDataReader dataReader, CommonPensionFund commonPensionFund)
        {
            commonPensionFund.AdministratorContact.Name = dataReader.Read<string>("PCName");
            commonPensionFund.AdministratorContact.Address.Line1 = dataReader.Read<string>("PCAddress1");
            commonPensionFund.AdministratorContact.Address.Line2 = dataReader.Read<string>("PCAddress2");
            commonPensionFund.AdministratorContact.Address.Line3 = dataReader.Read<string>("PCAddress3");
            commonPensionFund.AdministratorContact.Address.Line4 = dataReader.Read<string>("PCAddress4");
            commonPensionFund.AdministratorContact.Address.Postcode = dataReader.Read<string>("PCPostcode");
            commonPensionFund.AdministratorContact.Telephone = dataReader.Read<string>("PCTelephone");
            commonPensionFund.AdministratorContact.Email = dataReader.Read<string>("PCEmail");
        }


        #endregion
    }
}
