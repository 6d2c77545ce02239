/*
 * Reads company, bank and car data for a payroll migration out of a SQL Server database and copies
 * it into the shared Common objects. GetCompanies runs first: it opens a server-level connection,
 * lists every company definition, and keeps only the companies whose own database records the
 * configured tax year. GetCompany then reopens the shared _connection against one company's
 * database. The other Get methods run their queries on that connection through PopulateItem or
 * PopulateItems. Lookups between collections need a set order: GetBanks before GetBankAccounts,
 * and GetCars before GetCarAllocations.
 */
#region References

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Products.EarnieIQ.Extensions;

#endregion

namespace BRAROZO.Payroll.Migration.Products.EarnieIQ.Services
{
    /// <summary>
    ///     Source Service is resposible for making calls to the source system database.
    ///     Populating all Common objects
    /// </summary>
    [Serializable]
    public partial class SourceService
    {
        /// <summary>
        /// Supplies SourceDataLocation (the server name) and TaxYear. Both decide which company
        /// databases are loaded and which car allocations are read.
        /// </summary>
        private IConfig _configuration;
        private List<string> adjustmentCodes = new List<string>();
        private IAPIAuditUpgrade _commonAudit;
        /// <summary>
        /// Shared connection used by PopulateItem, PopulateItems and
        /// PopulateCompanyFromSingleSetting. GetCompany replaces it with one bound to a single
        /// company database, so it must run before any of those.
        /// </summary>
        private SqlConnection _connection;
        private string _masterKey;
        private bool _defaultsFound;

        /// <summary>
        /// Set in GetCompanies from the product, then reused by GetCompany to reopen _connection.
        /// GetCompanies must therefore run before GetCompany.
        /// </summary>
        private string _sqlPassword = string.Empty;
        private string _sqlServerName = string.Empty;
        private bool employeeHasOtherExpensesWarning;

        //Helper
        private CommonContact _pensionContact;
        private bool _isLinkedToOE;

        /// <summary>
        /// </summary>
        /// <param name="config"></param>
        /// <param name="commonAudit"></param>
        public SourceService(IConfig config, IAPIAuditUpgrade commonAudit)
        {
            // The audit object is stored first because it receives an information entry straight
            // away, before the configuration is kept.
            _commonAudit = commonAudit;
            _commonAudit.Add("Connected To EarnieIQ", APIAuditLevel.Information);
            _configuration = config;
        }

        /// <summary>
        ///     Disposes of all connections/objects held by Source Service
        /// </summary>
        /// <returns></returns>
        public bool Dispose()
        {
            // Only the references held by this service are dropped here. The method returns true
            // in every case.
            _commonAudit = null;
            _configuration = null;
            _connection = null;
            return true;
        }

        /// <summary>
        ///     Begins the retrieval of all Companies in the selected Year
        /// </summary>
        /// <param name="commonProduct"></param>
        /// <returns></returns>
        public bool GetCompanies(CommonProduct commonProduct)
        {
            // Credentials are kept in fields so that AddCompanyIfInTaxYear and GetCompany can open
            // their own connections later.
            _sqlPassword = commonProduct.SqlDatabasePassword;
            _sqlServerName = _configuration.SourceDataLocation;
            SqlConnection connection = null;

            // No database name is passed, so this connection works at server level. Company
            // databases are then reached by three-part names.
            if (OpenConnection(ref connection, _sqlServerName, _sqlPassword))
            {
                SqlDataReader companyDefinitions = null;
                // Company number 0 is excluded. Each remaining definition is checked against the
                // tax year one at a time.
                if (connection.OpenReader(ref companyDefinitions, @"SELECT * FROM CompanyDefinitions WHERE CompanyNumber <> 0"))
                {
                    while (companyDefinitions.Read())
                    {
                        AddCompanyIfInTaxYear(
                            commonProduct,
                            _sqlServerName,
                            _sqlPassword,
                            companyDefinitions.Read("CompanyNumber", 0),
                            companyDefinitions.Read<string>("Name"));

                    }

                    companyDefinitions.CloseReader();
                }

                connection.CloseConnection();
            }
            // Returns true whether or not the connection or the reader opened, so callers can't
            // tell from the result that nothing was found.
            return true;
        }

