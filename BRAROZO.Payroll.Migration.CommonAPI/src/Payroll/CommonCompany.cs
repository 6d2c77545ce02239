/*
 * Models one payroll company from a source product and how it is loaded and saved. The constructor
 * creates every child list with the company as parent, and Get fills those lists in the order of
 * the SourceDataMigrationSteps values. Each list goes through Getter, which stops loading once any
 * earlier load has failed. GetDetailsForCompany loads the company's own fields and records them on
 * the product API's audit company. ReportProgress lets a caller follow the steps, and Save writes
 * the company, its departments and its payrolls. Lookups such as GetEmployee and the period
 * finders search the loaded Payrolls.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using System;
using System.Collections.Generic;
using System.Linq;
using static BRAROZO.Payroll.Migration.CommonAPI.Extensions.StringExtensions;
using Newtonsoft.Json;
using System.Diagnostics;
using BRAROZO.Payroll.Migration.CommonAPI.EventArguments;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    [Serializable]
    public class CommonCompany : CommonData
        , IDisposable
    {
        /// <summary>
        /// Every child list is created with this company as its parent, so a child can reach the
        /// company through GetParent, as CommonDepartment.Company does. CompanyPasswords is left
        /// null here, and GetcompanyPasswordIfNotYetDone treats that null as "passwords not loaded
        /// yet".
        /// </summary>
        public CommonCompany() : base()
        {
            Address = new CommonAddress();
            IROSContact = new CommonContact();
            IROSLogon = new CommonLogon();
            ClientContact = new CommonContact();
            AutoEnrolmentSettings = new CommonAutoEnrolmentSettings();
            StateAid = new CommonStateAid();
            OpeningBalances = new CommonCompanyOpeningBalances();
            EVCSettings = new CommonCompanyEVCSettings();
            Banks = new CommonDataList<CommonBank, CommonCompany>(this);
            BankAccounts = new CommonDataList<CommonBankAccount, CommonCompany>(this);
            Departments = new CommonDataList<CommonDepartment, CommonCompany>(this);
            Tags = new CommonDataList<CommonTag, CommonCompany>(this);
            Cars = new CommonDataList<CommonCar, CommonCompany>(this);
            Payees = new CommonDataList<CommonPayee, CommonCompany>(this);
            PensionFunds = new CommonDataList<CommonPensionFund, CommonCompany>(this);
            PensionGroups = new CommonDataList<CommonPensionGroup, CommonCompany>(this);
            PaySpines = new CommonDataList<CommonPaySpine, CommonCompany>(this);
            CompanyAdjustments = new CommonDataList<CommonAdjustment, CommonCompany>(this);
            CompanyRates = new CommonDataList<CommonRate, CommonCompany>(this);
            CompanyFactors = new CommonDataList<CommonFactor, CommonCompany>(this);
            EmployeeDefaults = new CommonDataList<CommonEmployeeDefaults, CommonCompany>(this);
            Payrolls = new CommonDataList<CommonPayroll, CommonCompany>(this);
            CostCentres = new CommonDataList<CommonCostCentre, CommonCompany>(this);
            PayCodeSets = new CommonDataList<CommonPayCodeSet, CommonCompany>(this);
            AnalysisCodes = new CommonDataList<CommonAnalysisCode, CommonCompany>(this);
            NominalCodes = new CommonDataList<CommonNominalCode, CommonCompany>(this);
            OccupationalPolicies = new CommonDataList<CommonOccupationalPolicy, CommonCompany>(this);
            // Status starts as Pending and is copied into the audit record when
            // GetDetailsForCompany runs.
            Status = UpgradeStatus.Pending;
            HasMultipleEmployeeDefaults = false;
            IsUsingEnhancedHoliday = false;
            WarningsToAdd = new List<CommonMessage>();
        }

        /// <summary>
        /// The event's backing field is excluded from binary serialization, so serializing a
        /// company does not try to serialize its subscribers.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<MigrationProgressArgs> ReportProgress;


        public CommonDataList<CommonBank, CommonCompany> Banks { get; set; }
        public CommonDataList<CommonBankAccount, CommonCompany> BankAccounts { get; set; }
        public CommonDataList<CommonDepartment, CommonCompany> Departments { get; set; }
        public CommonDataList<CommonTag, CommonCompany> Tags { get; set; }
        public CommonDataList<CommonCar, CommonCompany> Cars { get; set; }
        public CommonDataList<CommonPensionFund, CommonCompany> PensionFunds { get; set; }
        public CommonDataList<CommonPensionGroup, CommonCompany> PensionGroups { get; set; }
        public CommonDataList<CommonEmployeeDefaults, CommonCompany> EmployeeDefaults { get; set; }
        public CommonDataList<CommonPayroll, CommonCompany> Payrolls { get; set; }
        public CommonDataList<CommonAdjustment, CommonCompany> CompanyAdjustments { get; set; }
        public CommonDataList<CommonRate, CommonCompany> CompanyRates { get; set; }
        public CommonDataList<CommonFactor, CommonCompany> CompanyFactors { get; set; }
        public CommonDataList<CommonCostCentre, CommonCompany> CostCentres { get; set; }
        public CommonDataList<CommonPayCodeSet, CommonCompany> PayCodeSets { get; set; }
        public CommonDataList<CommonAnalysisCode, CommonCompany> AnalysisCodes { get; set; }
        public CommonDataList<CommonNominalCode, CommonCompany> NominalCodes { get; set; }
        public CommonDataList<CommonPayee, CommonCompany> Payees { get; set; }
        public CommonDataList<CommonPaySpine, CommonCompany> PaySpines { get; set; }
        public CommonDataList<CommonOccupationalPolicy, CommonCompany> OccupationalPolicies { get; set; }
        public CommonCompanyEVCSettings EVCSettings { get; set; }

        /// <summary>
        /// Represents the full path to the SQL Server company file (full path file name).
        /// </summary>
        public string FileLocation { get; set; }

        /// <summary>
        /// Represents the address of the company.
        /// </summary>
        public CommonAddress Address { get; set; }

        /// <summary>
        /// Determines if this company requires apprenticeship levy.
        /// </summary>
        public bool ApprenticeshipLevyEnabled { get; set; }
        /// <summary>
        /// Determines the maximum apprentice levy for this company.
        /// </summary>
        public decimal MaxApprenticeshipLevy { get; set; }

        public bool IsSQL { get; set; }

        /// <summary>
        /// Represents the string required to open a SQL Server database.
        /// </summary>
        public string SQLServerAddressDetails { get; set; }

        /// <summary>
        /// Defines the SQL Server port number to use when connecting to the SQL Server
        /// </summary>
        public string PortNumber { get; set; }

        /// <summary>
        /// Determines whether the datasource is opened using the master SQL User or the current logged on users credentials.
        /// </summary>
        public bool UseIntegratedSecurity { get; set; }

        /// <summary>
        /// Defines the password for the SQL Server database.
        /// </summary>
        public CommonDataList<CommonCompanyPasswords, CommonCompany> CompanyPasswords { get; set; }

        public Guid? DestinationId { get; set; }

        /// <summary>
        /// Determines if this company requires upgrading.
        /// </summary>
        public bool SelectedToUpgrade { get; set; }

        /// <summary>
        /// Holds a list of messages to add to the Audit Information.
        /// </summary>
        public List<CommonMessage> WarningsToAdd { get; set; }


        /// <summary>
        /// Holds a count of the number of employees for this company.
        /// </summary>
        [JsonIgnore]
        public int EmployeeCount { get; set; }

        public string TaxDistrictName { get; set; }
        public string TaxDistrictNo { get; set; }
        public string TaxAccountNo { get; set; }
        public string TaxEmployerRef { get; set; }
        public bool SmallEmployerRelief { get; set; }
        public decimal MaxEmploymentAllowance { get; set; }
        /// <summary>
        /// Starts at 28 and stays there unless a load or caller sets it.
        /// </summary>
        public decimal DefaultHolidayAllowance { get; set; } = 28;
        public bool EmploymentAllowance { get; set; }
        public bool QuarterlyReturns { get; set; }
        /// <summary>
        /// Gives the highest Year among the loaded payrolls, so two payrolls a year apart give the
        /// later year. When Payrolls is null or empty, for example before the employee step has
        /// run, it falls back to DatabaseYearVersion.
        /// </summary>
        public int Year
        {
            get
            {
                if (Payrolls != null && Payrolls.Count > 0)
                {
                    return Payrolls.Max(p => p.Year);
                }
                return DatabaseYearVersion;
            }
        }
        public bool CompanyUsesProductPassword { get; set; }
        public bool HasMultipleEmployeeDefaults { get; set; }
        public bool IsCISCompany { get; set; }

        public int DatabaseYearVersion { get; set; }

        public CommonContact IROSContact { get; set; }
        public CommonLogon IROSLogon { get; set; }
        public string IROSSender { get; set; }
        public bool IROSInBound { get; set; }

        public DateTime? CeasedTradingDate { get; set; }
        public string SAUTR { get; set; }
        public string CoTaxRef { get; set; }
        public CommonContact ClientContact { get; set; }

        public HolidayPeriodType DefaultHolidayPeriod { get; set; }
        /// <summary>
        /// Computed on every read as the 6th of April of the year after DatabaseYearVersion, so it
        /// is never null despite its nullable type, and it is separate from the settable
        /// AllowanceResetDate. At the default DatabaseYearVersion of 0 it gives year 1, while 9999
        /// makes the DateTime constructor throw ArgumentOutOfRangeException.
        /// </summary>
        public DateTime? DefaultAllowanceResetDate { get => new DateTime(DatabaseYearVersion + 1, 4, 6); }
        public bool EmployeesCanOverrideHolidaySetup { get; set; }
        public bool? ShowAllowanceOnPayslip { get; set; }
        public DateTime? AllowanceResetDate { get; set; }

        public bool IsUsingEnhancedHoliday { get; set; }
        /// <summary>
        /// Defaults to true, unlike the other flags here, which start false.
        /// </summary>
        public bool BenefitsAreCostedPerPeriod { get; set; } = true;

        public bool AnnualScheme { get; set; }
        public bool AllCalculatedPeriodsFinalised { get; set; }
        public int NumberOfIncompletePayrollsTaxYear { get; set; }
        public int NumberOfPayrolls { get; set; }
        /// <summary>
        /// Derived only from the two payroll counts. For example, 3 payrolls with 0 incomplete give
        /// All, 3 with 1 incomplete give Some, 3 with 3 incomplete give None, and 0 payrolls always
        /// give None.
        /// </summary>
        public TaxYearCompletionState TaxYearCompletionState
        {
            get
            {
                if (NumberOfPayrolls > 0 && NumberOfIncompletePayrollsTaxYear == 0)
                    return TaxYearCompletionState.All;
                if (NumberOfPayrolls > 0 && NumberOfIncompletePayrollsTaxYear != NumberOfPayrolls)
                    return TaxYearCompletionState.Some;
                return TaxYearCompletionState.None;
            }
        }
        public bool MultipleTaxYearsExist { get; set; }

        public UpgradeStatus Status { get; set; }
        public CommonAutoEnrolmentSettings AutoEnrolmentSettings { get; set; }
        public CommonStateAid StateAid { get; set; }
        public CommonCompanyOpeningBalances OpeningBalances { get; set; }

        public bool RejectInvalidEmployeeBankDetails { get; set; }
        public BankPaymentInstructionsCsvFormat DefaultBACSOutputFormat { get; set; }
        public bool AllowNegativeNetPay { get; set; }
        public string ClientRef { get; set; }
        public string WorkplacePostcode { get; set; }

        /// <summary>
        /// Drops every subscriber at once, so later loads report progress to nobody until a handler
        /// is attached again.
        /// </summary>
        public void ResetProgressSubscriptions()
        {
            ReportProgress = null;
        }

        /// <summary>
        /// Loads only the company's own details and audit record, never the child lists. Progress
        /// is reported only when ReportProgress has a subscriber.
        /// </summary>
        public bool GetCancelledOrSkipped(IProductAPI productAPI, bool getChildren = true, bool recursive = false)
        {
            DateTime Now = DateTime.Now;
            "Getting Company Details".DoTrace(Now);

            bool got = true;
            ReportProgress?.Invoke(this, new MigrationProgressArgs() { ProgTask = ProgressTask.ProgressStep, StepName = "Getting Company Details" });
            GetDetailsForCompany(productAPI, ref got, getChildren);
            return got;
        }

        /// <summary>
        /// Walks SourceDataMigrationSteps in the order of its values. Each step runs only while
        /// every earlier step succeeded and getChildren is true, so the first failure skips all
        /// later steps. When getChildren is false, nothing loads and true is returned.
        /// Progress is reported only when ReportProgress has a subscriber.
        /// </summary>
        public override bool Get(IProductAPI productAPI, bool getChildren = true, bool recursive = false)
        {
            DateTime Now = DateTime.Now;
            "Getting Company Details".DoTrace(Now);

            bool got = true;
            // Enum.GetValues returns the values sorted by their underlying numbers, not by where
            // they are declared, so renumbering SourceDataMigrationSteps changes the load order.
            // Any value without a case below is passed over without loading anything.
            foreach (SourceDataMigrationSteps migrateStep in Enum.GetValues(typeof(SourceDataMigrationSteps)))
            {
                if (got & getChildren)
                {
                    switch (migrateStep)
                    {
                        case SourceDataMigrationSteps.Company:
                            ReportProgress?.Invoke(this, new MigrationProgressArgs() { ProgTask = ProgressTask.ProgressStep, StepName = "Getting Company Details" });
                            GetDetailsForCompany(productAPI, ref got, getChildren);
                            break;

                        case SourceDataMigrationSteps.Departments:
                            ReportProgress?.Invoke(this, new MigrationProgressArgs() { ProgTask = ProgressTask.ProgressStep, StepName = "Getting Departments" });
                            GetDepartmentsForCompany(productAPI, ref got, getChildren);
                            break;

                        case SourceDataMigrationSteps.Banks:
                            ReportProgress?.Invoke(this, new MigrationProgressArgs() { ProgTask = ProgressTask.ProgressStep, StepName = "Getting Banks" });
                            GetBanksForCompany(productAPI, ref got, getChildren);
                            break;

                        case SourceDataMigrationSteps.Cars:
                            ReportProgress?.Invoke(this, new MigrationProgressArgs() { ProgTask = ProgressTask.ProgressStep, StepName = "Getting Cars" });
                            GetCarsForCompany(productAPI, ref got, getChildren);
                            break;

                        case SourceDataMigrationSteps.PensionDetails:
                            ReportProgress?.Invoke(this, new MigrationProgressArgs() { ProgTask = ProgressTask.ProgressStep, StepName = "Getting Pension Details" });
                            GetPensionDetailsForCompany(productAPI, ref got, getChildren);
                            break;

                        case SourceDataMigrationSteps.RatesAndAdjustments:
                            ReportProgress?.Invoke(this, new MigrationProgressArgs() { ProgTask = ProgressTask.ProgressStep, StepName = "Getting Rates & Adjustments" });
                            GetRatesAndAdjustmentsForCompany(productAPI, ref got, getChildren);
                            break;

                        case SourceDataMigrationSteps.EmployeeDetails:
                            // EmployeeCount is not computed here and is excluded from JSON, so the
                            // step name shows whatever count was set earlier, or 0 if nothing set
                            // it.
                            ReportProgress?.Invoke(this, new MigrationProgressArgs() { ProgTask = ProgressTask.ProgressStep, StepName = $"Getting All {EmployeeCount} Employees" });
                            GetEmployeeDetailsForCompany(productAPI, ref got, getChildren);
                            // EmployeesLoaded is raised right after the employee step without
                            // checking got, so it fires even when loading the payrolls failed.
                            ReportProgress?.Invoke(this, new MigrationProgressArgs() { ProgTask = ProgressTask.EmployeesLoaded, StepName = $"Loaded All Employees" });
                            break;

                        case SourceDataMigrationSteps.CostCentres:
                            ReportProgress?.Invoke(this, new MigrationProgressArgs() { ProgTask = ProgressTask.ProgressStep, StepName = "Getting Cost Centres" });
                            GetCostCentresForCompany(productAPI, ref got, getChildren);
                            break;

                        case SourceDataMigrationSteps.AnalysisCodes:
                            ReportProgress?.Invoke(this, new MigrationProgressArgs() { ProgTask = ProgressTask.ProgressStep, StepName = "Getting Analysis Codes" });
                            GetAnalysisCodesForCompany(productAPI, ref got, getChildren);
                            break;

                        case SourceDataMigrationSteps.NominalCodes:
                            ReportProgress?.Invoke(this, new MigrationProgressArgs() { ProgTask = ProgressTask.ProgressStep, StepName = "Getting Nominal Codes" });
                            GetNominalCodesForCompany(productAPI, ref got, getChildren);
                            break;

                        case SourceDataMigrationSteps.PaySpines:
                            ReportProgress?.Invoke(this, new MigrationProgressArgs() { ProgTask = ProgressTask.ProgressStep, StepName = "Getting Pay Spines" });
                            GetPaySpinesForCompany(productAPI, ref got, getChildren);
                            break;

                        case SourceDataMigrationSteps.OccupationalPolicies:
                            ReportProgress?.Invoke(this, new MigrationProgressArgs() { ProgTask = ProgressTask.ProgressStep, StepName = "Getting Occupational Policies" });
                            GetOccupationalPoliciesForCompany(productAPI, ref got, getChildren);
                            break;

                        case SourceDataMigrationSteps.Other:
                            ReportProgress?.Invoke(this, new MigrationProgressArgs() { ProgTask = ProgressTask.ProgressStep, StepName = "Getting All Other Data" });
                            GetOtherDataForCompany(productAPI, ref got, getChildren);
                            break;
                    }
                }
            }

            return got;
        }

        public void GetDetailsForCompany(IProductAPI productAPI, ref bool got, bool getChildren)
        {
            // got is assigned, not combined, so its incoming value is discarded. base.Get is asked
            // for no children because the other steps load the child lists.
            got = base.Get(productAPI, false, false);

            // Built after base.Get, so it carries the company values as loaded, such as Name, Id
            // and DatabaseYearVersion. It is built even when base.Get returned false and replaces
            // any AuditCompany already on productAPI. SourceProduct and PartitionKey both take
            // ProductOrRebrandName.
            productAPI.AuditCompany = new APIAuditCompany()
            {

                Name = Name,
                SourceID = this.Id.ToString(),
                Licence = productAPI.GetLicenceNo(),
                SourceProduct = productAPI.ProductOrRebrandName,
                PartitionKey = productAPI.ProductOrRebrandName,
                TaxYear = DatabaseYearVersion,
                Status = this.Status,
                UpgradeKey = productAPI.Audit.RowKey
            };
        }

        /// <summary>
        /// Loads the password records on first use, then returns the first record's company
        /// password, or an empty string when there are no records.
        /// </summary>
        public string GetCompanyPassword(IProductAPI productAPI)
        {
            GetcompanyPasswordIfNotYetDone(productAPI);
            return CompanyPasswords?.Count > 0 ? CompanyPasswords[0].CompanyPassword : string.Empty;
        }

        /// <summary>
        /// Uses the same one-time load as GetCompanyPassword and reads the SQL password from the
        /// first record only.
        /// </summary>
        public string GetSQLPassword(IProductAPI productAPI)
        {
            GetcompanyPasswordIfNotYetDone(productAPI);
            return CompanyPasswords?.Count > 0 ? CompanyPasswords[0].SQLPassword : string.Empty;
        }

        /// <summary>
        /// Loads only while CompanyPasswords is null. Once the list exists, an empty or failed load
        /// is never repeated, because the local got result is dropped.
        /// </summary>
        private void GetcompanyPasswordIfNotYetDone(IProductAPI productAPI)
        {
            if (CompanyPasswords == null)
            {
                var got = true;
                CompanyPasswords = new CommonDataList<CommonCompanyPasswords, CommonCompany>(this);
                // Passes true for getChildren whatever the calling context, and uses a fresh got,
                // so earlier step failures don't block the password load.
                Getter<CommonCompanyPasswords>(productAPI, CompanyPasswords, "CompanyPasswords", ref got, true);
            }
        }

        public void GetDepartmentsForCompany(IProductAPI productAPI, ref bool got, bool getChildren)
        {
            Getter<CommonDepartment>(productAPI, Departments, "Departments", ref got, getChildren);
        }

        /// <summary>
        /// BankAccounts loads in the same step after Banks, and if Banks fails, Getter skips
        /// BankAccounts and the step reports failure.
        /// </summary>
        public void GetBanksForCompany(IProductAPI productAPI, ref bool got, bool getChildren)
        {
            Getter<CommonBank>(productAPI, Banks, "Banks", ref got, getChildren);
            Getter<CommonBankAccount>(productAPI, BankAccounts, "", ref got, getChildren);
        }

        public void GetCarsForCompany(IProductAPI productAPI, ref bool got, bool getChildren)
        {
            Getter<CommonCar>(productAPI, Cars, "Cars", ref got, getChildren);
        }

        public void GetPensionDetailsForCompany(IProductAPI productAPI, ref bool got, bool getChildren)
        {
            // Pension groups load only after pension funds succeed.
            Getter<CommonPensionFund>(productAPI, PensionFunds, "Pension Details", ref got, getChildren);
            Getter<CommonPensionGroup>(productAPI, PensionGroups, "", ref got, getChildren);
        }

        /// <summary>
        /// The four lists load in this order, and the first failure skips the rest and marks the
        /// whole step as failed.
        /// </summary>
        public void GetRatesAndAdjustmentsForCompany(IProductAPI productAPI, ref bool got, bool getChildren)
        {
            Getter<CommonAdjustment>(productAPI, CompanyAdjustments, "Rates & Adjustments", ref got, getChildren);
            Getter<CommonRate>(productAPI, CompanyRates, "", ref got, getChildren);
            Getter<CommonFactor>(productAPI, CompanyFactors, "", ref got, getChildren);
            Getter<CommonPayCodeSet>(productAPI, PayCodeSets, "", ref got, getChildren);
        }

        public void GetCostCentresForCompany(IProductAPI productAPI, ref bool got, bool getChildren)
        {
            Getter<CommonCostCentre>(productAPI, CostCentres, "Cost Centres", ref got, getChildren);
        }

        public void GetAnalysisCodesForCompany(IProductAPI productAPI, ref bool got, bool getChildren)
        {
            Getter<CommonAnalysisCode>(productAPI, AnalysisCodes, "Analysis Codes", ref got, getChildren);
        }

        public void GetNominalCodesForCompany(IProductAPI productAPI, ref bool got, bool getChildren)
        {
            Getter<CommonNominalCode>(productAPI, NominalCodes, "Nominal Codes", ref got, getChildren);
        }

        public void GetPaySpinesForCompany(IProductAPI productAPI, ref bool got, bool getChildren)
        {
            Getter<CommonPaySpine>(productAPI, PaySpines, "Pay Spines", ref got, getChildren);
        }

        public void GetOccupationalPoliciesForCompany(IProductAPI productAPI, ref bool got, bool getChildren)
        {
            Getter<CommonOccupationalPolicy>(productAPI, OccupationalPolicies, "Occupational Policies", ref got, getChildren);
        }

        /// <summary>
        /// Employee defaults and payees share the final step, and Payees is skipped if the defaults
        /// fail to load.
        /// </summary>
        public void GetOtherDataForCompany(IProductAPI productAPI, ref bool got, bool getChildren)
        {
            Getter<CommonEmployeeDefaults>(productAPI, EmployeeDefaults, "Other Data", ref got, getChildren);
            Getter<CommonPayee>(productAPI, Payees, "", ref got, getChildren);
        }

        /// <summary>
        /// Loads one child list recursively, and only while got and getChildren are both true. got
        /// is ANDed with the list's result, so it can fall from true to false but never rise again.
        /// For example, if got is true and Departments.Get returns false, got becomes false and
        /// every later Getter call in the same run leaves its list untouched. The trace still runs
        /// whether or not the list was loaded.
        /// </summary>
        protected void Getter<T>(IProductAPI productAPI, CommonDataList<T, CommonCompany> commonData, string descripter, ref bool got, bool getChildren) where T : CommonData, new()
        {
            var Now = DateTime.Now;
            if (got & getChildren)
            {
                got = got & commonData.Get(productAPI, getChildren, true);
            }

            // Tracing and the flush are skipped when the list is a List<CommonPayroll>.
            if (!(commonData is List<CommonPayroll>))
            {
                ("Getting " + typeof(T).Name).DoTrace(Now);
                // Flushes after each list so its trace line reaches the listeners before the next
                // load starts.
                Trace.Flush();
            }
        }

        public void GetEmployeeDetailsForCompany(IProductAPI productAPI, ref bool got, bool getChildren)
        {
            // Employees are reached through the payrolls, so this step loads Payrolls recursively.
            // GetEmployees later reads each payroll's Employees from here.
            Getter<CommonPayroll>(productAPI, Payrolls, "Employee Details", ref got, getChildren);
        }

        public int TotalUpgradeSteps { get; set; }
        public int CurrentUpgradeStep { get; set; }

        /// <summary>
        /// Lets code outside the class raise ReportProgress with arguments it builds itself, and
        /// does nothing when there is no subscriber.
        /// </summary>
        public void StartReportProgress(MigrationProgressArgs args)
        {
            ReportProgress?.Invoke(this, args);
        }

        public override bool Save(IProductAPI productAPI, bool saveChildren = true)
        {
            // base.Save is always given true, whatever saveChildren is. Departments and then
            // Payrolls are saved only while every earlier save succeeded, and the other child
            // lists are not saved by this method.
            var saved = base.Save(productAPI, true);

            if (saved & saveChildren)
            {
                saved &= Departments.Save(productAPI, saveChildren);
            }
            if (saved & saveChildren)
            {
                saved &= Payrolls.Save(productAPI, saveChildren);
            }
            return saved;
        }

        public CommonEmployee GetEmployee(int employeeId)
        {
            // Rebuilds the combined employee list on every call. It returns the first match in
            // payroll order, or null when no employee has that Id.
            return GetEmployees().FirstOrDefault(e => e.Id == employeeId);
        }

        public CommonDataList<CommonEmployee, CommonPayroll> GetEmployees()
        {
            // The combined list is given no parent company and is rebuilt from Payrolls each time.
            var employees = new CommonDataList<CommonEmployee, CommonPayroll>(null);
            foreach (var payroll in Payrolls)
            {
                employees.AddRange(payroll.Employees);
            }
            return employees;
        }

        public CommonPayrollPeriod GetLastFinalisedPeriodForFrequency(string frequency)
        {
            // Only the first payroll whose Frequency matches exactly is searched, because string
            // equality here is ordinal and case-sensitive. The result is null when no payroll
            // matches or that payroll has no finalised period.
            CommonPayrollPeriod period = Payrolls.FirstOrDefault(p => p.Frequency == frequency)?.GetLastFinalisedPeriod();
            return period ?? null;
        }

        public CommonPayrollPeriod GetFirstUnFinalisedPeriodForFrequency(string frequency)
        {
            // Uses the same first-exact-match rule as above and returns null when no payroll has
            // this frequency.
            CommonPayroll payroll = Payrolls.FirstOrDefault(p => p.Frequency == frequency);

            return payroll != null ? payroll.GetFirstUnFinalisedPeriod() : null;
        }
    }
}
