/*
 * Reads payroll data out of EldaFen Access databases over OLE DB and copies it into the common
 * migration model. GetCompanies first reads a company index database named by the configuration,
 * then opens each listed company's own data file. It registers only companies whose current tax
 * year matches the configured year, along with counts and flags taken from that file. GetCompany
 * then points the shared _connection at one company's file, and the Get methods for banks, bank
 * accounts, cars and car allocations query that connection through PopulateItem or PopulateItems,
 * which hand rows to a Populate callback. Banks must be read before bank accounts, and cars before
 * car allocations, because the later rows link to the earlier ones by sort code or car ID.
 */
using System.Linq;
using System.Collections.Generic;
using System.Data.OleDb;

using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;

using BRAROZO.Payroll.Migration.Products.EldaFen.Extensions;

namespace BRAROZO.Payroll.Migration.Products.EldaFen.Services
{
    [System.Serializable]
    public partial class SourceService
    {
        /// <summary>
        /// Supplies the company index path, the tax year used by every year-bounded query, and the
        /// install location used when building connection strings.
        /// </summary>
        private IConfig _configuration;
        private IAPIAuditUpgrade _commonAudit;
        /// <summary>
        /// Shared connection to the company file chosen by GetCompany; PopulateItem and
        /// PopulateItems run every query on it, so GetCompany has to run before any of the
        /// per-company Get methods.
        /// </summary>
        private OleDbConnection _connection;
        /// <summary>
        /// Replaced with a new empty list each time GetCompany is called, so codes gathered for one
        /// company do not carry over to the next.
        /// </summary>
        private List<string> adjustmentCodes = new List<string>();
        private List<EmployeeDefaultsFieldID> fieldsInUse;
        private int payrollId;

        /// <summary>
        /// The audit object is used at once to log the connection message, so it must not be null;
        /// the configuration is stored only after that entry is written.
        /// </summary>
        public SourceService(IConfig config, IAPIAuditUpgrade commonAudit)
        {
            _commonAudit = commonAudit;
            _commonAudit.Add("Connected To EldaFen", APIAuditLevel.Information);
            _configuration = config;
        }


        //Dispose system ojbects
        public bool Dispose()
        {
            // Only the references are dropped here; the method returns true in every case.
            _commonAudit = null;
            _configuration = null;
            _connection = null;

            return true;
        }