        /// <summary>
        ///     Identifies which company databases that are in the current tax year. Added this way so we can work out the number
        ///     out of the collection an avoid any duplication if the company is running payroll for more on one tax year.
        /// </summary>
        private void AddCompanyIfInTaxYear(
            CommonProduct commonProduct,
            string serverName,
            string password,
            int companyNumber,
            string companyName
            )
        {
            // A separate connection is opened for each company, so the outer CompanyDefinitions
            // reader stays open on its own connection while this one queries.
            SqlConnection connection = null;
            //Find the Companies that are linked to our Tax Year
            if (OpenConnection(ref connection, _sqlServerName, _sqlPassword))
            {
                // The number is zero-padded to at least three digits. For example, 7 becomes
                // "007Company" and 123 becomes "123Company".
                var companyDBName = companyNumber.ToString("000") + "Company";

                var sql = @"SELECT Value AS TaxYear FROM [" + companyDBName + @"]..CompanySettings WHERE SettingCode = 27";

                // The setting is read with 0 as its fallback, so a missing row never matches a
                // configured tax year. Only companies whose value equals TaxYear are added.
                if (DataExtensions.SelectDBValue(ref connection, sql, 0) == _configuration.TaxYear)
                {
                    // The company is fetched or created by its number, which keeps one entry per
                    // company even if it is met again.
                    var commonCompany = commonProduct.Companies.Item(companyNumber, true, true);
                    commonCompany.Name = companyName;
                    commonCompany.FileLocation = companyDBName;
                    commonCompany.DatabaseYearVersion = _configuration.TaxYear;

                    // Passes the open server-level connection on. GetBasicCompanyInfo qualifies
                    // each table with the company database name.
                    GetBasicCompanyInfo(companyDBName, connection, commonCompany);
                }

                connection.CloseConnection();
            }
        }

        /// <summary>
        ///     Retreieves the employee number and dates from the company database
        /// </summary>
        /// <param name="companyDBName"></param>
        /// <param name="companyConnection"></param>
        /// <param name="commonCompany"></param>
        /// <returns></returns>
        private void GetBasicCompanyInfo(string companyDBName, SqlConnection companyConnection, CommonCompany commonCompany)
        {
            // The count covers every row in the company's Employees table, with no filter by tax
            // year or leaving date.
            var sql = @"SELECT COUNT(Id) AS EmployeeCount FROM [" + companyDBName + @"]..Employees";
            commonCompany.EmployeeCount = DataExtensions.SelectDBValue(ref companyConnection, sql, 0);

            sql = @"SELECT TradingEndDate FROM [" + companyDBName + @"]..CompanyDetails";
            // The fallback default(DateTime) is passed to ConvertToNullable, which supplies the
            // nullable CeasedTradingDate.
            commonCompany.CeasedTradingDate = DataExtensions
                .SelectDBValue(ref companyConnection, sql, default(DateTime))
                .ConvertToNullable();

            //Not needed for EIQ since we can convert even if the period not calculated/finalised
            commonCompany.AllCalculatedPeriodsFinalised = true;                                
        }

