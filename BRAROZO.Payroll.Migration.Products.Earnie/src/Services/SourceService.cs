/*
 * Reads payroll data from Access database files through OleDb and copies it into the common
 * payroll objects (companies, banks, bank accounts, analysis codes, cars and car allocations).
 * GetCompanies scans a configuration database for per-company data files and records each
 * company's name, ceased-trading date and employee count for the configured tax year. GetCompany
 * must run next: it reopens the shared _connection on that company's file. The other Get methods
 * then run their SQL on that connection through PopulateItem or PopulateItems, which hand rows to
 * a Populate callback that maps columns onto the target collection. Banks must be loaded before
 * bank accounts, and cars before car allocations, because those rows look up the earlier objects.
 */
namespace BRAROZO.Payroll.Migration.Products.Earnie.Services
{
    using System;
    using System.Collections.Generic;
    using System.Data.OleDb;
    using System.IO;
    using Extensions;
    using CommonAPI.Extensions;

    using CarAllocation = CommonAPI.Payroll.CommonCarAllocation;
    using Car = CommonAPI.Payroll.CommonCar;
    using Company = CommonAPI.Payroll.CommonCompany;
    using Employee = CommonAPI.Payroll.CommonEmployee;
    using Bank = CommonAPI.Payroll.CommonBank;
    using BankAccount = CommonAPI.Payroll.CommonBankAccount;
    using AnalysisCode = CommonAPI.Payroll.CommonAnalysisCode;

    using IConfig = CommonAPI.ProductAPI.IConfig;
    using IAPIAuditUpgrade = CommonAPI.Audit.IAPIAuditUpgrade;
    using System.Linq;

    [Serializable]
    public partial class SourceService
    {
        /// <summary>
        /// Cleared to a new empty list on each GetCompany call; _costCentreCodes is not reset
        /// there.
        /// </summary>
        private List<string> _adjustmentCodes = new List<string>();
        private List<string> _costCentreCodes = new List<string>();

        private IConfig _configuration;

        private IAPIAuditUpgrade _commonAudit;

        /// <summary>
        /// Connection to the current company's data file, replaced by GetCompany and used by
        /// PopulateItem, PopulateItems and GetRecordCount.
        /// </summary>
        private OleDbConnection _connection;

        private int _lastFinalisedWeek;

        private int _lastFinalisedMonth;

        private List<EmployeeDefaultsFieldID> fieldsInUse;

        private bool _monthlyPayrollExists;

        /// <summary>
        /// Stores the configuration and audit objects and writes a verbose audit entry; no database
        /// is opened here, since connections are made by GetCompanies and GetCompany.
        /// </summary>
        public SourceService(IConfig config, IAPIAuditUpgrade commonAudit)
        {
            this._commonAudit = commonAudit;
            this._commonAudit.Add("Connected To Earnie", CommonAPI.APIAuditLevel.Verbose);
            this._configuration = config;
        }

        /// <summary>
        /// Drops the configuration, audit and connection references, so later calls that use them
        /// will fail; always returns true.
        /// </summary>
        public bool Dispose()
        {
            this._commonAudit = null;
            this._configuration = null;
            this._connection = null;
            return true;
        }

