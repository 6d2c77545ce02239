/*
 * Builds SQL text against an OleDb source database and copies columns from each returned row into
 * the shared Common* migration model. GetPayrolls, GetPayrollPeriods and GetCompany each compose a
 * query and pass it to PopulateItems or PopulateItem with a row callback: PopulatePayroll,
 * PopulatePayrollPeriod or PopulateCompany. The employee helpers take a reader already positioned
 * on a row from the query that EmployeeSQLBuilder assembles, and each fills one section of a
 * CommonEmployee. Queries share the _connection field and the _12PayTaxYear filter; GetCompany
 * reopens that connection first, and PopulateCompany reuses it for the apprenticeship levy lookup.
 */
using System;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.Products.Pay12.Extensions;

namespace BRAROZO.Payroll.Migration.Products.Pay12.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Overwrites the employee's NI letter with "X" unless CommonUtils.IsNoNISufferedLetter
        /// accepts the current letter. It also sets ForcedNILetterChangeToX so later steps can tell
        /// the letter was replaced rather than read from the source. PensionerPayroll must already
        /// exist when the change happens.
        /// </summary>
        private void ChangePensionerNILetter( CommonEmployee commonEmployee )
        {
            if ( !CommonUtils.IsNoNISufferedLetter( commonEmployee.NILetter ) )
            {
                commonEmployee.NILetter = "X";
                commonEmployee.PensionerPayroll.ForcedNILetterChangeToX = true;
            }
        }

        private void PopulateCommonEmployeeExpat(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // SecondedIndicator feeds two properties. Seconded is true for any non-blank value,
            // while the status comes from mapping the same text with ToOverseasSecondmentStatus.
            commonEmployee.Seconded = !dataReader.Read<string>("SecondedIndicator", null).IsBlank();
            commonEmployee.OverseasSecondmentStatus = dataReader.Read<string>("SecondedIndicator", null).ToOverseasSecondmentStatus();
            commonEmployee.EEACitizen = dataReader.Read<bool>("EEAComCit");
            commonEmployee.EPM6Scheme = dataReader.Read<bool>("EPM6");
        }

        private void PopulateEmployeeDirectorship( CommonEmployee commonEmployee, OleDbDataReader dataReader )
        {
            commonEmployee.IsDirector = dataReader.Read<bool>( "NIDirector" );
            commonEmployee.IsAlternativeDirector = dataReader.Read<bool>( "NIDirectorIgnore" );

            // A blank appointment date leaves DirectorStartDate at whatever value it already held.
            if ( !dataReader.Read<DateTime>( "NIDirectorAppt" ).IsBlank() )
            {
                commonEmployee.DirectorStartDate = dataReader.Read<DateTime>( "NIDirectorAppt" );
            }
        }

        private void PopulateCommonEmployeeCISSubcontractor( CommonEmployee commonEmployee, OleDbDataReader dataReader )
        {
            // CISEmployer comes from the joined Payroll row, so the flag is per payroll. When it
            // is false, CISDetails is not created or replaced.
            if ( !dataReader.Read<bool>( "CISEmployer" ) )
            {
                return;
            }

            // IsSubcontrator is always true here because of the guard above. CompanyUtr depends on
            // the business type. For a "Partnership" row with UTR A and CISPartnershipUTR B, Utr
            // is A and CompanyUtr is B; any other type gives A for both. ManuallyEntered is true
            // when either CISType or SubVerification holds text.
            commonEmployee.CISDetails = new CommonEmployeeCISDetails
            {
                IsSubcontrator = dataReader.Read<bool>( "CISEmployer" ),
                SubcontractorType = dataReader.Read<string>( "CISBusinessType" ),
                Utr = dataReader.Read<string>( "UTR" ),
                CompanyUtr = dataReader.Read<string>( "CISBusinessType" ) == "Partnership"
                    ? dataReader.Read<string>( "CISPartnershipUTR" )
                    : dataReader.Read<string>( "UTR" ),
                TradingName = dataReader.Read<string>( "TradingName" ),
                Number = dataReader.Read<string>( "SubVerification" ),
                CompanyNumber = dataReader.Read<string>( "CRN" ),
                TaxStatus = dataReader.Read<string>( "CISType" ).ToCISTaxStatus(),
                ManuallyEntered = !dataReader.Read<string>( "CISType" )
                                       .IsBlank() ||
                                  !dataReader.Read<string>( "SubVerification" )
                                             .IsBlank()
            };
        }

        private void PopulateEmployeeBankAccount( CommonEmployee commonEmployee, OleDbDataReader dataReader )
        {
            // Replaces any existing BankAccount with a new object. Note the column mapping:
            // BankName goes to AccountName, and HoldingAC goes to the building society roll
            // number.
            commonEmployee.BankAccount = new CommonBankAccount
            {
                Bank = new CommonBank
                {
                    SortCode = dataReader.Read<string>( "SortCode" )
                },
                AccountNo = dataReader.Read<string>( "AccountNumber" ),
                AccountName = dataReader.Read<string>( "BankName" ),
                Reference1 = dataReader.Read<string>( "BankRef" ),
                BuildingSocietyRollNumber = dataReader.Read<string>( "HoldingAC" )
            };
        }

        public bool GetEmployeeBenefits( CommonEmployee commonEmployee )
        {
            return true;
        }

        /// <summary>
        /// Copies the seven SSP day flags onto a pattern object that the caller supplies and owns.
        /// The object must be non-null; nothing else on it is touched.
        /// </summary>
        private static void PopulateSSPWorkingPattern( CommonEmployeeWorkingPattern workingPattern, OleDbDataReader dataReader )
        {
            workingPattern.Monday = dataReader.Read<bool>( "SSPMonday" );
            workingPattern.Tuesday = dataReader.Read<bool>( "SSPTuesday" );
            workingPattern.Wednesday = dataReader.Read<bool>( "SSPWednesday" );
            workingPattern.Thursday = dataReader.Read<bool>( "SSPThursday" );
            workingPattern.Friday = dataReader.Read<bool>( "SSPFriday" );
            workingPattern.Saturday = dataReader.Read<bool>( "SSPSaturday" );
            workingPattern.Sunday = dataReader.Read<bool>( "SSPSunday" );
        }

        private void PopulateEmployeeHolidaySetUp( CommonEmployee commonEmployee, OleDbDataReader dataReader )
        {
            // Replaces any previous holiday settings. AdjustHolidayRemaining is always false, and
            // the allowance is taken straight from HolidayEntitlement.
            commonEmployee.EmployeeHolidaySettings = new CommonEmployeeHolidaySettings
            {
                HolidayAllowance = dataReader.Read<decimal>( "HolidayEntitlement" ),
                AdjustHolidayRemaining = false
            };

            // HolidayYearEnd comes from the payroll row and marks the last day of the holiday
            // year. The reset date is the following day, so a year end on a month's last day
            // resets on the next month's first day. A blank date leaves AllowanceResetDate unset.
            if ( !dataReader.Read<DateTime>( "HolidayYearEnd" )
                            .IsBlank() )
            {
                commonEmployee.EmployeeHolidaySettings.AllowanceResetDate = dataReader.Read<DateTime>( "HolidayYearEnd" )
                                                                                      .AddDays( 1 );
            }
        }

        private string EmployeeSQLBuilder( CommonPayroll commonPayroll )
        {
            // Concatenates the select, from and where pieces in that order. The column list
            // depends on Company.DatabaseYearVersion, and the filter uses the payroll Id converted
            // to text.
            return EmployeeSQLSelect( commonPayroll.Company.DatabaseYearVersion ) + EmployeeSQLFrom() + EmployeeSQLWhere( commonPayroll.Id.ToString() );
        }

        private string EmployeeSQLSelect( int databaseYearVersion )
        {
            // The base field list ends without a trailing comma, and each extra field starts with
            // one, so the concatenation stays a valid column list even when no extras are added.
            return "SELECT " + EmployeeSQLSelectFields() + AdditionalFields( databaseYearVersion );
        }

        private string AdditionalFields( int currentCompanyTaxYear )
        {
            var additionalFields = new StringBuilder();
            // The parameter actually receives DatabaseYearVersion. For example, 2023 adds nothing,
            // while 2024 or later appends ",ESUP.InvestmentZoneWorker".
            if ( currentCompanyTaxYear >= 2024 )
            {
                additionalFields.Append( AdditionalFieldsFor2024Onwards() );
            }

            return additionalFields.ToString();
        }

        private string AdditionalFieldsFor2024Onwards()
        {
            return
                ",ESUP.InvestmentZoneWorker";
        }

        private string EmployeeSQLFrom()
        {
            // The inner join returns only employees that have an EmployeeSupplement row. The left
            // join keeps employees without a matching Payroll row; their Payroll columns then read
            // as null. The parentheses group the two joins as Access-style SQL requires when joins
            // are chained.
            return
                " FROM (Employee AS EMP INNER JOIN EmployeeSupplement AS ESUP ON EMP.EmployeeID = ESUP.EmployeeID)\r\n                                                    LEFT JOIN Payroll ON EMP.Payroll = Payroll.Payroll";
        }

        private string EmployeeSQLWhere( string payrollId )
        {
            // The payroll id is compared as a quoted text literal against EMP.Payroll.
            return " WHERE EMP.Payroll = '" + payrollId + "'";
        }

        private string EmployeeSQLSelectFields()
        {
            // Every column read through dataReader.Read in the employee helpers must appear here
            // under the same name. For example, CISEmployer and HolidayYearEnd come from Payroll,
            // and SecondedIndicator comes from ESUP.
            return
                @"
            EMP.EmployeeID,
            EMP.EmployeeCode,
            EMP.Title,   
            EMP.Forenames, 
            EMP.Surname,  
            EMP.Department, 
            EMP.Gender,  
            EMP.MaritalStatus, 
            EMP.DOB,
            EMP.MaritalStatus,
            EMP.EMail,
            EMP.homePhone,
            EMP.MobilePhone,
            EMP.NINumber,
            EMP.PreviousName,
            
            EMP.Tag1,
            EMP.Tag2,
            EMP.Tag3,
            EMP.Tag4,

            EMP.Address1,    
            EMP.Address2,     
            EMP.Address3,     
            EMP.Address4,      
            EMP.Postcode,    
            EMP.Country,
            EMP.NITable,
            EMP.TaxCode,
            EMP.TaxBasis,
            EMP.PaymentMethod,
            EMP.SortCode,
            EMP.BankName,
            EMP.AccountNumber,
            EMP.BankRef,
            EMP.HoldingAC,

            EMP.JobTitle,
            EMP.Joined,
            EMP.LeavingDate,
            EMP.Died,
            EMP.CISBusinessType,
            EMP.UTR,
            EMP.CISPartnershipUTR,
            EMP.TradingName,
            EMP.CRN,
            EMP.SubVerification,
            EMP.CISType,
            EMP.NIDirector,
            EMP.NIDirectorAppt,
            EMP.NIDirectorIgnore,
            EMP.HolidayEntitlement,
            EMP.HolidayPercentage,
            EMP.HolidayAccrued,
            EMP.HolidayTaken,
            EMP.HolidayBFOnRefDate,
            EMP.P46TickedOption,
            EMP.SSPMonday,
            EMP.SSPTuesday,
            EMP.SSPWednesday,
            EMP.SSPThursday,
            EMP.SSPFriday,
            EMP.SSPSaturday,
            EMP.SSPSunday,
            EMP.StudentLoan,
            EMP.PlanType,
            EMP.P45TaxablePay,
            EMP.P45Tax,
            EMP.P45DateLeftPrevious,

            ESUP.Passport, 
            ESUP.ReportPassword,
            ESUP.PartnersSurname,
            ESUP.PartnersForenames,
            ESUP.PartnersNINO,
            ESUP.SecondedIndicator,
            ESUP.EEAComCit,
            ESUP.EPM6,
            ESUP.PensionBereaved,
            ESUP.FreePortWorker,
            ESUP.VeteranCivilEmploymentDate,
            ESUP.OffPayroll,
            ESUP.Irregular,
            ESUP.RTIHours,
            ESUP.PostgraduateLoan,
            ESUP.AEWorkerCategory,
            ESUP.AEPostponement,
            ESUP.AEOptOut,
            ESUP.AEOptOutRef,
            ESUP.AEDate,
            ESUP.AENoticeDate,
            ESUP.AEJoinDate,
            ESUP.AEAssessment,
            ESUP.AEMemberOfQualifying,
            ESUP.AECeasedContributions,
            ESUP.AEOutsideUK,

            Payroll.Frequency,
            Payroll.OccPension,
            Payroll.CISEmployer,
            Payroll.HolidayYearEnd,
            Payroll.PermitZeroGrossCalc,
            Payroll.AEPensionCode";
        }

        public bool GetPayrolls( CommonCompany commonCompany )
        {
            // Only payroll rows whose CurrentYear equals _12PayTaxYear are returned, one per
            // payroll.
            string selectStatement =
                $@"SELECT Payroll, Description, MonthlyDateMode, Frequency, CurrentPeriod
                        FROM Payroll
                        WHERE CurrentYear = {_12PayTaxYear}";

            // PopulateItems runs PopulatePayroll once per returned row, and its result is passed
            // back to the caller.
            return PopulateItems<CommonCompany>( commonCompany, selectStatement, PopulatePayroll );
        }

        private bool PopulatePayroll( CommonCompany commonCompany, OleDbDataReader dataReader )
        {
            // The payroll is looked up in the company's collection by the Payroll column value.
            // Later fields overwrite what that entry already held.
            CommonPayroll commonPayroll = commonCompany.Payrolls.Item( dataReader.Read<int>( "Payroll" ), true, true );
            commonPayroll.Description = dataReader.Read<string>( "Description" );
            commonPayroll.Name = commonPayroll.Description;
            commonPayroll.Frequency = dataReader.Read<string>( "Frequency" )
                                                .ToFrequency();
            // Counts the payrolls with the same frequency in the collection as it stands when this
            // row is read. The value therefore depends on row order: an earlier payroll keeps the
            // smaller count it had when it was processed.
            commonPayroll.OccurenceOfFrequency = commonCompany.Payrolls.Where( p => p.Frequency == commonPayroll.Frequency )
                                                              .Count();
            commonPayroll.CurrentPeriodNumber = dataReader.Read<int>( "CurrentPeriod" );

            // Frequency has already been converted by ToFrequency, so only monthly payrolls get a
            // PaymentDateType. Other frequencies keep their existing value.
            if ( commonPayroll.Frequency == "M" )
            {
                commonPayroll.PaymentDateType = dataReader.Read<string>( "MonthlyDateMode" )
                                                          .ToPaymentDateType();
            }

            // The year comes from the company's database version, not from the row.
            commonPayroll.Year = commonCompany.DatabaseYearVersion;
            return true;
        }

        public bool GetPayrollPeriods( CommonPayroll commonPayroll )
        {
            // The filter combines tax year, the frequency converted back to source form with
            // To12PayFrequency, and the payroll id. It therefore targets this payroll's
            // current-period row.
            string selectStatement =
                $@"SELECT 
                                Payroll,
                                CurrentPeriod,
                                Frequency,
                                PeriodStartDate,
                                PayDate,
                                LastWorkDay
                            FROM Payroll 
                            WHERE CurrentYear = {_12PayTaxYear} AND Frequency = '{commonPayroll.Frequency.To12PayFrequency()}' AND Payroll = '{commonPayroll.Id}'";

            // The outcome of PopulateItems is discarded, and the method always reports true.
            PopulateItems<CommonPayroll>( commonPayroll, selectStatement, PopulatePayrollPeriod );
            return true;
        }

        private bool PopulatePayrollPeriod( CommonPayroll commonPayroll, OleDbDataReader dataReader )
        {
            // The period is keyed by CurrentPeriod, so each matching row fills the entry for that
            // period number.
            CommonPayrollPeriod commonPayrollPeriod = commonPayroll.PayrollPeriods.Item( dataReader.Read<int>( "CurrentPeriod" ), true, true );

            commonPayrollPeriod.PayDate = dataReader.Read<DateTime>( "PayDate" );
            // LastWorkDay ends both the tax dates and the period dates; the start is worked back
            // from it. PayDate is stored separately and plays no part in the range.
            commonPayrollPeriod.TaxDates.From = FirstDateForPeriodEnding(
                dataReader.Read<DateTime>( "LastWorkDay" ),
                commonPayroll.Frequency
            );
            commonPayrollPeriod.TaxDates.To = dataReader.Read<DateTime>( "LastWorkDay" );
            commonPayrollPeriod.PeriodDates.From = commonPayrollPeriod.TaxDates.From;
            commonPayrollPeriod.PeriodDates.To = commonPayrollPeriod.TaxDates.To;
            return true;
        }

        public DateTime FirstDateForPeriodEnding( DateTime p_LastWorkDay, string p_Frequency )
        {
            // Monthly frequencies step to the day after the last work day, then back by the
            // frequency's multiplier in months. With a multiplier of 1, a last work day on the
            // 25th gives the 26th of the previous month. Other frequencies subtract the day count
            // minus one. For example, with 7 days the result is LastWorkDay minus 6, an inclusive
            // seven-day span.
            return p_Frequency.IsMonthly()
                       ? p_LastWorkDay.AddDays( 1 ).AddMonths( -p_Frequency.ToMultiplier() )
                       : p_LastWorkDay.AddDays( 1 - p_Frequency.To12PayFrequency().ToDaysInFrequency() );
        }

        public bool GetCompany( CommonCompany commonCompany )
        {
            // Company and CompanySupplement are joined on ID, and PopulateItem maps a single
            // resulting row.
            var selectStatement =
                @"SELECT Name,
                          Address1,
                          Address2,
                          Address3,
                          Address4,
                          Postcode,
                          Country,
                          HMRCOffice,
                          PAYEReference,
                          TaxDistrict,
                          eP14SenderID,
                          eP14Password,
                          HMRCPaymentRefPAYE,
                          COTAXUTR,
                          SAUTR,
                          EmployerNIAllowance,
                          AllowApprenticeshipLevy,
                          SXPSmall,
                          HMRCSender,
                          eMailAddress,
                          ePhone,
                          eContact,
                          RTIStatus
                   FROM Company INNER JOIN CompanySupplement ON Company.ID = CompanySupplement.ID";

            // The current connection is closed and dropped, so OpenConnection builds a new one
            // from commonCompany.FileLocation. Every later query, including the levy lookup in
            // PopulateCompany, then runs against that file.
            _connection.CloseConnection();
            _connection = null;

            OpenConnection( ref _connection, commonCompany.FileLocation );

            return PopulateItem<CommonCompany>( commonCompany, selectStatement, PopulateCompany );
        }

        private string GetFirstname( string fullname )
        {
            // Takes the first space-separated token, so "Jo Smith" gives "Jo". A single word is
            // returned whole, which makes it both forename and surname.
            return !string.IsNullOrEmpty( fullname )
                       ? fullname.Split( ' ' )[ 0 ]
                       : null;
        }

        private string GetSurname( string fullname )
        {
            if ( string.IsNullOrEmpty( fullname ) )
            {
                return null;
            }

            // Takes the last token, so "Ann Marie Smith" gives "Smith" and the middle name is
            // dropped. A trailing space yields an empty surname, because Split keeps empty
            // entries.
            var names = fullname.Split( ' ' );
            return names.Last();
        }

        /// <summary>
        /// Takes the connection by ref so the caller's field receives any newly created object. A
        /// connection is built from the trimmed path only when the reference is null, it is opened
        /// only when not already open, and the final open state is returned.
        /// </summary>
        private bool OpenConnection(ref OleDbConnection connection, string databasePath)
        {
            try
            {
                if (!connection.ConnectionIsOpen())
                {
                    if (connection == null)
                    {
                        var locationTrimmed = databasePath.Trim();

                        connection = new OleDbConnection(locationTrimmed.AsConnectionString(""));
                    }

                    connection.Open();
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }

            return connection.ConnectionIsOpen();
        }

        private bool PopulateCompany( CommonCompany commonCompany, OleDbDataReader dataReader )
        {
            commonCompany.Name = dataReader.Read<string>( "Name" );

            commonCompany.Address.Line1 = dataReader.Read<string>( "Address1" );
            commonCompany.Address.Line2 = dataReader.Read<string>( "Address2" );
            commonCompany.Address.Line3 = dataReader.Read<string>( "Address3" );
            commonCompany.Address.Line4 = dataReader.Read<string>( "Address4" );
            commonCompany.Address.Postcode = dataReader.Read<string>( "Postcode" );
            commonCompany.Address.Country = dataReader.Read<string>( "Country" );

            commonCompany.TaxDistrictName = dataReader.Read<string>( "TaxDistrict" );
            commonCompany.TaxAccountNo = dataReader.Read<string>( "HMRCPaymentRefPAYE" );
            commonCompany.TaxEmployerRef = dataReader.Read<string>( "PAYEReference" );
            commonCompany.TaxDistrictNo = dataReader.Read<string>( "HMRCOffice" );

            commonCompany.SmallEmployerRelief = dataReader.Read<bool>( "SXPSmall" );

            commonCompany.EmploymentAllowance = dataReader.Read<bool>( "EmployerNIAllowance" );
            // The allowance cap comes from CommonUtils for the company's database year and is zero
            // when the flag is off.
            commonCompany.MaxEmploymentAllowance = commonCompany.EmploymentAllowance
                                                       ? CommonUtils.GetEmploymentAllowance( commonCompany.DatabaseYearVersion )
                                                       : decimal.Zero;

            commonCompany.SAUTR = dataReader.Read<string>( "SAUTR" );
            commonCompany.CoTaxRef = dataReader.Read<string>( "COTAXUTR" );

            commonCompany.ApprenticeshipLevyEnabled = dataReader.Read<bool>( "AllowApprenticeshipLevy" );
            // The levy lookup uses _connection, which GetCompany reopened against this company's
            // file just before this callback runs.
            commonCompany.MaxApprenticeshipLevy = commonCompany.ApprenticeshipLevyEnabled
                                                      ? GetMaxAppLevyAllowance( commonCompany, _connection )
                                                      : decimal.Zero;

            commonCompany.IROSSender = dataReader.Read<string>( "HMRCSender" );
            commonCompany.IROSLogon.Username = dataReader.Read<string>( "eP14SenderID" );
            commonCompany.IROSLogon.Password = dataReader.Read<string>( "eP14Password" );
            // The single eContact value is split into a forename (first word) and a surname (last
            // word).
            commonCompany.IROSContact.Forename = GetFirstname( dataReader.Read<string>( "eContact" ) );
            commonCompany.IROSContact.Surname = GetSurname( dataReader.Read<string>( "eContact" ) );
            commonCompany.IROSContact.Telephone = dataReader.Read<string>( "ePhone" );
            commonCompany.IROSContact.Email = dataReader.Read<string>( "eMailAddress" );
            // Always false, whatever the source data holds.
            commonCompany.IROSInBound = false;

            // These follow-on steps run inside the row callback, after the fields above are
            // assigned, so they can read the populated company values.
            PopulateCompanyOpeningBalances( commonCompany );
            PopulateHolidaySetup( commonCompany );
            PopulateCompanyEvcSettings( commonCompany );

            return true;
        }
    }
}