        /// <summary>
        /// Returns true only when a count row comes back and the number of calculated but
        /// unfinalised periods in the tax year is zero. It returns false when the reader fails or
        /// has no rows.
        /// </summary>
        private bool AllPeriodsFinalised(SqlConnection companyDbconnection)
        {
            SqlDataReader periodQuery = null;
            bool unfinalisedFound = false;

            // Period numbers carry the year as a prefix. With TaxYear 2023, the range is 2023000
            // to 2023999.
            if (companyDbconnection.OpenReader(ref periodQuery, string.Format(@"SELECT COUNT(*) as UnfinalisedPeriods
                                                FROM PayrollCalendar
                                                WHERE PeriodNo >= {0}000 AND PeriodNo <= {1}999
                                                AND Calculated=True AND Finalised=False", _configuration.TaxYear, _configuration.TaxYear)))
            {
                if (periodQuery.HasRows)
                {
                    periodQuery.Read();
                    unfinalisedFound = (periodQuery.Read("UnfinalisedPeriods", 0) == 0);
                }

                periodQuery.CloseReader();
            }

            return unfinalisedFound;
        }

        /// <summary>
        /// Counts employees in whatever database the given connection is currently bound to. It
        /// returns 0 if the reader fails or returns no rows.
        /// </summary>
        private int GetEmployeeCount(SqlConnection companyDbConnection)
        {
            SqlDataReader employeeCountReader = null;
            int empCount = 0;

            if (companyDbConnection.OpenReader(ref employeeCountReader, @"SELECT COUNT(*) as EmployeeCount FROM Employees"))
            {
                if (employeeCountReader.HasRows)
                {
                    employeeCountReader.Read();
                    empCount = employeeCountReader.Read("EmployeeCount", 0);
                }

                employeeCountReader.CloseReader();
            }

            return empCount;
        }
        
        #region Generic Methods To Call SQL

        /// <summary>
        /// Reads a single row. It passes true to OpenReader and never calls Read itself, so the
        /// callback reads whatever row OpenReader leaves current. It always returns true, whatever
        /// the callback returns.
        /// </summary>
        private bool PopulateItem<T>(T commonData, string sql, Func<T, SqlDataReader, bool> populateFunction)
        {
            SqlDataReader dataReader = null;

            if (_connection.OpenReader(ref dataReader, sql, true))
                populateFunction(commonData, dataReader);

            dataReader.Close();

            return true;
        }

        /// <summary>
        /// Calls the callback once per row, in reader order, on the shared _connection. The
        /// callback's result is ignored, and the method always returns true.
        /// </summary>
        private bool PopulateItems<T>(T commonData, string sql, Func<T, SqlDataReader, bool> populateFunction)
        {
            SqlDataReader dataReader = null;

            if (_connection.OpenReader(ref dataReader, sql, false))
                while (dataReader.Read())
                {
                    populateFunction(commonData, dataReader);
                }

            dataReader.Close();

            return true;
        }

        #endregion

        #region Company Data Retrieval

        /// <summary>
        ///     Retreieves the Default Analysis codes from a company database
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <returns></returns>
        public bool GetAnalysisCodes(CommonCompany commonCompany)
        {
            // Returns true without querying anything, so the company's analysis codes are left as
            // they are.
            return true;
        }

        /// <summary>
        ///     Retreieves the Bank Accounts from a company database
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <returns></returns>
        public bool GetBankAccounts(CommonCompany commonCompany)
        {
            // Only the company's own account with index 1 is selected, which matches the single
            // slot PopulateBankAccount writes to.
            var sql = @"SELECT 
	            AccountNo,
	            AccountName,
	            BankReference1,
	            SortCode
            FROM BankAccounts
            WHERE IsCompanyAccount = 1 AND AccountIndex = 1";

            return PopulateItems(commonCompany, sql, PopulateBankAccount);
        }

        private bool PopulateBankAccount(CommonCompany commonCompany, SqlDataReader dataReader)
        {
            // Every row writes into account key 1. If several rows came back, the last one read
            // would win.
            var commonBankAccount = commonCompany.BankAccounts.Item(1, true, true);

            // Links to a bank by matching sort code in commonCompany.Banks. GetBanks has to run
            // first, or Bank stays null.
            commonBankAccount.Bank = commonCompany.Banks.FirstOrDefault(bank => bank.SortCode == dataReader.Read<string>("SortCode"));

            commonBankAccount.AccountName = dataReader.Read<string>("AccountName");
            commonBankAccount.AccountNo = dataReader.Read<string>("AccountNo");
            commonBankAccount.Reference1 = dataReader.Read<string>("BankReference1");            

            return true;
        }

        /// <summary>
        ///     Retreieves the Banks from a company database
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <returns></returns>
        public bool GetBanks(CommonCompany commonCompany)
        {            
                // The LEFT JOIN keeps every bank account row even when the system Banks table has
                // no matching sort code. In that case Branch and Name come back empty.
                var sql = @"select BankAccounts.SortCode,
	            Branch,
	            Name
            FROM BankAccounts
            LEFT JOIN eIQSystem..Banks
            ON eIQSystem..Banks.SortCode = BankAccounts.SortCode";

                return PopulateItems(commonCompany, sql, PopulateBank);            
        }

        private bool PopulateBank(CommonCompany commonCompany, SqlDataReader dataReader)
        {
            // Keys are Count + 1, so each row is appended rather than merged. Two accounts with
            // the same sort code produce two bank entries.
            var commonBank = commonCompany.Banks.Item(commonCompany.Banks.Count + 1, true, true);

            commonBank.SortCode = dataReader.Read<string>("SortCode");
            commonBank.BranchName = dataReader.Read<string>("Branch");
            commonBank.Name = dataReader.Read<string>("Name");

            return true;
        }

        #endregion Company Data Retrieval
        #region Employee Data Retrieval

        /// <summary>
        ///     Retrieves the CarAllocations and stores it with the correct employee
        /// </summary>
        /// <param name="commonEmployee"></param>
        /// <returns></returns>
        public bool GetCarAllocations(CommonEmployee commonEmployee)
        {
            // Employee id and company year are formatted into the SQL text. Only allocations whose
            // availability date falls in that year are returned. CarPayments values are summed per
            // allocation through the LEFT JOIN, so an allocation with no payments still gets a
            // row.
            var sql = string.Format(@"SELECT 
                    CarID, 
                    CarAllocations.ID AS AllocationID, 
                    MadeAvialableOn, 
                    CarAllocations.WithDrawnOn, 
                    AccessoryValue, 
                    CapitalContribution, 
                    PrivateSumPaid, 
                    PrivateFuelFrom, 
                    PrivateFuelWithdrawn, 
                    SUM(CarPayments.Value) AS TotalValue
                    FROM CarAllocations
                    LEFT JOIN CarPayments ON CarPayments.CarAllocationID = CarAllocations.ID
                    WHERE EmployeeID = {0} AND dbo.fn_DateToTaxYear(MadeAvialableOn) = {1}
                    GROUP BY CarID, CarAllocations.ID, MadeAvialableOn, CarAllocations.WithDrawnOn, AccessoryValue, CapitalContribution, PrivateSumPaid, PrivateFuelFrom, PrivateFuelWithdrawn", commonEmployee.Id, commonEmployee.Payroll.Company.Year);

            return PopulateItems(commonEmployee, sql, PopulateCarAllocation);
        }

        private bool PopulateCarAllocation(CommonEmployee commonEmployee, SqlDataReader dataReader)
        {
            // The allocation is keyed by its database ID, so re-reading the same allocation
            // updates the existing entry instead of adding a new one.
            var carAllocation = commonEmployee.CarAllocations.Item(dataReader.Read("AllocationID", 0), true, true);
            carAllocation.Code = dataReader.Read("CarID", 0).ToString();
            // Finds the car by ID in the company's Cars collection. GetCars must have run first,
            // or Car stays null.
            carAllocation.Car = commonEmployee.Payroll.Company.Cars.FirstOrDefault(car => car.Id == dataReader.Read("CarID", 0));
            carAllocation.AllocationDates.From = dataReader.Read("MadeAvialableOn", new DateTime());
            carAllocation.AllocationDates.To = dataReader.Read("WithDrawnOn", new DateTime());
            carAllocation.FuelDates.From = dataReader.Read("PrivateFuelFrom", new DateTime());
            carAllocation.FuelDates.To = dataReader.Read("PrivateFuelWithdrawn", new DateTime());
            // Fuel is set whenever a private fuel start date is present, whatever the withdrawal
            // date holds.
            carAllocation.Fuel = !dataReader.ReadIsNull<DateTime>("PrivateFuelFrom");
            carAllocation.PriceOfAccessories = dataReader.Read("AccessoryValue", default(decimal));
            carAllocation.CarContribution = dataReader.Read("CapitalContribution", default(decimal));
            carAllocation.UsageContribution = dataReader.Read("PrivateSumPaid", default(decimal));
            // TotalValue is the SUM over CarPayments, read with 0 as the default for allocations
            // that have no payments.
            carAllocation.Paid = dataReader.Read("TotalValue", default(decimal));

            return true;
        }
        #endregion Employee Data Retrieval
        #region Payroll Data Retrieval

        /// <summary>
        ///     Retreieves the Cars from a company database
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <returns></returns>
        public bool GetCars(CommonCompany commonCompany)
        {
            // ISNULL turns a missing CO2 figure into -1. PopulateCar uses that value to tell an
            // approved emissions figure apart from none.
            var sql =
                @"SELECT ID
	                , RegistrationNo
	                , Make
	                , Model
	                , FirstRegisterted
	                , FuelType
	                , ISNULL(CO2Emissions, -1) AS CO2Emissions
	                , ZeroEmissionsMileage
	                , PriceAtNew
	                , PriceOfAccessories
	                , Decription
	                , EngineSize 
                FROM Cars";
            return PopulateItems(commonCompany, sql, PopulateCar);
        }

        private bool PopulateCar(CommonCompany commonCompany, SqlDataReader dataReader)
        {
            // Cars are keyed by database ID, which is the same key PopulateCarAllocation uses to
            // look them up.
            var commonCar = commonCompany.Cars.Item(dataReader.Read("ID", 0), true, true);

            commonCar.Code = dataReader.Read<string>("RegistrationNo");
            commonCar.Make = dataReader.Read<string>("Make");
            commonCar.Model = dataReader.Read<string>("Model");
            commonCar.Registered = dataReader.Read("FirstRegisterted", new DateTime());
            commonCar.Price = dataReader.Read("PriceAtNew", default(decimal));
            commonCar.AccessoriesPrice = dataReader.Read("PriceOfAccessories", default(decimal));
            commonCar.Description = dataReader.Read<string>("Decription");
            // A CO2 value of 0 or more counts as approved. For example, 120 sets CO2Emissions to
            // 120 and EngineSize to 0, while a NULL (read as -1) sets CO2Emissions to 0 and takes
            // EngineSize from the row.
            commonCar.HasApprovedEmissionsValue = dataReader.Read("CO2Emissions", 0) >= 0;
            commonCar.CO2Emissions = commonCar.HasApprovedEmissionsValue ? dataReader.Read("CO2Emissions", 0) : 0;
            commonCar.EngineSize = commonCar.HasApprovedEmissionsValue ? 0 : dataReader.Read("EngineSize", 0);
            // Negative mileage is clamped to 0, and any other value is copied as it is.
            commonCar.ZeroEmissionMileage = dataReader.Read("ZeroEmissionsMileage", 0) >= 0 ? dataReader.Read("ZeroEmissionsMileage", 0) : 0;
            commonCar.FuelType = ToCommonFuelType(dataReader.Read<string>("FuelType"));

            return true;
        }
        
        /// <summary>
        /// Maps the stored fuel code text: "2" to Electric, "3" to Hybrid, "4" to Petrol and "5" to
        /// Diesel. "0", "1", null and any other text give Unknown.
        /// </summary>
        private static CommonCar.EFuelType ToCommonFuelType(string fuelTypedescription)
        {
            var fuelType = CommonCar.EFuelType.Unknown;

            switch (fuelTypedescription)
            {
                case "0":
                case "1":
                    fuelType = CommonCar.EFuelType.Unknown;
                    break;
                case "2":
                    fuelType = CommonCar.EFuelType.Electric;
                    break;
                case "3":
                    fuelType = CommonCar.EFuelType.Hybrid;
                    break;
                case "4":
                    fuelType = CommonCar.EFuelType.Petrol;
                    break;
                case "5":
                    fuelType = CommonCar.EFuelType.Diesel;
                    break;
            }

            return fuelType;
        }

        /// <summary>
        ///     Retreieves the company details from a company database
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <returns></returns>
        public bool GetCompany(CommonCompany commonCompany)
        {
            // The connection is closed and nulled so that OpenConnection builds a new one bound to
            // this company's database.
            _connection.CloseConnection();
            _connection = null;
            var companyDBName = commonCompany.FileLocation;

            // The result of OpenConnection is not checked, so the populate steps below run on
            // whatever state _connection ends up in.
            OpenConnection(ref _connection, _sqlServerName, _sqlPassword, companyDBName);

            // The && chain runs in order and stops at the first step that returns false.
            // PopulateCompanyFromSingleSetting has to precede PopulateCompanyFromSettings, because
            // it sets the EmploymentAllowance flag that step reads.
            return PopulateCompanyFromDetails(commonCompany)
                && PopulateCompanyFromSingleSetting(commonCompany)
                && PopulateCompanyFromSettings(commonCompany)
                && PopulateIROSFields(commonCompany)
                && PopulateCompanyOpeningBalances(commonCompany)
                && PopulateHolidaySetup(commonCompany);
        }

        /// <summary>
        /// Builds a connection only when the reference is null, then opens it if it is not already
        /// open. An empty databaseName gives the server-level connection used by GetCompanies. It
        /// returns whether the connection ends up open.
        /// </summary>
        private bool OpenConnection(ref SqlConnection connection, string serverName, string password, string databaseName = "")
        {
            try
            {
                if (!connection.ConnectionIsOpen())
                {
                    if (connection == null)
                        connection = new SqlConnection(serverName.Trim().AsConnectionString(password, databaseName));
                    connection.Open();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from building or opening the connection are passed back to the caller
                // rather than turned into a false result.
                throw ex;
            }
            return connection.ConnectionIsOpen();
        }



        private bool PopulateCompanyFromDetails(CommonCompany commonCompany)
        {
            // TOP 1 means only the first CompanyDetails row is used, even if there are several.
            var sql = @"SELECT TOP 1
                        Name,
                        Address1,
                        Address2,
                        Address3,
                        Address4,
                        PostCode,
                        CotaxSautr,
                        CotaxSautrType,
                        TaxAccountNo,
                        TaxReferenceNo,
                        EVCOptedIn, 
                        EVCCompanyID
                FROM CompanyDetails";

            return PopulateItem(commonCompany, sql, PopulateCompanyFromDetails);
        }

        private bool PopulateCompanyFromDetails(CommonCompany commonCompany, SqlDataReader dataReader)
        {
            commonCompany.Name = dataReader.Read<string>("Name");
            commonCompany.Address.Line1 = dataReader.Read<string>("Address1");
            commonCompany.Address.Line2 = dataReader.Read<string>("Address2");
            commonCompany.Address.Line3 = dataReader.Read<string>("Address3");
            commonCompany.Address.Line4 = dataReader.Read<string>("Address4");
            commonCompany.Address.Postcode = dataReader.Read<string>("PostCode");

            // The same column fills one of two fields. Type 2 stores it as CoTaxRef, and any other
            // type, including a missing one read as 0, stores it as SAUTR.
            if (dataReader.Read("CotaxSautrType", default(int)) == 2)
            {
                commonCompany.CoTaxRef = dataReader.Read<string>("CotaxSautr");
            }
            else
            {
                commonCompany.SAUTR = dataReader.Read<string>("CotaxSautr");
            }

            commonCompany.TaxAccountNo = dataReader.Read<string>("TaxAccountNo");
            commonCompany.TaxEmployerRef = dataReader.Read<string>("TaxReferenceNo");

            if (!string.IsNullOrEmpty(dataReader.Read<string>("TaxAccountNo")))
            {
                // The district number is the first three characters of the tax account number. For
                // example, "123PA00012345" gives "123". A non-empty value needs at least three
                // characters.
                commonCompany.TaxDistrictNo = dataReader.Read<string>("TaxAccountNo").Substring(0, 3);
            }

            // Every company read here is marked as not a CIS company.
            commonCompany.IsCISCompany = false;

            commonCompany.EVCSettings.EvcId = dataReader.Read<string>("EVCCompanyID");
            // The opt-in flag is read with true as its default.
            commonCompany.EVCSettings.OptIn = dataReader.Read("EVCOptedIn", true);

            return true;
        }

        private bool PopulateCompanyFromSettings (CommonCompany commonCompany)
        {
         
            var sql = @"SELECT TOP 1
                        ApprenticeLevyIndicatorOn,
                        ApprenticeLevyAllowanceValue,
                        SmallEmployerRelief,
                        EmploymentAllowanceMax
                FROM viewCompanySettings";

            return PopulateItem(commonCompany, sql, PopulateCompanyFromSettings);
        }

        private bool PopulateCompanyFromSettings(CommonCompany commonCompany, SqlDataReader dataReader)
        {          
            // The flag is on only when the text equals "YES" ignoring case. A null value becomes
            // empty text, which gives false.
            commonCompany.ApprenticeshipLevyEnabled = (dataReader.Read<string>("ApprenticeLevyIndicatorOn") ?? string.Empty).ToUpper() == "YES";
            // The levy allowance is only read when the levy is enabled; otherwise the maximum is
            // 0.
            commonCompany.MaxApprenticeshipLevy = commonCompany.ApprenticeshipLevyEnabled
                ? dataReader.Read("ApprenticeLevyAllowanceValue", default(decimal))
                : 0;

            // Convert.ToBoolean on an int gives true for any non-zero value. A missing value is
            // read as 0, which gives false.
            commonCompany.SmallEmployerRelief = Convert.ToBoolean(dataReader.Read("SmallEmployerRelief", 0));
            // Depends on EmploymentAllowance having already been set by
            // PopulateCompanyFromSingleSetting. If it is false, the maximum is 0.
            commonCompany.MaxEmploymentAllowance = commonCompany.EmploymentAllowance
                ? dataReader.Read("EmploymentAllowanceMax", default(decimal))
                : 0;

            return true;
        }

        private bool PopulateCompanyFromSingleSetting (CommonCompany commonCompany)
        {
            var sql = @"SELECT Value FROM CompanySettings WHERE SettingCode = 108";

            // The setting value is read with 0 as its fallback, so a missing row leaves
            // EmploymentAllowance false. Any non-zero value sets it to true.
            commonCompany.EmploymentAllowance = Convert.ToBoolean(DataExtensions.SelectDBValue(ref _connection, sql, 0));
          
            return true;
        }
        #endregion Company Data Retrival
    }
}
