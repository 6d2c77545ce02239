using System;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using BRAROZO.Payroll.Migration.Products.Pay12.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;

namespace BRAROZO.Payroll.Migration.Products.Pay12.Services
{
    public partial class SourceService
    {
        private string PensionUniqueID = "";
        /// <summary>
        /// List of tags available in the company
        /// </summary>
        private List<string> _tagCodes = new List<string>();

        private List<string> _departmentCodes = new List<string>();

        #region Enumerations

        public enum StatutoryType
        {
            UNKNOWN,
            COMPASSION,
            SICKNESS,
            MATERNITY,
            ADOPTION,
            PATERNITY,
            APATERNITY, //Additional Week Only Paternity
            PADOPTION,  //Additional Week only Adoption
            APADOPTION, //Additional Week + Statutory Only Adoption
            AUTHORISED, //Extended Maternity
            UNAUTHORISED, //Extended Maternity
            SHARED, // Shared Parental Leave
            ASHARED,// Additional Shared Parental Leave
            BEREAVEMENT // Statutory Parental Bereavement
        };
        
       
        #endregion

        #region Constructors

        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="config">Configuration object containing source's specific information</param>
        /// <param name="commonAudit">AUdit Collection for process level</param>
        public SourceService(CommonAPI.ProductAPI.IConfig config, CommonAPI.Audit.IAPIAuditUpgrade commonAudit)
        {
            // Set Private variables
            _commonAudit = commonAudit;
            _commonAudit.Add("Connected To 12Pay", APIAuditLevel.Information);
            _configuration = config;
        }

        /// <summary>
        /// Dispose of the product
        /// </summary>
        public bool Dispose()
        {
            _commonAudit = null;
            _configuration = null;
            _connection = null;
            return true;
        }

        #endregion

        #region Preparation Stage

        /// <summary>
        /// Reads the registered company file list from the newest user config file and adds one
        /// company per readable file. Returns false only when no config file is found; companies
        /// that fail the checks are skipped without making the call fail.
        /// </summary>
        public bool GetCompanies(CommonProduct commonProduct)
        {
            //PERFORMING COMPANY DETAILS QUERY AGAINST THE MAIN CONFIG FILE TO GET A LIST OF OPTIONS AVAIALBLE
            FileInfo latestFileInfo = Utils.GetLatestConfigFile(commonProduct?.RebrandName);
            if (latestFileInfo == null)
            {
                return false;
            }

            var xmlConfig = Utils.GetSettingElementFromUserConfig(latestFileInfo, "Databases",
                "userSettings/McCounts.Helpers.Settings");

            // The setting holds one database path per line. Empty and blank lines are dropped, so
            // an empty setting produces no companies rather than an error.
            var selectedCompanies = xmlConfig.Value.ValueXml.InnerText.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Where(x => !x.IsBlank()).ToArray();

            PopulateCompanyDetails(commonProduct, selectedCompanies);

            return true; // default
        }

        /// <summary>
        /// Getting a hold on all the payees in the company.
        /// </summary>
        /// <returns></returns>
        public bool GetPayees(CommonCompany commonCompany)
        {
            return true; 
        }

        public bool GetCompanyPasswords(CommonCompany commonCompany)
        {
            // Any connection left open by an earlier step is closed first, so the password query
            // always runs against this company's own file.
            DataExtensions.CloseConnection(_connection);
            _connection = null;
            OpenConnection(ref _connection, commonCompany.FileLocation);
            // Each row of the Company table adds one password entry, numbered from the current
            // count plus one, so existing entries are kept.
            PopulateItems(commonCompany, "SELECT EmployerPassword FROM Company", PopulateCompanyPasswords);
            DataExtensions.CloseConnection(_connection);
            _connection = null;

            return true; // default
        }

        private bool PopulateCompanyPasswords(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            // Create Current Item Details
            commonCompany.CompanyPasswords.Item(commonCompany.CompanyPasswords.Count + 1, true, true).CompanyPassword = dataReader.Read<string>("EmployerPassword", null);

            return true;
        }

        public bool GetPayCodeSets(CommonCompany commonCompany)
        {
            return true;
        }


        /// <summary>
        /// Get a list of all the Paybands that exist in the database
        /// </summary>
        /// <returns></returns>
        public bool GetPaySpines(CommonCompany commonCompany)
        {
            return true;
        }
        
        /// <summary>
        /// Populate Spinal Points inside Pay Spines
        /// </summary>
        /// <param name="commonPaySpine">PaySpines</param>
        /// <returns></returns>
        public bool GetSpinalPoints(CommonPaySpine commonPaySpine)
        {
            return true;
        }