        /// <summary>
        /// Returns true whatever happens, even when the configuration file is absent or no company
        /// qualifies, so callers learn what was found only from commonProduct.Companies.
        /// </summary>
        public bool GetCompanies(CommonAPI.Payroll.CommonProduct commonProduct)
        {
            if (File.Exists(this._configuration.CompanyConfigLocation))
            {
                OleDbConnection configConnection = null;
                if (this.OpenConnection(ref configConnection, this._configuration.CompanyConfigLocation))
                {
                    OleDbDataReader dataReader = null;
                    // Rows with a null DataFileLocation or an ID of zero are skipped, so every
                    // company built here has a non-zero reference number.
                    if (configConnection.OpenReader(ref dataReader, "SELECT * FROM COMPANIES WHERE DataFileLocation IS NOT NULL AND ID <>0 "))
                    {
                        while (dataReader.Read())
                        {
                            int referenceNo = dataReader.Read<int>("ID");

                            // The data file name is the company ID padded to four digits plus
                            // "DATA.mdb"; for example, ID 7 with location C:\Data gives
                            // C:\Data\0007DATA.mdb. Companies whose file does not exist are
                            // silently skipped.
                            string companyDataLocation = Path.Combine(
                                dataReader.Read<string>("DataFileLocation"),
                                referenceNo.ToString("0000") + "DATA.mdb");

                            if (File.Exists(companyDataLocation))
                            {
                                OleDbConnection companyDbConnection = null;
                                bool companyOpened = false;
                                // An OleDbException while opening one company's file is treated as
                                // a failed open, so that company is skipped and the scan continues
                                // with the next row.
                                try
                                {
                                    companyOpened = this.OpenConnection(ref companyDbConnection, companyDataLocation);
                                }
                                catch (OleDbException)
                                {
                                    companyOpened = false;
                                }

                                if (companyOpened)
                                {
                                    OleDbDataReader companyDataReader = null;
                                    // Only a Company row whose CurrentTaxYear equals the
                                    // configured TaxYear produces a company object; a file holding
                                    // another year leaves nothing in the collection.
                                    if (companyDbConnection.OpenReader(ref companyDataReader, "SELECT * FROM Company WHERE CurrentTaxYear = " + this._configuration.TaxYear
                                        ))
                                    {
                                        if (companyDataReader.HasRows)
                                        {
                                            // Only the first matching row is read.
                                            companyDataReader.Read();
                                            Company company = commonProduct.Companies.Item(referenceNo, true, true);
                                            company.FileLocation = companyDataLocation;
                                            company.DatabaseYearVersion = this._configuration.TaxYear;
                                            company.CeasedTradingDate = companyDataReader.Read<DateTime>("CeasedTrading").ConvertToNullable();
                                            company.Name = companyDataReader.Read<string>("Name");

                                            // Set to true unconditionally here;
                                            // AllPeriodsFinalised is not consulted on this path.
                                            company.AllCalculatedPeriodsFinalised = true;
                                            // Counts employees on this company's own connection,
                                            // not on _connection, which is still unset or pointing
                                            // at another file during the scan.
                                            company.EmployeeCount = this.GetEmployeeCount(companyDbConnection);
                                        }
                                        companyDataReader.CloseReader();
                                    }
                                    companyDbConnection.CloseConnection();
                                }
                            }
                        }
                        dataReader.CloseReader();
                    }
                    configConnection.CloseConnection();
                }
            }

            return true;
        }