        /// <summary>
        /// Returns true on every path that does not throw, including when the company index file is
        /// missing, in which case no companies are added.
        /// </summary>
        public bool GetCompanies(CommonProduct commonProduct)
        {

            if (System.IO.File.Exists(_configuration.CompanyConfigLocation) == false)
                return true;


            OleDbConnection cmpConnection = null;

            // The index connection is local to this method and is closed at its end, separately
            // from the shared _connection.
            if (OpenConnection(ref cmpConnection, _configuration.CompanyConfigLocation))
            {
                OleDbDataReader reader = null;
                // Rows without a data folder and the row with ID 0 are filtered out, so only real
                // companies with a location are visited.
                if (cmpConnection.OpenReader(ref reader, "SELECT * FROM COMPANIES WHERE DataFileLocation IS NOT NULL AND ID <>0 ", false))
                {
                    while (reader.Read())
                    {
                        int companyTaxYear = 0;
                        int companyId = reader.Read("ID", 0);
                        // The data file name is the company ID padded to four digits plus
                        // DATA.mdb: ID 7 in folder C:\Data gives C:\Data\0007DATA.mdb.
                        string companyDatabaseFileLocation = System.IO.Path.Combine(reader.Read("DataFileLocation", (string)null), companyId.ToString("0000") + "DATA.mdb");

                        // A company whose data file is absent is skipped silently rather than
                        // reported.
                        if (!System.IO.File.Exists(companyDatabaseFileLocation)) continue;

                        OleDbConnection companyDbConnection = null;

                        if (OpenConnection(ref companyDbConnection, companyDatabaseFileLocation))
                        {
                            OleDbDataReader companyDbReader = null;

                            if (companyDbConnection.OpenReader(ref companyDbReader, "SELECT * FROM Company", false))
                            {
                                // With an empty Company table companyTaxYear stays 0, so the
                                // company is skipped unless the configured tax year is also 0.
                                if (companyDbReader.HasRows)
                                {
                                    companyDbReader.Read();
                                    companyTaxYear = companyDbReader.Read("CurrentTaxYear", 0);
                                }
                                companyDbReader.CloseReader();

                                // Only companies currently on the configured tax year are added to
                                // the product; others are read and then ignored.
                                if (companyTaxYear == _configuration.TaxYear)
                                {
                                    // The company is keyed by the ID from the index database, not
                                    // by any value inside its own data file.
                                    CommonCompany commonCompany = commonProduct.Companies.Item(companyId, true, true);
                                    commonCompany.FileLocation = companyDatabaseFileLocation;
                                    commonCompany.DatabaseYearVersion = _configuration.TaxYear;

                                    if (companyDbConnection.OpenReader(ref companyDbReader, "SELECT TOP 1 Name, CeasedTradingDate FROM Company", false))
                                    {
                                        if (companyDbReader.HasRows)
                                        {
                                            companyDbReader.Read();
                                            // The date is read with DateTime's default value as
                                            // the fallback and then turned into a nullable value.
                                            commonCompany.CeasedTradingDate = companyDbReader.Read("CeasedTradingDate", default(System.DateTime)).ConvertToNullable();
                                            commonCompany.Name = companyDbReader.Read("Name", (string)null);
                                        }
                                        companyDbReader.CloseReader();
                                    }

                                    // These four helpers all run on the company's own connection,
                                    // which is still open here and is closed only after this
                                    // block.
                                    commonCompany.AllCalculatedPeriodsFinalised = AllPeriodsFinalised(companyDbConnection);
                                    commonCompany.EmployeeCount = GetEmployeeCount(companyDbConnection);
                                    commonCompany.NumberOfPayrolls = GetNumberOfPayrolls(companyDbConnection, false);
                                    commonCompany.NumberOfIncompletePayrollsTaxYear = GetNumberOfPayrolls(companyDbConnection, true);

                                    if (commonCompany.TaxYearCompletionState != TaxYearCompletionState.None)
                                    {
                                        // DatabaseYearVersion goes up by one when the tax year is
                                        // not incomplete (None). A company whose configured year is
                                        // 2020 and is not incomplete is recorded with version 2021.
                                        // This has to come after the payroll counts and the
                                        // finalised flag are set, because the completion state may
                                        // be derived from them.
                                        commonCompany.DatabaseYearVersion += 1;
                                    }
                                }
                            }
                            // Each company's connection is closed after it is read, whether or not
                            // the company was kept.
                            companyDbConnection.CloseConnection();
                        }
                    }
                    reader.CloseReader();
                }
                cmpConnection.CloseConnection();
            }
            return true;
        }