        /// <summary>
        /// Populate Spinal Point Salaries inside Pay Spines
        /// </summary>
        /// <param name="commonPaySpine">PaySpines</param>
        /// <returns></returns>
        public bool GetPaySpineGrades(CommonPaySpine commonPaySpine)
        {
            return true;
        }

        /// <summary>
        /// Get all the company's Occupational Policies
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <returns></returns>
        public bool GetOccupationalPolicies(CommonCompany commonCompany)
        {
            return true; 
        }

        /// <summary>
        /// Populate the Occupational Policy Service Bands
        /// </summary>
        /// <param name="commonOccupationalPolicy">Occupational Policy</param>
        /// <returns></returns>
        public bool GetServiceBands(CommonOccupationalPolicy commonOccupationalPolicy)
        {
            return true;
        }

        /// <summary>
        /// Populate the Service Band's Entitlement Bands
        /// </summary>
        /// <param name="commonServiceBand"></param>
        /// <returns></returns>
        public bool GetEntitlementBands(CommonServiceBand commonServiceBand)
        {
            return true; 
        }

        /// <summary>
        /// Get all the cars that are available in Pay12
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <returns></returns>
        public bool GetCars(CommonCompany commonCompany)
        {
            return true;
        }

        /// <summary>
        /// Get a list of all the Departments that exist in the database
        /// </summary>
        /// <returns></returns>
        public bool GetDepartments(CommonCompany commonCompany)
        {
            // Codes are made unique against this list, so it is cleared before each company to
            // stop codes from a previous company affecting the numbering.
            _departmentCodes.Clear();
            //This query is a union of the tables to remove duplicate department names
            return PopulateItems(commonCompany, "SELECT Department FROM AlternateNominal UNION \r\n                  SELECT Department FROM  Employee UNION\r\n                  SELECT Department FROM  PeriodPayElement UNION \r\n                  SELECT Department FROM  FixedPayElement", PopulateDepartment);
        }

        private bool PopulateDepartment(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            // Rows with a blank department are skipped, so departments that are only ever blank
            // produce no entry.
            if (!dataReader.Read<string>("Department", null).IsBlank())
            {
                var commonDepartment = commonCompany.Departments.Item(commonCompany.Departments.Count + 1, true, true);
                // The code is built from the department name while avoiding codes already issued,
                // and it is recorded right after so the next row sees it.
                commonDepartment.Code = Extensions.Extensions.CreateCode(dataReader.Read<string>("Department", null), _departmentCodes);
                commonDepartment.Name = dataReader.Read<string>("Department", null);
                _departmentCodes.Add(commonDepartment.Code);
            }
            return true;
        }