        /// <summary>
        /// Counts payroll periods in the configured tax year that were calculated but not
        /// finalised. PeriodNo is compared against the year followed by three digits; for TaxYear
        /// 2023 the range is 2023000 to 2023999. Returns true only when that count is zero, and
        /// false when the reader could not be opened or returned no row.
        /// </summary>
        private bool AllPeriodsFinalised(OleDbConnection companyDbconnection)
        {
            OleDbDataReader dataReader = null;
            bool result = false;
            if (companyDbconnection.OpenReader(ref dataReader, $@"SELECT COUNT(*) as UnfinalisedPeriods
                                                FROM PayrollCalendar
                                                WHERE PeriodNo >= {this._configuration.TaxYear}000 AND PeriodNo <= {this._configuration.TaxYear}999
                                                AND Calculated=True AND Finalised=False"))
            {
                if (dataReader.HasRows)
                {
                    dataReader.Read();
                    result = dataReader.Read<int>("UnfinalisedPeriods") == 0;
                }

                dataReader.CloseReader();
            }

            return result;
        }

        /// <summary>
        /// Counts rows of the named table on the current company connection, so GetCompany must
        /// have run first; returns 0 when the reader cannot be opened or has no row.
        /// </summary>
        private int GetRecordCount(string tableName)
        {
            OleDbDataReader dataReader = null;
            int result = 0;
            if (this._connection.OpenReader(ref dataReader, "SELECT COUNT(*) as RecordCount FROM " + tableName))
            {
                if (dataReader.HasRows)
                {
                    dataReader.Read();
                    result = dataReader.Read<int>("RecordCount");
                }

                dataReader.CloseReader();
            }

            return result;
        }

        /// <summary>
        /// Returns 0 when the query cannot be opened or yields no row.
        /// </summary>
        private int GetEmployeeCount(OleDbConnection companyDbConnection)
        {
            OleDbDataReader dataReader = null;
            int result = 0;
            if (companyDbConnection.OpenReader(ref dataReader, "SELECT COUNT(*) as EmployeeCount FROM Employees"))
            {
                if (dataReader.HasRows)
                {
                    dataReader.Read();
                    result = dataReader.Read<int>("EmployeeCount");
                }

                dataReader.CloseReader();
            }

            return result;
        }

        /// <summary>
        /// For single-row queries: this method does not advance the reader itself, so the callback
        /// gets the reader as OpenReader left it. The callback's result is ignored and true is
        /// always returned.
        /// </summary>
        private bool PopulateItem<T>(
            T commonData,
            string sql,
            Func<T, OleDbDataReader, bool> populateFunction)
        {
            OleDbDataReader dataReader = null;
            if (this._connection.OpenReader(ref dataReader, sql, true))
            {
                populateFunction.Invoke(commonData, dataReader);
            }

            // The null-conditional close covers the case where OpenReader left the reader
            // unassigned.
            dataReader?.Close();
            return true;
        }

        /// <summary>
        /// Calls the callback once per row, in the order the query returns them, against the same
        /// target object, so callbacks that key on the collection count get consecutive keys.
        /// Callback results are ignored, and true is returned even when the reader could not be
        /// opened.
        /// </summary>
        private bool PopulateItems<T>(
            T commonData,
            string sql,
            Func<T, OleDbDataReader, bool> populateFunction)
        {
            OleDbDataReader dataReader = null;
            if (this._connection.OpenReader(ref dataReader, sql))
            {
                while (dataReader.Read())
                {
                    populateFunction.Invoke(commonData, dataReader);
                }
            }

            dataReader?.Close();
            return true;
        }

        /// <summary>
        /// Descriptions that are empty or only spaces are filtered out in SQL, so blank slots do
        /// not use up sequence numbers.
        /// </summary>
        public bool GetAnalysisCodes(Company commonCompany)
        {
            return this.PopulateItems(
                commonCompany,
                @"SELECT AnalysisDescriptions.AnalysisDescription
                FROM AnalysisDescriptions
                WHERE LEN(TRIM(AnalysisDescriptions.AnalysisDescription)) > 0",
                this.PopulateAnalysisCode);
        }

        /// <summary>
        /// The key is the current count plus one, so codes are numbered in row order; on an empty
        /// collection the three rows get keys and Codes 1, 2 and 3. Name and Title both take the
        /// description text.
        /// </summary>
        private bool PopulateAnalysisCode(Company commonCompany, OleDbDataReader dataReader)
        {
            int i = commonCompany.AnalysisCodes.Count + 1;

            var analysisCode = commonCompany.AnalysisCodes.Item(i, true, true);

            analysisCode.Name = dataReader.Read<string>("AnalysisDescription");

            analysisCode.Code = i.ToString();

            analysisCode.Title = dataReader.Read<string>("AnalysisDescription");

            return true;
        }

        /// <summary>
        /// Only rows whose BankSortCode is exactly eight characters long and whose CompanyBankNo is
        /// 1 are read, so at most the account under key 1 is filled.
        /// </summary>
        public bool GetBankAccounts(Company commonCompany)
        {
            return this.PopulateItems(
                commonCompany,
                @"SELECT AccountName,
                AccountNo,
                BACSNo,
                BACSRef,
                BankSortCode,
                BankSpare1,
                BankSpare2,
                CompanyBankNo,
                FPProviderID,
                FPSourceAccount,
                IncludeInEPS,
                IsFasterPayment
            FROM CompanyBanks
            WHERE LEN(BankSortCode) = 8
            And CompanyBankNo = 1",
                this.PopulateBankAccount);
        }

        /// <summary>
        /// CompanyBankNo is the collection key. Several selected columns (BACS number,
        /// faster-payment fields) are not mapped here.
        /// </summary>
        private bool PopulateBankAccount(Company commonCompany, OleDbDataReader dataReader)
        {
            BankAccount bankAccount = commonCompany.BankAccounts.Item(dataReader.Read<int>("CompanyBankNo"), true, true);

            // Matches on sort code against banks already loaded by GetBanks; if GetBanks has not
            // run or no bank has that sort code, Bank is left null.
            bankAccount.Bank = commonCompany.Banks.FirstOrDefault(bank => bank.SortCode == dataReader.Read<string>("BankSortCode"));

            bankAccount.AccountName = dataReader.Read<string>("AccountName");

            bankAccount.AccountNo = dataReader.Read<string>("AccountNo");

            bankAccount.Reference1 = dataReader.Read<string>("BankSpare1");

            return true;
        }

        /// <summary>
        /// Loads every row of the Banks table; no filter on sort code is applied here, unlike
        /// GetBankAccounts.
        /// </summary>
        public bool GetBanks(Company commonCompany)
        {
            return this.PopulateItems(
                commonCompany,
                @"SELECT 
                SortCode,
                Branch,
                Name
            FROM Banks",
                this.PopulateBank);
        }

        /// <summary>
        /// Keys are assigned as count plus one in row order, not taken from the data, so the sort
        /// code is the only link used to find a bank later.
        /// </summary>
        private bool PopulateBank(Company commonCompany, OleDbDataReader dataReader)
        {
            Bank bank = commonCompany.Banks.Item(commonCompany.Banks.Count + 1, true, true);

            bank.SortCode = dataReader.Read<string>("SortCode");

            bank.BranchName = dataReader.Read<string>("Branch");

            bank.Name = dataReader.Read<string>("Name");

            return true;
        }

        /// <summary>
        /// Selects only this employee's unarchived allocations for the company's year. ValueToDate
        /// sums the two paid-through-payroll columns in SQL, so the object receives a single
        /// figure.
        /// </summary>
        public bool GetCarAllocations(Employee commonEmployee)
        {
            string sql = $@"SELECT                    
                    CarID, 
                    StartDate,
                    AllocationID,
                    EndDate,
                    PriceAccessories,
                    EmployeeCarContribution,
                    FuelStartDate,
                    FuelEndDate,
                    EmployeeUsageContribution,
                    (PaidThroughPayroll + PaidThroughPayrollOffset) As ValueToDate
                FROM
                    CarAllocations WHERE EmployeeID = {commonEmployee.Id} AND TaxYear = {commonEmployee.Payroll.Company.Year} AND Archived = 0 ";

            // Rows are added to the employee's CarAllocations, not the company's collections.
            return this.PopulateItems(
                commonEmployee,
                sql,
                this.PopulateCarAllocation);
        }

        /// <summary>
        /// AllocationID is the collection key. CarID is stored both as the string Code and as the
        /// link to a Car object.
        /// </summary>
        private bool PopulateCarAllocation(Employee commonEmployee, OleDbDataReader dataReader)
        {
            CarAllocation carAllocation = commonEmployee.CarAllocations.Item(dataReader.Read<int>("AllocationID"), true, true);

            carAllocation.Code = dataReader.Read<int>("CarID").ToString();

            // Relies on GetCars having already filled the company's Cars; when no car has a
            // matching Id, Car is left null while Code still holds the ID.
            carAllocation.Car = commonEmployee.Payroll.Company.Cars.FirstOrDefault(car => car.Id == dataReader.Read<int>("CarID"));

            carAllocation.AllocationDates.From = dataReader.Read<DateTime>("StartDate");

            carAllocation.AllocationDates.To = dataReader.Read<DateTime>("EndDate");

            carAllocation.FuelDates.From = dataReader.Read<DateTime>("FuelStartDate");

            carAllocation.FuelDates.To = dataReader.Read<DateTime>("FuelEndDate");

            // Fuel is counted as provided exactly when FuelStartDate is not null, whatever
            // FuelEndDate holds.
            carAllocation.Fuel = !dataReader.ReadIsNull<DateTime>("FuelStartDate");

            carAllocation.PriceOfAccessories = dataReader.Read<decimal>("PriceAccessories");

            carAllocation.CarContribution = dataReader.Read<decimal>("EmployeeCarContribution");

            carAllocation.UsageContribution = dataReader.Read<decimal>("EmployeeUsageContribution");

            carAllocation.Paid = dataReader.Read<decimal>("ValueToDate");

            return true;
        }

        /// <summary>
        /// DISTINCT drops fully duplicate rows; rows sharing a CarID but differing elsewhere still
        /// reach PopulateCar under the same key.
        /// </summary>
        public bool GetCars(Company commonCompany)
        {
            return this.PopulateItems(
                commonCompany,
                @"SELECT DISTINCT                    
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
                    ZeroEmissions
                FROM
                    Cars",
                this.PopulateCar);
        }

        /// <summary>
        /// CarID is the collection key, and the registration number goes into Code.
        /// </summary>
        private bool PopulateCar(Company commonCompany, OleDbDataReader dataReader)
        {
            Car car = commonCompany.Cars.Item(dataReader.Read<int>("CarID"), true, true);

            car.Code = dataReader.Read<string>("Registration");

            car.Make = dataReader.Read<string>("Make");

            car.Model = dataReader.Read<string>("Model");

            car.Registered = dataReader.Read<DateTime>("Registered");

            car.FuelType = ToCommonFuelType(dataReader.Read<string>("FuelType"));

            // A non-negative CO2 figure counts as an approved emissions value. In that case
            // CO2Emissions takes the figure and EngineSize is 0; a negative figure gives
            // CO2Emissions 0 and uses the stored engine size instead. For example, 120 gives CO2
            // 120 and engine size 0, while a negative value gives CO2 0 and the engine size
            // column.
            car.HasApprovedEmissionsValue = dataReader.Read<int>("CO2Emissions") >= 0;

            car.CO2Emissions = car.HasApprovedEmissionsValue ? dataReader.Read<int>("CO2Emissions") : 0;

            car.EngineSize = car.HasApprovedEmissionsValue ? 0 : dataReader.Read<int>("EngineSize");

            car.Price = dataReader.Read<decimal>("PriceNew");

            car.AccessoriesPrice = dataReader.Read<decimal>("PriceAccessories");

            car.Description = dataReader.Read<string>("Description");

            // Negative zero-emission mileage is stored as 0; other values are copied unchanged.
            car.ZeroEmissionMileage = dataReader.Read<int>("ZeroEmissions") >= 0 ? dataReader.Read<int>("ZeroEmissions") : 0;

            return true;
        }

        /// <summary>
        /// Maps the stored code text to a fuel type. Any value outside "0" to "4", including null,
        /// falls through the switch and keeps the InternalCombustion default, the same result as
        /// "3".
        /// </summary>
        private static Car.EFuelType ToCommonFuelType(string fuelTypedescription)
        {
            var result = Car.EFuelType.InternalCombustion;
            switch (fuelTypedescription)
            {
                case "0":
                    result = Car.EFuelType.Diesel;
                    break;
                case "1":
                    result = Car.EFuelType.Petrol;
                    break;
                case "2":
                    result = Car.EFuelType.Electric;
                    break;
                case "3":
                    result = Car.EFuelType.InternalCombustion;
                    break;
                case "4":
                    result = Car.EFuelType.Unknown;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Resets the adjustment-code list and replaces _connection with a new one opened on the
        /// company's FileLocation, which GetCompanies sets. Every later Get method for this company
        /// reads through that connection, so this must run first for each company. The result of
        /// OpenConnection is not checked.
        /// </summary>
        public bool GetCompany(Company commonCompany)
        {
            this._adjustmentCodes = new List<string>();
            this._connection.CloseConnection();
            this._connection = null;
            this.OpenConnection(ref this._connection, commonCompany.FileLocation);

            // TOP 1 limits the query to a single Company row, which PopulateCompany then maps.
            return this.PopulateItem(
                commonCompany,
                @"SELECT TOP 1
                        Address1,
                        Address2,
                        Address3,
                        Address4,
                        Address5,
                        AEThresholdOption,
                        AnnualScheme,
                        AppendCompanyIDtoCompanyBACSFile,
                        AppLevySubmitted,
                        ApprenticeshipLevy,
                        AppVersion,
                        Bank1AccountName,
                        Bank1AccountNo,
                        Bank1BACSNo,
                        Bank1BACSRef,
                        Bank1SortCode,
                        BudgetAmendmentLastRun,
                        CeasedTrading,
                        CISCompany,
                        CMSOutputLocation,
                        CMSRef,
                        CompanyBACSOutputFolder,
                        CompanyNo,
                        CompanyUID,
                        CoRegistrationNo,
                        CoTaxRef,
                        CountryCode,
                        CurrencyType,
                        CurrentTaxVersion,
                        CurrentTaxYear,
                        DataConverted,
                        DefaultHolEntitlementEnhanced,
                        DefaultHolidayAllowance,
                        DefaultHolidayPeriod,
                        DefaultHolidayRate,
                        DSSECONCode,
                        DSSEmployerCode,
                        DSSFloppyDrive,
                        DSSPermit,
                        EAArgiculture,
                        EADeMinimiusStateAidDoesNotApply,
                        EAFisheriesAquaculture,
                        EAIndustrial,
                        EARoadTransport,
                        EmailAddressOPOE,
                        EmailAddressOS,
                        EmploymentAllowance,
                        EmploymentAllowanceLastSent,
                        EnhancedHolidayEnabled,
                        EnhancedMonthlyDivisor,
                        EPSDoNotShowFlag,
                        EPSWarningEnabled,
                        EPSWarningPeriod,
                        EPSWarningType,
                        ExcludeAdvancedPeriodsM,
                        ExcludeAdvancedPeriodsW,
                        ExcludeFurloughPeriodsM,
                        ExcludeFurloughPeriodsW,
                        ExcludeHolidayPeriodsM,
                        ExcludeHolidayPeriodsW,
                        ExcludeStatPayPeriodsM,
                        ExcludeStatPayPeriodsW,
                        ExcludeZeroPeriodsM,
                        ExcludeZeroPeriodsW,
                        FileLocation,
                        FPSWarningEnabled,
                        FPSWarningPeriod,
                        FPSWarningType,
                        FundNo,
                        HolidayAccrualBasis,
                        HolidayAccrualLessNI,
                        HolidayAccrualLessTax,
                        HolidayAccrualOnBasicHrs,
                        HolidayAccrualOnOTHours,
                        HolidayAccrualOnSalary,
                        HolidayAccrualOnSMP,
                        HolidayAccrualOnSSP,
                        HolidayAccrualRate,
                        HRIntegrationCompanyID,
                        HRIntegrationCompanyName,
                        HRIntegrationMultiCompany,
                        HRIntegrationPassword,
                        HRIntegrationUsername,
                        HRLink1,
                        HRLink2,
                        HRLink3,
                        HRLink4,
                        HRLink5,
                        IROSEMail,
                        IROSForename,
                        IROSID,
                        IROSInBound,
                        IROSIYM,
                        IROSPassword,
                        IROSRole,
                        IROSSender,
                        IROSSurname,
                        IROSTelephone,
                        IROSTitle,
                        IROSUseDefaults,
                        LastAccountsPeriod,
                        LastMonthEndMonthNo,
                        LastMonthEndWeekNo,
                        LastPayMonth,
                        LastPayrollDate,
                        LastPayWeek,
                        LinkHolidays,
                        MaxApprenticeshipLevy,
                        MaxEmploymentAllowance,
                        Name,
                        NestEmpRefNum,
                        NoEmployees,
                        NoEmployeesCurrent,
                        NoEmployeesMonthly,
                        NoEmployeesP45ThisMonth,
                        NoEmployeesP45ThisYear,
                        OEWarningDays,
                        OEWarningType,
                        OpenEnrol,
                        OSClientCompanyIdentifier,
                        OSClientID,
                        OSClientName,
                        OSClientReference,
                        OSConsentGiven,
                        OSContactFirstName,
                        OSContactLastName,
                        OSEmailAddress,
                        OSNotificationsOn,
                        P35Amount1,
                        P35Amount2,
                        P35Amount3,
                        P35Amount4,
                        P35Amount5,
                        P35Amount6,
                        P35Amount7,
                        P35Amount8,
                        P35Checklist,
                        PAELastAssessment,
                        PAELastMonth,
                        PAELastWeek,
                        PartPayDayStart,
                        PartPayMethod,
                        PartPayPeriod,
                        PasswordOPOE,
                        PasswordOS,
                        PAYECoNo,
                        PCAddress1,
                        PCAddress2,
                        PCAddress3,
                        PCAddress4,
                        PCCountry,
                        PCEmail,
                        PCName,
                        PCPostcode,
                        PCSignatory,
                        PCTelephone,
                        PCUseCompanyDetails,
                        PersonalBankFirstName,
                        PersonalBankLastName,
                        PostponementLength,
                        PostponementType,
                        PostponeStagingLength,
                        PostponeStagingType,
                        PreferencesString,
                        PreviousReEnrolmentDate,
                        ReEnrolmentDate,
                        RemotePayrollID,
                        ReportOptionsString,
                        RTIAllEmpsInTaxRef,
                        RTIAlwaysCompress,
                        RTIDifferentCompany,
                        RTIDisableValidation,
                        RTIEnabled,
                        SAUTR,
                        StagingDate,
                        TaxAccountNumber,
                        TaxDistrictName,
                        TaxDistrictNo,
                        TaxEmployerRef,
                        UniqueTaxRef,
                        UpdateFixedRates,
                        UseAdminOPOE,
                        UseAdminOS,
                        UseCompanyBACSoutFolderForEmps,
                        WarnIfEPSDue
                FROM Company",
                this.PopulateCompany);
        }

        /// <summary>
        /// An already-open connection is returned as it is. A closed existing connection is
        /// reopened with its own connection string, so databasePath is used only when the reference
        /// is null. The path is trimmed and turned into a connection string together with the
        /// configured source install location. Returns whether the connection ended up open.
        /// </summary>
        private bool OpenConnection(ref OleDbConnection connection, string databasePath)
        {
            if (!connection.ConnectionIsOpen())
            {
                if (connection == null)
                {
                    string path = databasePath.Trim();
                    connection = new OleDbConnection(path.AsConnectionString(this._configuration.SourceInstallLocation));
                }

                connection.Open();
            }

            return connection.ConnectionIsOpen();
        }
    }
}