        /// <summary>
        /// Counts periods in the configured year that have been calculated but not finalised, and
        /// returns true only when that count is zero.
        /// </summary>
        private bool AllPeriodsFinalised(OleDbConnection companyDbconnection)
        {
            // Period numbers carry the year as a prefix: with TaxYear 2020 the range becomes
            // 2020000 to 2020999, which covers every period of that year.
            string sqlPeriod = string.Format(@"SELECT COUNT(*) as UnfinalisedPeriods
                FROM PayrollCalendar
                WHERE PeriodNo >= {0}000 AND PeriodNo <= {1}999
                    AND Calculated=True AND Finalised=False", _configuration.TaxYear, _configuration.TaxYear);

            return DataExtensions.SelectDBValue(ref companyDbconnection, sqlPeriod, 0) == 0;
        }

        /// <summary>
        /// Counts distinct pay frequencies in the year's calendar, so two weekly periods and one
        /// monthly period give 2. With onlyIncompletePayrolls set, the count is limited to
        /// frequencies that still have unfinalised periods.
        /// </summary>
        private int GetNumberOfPayrolls(OleDbConnection companyDbConnection, bool onlyIncompletePayrolls)
        {
            // The inner DISTINCT query is wrapped in an outer COUNT because counting distinct
            // values has to be done that way on this database; the optional filter text is placed
            // after the year range.
            string sqlPayroll = string.Format(@"SELECT COUNT(*) FROM (SELECT Distinct PayFrequency FROM PayrollCalendar 
                           WHERE PeriodNo >= {0}000 AND PeriodNo <= {1}999 {2})", _configuration.TaxYear, _configuration.TaxYear, (onlyIncompletePayrolls ? "AND Finalised = False" : ""));

            return DataExtensions.SelectDBValue(ref companyDbConnection, sqlPayroll, 0);
        }

        private int GetEmployeeCount(OleDbConnection companyDbConnection)
        {
            return DataExtensions.SelectDBValue(ref companyDbConnection, "SELECT COUNT(*) as EmployeeCount FROM Employees", 0);
        }

        /// <summary>
        /// Runs one query on _connection and passes the reader to the callback once. The callback's
        /// return value is ignored, and true is returned.
        /// </summary>
        private bool PopulateItem<T>(T commonData, string sql, System.Func<T, OleDbDataReader, bool> populateFunction)
        {
            OleDbDataReader reader = null;
            // The third OpenReader argument is true here but false in PopulateItems, which calls
            // Read itself for each row.
            if (_connection.OpenReader(ref reader, sql, true))
                populateFunction(commonData, reader);

            reader.Close();

            return true;
        }

        /// <summary>
        /// Calls the callback once per row returned, so an empty result leaves the target
        /// untouched. The method still returns true.
        /// </summary>
        private bool PopulateItems<T>(T commonData, string sql, System.Func<T, OleDbDataReader, bool> populateFunction)
        {
            OleDbDataReader reader = null;

            if (_connection.OpenReader(ref reader, sql, false))
                while (reader.Read())
                    populateFunction(commonData, reader);

            reader.Close();

            return true;
        }

        /// <summary>
        /// Analysis codes are not read from this source; the method only reports success.
        /// </summary>
        public bool GetAnalysisCodes(CommonCompany commonCompany)
        {
            return true;
        }

        public bool GetBankAccounts(CommonCompany commonCompany)
        {
            // The length filter keeps only sort codes of exactly eight characters, such as
            // 12-34-56 with its dashes.
            return PopulateItems(commonCompany, @"SELECT 
                AccountName,
                AccountNo,
                BankSpare1,
                CompanyBankNo,
                BankSortCode
            FROM CompanyBanks 
            WHERE LEN(BankSortCode) = 8", PopulateBankAccount);
        }

        private bool PopulateBankAccount(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            // Accounts are keyed by CompanyBankNo from the source rather than by read order.
            var commonAccount = commonCompany.BankAccounts.Item(dataReader.Read("CompanyBankNo", 0), true, true);
            // The bank is matched by sort code against banks already loaded by GetBanks. If no
            // match is found, or GetBanks has not run, Bank is left null.
            commonAccount.Bank = commonCompany.Banks.FirstOrDefault(bank => bank.SortCode == dataReader.Read("BankSortCode", (string)null));
            commonAccount.AccountName = dataReader.Read("AccountName", (string)null);
            commonAccount.AccountNo = dataReader.Read("AccountNo", (string)null);
            commonAccount.Reference1 = dataReader.Read("BankSpare1", (string)null);

            return true;
        }

        public bool GetBanks(CommonCompany commonCompany)
        {
            return this.PopulateItems(commonCompany, @"SELECT 
                SortCode,
                Branch,
                Name
            FROM Banks", PopulateBank);
        }

        private bool PopulateBank(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            // Banks have no source key, so each row asks for the key one past the current count:
            // after two banks the third is requested with key 3.
            CommonBank commonBank = commonCompany.Banks.Item(commonCompany.Banks.Count + 1, true, true);
            commonBank.SortCode = dataReader.Read("SortCode", (string)null);
            commonBank.BranchName = dataReader.Read("Branch", (string)null);
            commonBank.Name = dataReader.Read("Name", (string)null);
          
            return true;
        }

        public bool GetCarAllocations(CommonEmployee commonEmployee)
        {
            // Only live allocations for this employee in the company's year are read; archived or
            // deleted rows are excluded.
            string sql = string.Format(@"SELECT                    
                    CarID, 
                    StartDate,
                    AllocationID,
                    EndDate,
                    PriceAccessories,
                    EmployeeCarContribution,
                    FuelStartDate,
                    FuelEndDate,
                    EmployeeUsageContribution,
                    ToDateValue
                FROM
                    CarAllocations WHERE EmployeeID = {0} AND TaxYear = {1} AND IsArchived = 0 AND IsDeleted = 0 ", commonEmployee.Id, commonEmployee.Payroll.Company.Year);

            return this.PopulateItems(commonEmployee, sql,
                PopulateCarAllocation);
        }

        private bool PopulateCarAllocation(CommonEmployee commonEmployee, OleDbDataReader dataReader)
        {
            // Allocations are keyed by AllocationID, while CarID is kept as text in Code.
            CommonCarAllocation commonCarAllocation = commonEmployee.CarAllocations.Item(dataReader.Read("AllocationID", 0), true, true);
            commonCarAllocation.Code = dataReader.Read("CarID", 0).ToString();

            // The car is linked by ID from the company's Cars collection, so GetCars must have run
            // first or Car stays null.
            commonCarAllocation.Car = commonEmployee.Payroll.Company.Cars.FirstOrDefault(car => car.Id == dataReader.Read("CarID", 0));
            commonCarAllocation.AllocationDates.From = dataReader.Read("StartDate", default(System.DateTime));
            commonCarAllocation.AllocationDates.To = dataReader.Read("EndDate", default(System.DateTime));
            commonCarAllocation.FuelDates.From = dataReader.Read("FuelStartDate", default(System.DateTime));
            commonCarAllocation.FuelDates.To = dataReader.Read("FuelEndDate", default(System.DateTime));
            // A null FuelStartDate means no fuel benefit; any stored start date sets Fuel to true.
            commonCarAllocation.Fuel = !dataReader.ReadIsNull<System.DateTime>("FuelStartDate");
            commonCarAllocation.PriceOfAccessories = dataReader.Read("PriceAccessories", default(decimal));
            commonCarAllocation.CarContribution = dataReader.Read("EmployeeCarContribution", default(decimal));
            commonCarAllocation.UsageContribution = dataReader.Read("EmployeeUsageContribution", default(decimal));
            commonCarAllocation.Paid = dataReader.Read("ToDateValue", default(decimal));

            return true;
        }

        public bool GetCars(CommonCompany commonCompany)
        {
             // DISTINCT removes rows that are identical in every selected column; rows for the
             // same CarID that still differ are all passed on and write into the same CommonCar.
             return this.PopulateItems(commonCompany, @"SELECT DISTINCT                    
                    CarID,
                    Registration,
                    Registered,
                    Make,
                    Model,
                    FuelType,
                    CO2Emissions,
                    PriceNew, 
                    PriceAccessories,
                    Description,
                    EngineSize,
                    ZeroEmissionsMileage
                FROM
                    Cars", PopulateCar);
        }

        private bool PopulateCar(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            CommonCar commonCar = commonCompany.Cars.Item(dataReader.Read("CarID", 0), true, true);
            commonCar.Code = dataReader.Read("Registration", (string)null);
            commonCar.Make = dataReader.Read("Make", (string)null);
            commonCar.Model = dataReader.Read("Model", (string)null);
            commonCar.Registered = dataReader.Read("Registered", default(System.DateTime));
            commonCar.FuelType = ToCommonFuelType(dataReader.Read("FuelType", (string)null));
            // A CO2 value of zero or more counts as an approved emissions figure; a negative value
            // marks a car without one.
            commonCar.HasApprovedEmissionsValue = dataReader.Read("CO2Emissions", 0) >= 0;
            commonCar.CO2Emissions = commonCar.HasApprovedEmissionsValue ? dataReader.Read("CO2Emissions", 0) : 0;
            // Engine size is kept only for cars without an approved emissions figure, so exactly
            // one of CO2Emissions and EngineSize can be non-zero.
            commonCar.EngineSize = commonCar.HasApprovedEmissionsValue ? 0 : dataReader.Read("EngineSize", 0);
            commonCar.Price = dataReader.Read("PriceNew", default(decimal));
            commonCar.AccessoriesPrice = dataReader.Read("PriceAccessories", default(decimal));
            commonCar.Description = dataReader.Read("Description", (string)null);
            // Negative mileage values are stored as 0.
            commonCar.ZeroEmissionMileage = dataReader.Read("ZeroEmissionsMileage", 0) >= 0 ? dataReader.Read("ZeroEmissionsMileage", 0) : 0;

            return true;
        }

        /// <summary>
        /// Maps the single-character fuel code to the common enum; null or any code outside 0 to 4
        /// falls back to Hybrid.
        /// </summary>
        private static CommonCar.EFuelType ToCommonFuelType(string fuelTypedescription)
        {
            CommonCar.EFuelType commonFuelType = CommonCar.EFuelType.Hybrid;

            switch (fuelTypedescription)
            {
                case "0": // Petrol
                    commonFuelType = CommonCar.EFuelType.Petrol;
                    break;
                case "1": // Diesel
                    commonFuelType = CommonCar.EFuelType.Diesel;
                    break;
                case "2": // Electric
                    commonFuelType = CommonCar.EFuelType.Electric;
                    break;
                case "3": // Hybrid
                    commonFuelType = CommonCar.EFuelType.Hybrid;
                    break;
                case "4": // Gas
                    commonFuelType = CommonCar.EFuelType.Gas;
                    break;
            }
            return commonFuelType;
        }

        /// <summary>
        /// Points the shared _connection at this company's file before reading the single Company
        /// row, so every later per-company query reads the same database.
        /// </summary>
        public bool GetCompany(CommonCompany commonCompany)
        {
            //Reset variables for next company
            this.adjustmentCodes = new List<string>();
            
            //Database connection
            _connection.CloseConnection();
            _connection = null;
            // The reference is set to null first so that OpenConnection builds a new connection
            // for this company's path instead of reopening the previous one.
            OpenConnection(ref _connection, commonCompany.FileLocation);

            //Get the company details
            return this.PopulateItem(commonCompany, @"SELECT TOP 1 
                               Address1,
                               Address2, 
                               Address3, 
                               Address4, 
                               Address5,
                               ApprenticeshipLevyAllowance,
                               ApprenticeshipLevyEnabled,
                               EmploymentAllowance,                                
                               EmploymentAllowanceAmount,
                               IROSEmail,
                               IROSForename,
                               IROSInBound,
                               IROSID,
                               IROSIYM,
                               IROSPassword,
                               IROSRole,
                               IROSSender,
                               IROSSurname,
                               IROSTelephone,
                               IROSTitle,
                               Name,
                               PreferencesString,
                               RTISAUTR,
                               RTICompanyTaxRef,
                               TaxAccountNumber,
                               TaxDistrictNo,
                               TaxEmployerRef,
                               DefaultHolidayAllowance,
                               DefaultHolidayPeriod, 
                               P35Amount6
                      FROM Company", PopulateCompany);
        }

        /// <summary>
        /// The connection is passed by ref so that a newly created connection reaches the caller's
        /// variable. A new connection is built only when the reference is null, using the trimmed
        /// path and the source install location; an existing closed one is simply reopened.
        /// </summary>
        private bool OpenConnection(ref OleDbConnection connection, string databasePath)
        {
            try
            {
                if (!connection.ConnectionIsOpen())
                {
                    if (connection == null)
                    {
                        string path = databasePath.Trim();
                        connection = new OleDbConnection(path.AsConnectionString(_configuration.SourceInstallLocation));
                    }

                    connection.Open();
                }
            }
            catch (System.Exception exceptionResult)
            {
                // Exceptions from building or opening the connection are passed on to the caller,
                // so a bad database path ends the calling Get method.
                throw exceptionResult;
            }

            // The result is the connection's open state after the attempt.
            return connection.ConnectionIsOpen();
        }


        private bool PopulateCompany(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            commonCompany.Name = dataReader.Read("Name", (string)null);

            commonCompany.Address.Line1 = dataReader.Read("Address1", (string)null);
            commonCompany.Address.Line2 = dataReader.Read("Address2", (string)null);
            commonCompany.Address.Line3 = dataReader.Read("Address3", (string)null);
            commonCompany.Address.Line4 = dataReader.Read("Address4", (string)null);
            // The fifth address column is stored as the postcode, not as a fifth address line.
            commonCompany.Address.Postcode = dataReader.Read("Address5", (string)null);

            commonCompany.TaxAccountNo = dataReader.Read("TaxAccountNumber", (string)null);
            commonCompany.TaxEmployerRef = dataReader.Read("TaxEmployerRef", (string)null);
            commonCompany.TaxDistrictNo = dataReader.Read("TaxDistrictNo", (string)null);

            commonCompany.EmploymentAllowance = dataReader.Read("EmploymentAllowance", false);
            // The allowance amount is taken only when the employment allowance flag is set;
            // otherwise the cap is zero whatever the column holds.
            commonCompany.MaxEmploymentAllowance = (commonCompany.EmploymentAllowance ? dataReader.Read("EmploymentAllowanceAmount", default(decimal)) : decimal.Zero);

            commonCompany.ApprenticeshipLevyEnabled = dataReader.Read("ApprenticeshipLevyEnabled", false);
            // The levy allowance follows the same rule: zero unless the levy is enabled.
            commonCompany.MaxApprenticeshipLevy = (commonCompany.ApprenticeshipLevyEnabled ? dataReader.Read("ApprenticeshipLevyAllowance", default(decimal)) : decimal.Zero);

            var preferenceString = dataReader.Read("PreferencesString", (string)null);
            // Small employer relief is set from the first character of PreferencesString. A null
            // or empty string gives false.
            commonCompany.SmallEmployerRelief = !string.IsNullOrEmpty(preferenceString) && preferenceString.Substring(0, 1) == "1";
            commonCompany.CoTaxRef = dataReader.Read("RTICompanyTaxRef", (string)null);
            commonCompany.SAUTR = dataReader.Read("RTISAUTR", (string)null);

            //Brarozo Online Submissions Settings
            this.PopulateIROSFields(commonCompany, dataReader);

            //holiday defaults
            PopulateHolidaySetup(commonCompany, dataReader);

            //Populate Opening balance for yearly total nic
            decimal balanceNAtYearEnd = dataReader.Read("P35Amount6", default(decimal));
            // The P35Amount6 figure is passed on as the company's opening balance for yearly total
            // NIC.
            PopulateCompanyOpeningBalances(commonCompany, balanceNAtYearEnd);

            PopulateCompanyEvcDetails(commonCompany);
            
            return true;
        }

        private static void PopulateHolidaySetup(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            commonCompany.DefaultHolidayAllowance = dataReader.Read("DefaultHolidayAllowance", default(decimal));
            commonCompany.DefaultHolidayPeriod = dataReader.Read("DefaultHolidayPeriod", (string)null).ToCommonHolidayPeriodType();
            // Set to true for every company regardless of source data.
            commonCompany.EmployeesCanOverrideHolidaySetup = true;
        }

        /// <summary>
        /// Copies the online submission contact, logon, inbound and sender settings from the same
        /// Company row that PopulateCompany is reading.
        /// </summary>
        private void PopulateIROSFields(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            commonCompany.IROSContact = IROSContactFromCompany(dataReader);
            commonCompany.IROSLogon = IROSLogonFromCompany(dataReader);
            commonCompany.IROSInBound = IROSInBoundFromCompany(dataReader);
            commonCompany.IROSSender = dataReader.Read("IROSSender", (string)null);
        }

        /// <summary>
        /// Builds a new contact from the row's IROS columns; any null column leaves that field
        /// null.
        /// </summary>
        private CommonContact IROSContactFromCompany(OleDbDataReader dataReader)
        {
            return new CommonContact
            {
                Forename = dataReader.Read("IROSForename", (string)null),
                Surname = dataReader.Read("IROSSurname", (string)null),
                Title = dataReader.Read("IROSTitle", (string)null),
                Email = dataReader.Read("IROSEmail", (string)null),
                Telephone = dataReader.Read("IROSTelephone", (string)null)
            };

        }
    }

}