        /// <summary>
        /// The loop index is used as the company key, so a skipped file leaves a gap instead of
        /// shifting later companies down.
        /// </summary>
        private void PopulateCompanyDetails(CommonProduct commonProduct, string[] companies)
        {
            OleDbDataReader dataReader = null;

            //ADD EACH OF THE ITEMS WITHIN THE DIRECTOR IN TO A COMMONCOMPANY OBJECT AND THEN ADD IN TO THE LIST OF COMPANIES
            for (var i = 0; i < companies.Count(); i++)
            {
                // The existence check and the stored location use the trimmed path, but the
                // connection string is built from the untrimmed entry.
                var currentCompany = companies[i].TrimStart();

                if (!File.Exists(currentCompany))
                {
                    continue;
                }

                //Connect to the .FPW
                using (OleDbConnection companyDbConnection = new OleDbConnection(companies[i].AsConnectionString("")))
                {
                    try
                    {
                        companyDbConnection.Open();

                        if (companyDbConnection.ConnectionIsOpen())
                        {
                            // The Company row is read before the tax year check so its reader is
                            // open when the details are copied. If either step fails the file is
                            // skipped, and the finally block still closes the reader and the
                            // connection.
                            if (!companyDbConnection.OpenReader(ref dataReader, "SELECT Name, CeasedTradingDate, ReportYear FROM Company", true))
                            {
                                continue;
                            }

                            //VERSION CHECKING TO MAKE SURE THAT THE COMPANY DATABASE IS IN ITS ORIGINAL FORM.
                            if (!IsTaxYearValid(companyDbConnection))
                            {
                                continue;
                            }

                            CommonCompany commonCompany = commonProduct.Companies.Item(i, true, true);
                            commonCompany.Name = dataReader.Read<string>("Name", null);
                            commonCompany.FileLocation = currentCompany;

                            // A default DateTime stands for no ceased trading date, and in that
                            // case the nullable property is left unset.
                            if (!dataReader.Read("CeasedTradingDate", default(DateTime)).IsBlank())
                            {
                                commonCompany.CeasedTradingDate = dataReader.Read("CeasedTradingDate", default(DateTime)).ConvertToNullable();
                            }

                            commonCompany.EmployeeCount = GetEmployeeCount(companyDbConnection);
                            // This stores the configured tax year, not a value read from the file.
                            // The apprenticeship levy check later compares against it.
                            commonCompany.DatabaseYearVersion = _configuration.TaxYear;
                            commonCompany.AllCalculatedPeriodsFinalised = AllPeriodsFinalised(companyDbConnection);
                            commonCompany.MultipleTaxYearsExist = CompanyHasMultipleTaxYears(companyDbConnection);
                        }

                    }
                    finally
                    {
                        // Close the .mdb connection
                        dataReader.CloseReader();
                        companyDbConnection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the number of employees in the company database
        /// </summary>
        /// <param name="companyDbConnection"></param>
        /// <returns></returns>
        private int GetEmployeeCount(OleDbConnection companyDbConnection)
        {
            return DataExtensions.SelectDBValue(ref companyDbConnection, "SELECT COUNT(*) as EmployeeCount FROM Employee", 0);
        }

        /// <summary>
        /// Used to see if and all periods for the current tax year are finalised
        /// </summary>
        /// <param name="companyDbConnection"></param>
        /// <returns></returns>
        private bool AllPeriodsFinalised(OleDbConnection companyDbConnection)
        {
            // Periods are looked up by the product's own year, which is the configured tax year
            // plus one. A year with no P11Tax rows counts as finalised.
            return DataExtensions.SelectDBValue(ref companyDbConnection, string.Format("SELECT COUNT(*) as UnfinalisedPeriods FROM P11Tax WHERE PAYEYear={0} AND NOT Complete", _12PayTaxYear), 0) == 0;
        }

        /// <summary>
        /// Used to see if Payroll table has any rows for the selected year
        /// </summary>
        /// <param name="companyDbConnection"></param>
        /// <returns></returns>
        private bool IsTaxYearValid(OleDbConnection companyDbConnection)
        {
            // The Payroll table keys years as the configured tax year plus one; for example a
            // configured 2023 matches CurrentYear=2024. A file with no rows for that year is
            // treated as not valid and skipped.
            return DataExtensions.SelectDBValue(ref companyDbConnection, string.Format("SELECT COUNT(*) as PayrollRows FROM Payroll WHERE CurrentYear={0}", _configuration.TaxYear + 1), 0) > 0;
        }

        /// <summary>
        /// Used to see if Payroll table has more than a single tax years data
        /// </summary>
        /// <param name="companyDbConnection"></param>
        /// <returns></returns>
        private bool CompanyHasMultipleTaxYears(OleDbConnection companyDbConnection)
        {
            // Any Payroll row from a year other than the selected one counts as multiple tax
            // years.
            return DataExtensions.SelectDBValue(ref companyDbConnection, string.Format("SELECT COUNT(*) as PayrollRows FROM Payroll WHERE CurrentYear <> {0}", _configuration.TaxYear + 1), 0) > 0;
        }

        /// <summary>
        /// Execute the query to extract details from the company databases to populate the common object with
        /// </summary>
        /// <typeparam name="T">Any common object that is being used to populate with details from the company database</typeparam>
        /// <param name="commonData">The common object</param>
        /// <param name="sql">The query used to extract the information from the company database</param>
        /// <param name="populateFunction">The function that is used to populate the common object</param>
        /// <returns></returns>
        private bool PopulateItem<T>(T commonData, string sql, Func<T, OleDbDataReader, bool> populateFunction)
        {
            OleDbDataReader dataReader = null;

            // Passes true where PopulateItems passes false, and then calls the populate function
            // once without advancing the reader, so that function has to read its single row
            // itself.
            if (_connection.OpenReader(ref dataReader, sql, true))
            {
                populateFunction(commonData, dataReader);
            }

            // The reader is closed whether or not it opened, so this relies on OpenReader leaving
            // a usable reader even when it returns false.
            dataReader.Close();

            return true;
        }

        /// <summary>
        /// Populates a generic class from the data passed back in the query that is passed through
        /// </summary>
        /// <param name="commonData">Common application specific class</param>
        /// <param name="sql">The query to be used to retrieve rows from the databse</param>
        /// <param name="populateFunction">A function that will handle the population of the class</param>
        /// <returns></returns>
        private bool PopulateItems<T>(T commonData, string sql, Func<T, OleDbDataReader, bool> populateFunction)
        {
            OleDbDataReader dataReader = null;

            if (_connection.OpenReader(ref dataReader, sql, false))
            {
                while (dataReader.Read())
                {
                    populateFunction(commonData, dataReader);
                }
            }

            dataReader.Close();

            return true;
        }

        /// <summary>
        /// Populates the company holiday setup where every payroll record shares the same values
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <returns></returns>
        private bool PopulateHolidaySetup(CommonCompany commonCompany)
        {
            // Each setting is copied to company level only when every Payroll row holds the same
            // value, meaning exactly one distinct value. With zero rows or mixed values, that
            // setting is left as it was.
            bool singleHolidayAllowance = DataExtensions.SelectDBValue(ref _connection, "SELECT COUNT(*) AS NumberOfRows FROM (SELECT DISTINCT DefaultHolidaysPerYear FROM Payroll) AS T", 0) == 1;
            bool singlePayslipText = DataExtensions.SelectDBValue(ref _connection, "SELECT COUNT(*) AS NumberOfRows FROM (SELECT DISTINCT HolidayPayslipText FROM Payroll) AS T", 0) == 1;
            bool singleHolidayYearEnd = DataExtensions.SelectDBValue(ref _connection, "SELECT COUNT(*) AS NumberOfRows FROM (SELECT DISTINCT HolidayYearEnd FROM Payroll) AS T", 0) == 1;

            if (singleHolidayAllowance)
            {
                commonCompany.DefaultHolidayAllowance = DataExtensions.SelectDBValue(ref _connection, "SELECT TOP 1 DefaultHolidaysPerYear FROM Payroll", default(decimal));
            }

            if (singlePayslipText)
            {
                // The row is read with Unspecified and None filtered out, so the flag is set only
                // when the one shared text is some other value.
                commonCompany.ShowAllowanceOnPayslip = DataExtensions.SelectDBValue<string>(ref _connection, "SELECT TOP 1 HolidayPayslipText FROM Payroll WHERE HolidayPayslipText NOT IN ('Unspecified', 'None')", null).Populated();
            }

            if (singleHolidayYearEnd)
            {
                var holidayYearEnd = DataExtensions.SelectDBValue(ref _connection, "SELECT TOP 1 HolidayYearEnd FROM Payroll", default(DateTime));
                if (!holidayYearEnd.IsBlank())
                {
                    // The stored date is the last day of the holiday year, and the reset happens
                    // the day after; for example 31 March becomes 1 April.
                    commonCompany.AllowanceResetDate = holidayYearEnd.AddDays(1);
                }
            }

            // Set unconditionally because the company values above are only defaults and can
            // differ from what individual payroll records hold.
            commonCompany.EmployeesCanOverrideHolidaySetup = true;
            return true;
        }

        /// <summary>
        /// Adds a tag to the company
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <param name="tagName"></param>
        /// <param name="tagCode"></param>
        private void CreateTagForCompany(CommonCompany commonCompany, string tagName, string tagCode)
        {
            var commonTag = new CommonTag { Code = tagCode, Name = tagName };
            commonCompany.Tags.Add(commonTag);
            // The list records the tag name, not the tag code.
            _tagCodes.Add(tagName);
        }

        /// <summary>
        /// Gets the maximum apprenticeship levy allowance for the tax year
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <param name="companyDbConnection"></param>
        /// <returns></returns>
        private decimal GetMaxAppLevyAllowance(CommonCompany commonCompany, OleDbConnection companyDbConnection)
        {
            // For configured years up to 2024 the allowance is read from the file for the product
            // year, which is the configured year plus one. Later years return the fixed 15000
            // without querying the file.
            if (commonCompany.DatabaseYearVersion <= 2024)
            {
                return DataExtensions.SelectDBValue(ref companyDbConnection, string.Format("SELECT Allowance FROM ApprenticeshipLevy WHERE PAYEYear={0}", _12PayTaxYear), default(decimal));
            }

            return 15000m;
        }

        /// <summary>
        /// The product stores years one ahead of the configured tax year; every year-filtered query
        /// relies on this offset.
        /// </summary>
        private int _12PayTaxYear => _configuration.TaxYear + 1;

        #endregion

    }




}
