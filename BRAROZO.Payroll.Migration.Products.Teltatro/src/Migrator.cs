/*
 * Copies one payroll company from the common source model into the destination payroll service
 * through its REST client, one step at a time. Migrate resets the per-company caches, then walks
 * DesinationMigrationSteps in numeric order and calls one private step for each value. Each step
 * builds destination models with their Populate methods and sends them through the Post, Put, Get
 * and GetAll wrappers, which write success or failure entries to the audit. Results that later
 * steps need, such as created pension schemes, pay codes, pay code sets, payees and working
 * patterns, are kept in private lists tagged with their source ids. Employees are posted last
 * within each pay schedule, and each one fans out into notes, balances, pensions, leaves and other
 * per-employee requests.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.EventArguments;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using BRAROZO.Payroll.Migration.Products.Teltatro.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRAROZO.Payroll.Migration.Products.Teltatro
{
    /// <summary>
    /// Holds the state of one company at a time: Migrate fills the private fields and every step
    /// reads what earlier steps stored, so two Migrate calls on one instance would overwrite each
    /// other's state.
    /// </summary>
    public class Migrator : IMigrator, IDisposable
    {
        #region Private Local Properties

        /// <summary>
        /// Set only by MigrateEmployer from a valid response; while it is null Migrate stops at the
        /// first step other than Employer, so every other step can assume it is non-null.
        /// </summary>
        private Models.Employer _destinationEmployer { get; set; } = null;

        private Client _client { get; set; } = null;

        private CommonCompany _sourceCompany { get; set; } = null;

        private EmployerWorkingPatterns _employerWorkingPatterns { get; set; } = null;

        /// <summary>
        /// Schemes created in the destination, each tagged with the source fund id in SourceId; the
        /// AE settings step and the per-employee pension lookup search this list, so a fund whose
        /// post failed has no entry and its members get no pension membership.
        /// </summary>
        private List<PensionScheme> _pensionSchemes { get; set; } = null;

        /// <summary>
        /// Pay codes created from company rates and adjustments, each tagged with the source code
        /// in SourceRef and handed to Employee.Populate; factor codes are posted but never added
        /// here.
        /// </summary>
        private List<PayCode> _payComponents { get; set; } = null;

        /// <summary>
        /// System and control pay codes read back from the destination; null means they have not
        /// been fetched yet, and it stays null if every fetch attempt fails, which the pay code
        /// steps then report as a warning.
        /// </summary>
        private List<string> _defaultPayCodes { get; set; } = null;

        /// <summary>
        /// Payees created in the destination, tagged with source ids and passed to
        /// AttachmentOrder.Populate for each employee attachment.
        /// </summary>
        private List<Payee> _payees { get; set; } = null;

        private List<CostCentre> _costCentres { get; set; } = null;

        /// <summary>
        /// Pay code sets created in the destination with their source ids, read by the occupational
        /// policy step; if that step runs before the sets are posted, it sees an empty list.
        /// </summary>
        private List<PayCodeSet> _payCodeSets { get; set; } = null;

        private List<AnalysisCategoryCode> _analysisCategoryCodes { get; set; } = null;

        private List<NominalCodeMapping> _nominalCodeMappings { get; set; } = null;

        private IAPIAuditUpgrade _audit { get; set; } = null;

        private IAPIAuditCompany _auditCompany { get; set; } = null;

        /// <summary>
        /// Code of the most recent employee skipped as a previous-year leaver; Migrate prints it
        /// only when exactly one was skipped, so in that case it names that employee.
        /// </summary>
        private string _firstSkippedEmployeeWhoLeftInPreviousYear { get; set; }

        /// <summary>
        /// Counts previous-year leavers skipped in MigrateEmployee; Migrate turns it into one
        /// summary audit entry at the end instead of one entry per employee.
        /// </summary>
        private int _numberOfSkippedEmployeesWhoLeftInPreviousYear { get; set; } = 0;

        public int UpgradeSteps
        {
            // Returns the largest underlying value of DesinationMigrationSteps, not the number of
            // members; the two agree only when the values run from 1 without gaps.
            get => (int)Enum.GetValues(typeof(DesinationMigrationSteps)).Cast<DesinationMigrationSteps>().Max();
        }

        /// <summary>
        /// Read once per Migrate call from Utils and passed to every Employee.Populate call for
        /// that company.
        /// </summary>
        private EmployeePayCodeMigrationOption _employeePayCodeMigrationOption { get; set; }

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Drops the references to the client and the per-company caches, including
        /// _defaultPayCodes, so the next pay code step would fetch system codes again; the audit
        /// sink and audit company are left in place.
        /// </summary>
        public void Dispose()
        {
            _destinationEmployer = null;
            _client = null;
            _sourceCompany = null;
            _employerWorkingPatterns = null;
            _pensionSchemes = null;
            _payComponents = null;
            _defaultPayCodes = null;
            _payees = null;
            _costCentres = null;
            _payCodeSets = null;
            _analysisCategoryCodes = null;
            _nominalCodeMappings = null;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Keeps the audit sink for the life of the instance; every audit entry from every Migrate
        /// call goes through it.
        /// </summary>
        public Migrator(IAPIAuditUpgrade audit)
        {
            _audit = audit;
        }

        #endregion

        #region Public Operatipons

        public void Migrate(CommonCompany sourceCompany, string apiKey, IAPIAuditCompany auditcompany, bool sourceCanUpgradetoLive)
        {
            // The client is created from the key and live flag on each call, so every REST wrapper
            // in this class sends through the client for the company currently being migrated.
            _client = Client.Instance(apiKey, sourceCanUpgradetoLive);
            _sourceCompany = sourceCompany;
            _auditCompany = auditcompany;
            // Seeds the audit record's status from the source; MigrateEmployer sets both to Failed
            // if the employer cannot be created.
            _auditCompany.Status = sourceCompany.Status;

            _employeePayCodeMigrationOption = Utils.GetEmployeePayCodeMigrationOption(); ;

            _audit.Add(_auditCompany, "Starting upgrade of " + _sourceCompany.Name);
            //Startin new company

            SetupForNewCompany();

            // Enum.GetValues returns the values sorted by numeric value, so that is the execution
            // order; dependent steps, such as pension schemes before auto enrolment settings and
            // employees, or pay code sets before occupational policies, rely on it.
            foreach (DesinationMigrationSteps step in Enum.GetValues(typeof(DesinationMigrationSteps)))
            {
                // Once the employer is null at any non-Employer step the loop ends, so the
                // Employer step must carry the lowest value; a failed employer post leaves the
                // field null and skips every remaining step.
                if (_destinationEmployer == null && step != DesinationMigrationSteps.Employer)
                {
                    break;
                }

                switch (step)
                {
                    case DesinationMigrationSteps.Employer:
                        MigrateEmployer();
                        break;
                    case DesinationMigrationSteps.UserMigratedFrom:
                        UpdateUserMigratedFrom();
                        break;
                    case DesinationMigrationSteps.WorkingPatterns:
                        MigrateEmployerWorkingPatterns();
                        break;
                    case DesinationMigrationSteps.PensionSchemes:
                        MigrateEmployerPensionSchemes();
                        break;
                    case DesinationMigrationSteps.AESettings:
                        MigrateEmployerAESettings();
                        break;
                    case DesinationMigrationSteps.Departments:
                        MigrateDepartments();
                        break;
                    case DesinationMigrationSteps.Tags:
                        MigrateTags();
                        break;
                    case DesinationMigrationSteps.PayRates:
                        // Rates are posted before factors within this step, and only rates add to
                        // _payComponents.
                        MigrateEmployerRates();
                        MigrateEmployerFactors();
                        break;
                    case DesinationMigrationSteps.PayCodes:
                        // Pay codes are posted before pay code sets within the same step, and both
                        // come from the company's source lists.
                        MigrateEmployerPayCodes();
                        MigrateEmployerPayCodeSets();
                        break;
                    case DesinationMigrationSteps.Payees:
                        MigrateEmployerPayees();
                        break;
                    case DesinationMigrationSteps.DPSSettings:
                        MigrateDPSSettings();
                        break;
                    case DesinationMigrationSteps.OpeningBalances:
                        MigrateEmployerOpeningBalances();
                        break;
                    case DesinationMigrationSteps.PaySpines:
                        MigratePaySpines();
                        break;
                    case DesinationMigrationSteps.OccupationalPolicies:
                        MigrateOccupationalPolicies();
                        break;
                    case DesinationMigrationSteps.PaySchedulesAndEmployees:
                        MigratePaySchedulesAndEmployees();
                        break;
                    case DesinationMigrationSteps.OptOUtEVCIfNeeded:
                        MigrateEmployerEVCStatus();
                        break;
                    case DesinationMigrationSteps.CostCentres:
                        MigrateCostCentres();
                        break;
                    case DesinationMigrationSteps.AnalysisCodes:
                        MigrateAnalysisCodes();
                        break;
                    case DesinationMigrationSteps.NominalCodes:
                        MigrateNominalCodes();
                        break;
                    case DesinationMigrationSteps.DefaultPayOptions:
                        MigrateDefaultPayOptions();
                        break;
                    default:
                        break;
                }
            }

            // One skipped leaver is reported by code, two or more by count only; for example three
            // skips produce "3 employees have not been upgraded as they left in a previous year."
            if (_numberOfSkippedEmployeesWhoLeftInPreviousYear == 1)
            {
                _audit.Add(_auditCompany, @"Employee [" + _firstSkippedEmployeeWhoLeftInPreviousYear + @"] has not been upgraded as they left in a previous year.", APIAuditLevel.Information);
            }
            else if (_numberOfSkippedEmployeesWhoLeftInPreviousYear > 1)
            {
                _audit.Add(_auditCompany, $"{_numberOfSkippedEmployeesWhoLeftInPreviousYear} employees have not been upgraded as they left in a previous year.", APIAuditLevel.Information);
            }
        }

        private void MigratePaySchedulesAndEmployees()
        {
            ReportProgress(@"Upgrading Employees", ProgressTask.ProgressStep);
            // Each source payroll becomes its own pay schedule with its employees, handled one
            // payroll at a time in source list order.
            _sourceCompany.Payrolls.ForEach(sourcePayroll =>
            {
                MigratePayScheduleAndEmployees(sourcePayroll);
            });
            // The closing report uses EmployeesUpgraded, which marks the end of the employee phase
            // for the progress listener.
            ReportProgress(@"Employees Upgraded", ProgressTask.EmployeesUpgraded);
        }

        /// <summary>
        /// Posts every source pay spine in turn through the private overload; progress is reported
        /// once for the whole set rather than per spine.
        /// </summary>
        public void MigratePaySpines()
        {
            DateTime started = DateTime.Now;
            string frequency = @"Pay Spines";
            string upgradeString = $"Upgrading {frequency}";
            ReportProgress(upgradeString);

            _sourceCompany.PaySpines.ForEach(sourcePaySpine =>
            {
                MigratePaySpines(sourcePaySpine);
            });

            // DoTrace receives the start time taken above, so the trace covers the whole step
            // including every spine post.
            upgradeString.DoTrace(started);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Forwards a progress event through the source company, so whoever listens on the source
        /// sees each step name; the task defaults to a plain step.
        /// </summary>
        private void ReportProgress(string stepName, ProgressTask progTask = ProgressTask.ProgressStep)
        {
            _sourceCompany.StartReportProgress(new MigrationProgressArgs()
            {
                ProgTask = progTask,
                StepName = stepName
            });
        }

        /// <summary>
        /// Sends the model to the endpoint it describes itself through IRestable. When T satisfies
        /// IRestable a two-argument call binds here, because the endpoint overload would need
        /// defaults filled in; a null description sends without writing any audit entry.
        /// </summary>
        private Response Post<T>(T data, string auditDescription = null) where T : IRestable
        {
            var result = _client.PostResponse(data);

            if (auditDescription != null)
                Audit(result, auditDescription);

            return result;
        }

        /// <summary>
        /// Sends data to an explicit endpoint, for payloads that are not IRestable such as the bool
        /// EVC flag, an empty string or the dynamic account; the skip flag lets a caller hide a
        /// failure it will retry or handle itself.
        /// </summary>
        private Response Post<T>(T data, string apiEndPoint, string auditDescription = null, bool skipAuditIfFails = false)
        {
            var result = _client.PostResponse(data, apiEndPoint);

            if (auditDescription != null)
                Audit(result, auditDescription, APIAuditLevel.Information, skipAuditIfFails);

            return result;
        }

        /// <summary>
        /// Put counterpart of the IRestable Post: the model names its own endpoint and a non-null
        /// description produces one audit entry.
        /// </summary>
        private Response Put<T>(T data, string auditDescription = null) where T : IRestable
        {
            var result = _client.PutResponse(data);

            if (auditDescription != null)
                Audit(result, auditDescription);

            return result;
        }

        /// <summary>
        /// Put to an explicit endpoint; OptOutEmployee uses it with an empty body and a state URI,
        /// setting the skip flag on its first attempt.
        /// </summary>
        private Response Put<T>(T data, string apiEndPoint, string auditDescription = null, bool skipAuditIfFails = false)
        {
            var result = _client.PutResponse(data, apiEndPoint);

            if (auditDescription != null)
                Audit(result, auditDescription, APIAuditLevel.Information, skipAuditIfFails);

            return result;
        }

        /// <summary>
        /// Reads a collection under the model's parent; GetDefaultPayCodes uses it to list the
        /// employer's pay codes.
        /// </summary>
        private Response GetAll<T>(T data, string auditDescription = null) where T : IRestable
        {
            var result = _client.GetAllResponse(data);

            if (auditDescription != null)
                Audit(result, auditDescription);

            return result;
        }
        /// <summary>
        /// Reads one record; TryForASuccessfulGet calls it without a description so polling writes
        /// no audit entries.
        /// </summary>
        private Response Get<T>(T data, string auditDescription = null) where T : IRestable
        {
            var result = _client.GetResponse(data);

            if (auditDescription != null)
                Audit(result, auditDescription);

            return result;
        }

        private void MigrateEmployer()
        {
            DateTime started = DateTime.Now;
            string sourceComponent = @"Upgrading Employer Details";
            ReportProgress(sourceComponent);

            // Employer.Populate receives the audit objects so it can log its own mapping notes
            // while building the payload.
            Response response = Post(Models.Employer.Populate(_sourceCompany, _audit, _auditCompany), @"Employer Details");

            if (response.IsValid)
            {
                // The created employer's id is written back to the source company and the audit
                // record, so both can refer to the destination record from here on.
                _destinationEmployer = response.Extract<Models.Employer>();
                _sourceCompany.DestinationId = _destinationEmployer.Id;
                _auditCompany.DestinationId = _destinationEmployer.Id.ToString();

                // Waits until the new employer can be read back before later steps post children
                // under it; the outcome is not checked, so the steps run even if every poll
                // failed.
                TryForASuccessfulGet(_destinationEmployer);
            }
            else
            {
                // Leaving _destinationEmployer null here is what makes Migrate stop after this
                // step.
                _sourceCompany.Status = UpgradeStatus.Failed;
                _auditCompany.Status = UpgradeStatus.Failed;
            }

            sourceComponent.DoTrace(started);
        }

        /// <summary>
        /// Resets the per-company caches and leaver counters before the first step; the steps
        /// append to these lists, so without the reset a second company would see the first
        /// company's schemes, pay codes and payees.
        /// </summary>
        private void SetupForNewCompany()
        {
            _destinationEmployer = null;
            _employerWorkingPatterns = new EmployerWorkingPatterns();
            _pensionSchemes = new List<PensionScheme>();
            _payComponents = new List<PayCode>();
            _payees = new List<Payee>();
            _costCentres = new List<CostCentre>();
            _payCodeSets = new List<PayCodeSet>();
            _analysisCategoryCodes = new List<AnalysisCategoryCode>();
            _nominalCodeMappings = new List<NominalCodeMapping>();
            _firstSkippedEmployeeWhoLeftInPreviousYear = string.Empty;
            _numberOfSkippedEmployeesWhoLeftInPreviousYear = 0;
        }

        // All Steps From Destination onwards need a valid employer record - try to get a valid response for up to 3 seconds
        private void TryForASuccessfulGet<T>(T item) where T : IRestable
        {
            // tries is incremented before the check, so the loop runs at most six times with a 500
            // ms sleep before each Get: six sleeps of 500 ms make the three seconds noted above.
            var tries = 0;
            Response response;

            do
            {
                tries++;
                System.Threading.Thread.Sleep(500);
                response = Get(item);
            } while (!response.IsValid && tries <= 5);
        }

        /// <summary>
        /// Polls the destination's pay code list with the same six-attempt, 500 ms cadence as
        /// TryForASuccessfulGet; the result feeds the Populate calls for rates, factors and
        /// adjustments.
        /// </summary>
        private void GetDefaultPayCodes()
        {
            var tries = 0;
            Response response;

            do
            {
                tries++;
                System.Threading.Thread.Sleep(500);
                response = GetAll<PayCode>(new PayCode() { Parent = _destinationEmployer });

                if (response.IsValid)
                {
                    _defaultPayCodes = new List<string>();
                    List<PayCode> result = response.Extract<List<PayCode>>();

                    // Only Code strings of control or system entries are kept; for example entries
                    // A, B and C where only B is a system code give a list holding just B.
                    _defaultPayCodes = result.Where(pc => pc.IsControlCode == true || pc.IsSystemCode == true).Select(pc => pc.Code).ToList();
                }
            } while (!response.IsValid && tries <= 5);
        }

        private void MigrateEmployerWorkingPatterns()
        {
            DateTime started = DateTime.Now;
            string sourceComponent = @"Working Patterns";
            string upgradeString = $"Upgrading {sourceComponent}";
            ReportProgress(upgradeString);

            // Populate builds the employer's full set of patterns; the loop below fills in each
            // pattern's Id so Employee.Populate can link employees to it.
            _employerWorkingPatterns = EmployerWorkingPatterns.Populate(_sourceCompany, _destinationEmployer);

            foreach (WorkingPattern destinationWorkingPattern in _employerWorkingPatterns)
            {
                // Create Custom Patterns
                if (!destinationWorkingPattern.IsStandardWorkingWeek)
                {
                    // Custom patterns are created and take the id the service assigns; a failed
                    // post leaves the Id as Populate set it.
                    var response = Post(destinationWorkingPattern, $"{sourceComponent} [" + destinationWorkingPattern.Title + "]");

                    if (response.IsValid)
                        destinationWorkingPattern.Id = response.Extract<WorkingPattern>().Id;
                }
                // Attempt to get Standard Working Week Id
                else
                {

                    // Called on the client directly rather than through GetAll, so this lookup
                    // writes no audit entry.
                    var response = _client.GetAllResponse(new WorkingPatterns { Parent = destinationWorkingPattern.Parent });

                    if (response.IsValid)
                    {
                        WorkingPatterns patterns = response.Extract<WorkingPatterns>();

                        // Only the first pattern returned is compared, by name ignoring case; if
                        // it differs or the list is empty, the standard week keeps whatever Id it
                        // already had.
                        if (patterns.Any() && string.Equals(destinationWorkingPattern.Title, patterns[0].Name, StringComparison.OrdinalIgnoreCase))
                        {
                            destinationWorkingPattern.Id = patterns[0].Id;
                        }
                    }
                }
            }

            upgradeString.DoTrace(started);
        }

        private void MigrateDefaultPayOptions()
        {
            DateTime started = DateTime.Now;
            string sourceComponent = @"Default Pay Options";
            string upgradeString = $"Upgrading {sourceComponent}";
            ReportProgress(upgradeString, ProgressTask.EmployeesUpgraded);

            // The whole cached employer is put back with the new pay options, so fields set on it
            // by earlier steps, such as auto enrolment settings, are sent again too.
            if (!_sourceCompany.HasMultipleEmployeeDefaults)
            {
                // Destination only has one so only update that.
                _destinationEmployer.DefaultPayOptions = PayOptions.Populate(_sourceCompany, _audit, _auditCompany);
                var result = Put(_destinationEmployer, @"Default Pay Options");
            }
            else
            {
                // With several templates in the source nothing is sent and only a warning is
                // recorded.
                _audit.Add(_auditCompany, "Source company has multiple employee templates. This is not supported in [NextGenName], therefore the default pay options have not been changed.".ReplaceProductNames(), APIAuditLevel.Warning);
            }

            upgradeString.DoTrace(started);
        }

        private void MigrateEmployerEVCStatus()
        {
            // Only an opted-out source is sent; when OptIn is true no request is made.
            if (!_sourceCompany.EVCSettings.OptIn)
            {
                DateTime started = DateTime.Now;
                string sourceComponent = @"Employer EVC statuss";
                string upgradeString = $"Upgrading {sourceComponent}";
                ReportProgress(upgradeString, ProgressTask.EmployeesUpgraded);

                // The bool itself, which is always false here, is the body, sent to the employer's
                // PUT endpoint with "/evc" appended.
                Put(_sourceCompany.EVCSettings.OptIn, _destinationEmployer.PutAPIEndPoint + "/evc", sourceComponent);

                upgradeString.DoTrace(started);
            }
        }

        private void MigrateDPSSettings()
        {
            DateTime started = DateTime.Now;
            string sourceComponent = @"DPS Settings";
            string upgradeString = $"Upgrading {sourceComponent}";
            ReportProgress(upgradeString);

            var result = Put(DpsSettings.Populate(_sourceCompany, _destinationEmployer), sourceComponent);

            upgradeString.DoTrace(started);
        }

        private void MigrateEmployerOpeningBalances()
        {
            // Opening balances are sent only when the source tax year carries no completion state;
            // MigrateEmployee applies the same test per employee.
            if (_sourceCompany.TaxYearCompletionState != TaxYearCompletionState.None)
                return;

            DateTime started = DateTime.Now;
            string sourceComponent = @"Opening Balances";
            string upgradeString = $"Upgrading {sourceComponent}";
            ReportProgress(upgradeString);

            var result = Put(EmployerOpeningBalances.Populate(_sourceCompany.OpeningBalances, _destinationEmployer), sourceComponent);

            upgradeString.DoTrace(started);

        }

        private void MigrateEmployerPensionSchemes()
        {
            DateTime started = DateTime.Now;
            string sourceComponent = @"Pension Schemes";
            string upgradeString = $"Upgrading {sourceComponent}";
            ReportProgress(upgradeString);
            // Rebuilt on each run of the step, so lookups only find schemes created in this run.
            _pensionSchemes = new List<PensionScheme>();

            foreach (CommonPensionFund sourcePensionFund in _sourceCompany.PensionFunds)
            {
                var response = Post(Models.PensionScheme.Populate(sourcePensionFund, _sourceCompany.PensionGroups, _destinationEmployer, _audit, _auditCompany), sourceComponent + @" [" + sourcePensionFund.Name + @"] ");

                if (response.IsValid)
                {
                    PensionScheme pensionScheme = response.Extract<PensionScheme>();

                    // SourceId links the created scheme to the source fund id that employees and
                    // AE settings refer to.
                    pensionScheme.SourceId = sourcePensionFund.Id;

                    _pensionSchemes.Add(pensionScheme);
                }
            }

            upgradeString.DoTrace(started);
        }

        private void MigrateEmployerAESettings()
        {
            DateTime started = DateTime.Now;
            string sourceComponent = @"Auto Enrolment Settings";
            string upgradeString = $"Upgrading {sourceComponent}";
            ReportProgress(upgradeString);

            if (_sourceCompany.AutoEnrolmentSettings != null)
            {
                // A staging date of DateTime.MinValue is replaced with a date one year before now;
                // this writes into the source company's settings object itself.
                if (_sourceCompany.AutoEnrolmentSettings.StagingDate == DateTime.MinValue)
                    _sourceCompany.AutoEnrolmentSettings.StagingDate = DateTime.Now.AddYears(-1);

                PensionScheme pensionScheme = null;
                // The AE scheme is found by source fund id; if the fund has no created scheme, or
                // there is no fund, Populate receives null.
                if (_sourceCompany.AutoEnrolmentSettings.PensionFund != null)
                    pensionScheme = _pensionSchemes.FirstOrDefault(pen => pen.SourceId == _sourceCompany.AutoEnrolmentSettings.PensionFund.Id);

                // As with default pay options, the settings go onto the cached employer and the
                // whole employer is put.
                _destinationEmployer.AutoEnrolmentSettings = Models.AutoEnrolmentSettings.Populate(_sourceCompany.AutoEnrolmentSettings, pensionScheme, _destinationEmployer, _audit, _auditCompany);

                var result = Put(_destinationEmployer, @"Auto Enrolment Settings");
            }

            upgradeString.DoTrace(started);
        }

        private void MigrateDepartments()
        {
            DateTime started = DateTime.Now;
            string sourceComponent = @"Departments";
            string upgradeString = $"Upgrading {sourceComponent}";
            ReportProgress(upgradeString);

            foreach (var sourceDepartment in _sourceCompany.Departments)
            {
                // Department responses are not kept; employees later get membership through
                // DepartmentMemberships.Populate from their own source department.
                Post(Models.Department.Populate(sourceDepartment, _destinationEmployer, _audit, _auditCompany), sourceComponent + $" [{ sourceDepartment.Name }]");
            }

            upgradeString.DoTrace(started);
        }

        private void MigrateTags()
        {
            DateTime started = DateTime.Now;
            string sourceComponent = @"Tags";
            string upgradeString = $"Upgrading {sourceComponent}";
            ReportProgress(upgradeString);

            foreach (var sourceTag in _sourceCompany.Tags)
            {
                Post(Models.Tag.Populate(sourceTag, _destinationEmployer, _audit, _auditCompany), sourceComponent + $" [{ sourceTag.Name }]");
            }

            upgradeString.DoTrace(started);
        }

        private void MigrateEmployerPayCodes()
        {
            DateTime started = DateTime.Now;
            string sourceComponent = @"Pay Codes";
            string upgradeString = $"Upgrading {sourceComponent}";
            ReportProgress(upgradeString);

            // Fetched once and reused by the rates, factors and adjustments code, whichever of
            // them runs first.
            if (_defaultPayCodes == null)
                GetDefaultPayCodes();

            // The warning is raised only when there are adjustments to send; the codes are still
            // posted with a null default list.
            if (_defaultPayCodes == null && _sourceCompany.CompanyAdjustments.Where(adj => adj.ExportToDestinationForEmployer()).Count() > 0)
            {
                _audit.Add(_auditCompany, @"The upgrade process was unable to retrieve the System Pay Codes from [NextGenName]. Please check your Pay Codes have been upgraded successfully.".ReplaceProductNames(), APIAuditLevel.Warning);
            }

            // Pay Codes
            foreach (CommonAdjustment sourceAdjustment in _sourceCompany.CompanyAdjustments.Where(adj => adj.ExportToDestinationForEmployer()))
            {
                // The source code is captured before posting so the created pay code can be tagged
                // with it for the employee pay code mapping.
                string sourceRef = sourceAdjustment.Code;
                var response = Post(Models.PayCode.Populate(sourceAdjustment, _destinationEmployer, _defaultPayCodes, _audit, _auditCompany), $"Pay Code [{ sourceAdjustment.Description }]");

                if (response.IsValid)
                {
                    PayCode payCode = response.Extract<PayCode>();
                    payCode.SourceRef = sourceRef;
                    _payComponents.Add(payCode);
                }
            }

            upgradeString.DoTrace(started);
        }

        private void MigrateEmployerPayCodeSets()
        {
            DateTime started = DateTime.Now;
            string sourceComponent = @"Pay Code Sets";
            string upgradeString = $"Upgrading {sourceComponent}";
            ReportProgress(upgradeString);

            // Pay Code Sets
            foreach (CommonPayCodeSet sourcePayCodeSet in _sourceCompany.PayCodeSets)
            {
                // Created sets are tagged with the source set id so OccupationalPolicy.Populate
                // can map source policies to them.
                var response = Post(Models.PayCodeSet.Populate(sourcePayCodeSet, _destinationEmployer), sourceComponent + "[" + sourcePayCodeSet.Description + "]");

                if (response.IsValid)
                {
                    PayCodeSet payCodeSet = response.Extract<PayCodeSet>();

                    payCodeSet.SourceId = sourcePayCodeSet.Id;

                    _payCodeSets.Add(payCodeSet);
                }
            }

            upgradeString.DoTrace(started);
        }

        private void MigrateEmployerPayees()
        {
            DateTime started = DateTime.Now;
            string sourceComponent = @"Payees";
            string upgradeString = $"Upgrading {sourceComponent}";
            ReportProgress(upgradeString);

            // Rebuilt here so attachments only see payees created for this company.
            _payees = new List<Payee>();

            foreach (CommonPayee sourcePayee in _sourceCompany.Payees)
            {
                var response = Post(Models.Payee.Populate(sourcePayee, _destinationEmployer), "Payee[" + sourcePayee.Name + "]");

                if (response.IsValid)
                {
                    Payee payee = response.Extract<Payee>();

                    payee.SourceId = sourcePayee.Id;

                    _payees.Add(payee);
                }
            }

            upgradeString.DoTrace(started);

        }

        private void MigrateEmployerRates()
        {
            DateTime started = DateTime.Now;
            string sourceComponent = @"Employer Rates";
            string upgradeString = $"Upgrading {sourceComponent}";
            ReportProgress(upgradeString);

            if (_defaultPayCodes == null)
                GetDefaultPayCodes();

            // Rates are posted even without system codes; the warning only flags that their
            // mapping may be incomplete.
            if (_defaultPayCodes == null && _sourceCompany.CompanyRates.Count > 0)
            {
                _audit.Add(_auditCompany, @"The upgrade process was unable to retrieve the System Pay Codes from [NextGenName]. Please check your Pay Rates have been upgraded successfully.".ReplaceProductNames(), APIAuditLevel.Warning);
            }

            foreach (CommonRate sourceRate in _sourceCompany.CompanyRates)
            {
                string sourceRef = sourceRate.Code;

                // Rates use a Populate overload without audit arguments, and each created code
                // joins _payComponents tagged with the rate code.
                var response = Post(Models.PayCode.Populate(sourceRate, _destinationEmployer, _defaultPayCodes), $"Pay Code [{ sourceRate.Description }]");

                if (response.IsValid)
                {
                    PayCode payCode = response.Extract<PayCode>();
                    payCode.SourceRef = sourceRef;
                    _payComponents.Add(payCode);
                }
            }

            upgradeString.DoTrace(started);
        }

        private void MigrateEmployerFactors()
        {
            DateTime started = DateTime.Now;
            string sourceComponent = @"Employer Factors";
            string upgradeString = $"Upgrading {sourceComponent}";
            ReportProgress(upgradeString);

            if (_defaultPayCodes == null)
                GetDefaultPayCodes();

            if (_defaultPayCodes == null && _sourceCompany.CompanyFactors.Count > 0)
            {
                _audit.Add(_auditCompany, @"The upgrade process was unable to retrieve the System Pay Codes from [NextGenName]. Please check your Pay Factors have been upgraded successfully.".ReplaceProductNames(), APIAuditLevel.Warning);
            }

            foreach (CommonFactor sourceFactor in _sourceCompany.CompanyFactors)
            {
                // Factor responses are discarded, so factors never reach Employee.Populate through
                // _payComponents.
                Post(Models.PayCode.Populate(sourceFactor, _destinationEmployer, _defaultPayCodes), $"Pay Code [{ sourceFactor.Description }]");
            }

            upgradeString.DoTrace(started);
        }

        private void MigratePayScheduleAndEmployees(CommonPayroll sourcePayroll)
        {
            {
                DateTime started = DateTime.Now;
                string sourceComponent = @"Pay Schedule Details";
                // The trace and progress text include the frequency converted by ToPayPeriod, so
                // each schedule is named by its pay period.
                string upgradeString = $"Upgrading {sourceComponent} [{sourcePayroll.Frequency.ToPayPeriod()}]";

                // check to see if Payroll is complete
                if (!sourcePayroll.IsConfiguredInSource)
                {
                    // An unconfigured payroll is reported as an error and nothing from it is
                    // posted, neither schedule nor employees.
                    _audit.Add(_auditCompany, $"Pay Schedule {sourcePayroll.Name} must be fully configured in the {sourcePayroll.Year} tax year.", APIAuditLevel.Error, CommonAPI.HelpCentreCategory.PaySchedule);
                    return;
                }

                // On hold payrolls are still migrated as a schedule; the message only tells the
                // user to move those employees afterwards.
                if (sourcePayroll.Frequency.Equals("OnHold", StringComparison.CurrentCultureIgnoreCase))
                {
                    _audit.Add(_auditCompany, "Your company has On Hold employees, this not supported in [NextGenName]. All On Hold eployees had been added to a 'On Hold' Pay Schedule. Please update these employees to their correct Pay Schedule.".ReplaceProductNames(), APIAuditLevel.Information);
                }

                // The start time taken above is passed on, so the trace covers these checks as
                // well as the schedule post.
                MigratePayScheduleAndEmployees(sourcePayroll, started, upgradeString);
            }
        }

        private void MigratePayScheduleAndEmployees(CommonPayroll sourcePayroll, DateTime started, string upgradeString)
        {
            ReportProgress(upgradeString);

            // Creates the schedule; employees are posted only when it succeeds, since they belong
            // to it.
            var response = Post(Models.PaySchedule.Populate(sourcePayroll, _destinationEmployer, _audit, _auditCompany), $"Pay Schedule [{sourcePayroll.Name}]");

            upgradeString.DoTrace(started);

            if (response.IsValid)
            {
                // Employees
                MigrateEmployees(sourcePayroll);
            }
        }

        private void MigratePaySpines(CommonPaySpine sourcePaySpine)
        {
            // Collects the created spinal points so the grades, posted after all points, can refer
            // to them by source id.
            List<SpinalPoint> spinalPoints = new List<SpinalPoint>();
            var response = Post(Models.PaySpine.Populate(sourcePaySpine, _destinationEmployer), $"Pay Spine [{sourcePaySpine.Name}]");

            if (response.IsValid)
            {
                PaySpine paySpine = response.Extract<PaySpine>();
                // The extracted spine is given the employer as parent before it is passed to each
                // spinal point and grade Populate.
                paySpine.Parent = _destinationEmployer;

                // Migrate Spinal Points
                foreach (CommonSpinalPoint sourceSpinalPoint in sourcePaySpine.SpinalPoints)
                {
                    // A null description means no audit entry for each spinal point, whether it
                    // succeeds or fails.
                    var thisResponse = Post(Models.SpinalPoint.Populate(sourceSpinalPoint, paySpine), null);

                    if (thisResponse.IsValid)
                    {
                        SpinalPoint spinalPoint = thisResponse.Extract<SpinalPoint>();
                        spinalPoint.SourceId = sourceSpinalPoint.Id;
                        spinalPoints.Add(spinalPoint);
                    }
                }

                // Migrate Spine Grades
                foreach (CommonPaySpineGrade sourcePaySpineGrade in sourcePaySpine.PaySpineGrades)
                {
                    // A grade whose spinal point failed to post is built from a list that lacks
                    // that point.
                    Post(Models.PaySpineGrade.Populate(sourcePaySpineGrade, paySpine, spinalPoints), null);
                }
            }

        }

        private void MigrateOccupationalPolicies()
        {
            DateTime started = DateTime.Now;
            string sourceComponent = @"Occupational Policies";
            string upgradeString = $"Upgrading {sourceComponent}";
            ReportProgress(upgradeString);

            _sourceCompany.OccupationalPolicies.ForEach(op =>
            {
                // Pay code sets from the PayCodes step are passed so each policy can link to the
                // created sets.
                Post(Models.OccupationalPolicy.Populate(op, _destinationEmployer, _payCodeSets), $"Occupational Policy [{op.Name}]");
            });

            upgradeString.DoTrace(started);
        }

        private void MigrateEmployees(CommonPayroll sourcePayroll)
        {
            // currentEmp is pre-incremented in the loop, so with 12 employees the progress reads
            // "1 of 12" up to "12 of 12"; skipped and failing employees still advance it.
            int currentEmp = 0;
            int totalEmps = sourcePayroll.Employees.Count;

            sourcePayroll.Employees.ForEach(sourceEmployee =>
            {
                ReportProgress($"Upgrading {sourcePayroll.Frequency.ToPayPeriod()} Employee {++currentEmp} of {totalEmps}", ProgressTask.ProgressUpgradeEmployeeStep);
                MigrateEmployee(sourcePayroll, sourceEmployee);
            });
        }

        private void MigrateEmployee(CommonPayroll sourcePayroll, CommonEmployee sourceEmployee)
        {
            // 1. Employee Details
            DateTime started = DateTime.Now;
            string sourceComponent = @"Employee Details";
            string upgradeString = $"Upgrading " + sourceComponent + " [" + sourceEmployee.Code + "]";


            Models.Employee destinationEmployee = null;

            // Previous-year leavers are counted and skipped before any request is made; no audit
            // entry is written here because Migrate summarises them.
            if (sourceEmployee.IsAPreviousYearLeaver(sourceEmployee.Payroll.Year))
            {
                _numberOfSkippedEmployeesWhoLeftInPreviousYear++;
                _firstSkippedEmployeeWhoLeftInPreviousYear = sourceEmployee.Code;
                return;
            }

            // An unset start date is an error for this employee only; the loop moves on to the
            // next one.
            if (sourceEmployee.EmploymentDates.From == DateTime.MinValue)
            {
                _audit.Add(_auditCompany, @"Employee [" + sourceEmployee.Code + @"] has no Start Date set, this field is required before employee record can be migrated.", APIAuditLevel.Error, CommonAPI.HelpCentreCategory.PersonalDetails);
                return;
            }
            // Links the source employee to this payroll before Populate reads it.
            sourceEmployee.Parent = sourcePayroll;

            // Employee.Populate receives the working patterns, created pay codes and pay code
            // option from earlier steps so it can map them to destination ids.
            var response = Post(Models.Employee.Populate(sourceEmployee, _destinationEmployer, _employerWorkingPatterns, _payComponents, _audit, _auditCompany, _employeePayCodeMigrationOption), $"Employee [{sourceEmployee.Code}]");

            upgradeString.DoTrace(started);

            if (response.IsValid)
            {
                destinationEmployee = response.Extract<Models.Employee>();
                // OptOutEmployee later reads Parent.Id from this record to build its state URI.
                destinationEmployee.Parent = _destinationEmployer;
            }

            // If the employee post failed, nothing else for this employee is sent.
            if (destinationEmployee != null)
            {
                // Notes
                started = DateTime.Now;
                MigrateEmployeeNotes(sourceEmployee, destinationEmployee);
                $"Upgrading Employee [{sourceEmployee.Code}] Note".DoTrace(started);

                // Opening Balances
                if (_sourceCompany.TaxYearCompletionState == TaxYearCompletionState.None)
                {
                    started = DateTime.Now;
                    MigrateEmployeeOpeningBalances(sourceEmployee, destinationEmployee);
                    $"Upgrading Employee [{sourceEmployee.Code}] Opening Balances".DoTrace(started);
                }

                // Department Membership
                started = DateTime.Now;
                MigrateEmployeeDepartmentMembership(sourceEmployee, destinationEmployee);
                $"Upgrading Employee [{sourceEmployee.Code}] Department Membership".DoTrace(started);

                // Pension Membership
                started = DateTime.Now;
                // The scheme lookup falls back in three stages: the current fund, then for
                // opted-out or ceased members the previous fund, then the company's AE fund; for
                // example a member who opted out, with no scheme for the current fund and previous
                // fund 4, gets the scheme whose SourceId is 4.
                Models.PensionScheme pensionScheme = _pensionSchemes.FirstOrDefault(ps => ps.SourceId == sourceEmployee.PensionDetails.PensionFundNo);

                // if couldnt be found attempt to lookup people who leave on the members behalf
                if (pensionScheme == null)
                {
                    if (sourceEmployee.PensionDetails.HasOptedOut || sourceEmployee.PensionDetails.HasCeasedContributions)
                    {
                        pensionScheme = _pensionSchemes.FirstOrDefault(ps => ps.SourceId == sourceEmployee.PensionDetails.PerviousPensionFundNo);
                    }
                }

                // if couldnt be found attempt to lookup people who leave on the members behalf via the Auto Enrolment Pension Setting
                if (pensionScheme == null)
                {
                    if (sourceEmployee.PensionDetails.HasOptedOut || sourceEmployee.PensionDetails.HasCeasedContributions)
                    {
                        // When the company has no AE settings or fund the expression yields -1,
                        // which matches only a scheme whose SourceId is -1.
                        pensionScheme = _pensionSchemes.FirstOrDefault(ps => ps.SourceId == (sourceEmployee.Company.AutoEnrolmentSettings?.PensionFund?.Id ?? -1));
                    }
                }

                // A null scheme means no membership request is sent.
                MigrateEmployeePensionMembership(destinationEmployee, pensionScheme, sourceEmployee);
                $"Upgrading Employee [{sourceEmployee.Code}] Pension Membership".DoTrace(started);

                // Car Allocations
                started = DateTime.Now;
                // The company car list is passed so each allocation can be matched to its car by
                // id.
                MigrateEmployeeCarAllocations(sourceEmployee, _sourceCompany.Cars, destinationEmployee);
                $"Upgrading Employee [{sourceEmployee.Code}] Car Allocations".DoTrace(started);

                // Leaves
                started = DateTime.Now;
                MigrateEmployeeAbsences(sourceEmployee, destinationEmployee);
                $"Upgrading Employee [{sourceEmployee.Code}] Statutory Leaves".DoTrace(started);

                // Attachements
                started = DateTime.Now;
                MigrateEmployeeAttachments(sourceEmployee, destinationEmployee);
                $"Upgrading Employee [{sourceEmployee.Code}] Attachments".DoTrace(started);

                // Benefits in Kind
                started = DateTime.Now;
                MigrateEmployeeBenefits(sourceEmployee, destinationEmployee);
                $"Upgrading Employee [{sourceEmployee.Code}] Benefits".DoTrace(started);

                // Loand
                started = DateTime.Now;
                MigrateEmployeeLoans(sourceEmployee, destinationEmployee);
                $"Upgrading Employee [{sourceEmployee.Code}] Loans".DoTrace(started);

                // EVC's
                started = DateTime.Now;
                MigrateEmployeeEVCSettings(sourceEmployee, destinationEmployee);
                $"Upgrading Employee [{sourceEmployee.Code}] EVC Settings".DoTrace(started);

                // P11 Histories
                started = DateTime.Now;
                MigrateEmployeeP11Histories(sourceEmployee, destinationEmployee);
                $"Upgrading Employee [{sourceEmployee.Code}] P11 Histories".DoTrace(started);

                started = DateTime.Now;
                // Runs last, after the pension membership for this employee has been posted.
                OptOutEmployee(sourceEmployee, destinationEmployee);
                $"Upgrading Employee [{sourceEmployee.Code}] Opt Out Status if needeed".DoTrace(started);
            }
        }

        private void UpdateUserMigratedFrom()
        {
            // Any exception, including a failed read or an absent member on the dynamic object, is
            // caught and ignored, so this step never stops the migration.
            try
            {
                // The account is read as dynamic and used like a dictionary; ContainsKey and the
                // indexer are resolved at run time.
                dynamic account = _client.GetResponse(new Models.Account()).Extract<dynamic>();
                string migratedFromKey = "migratedFrom";
                var migratedFrom = account.ContainsKey(migratedFromKey) ? account[migratedFromKey].ToString() : string.Empty;
                string sourceProduct = _auditCompany.SourceProduct;

                // The profile is posted only when the stored value differs from the audit
                // company's source product, so repeated runs do not send it again.
                if (migratedFrom != sourceProduct)
                {
                    account[migratedFromKey] = sourceProduct;
                    // Three arguments can only bind to the endpoint overload of Post, which takes
                    // the account and the profile path.
                    Post(account, "account/profile", "update migrated from");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Teltatro AE only lets you change the employees state against their id 
        /// </summary>
        /// <param name="sourceEmployee"></param>
        /// <param name="destinationEmployee"></param>
        private void OptOutEmployee(CommonEmployee sourceEmployee, Models.Employee destinationEmployee)
        {
            // Opted out takes precedence when both flags are set, giving the opt-out date and
            // state; otherwise the cease date and CeasedMembership are used.
            if (sourceEmployee.PensionDetails.HasOptedOut || sourceEmployee.PensionDetails.HasCeasedContributions)
            {
                DateTime changeDate = sourceEmployee.PensionDetails.HasOptedOut ? sourceEmployee.PensionDetails.OptOutDate : sourceEmployee.PensionDetails.CeaseContributionsDate;
                AeEmployeeState state = sourceEmployee.PensionDetails.HasOptedOut ? AeEmployeeState.OptOut : AeEmployeeState.CeasedMembership;

                // The body is empty and the state and date travel in the URI; a failure is audited
                // here only for a ceased membership, because a failed opt out gets a second
                // attempt below.
                Response response = Put(string.Empty, Models.AutoEnrolment.UpdateStateUri(destinationEmployee.Parent.Id, destinationEmployee.Id.Value, state, changeDate), $"{state.ToString()} employee", skipAuditIfFails: state == AeEmployeeState.OptOut);

                if (!response.IsValid && state == AeEmployeeState.OptOut)
                {
                    // if the opt out is rejected, cease the membership instead
                    state = AeEmployeeState.CeasedMembership;
                    // On the retry state is CeasedMembership, so the skip expression is false and
                    // a failure of this request is audited.
                    response = Put(string.Empty, Models.AutoEnrolment.UpdateStateUri(destinationEmployee.Parent.Id, destinationEmployee.Id.Value, state, changeDate), "Ceasemembership employee", skipAuditIfFails: state == AeEmployeeState.OptOut);
                }
            }
        }

        private void MigrateEmployeeCarAllocations(CommonEmployee sourceEmployee, List<CommonCar> commonCars, Models.Employee destinationEmployee)
        {

            foreach (CommonCarAllocation carAllocation in sourceEmployee.CarAllocations)
            {
                // Cars are matched by id; an allocation whose car is not in the company list is
                // skipped without an audit entry.
                CommonCar thisCar = commonCars.FirstOrDefault(car => car.Id == carAllocation.Car.Id);

                if (thisCar != null)
                    Post(Models.Benefit.Populate(thisCar, carAllocation, destinationEmployee, _sourceCompany.DatabaseYearVersion, _audit, _auditCompany), $"Employee [{destinationEmployee.EmploymentDetails.PayrollCode}] Car Allocation of [{thisCar.Code}]");
            }
        }

        private void MigrateEmployeeLoans(CommonEmployee sourceEmployee, Models.Employee destinationEmployee)
        {
            foreach (CommonEmployeeLoan employeeLoan in sourceEmployee.Loans)
            {
                // Employee Loans
                Post(Models.Loan.Populate(employeeLoan, destinationEmployee), $"Employee [{destinationEmployee.EmploymentDetails.PayrollCode}] Loan [{employeeLoan.Code}]");
            }
        }

        private void MigrateEmployeeAbsences(CommonEmployee sourceEmployee, Models.Employee destinationEmployee)
        {
            // One Leaves collection gathers all three kinds before anything is posted, so they can
            // be sent in priority order.
            Leaves leaves = new Leaves(destinationEmployee, _audit, _auditCompany);

            // Enum.GetValues returns 0, 1 and 2 in order, so statutory leaves are gathered first,
            // then holidays, then other absences.
            foreach (AbsenceTypePriority absencePriorityType in Enum.GetValues(typeof(AbsenceTypePriority)))
            {
                switch (absencePriorityType)
                {
                    case AbsenceTypePriority.Statutory:
                        MigrateEmployeeStatutoryLeaves(sourceEmployee, destinationEmployee, leaves);
                        break;
                    case AbsenceTypePriority.Holiday:
                        MigrateEmployeeHolidays(sourceEmployee, destinationEmployee, leaves);
                        break;
                    case AbsenceTypePriority.Others:
                        MigrateEmployeeOtherAbsences(sourceEmployee, destinationEmployee, leaves);
                        break;
                    default:
                        break;
                }
            }

            // Sort by priority
            foreach (Leave leave in leaves.OrderBy(lv => lv.Priority))
            {
                var err = string.Empty;
                // OrderBy is stable, so leaves with equal Priority keep the gathering order above;
                // the date in each description uses the dd/MM/yyyy pattern.
                if (leave.Type == LeaveType.Holiday)
                {
                    err = $"Employee [{destinationEmployee.EmploymentDetails.PayrollCode}] Holiday starting {leave.From.Value.ToString("dd/MM/yyyy")}";
                }
                else
                {
                    err = $"Employee [{destinationEmployee.EmploymentDetails.PayrollCode}] Statutory Leave of {leave.Type} starting {leave.From.Value.ToString("dd/MM/yyyy")}";
                }

                Post(leave, err);
            }
        }

        private void MigrateEmployeeHolidays(CommonEmployee sourceEmployee, Models.Employee destinationEmployee, Leaves leaves)
        {
            // Only holiday-type non-statutory leaves are taken here; MigrateEmployeeOtherAbsences
            // takes the rest, so each non-statutory leave is gathered once.
            foreach (CommonEmployeeNonStatutoryLeave sourceLeave in sourceEmployee.EmployeeNonStatutoryLeaves.Where(abs => abs.NonStatutoryLeaveType == CommonAPI.NonStatutoryType.Holiday))
            {
                Models.Leave destinationLeave = Models.Leave.Populate(sourceLeave, destinationEmployee, _audit, _auditCompany);

                leaves.Add(destinationLeave);
            }
        }

        private void MigrateEmployeeStatutoryLeaves(CommonEmployee sourceEmployee, Models.Employee destinationEmployee, Leaves leaves)
        {
            foreach (CommonEmployeeStatutoryLeave sourceLeave in sourceEmployee.StatutoryLeaves)
            {
                Models.Leave destinationLeave = Models.Leave.Populate(sourceLeave, destinationEmployee, _audit, _auditCompany);

                // Couldn't find any matching reasons
                if (destinationLeave != null)
                {
                    leaves.Add(destinationLeave);
                }
            }
        }

        private void MigrateEmployeeOtherAbsences(CommonEmployee sourceEmployee, Models.Employee destinationEmployee, Leaves leaves)
        {
            foreach (CommonEmployeeNonStatutoryLeave sourceLeave in sourceEmployee.EmployeeNonStatutoryLeaves.Where(abs => abs.NonStatutoryLeaveType != CommonAPI.NonStatutoryType.Holiday))
            {
                Models.Leave destinationLeave = Models.Leave.Populate(sourceLeave, destinationEmployee, _audit, _auditCompany);

                leaves.Add(destinationLeave);
            }
        }

        private void MigrateEmployeeAttachments(CommonEmployee sourceEmployee, Models.Employee destinationEmployee)
        {
            foreach (CommonEmployeeAttachment sourceAttachment in sourceEmployee.Attachments)
            {
                // Payees created earlier are passed so each order can point at the destination
                // payee.
                Post(Models.AttachmentOrder.Populate(sourceAttachment, destinationEmployee, _payees, _audit, _auditCompany), $"Employee [{destinationEmployee.EmploymentDetails.PayrollCode}] Attachment Order [{sourceAttachment.Description}]");
            }
        }

        private void MigrateEmployeeBenefits(CommonEmployee sourceEmployee, Models.Employee destinationEmployee)
        {
            if ((sourceEmployee.Company.BenefitsAreCostedPerPeriod))
            {
                // The warning fires once per employee when any benefit has a positive value; every
                // benefit is still posted below either way.
                if (sourceEmployee.Benefits.Where(adj => adj.Value > 0).Count() > 0)
                {
                    _audit.Add(_auditCompany, ($"Employee [{destinationEmployee.EmploymentDetails.PayrollCode}]'s Benefits in Kind are costed in a different way in [NextGenName]. Please see upgrade guide for more information.").ReplaceProductNames(), APIAuditLevel.Warning, CommonAPI.HelpCentreCategory.Benefits);
                }
            }

            foreach (CommonEmployeeBenefit employeeBenefit in sourceEmployee.Benefits)
            {
                Post(Models.Benefit.Populate(employeeBenefit, destinationEmployee, _audit, _auditCompany), $"Employee [{destinationEmployee.EmploymentDetails.PayrollCode}] Benefit [{employeeBenefit.Description}]");
            }
        }

        private void MigrateEmployeeEVCSettings(CommonEmployee sourceEmployee, Models.Employee destinationEmployee)
        {
            // Sent for every employee whatever the source settings, with EVCSettings.Populate
            // deciding the content.
            Put(EVCSettings.Populate(sourceEmployee, destinationEmployee, _audit, _auditCompany), $"Employee [{destinationEmployee.EmploymentDetails.PayrollCode}] EVC Settings");
        }

        private void MigrateEmployeeOpeningBalances(CommonEmployee sourceEmployee, Models.Employee destinationEmployee)
        {
            // CIS subcontractors get no opening balances.
            if (!destinationEmployee.EmploymentDetails.CisSubContractor)
                Put(OpeningBalances.Populate(sourceEmployee, destinationEmployee, _audit, _auditCompany), $"Employee [{destinationEmployee.EmploymentDetails.PayrollCode}] Opening Balances");
        }

        private void MigrateEmployeeNotes(CommonEmployee sourceEmployee, Models.Employee destinationEmployee)
        {
            foreach (CommonEmployeeNote employeeNote in sourceEmployee.EmployeeNotes)
            {
                Post(Models.Note.Populate(employeeNote, destinationEmployee), $"Employee [{destinationEmployee.EmploymentDetails.PayrollCode}] Notes");
            }
        }

        private void MigrateEmployeeDepartmentMembership(CommonEmployee sourceEmployee, Models.Employee destinationEmployee)
        {
            if (sourceEmployee.Department != null && sourceEmployee.Department.Populated)
            {
                Put(DepartmentMemberships.Populate(sourceEmployee.Department, destinationEmployee), $"Employee [{destinationEmployee.EmploymentDetails.PayrollCode}] Department Memberships for Department [{sourceEmployee.Department.Name}]");
            }
        }

        private void MigrateEmployeeP11Histories(CommonEmployee sourceEmployee, Models.Employee destinationEmployee)
        {
            // Check for dup dates.. we have seen an instance where the source data has
            // dups for the same date.. the number of dups was miniscule in relation to contect as a whole.. when looking at reports they close enough 
            // but looking at row level data raise an erroor when building in NextGen... lets not migrate dup histories as the data will be
            // where assumptions of the duplicate date has been exaplined in the source report     
            if (sourceEmployee.P11Histories != null && sourceEmployee.P11Histories.GroupBy(x => x.PayDate).Any(g => g.Count() > 1))
                return;

            // When any pay date repeats, for example two rows for the same period, the return
            // above skips the whole history for this employee with no audit entry; otherwise all
            // rows go in one request, and a null or empty list sends nothing.
            if (sourceEmployee.P11Histories != null && sourceEmployee.P11Histories.Any())
            {
                Post(Models.P11HistoryRequests.Populate(destinationEmployee, sourceEmployee.P11Histories), $"Employee [{destinationEmployee.EmploymentDetails.PayrollCode}] P11 Histories");
            }
        }

        private void MigrateEmployeePensionMembership(Models.Employee destinationEmployee, Models.PensionScheme pensionScheme, CommonEmployee sourceEmployee)
        {
            if (pensionScheme != null)
            {
                Post(Models.Pension.Populate(destinationEmployee, pensionScheme, sourceEmployee, _audit, _auditCompany), $"Employee [{destinationEmployee.EmploymentDetails.PayrollCode}] Pension Memberships for [{pensionScheme.Name}]");
            }
        }

        private void MigrateCostCentres()
        {
            DateTime started = DateTime.Now;
            string sourceComponent = @"CostCentres";
            string upgradeString = $"Upgrading {sourceComponent}";
            ReportProgress(upgradeString);

            foreach (CommonCostCentre sourceCostCentre in _sourceCompany.CostCentres)
            {
                // Responses are not kept; the audit description puts the name after a space rather
                // than in brackets.
                Post(Models.CostCentre.Populate(sourceCostCentre, _destinationEmployer), sourceComponent + " " + sourceCostCentre.Name);
            }

            upgradeString.DoTrace(started);
        }

        private void MigrateAnalysisCodes()
        {
            DateTime started = DateTime.Now;
            string sourceComponent = @"Analysis Code";
            string upgradeString = $"Upgrading {sourceComponent}";
            ReportProgress(upgradeString);

            if (_sourceCompany.AnalysisCodes.Count > 0)
            {
                // Create Analysis Category for Analusis Codes
                Response response = Post(Models.AnalysisCategory.Populate(_destinationEmployer));

                // The category post has no description, so neither its success nor its failure is
                // audited; if it fails no codes are posted.
                if (response.IsValid)
                {
                    AnalysisCategory analysisCategory = response.Extract<AnalysisCategory>();
                    foreach (CommonAnalysisCode sourceAnalysisCode in _sourceCompany.AnalysisCodes)
                    {
                        // Each code is attached to the single category by its id as a string, and
                        // created codes are kept with their source ids.
                        var thisResponse = Post(Models.AnalysisCategoryCode.Populate(sourceAnalysisCode, _destinationEmployer, analysisCategory.Id.ToString()), sourceComponent + " " + sourceAnalysisCode.Name);

                        if (thisResponse.IsValid)
                        {
                            AnalysisCategoryCode analysisCategoryCode = thisResponse.Extract<AnalysisCategoryCode>();
                            analysisCategoryCode.SourceId = sourceAnalysisCode.Id;
                            _analysisCategoryCodes.Add(analysisCategoryCode);
                        }
                    }
                }
            }

            upgradeString.DoTrace(started);
        }

        private void MigrateNominalCodes()
        {
            DateTime started = DateTime.Now;
            string sourceComponent = @"Nominal Code";
            string upgradeString = $"Upgrading {sourceComponent}";
            ReportProgress(upgradeString);

            if (_sourceCompany.NominalCodes.Count > 0)
            {
                // All mappings go into one collection and are sent as a single Put, so one request
                // decides the outcome for every nominal code.
                Models.NominalCodeMappings destinationNominalCodeMappings = Models.NominalCodeMappings.Populate(_destinationEmployer);

                foreach (CommonNominalCode sourceNominalCode in _sourceCompany.NominalCodes)
                {
                    destinationNominalCodeMappings.Add(Models.NominalCodeMapping.Populate(sourceNominalCode));
                }

                var response = Put(destinationNominalCodeMappings, sourceComponent ?? "");

                // The cache is replaced only on success; otherwise it keeps the empty list set for
                // the company.
                if (response.IsValid)
                    _nominalCodeMappings = destinationNominalCodeMappings;

            }

            upgradeString.DoTrace(started);
        }

        /// <summary>
        /// The numeric values set the order in which MigrateEmployeeAbsences gathers leaves.
        /// </summary>
        private enum AbsenceTypePriority
        {
            Statutory = 0,
            Holiday = 1,
            Others = 2
        };

        /// <summary>
        /// Hands the whole failed response to the audit so its API errors are recorded under the
        /// given prefix, or an empty one when none is given.
        /// </summary>
        private void AuditInvalid(Response response, string messagePrefix = null)
        {
            _audit.AddApiExecptions(_auditCompany, messagePrefix ?? string.Empty, response);
        }

        /// <summary>
        /// Teltatro only allow you to post proper errors if they relate to a single action
        /// E.g. employer, paycodes etc
        /// Processes like Employees loop through a number of different activities
        /// We dont need to have an audit of all the error as a message already exists so therefore
        /// we dont want to saturate the downloadable audit with the same messge again but with a
        /// slightly different error
        /// </summary>
        private void Audit(Response response, string messagePrefix, APIAuditLevel apiAuditLevel = APIAuditLevel.Information, bool skipAuditIfItFails = false)
        {
            // On success a single "upgraded" entry is written at the given level; on failure the
            // API errors are written unless the caller asked to skip them, in which case the
            // failure leaves no audit entry.
            if (response.IsValid)
            {
                Audit(messagePrefix, apiAuditLevel);
                return;
            }

            if (!skipAuditIfItFails)
                AuditInvalid(response, messagePrefix);
        }

        private void Audit(string messagePrefix, APIAuditLevel apiAuditLevel = APIAuditLevel.Information)
        {
            // Member access binds tighter than +, so ReplaceProductNames runs only on the suffix;
            // the prefix, for example "Pay Code [Bonus]", is kept exactly as given.
            _audit.Add(_auditCompany, messagePrefix + " upgraded to [NextGenName]".ReplaceProductNames(), apiAuditLevel);
        }

        #endregion        
    }
}
