/*
 * Reads company-level data from the Quanelin payroll web service and maps it into common migration
 * objects: the payroll list filtered by tax year, departments and company cars. Each public Get
 * method calls a private fetcher that builds an export layout of numbered variables, posts it with
 * the client from Client.Instance() and deserializes the JSON reply. A Populate method then reads
 * the returned values back by array position, so the order of the layout and the order of the
 * reads must match. Fetchers catch every exception, write a warning to the audit and return null,
 * and callers skip population when they get null. Fetching cars also stores the full employee list
 * and each car record in class fields.
 */
#region usings
using System;
using System.Collections.Generic;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Products.Quanelin.Extensions;
using BRAROZO.Payroll.Migration.Products.Quanelin.Objects;
#endregion usings

namespace BRAROZO.Payroll.Migration.Products.Quanelin.Services {
    public partial class SourceService {

        private List<string> _adjustmentCodes = new List<string>();
        private Dictionary<int, int> _componentNumberToAdjustmentId =
            new Dictionary<int, int>();

        private Dictionary<int, int> _deductionNumberToAdjustmentId =
            new Dictionary<int, int>();

        private string _niLetters = "ABCDEFHIJKLMNSZVRTWQGYP";
        
        private string _payFrequencies = "";
        
        /// <summary>
        /// One more than the configured tax year, recomputed on every read, so a later change to
        /// the configuration is picked up.
        /// </summary>
        private int _pmTaxYear {
            get {
                return _configuration.TaxYear + 1;
            }
        }

        /// <summary>
        /// Filled by PopulateCars and keyed by the value at slot 11 of each export record (employee
        /// number in the car layout). Each entry holds the whole export record, not the mapped car.
        /// </summary>
        private Dictionary<string, GetEmployeesExport> _employeeNumberToCar =
            new Dictionary<string, GetEmployeesExport>();

        #region Companies

        /// <summary>
        /// Requests a 22-variable payroll export with base file type 40, the same file type
        /// GetTaxYearAndPayrunStatus uses. Any failure, including a reply that does not
        /// deserialize, is audited as a warning and turned into a null result.
        /// </summary>
        private QuanelinGetPayrollResponse
            GetCompanyDetails(int payrollNumber) {
            QuanelinGetPayrollResponse quanelinCompanyDetails;
            try {
                var client = Client.Instance();

                // The array length must equal the number of slots filled below, because a slot
                // left empty would be sent as null.
                var exportLayoutPayroll =
                    new ExportLayoutPayroll {
                        ExportVariables = new ExportVariable[22]
                    };
                exportLayoutPayroll.ExportVariables[0] = new ExportVariable
                (5470, 0);
                exportLayoutPayroll.ExportVariables[1] = new ExportVariable
                (5480, 0);
                exportLayoutPayroll.ExportVariables[2] = new ExportVariable
                (5490, 0);
                exportLayoutPayroll.ExportVariables[3] = new ExportVariable
                (5660, 0);
                exportLayoutPayroll.ExportVariables[4] = new ExportVariable
                (5670, 0);
                exportLayoutPayroll.ExportVariables[5] = new ExportVariable
                (5620, 0);
                exportLayoutPayroll.ExportVariables[6] = new ExportVariable
                (5370, 0);
                exportLayoutPayroll.ExportVariables[7] = new ExportVariable
                (5600, 0);
                exportLayoutPayroll.ExportVariables[8] = new ExportVariable
                (5610, 0);
                exportLayoutPayroll.ExportVariables[9] = new ExportVariable
                (5390, 0);
                exportLayoutPayroll.ExportVariables[10] = new ExportVariable
                (5552, 0);
                exportLayoutPayroll.ExportVariables[11] = new ExportVariable
                (5566, 0);
                exportLayoutPayroll.ExportVariables[12] = new ExportVariable
                (5564, 0);
                exportLayoutPayroll.ExportVariables[13] = new ExportVariable
                (5565, 0);
                exportLayoutPayroll.ExportVariables[14] = new ExportVariable
                (5571, 0);

                exportLayoutPayroll.ExportVariables[15] = new ExportVariable
                (5563, 0);
                exportLayoutPayroll.ExportVariables[16] = new ExportVariable
                (5551, 0);
                exportLayoutPayroll.ExportVariables[17] = new ExportVariable
                (5558, 0);
                exportLayoutPayroll.ExportVariables[18] = new ExportVariable
                (5562, 0);
                exportLayoutPayroll.ExportVariables[19] = new ExportVariable
                (5578, 0);
                exportLayoutPayroll.ExportVariables[20] = new ExportVariable
                (5579, 0);
                exportLayoutPayroll.ExportVariables[21] = new ExportVariable
                (5577, 0);
                exportLayoutPayroll.BaseFileType = 40;
                var quanelinRequest = new QuanelinGetPayrollRequest
                    (exportLayoutPayroll, payrollNumber);
                // The reply content is deserialized straight from JSON. The response's success
                // flag is not checked here, so callers must check it themselves.
                quanelinCompanyDetails =
                    client.PostResponse(Client.PayrollEndpoint
                        , quanelinRequest.ToQuanelinJsonString()).Content
                        .JConvert<QuanelinGetPayrollResponse>();
            } catch (Exception e) {
                // The message records the payroll number and all nested exception messages, so one
                // failing payroll can be found in the audit.
                _commonAudit.Add(string.Format(
                    "Exception getting company details from " +
                    "Quanelin payroll number {0}. Exception message: {1}",
                    payrollNumber,
                    e.GetAllExceptionMessages()), APIAuditLevel.Warning);
                quanelinCompanyDetails = null;
            }

            return quanelinCompanyDetails;
        }

        #region Passwords

        public bool GetCompanyPasswords(CommonCompany commonCompany) {
            return true;
        }

        #endregion Passwords

        #region Pay Code Sets

        public bool GetPayCodeSets(CommonCompany commonCompany) {
            return true;
        }

        #endregion Pay Code Sets

        #region Pay Spines

        public bool GetPaySpines(CommonCompany commonCompany) {
            return true;
        }

        #region Spinal Points

        public bool GetSpinalPoints(CommonPaySpine commonPaySpine) {
            return true;
        }

        #endregion Spinal Points

        #region Pay Spine Grades

        public bool GetPaySpineGrades(CommonPaySpine commonPaySpine) {
            return true;
        }

        #endregion Pay Spine Grades

        #endregion Pay Spines

        #region Occupational Policies

        public bool GetOccupationalPolicies(CommonCompany commonCompany) {
            return true;
        }

        #region Service Bands

        public bool GetServiceBands(CommonOccupationalPolicy
            commonOccupationalPolicy) {
            return true;
        }

        #region Entitlement Bands

        public bool GetEntitlementBands(CommonServiceBand commonServiceBand) {
            return true;
        }

        #endregion Entitlement Bands

        #endregion Service Bands

        #endregion Occupational Policies

        #region Cars

        /// <summary>
        /// The company Id is used as the Quanelin payroll number. A failed fetch leaves Cars
        /// untouched, and the method still returns true, so the failure shows only in the audit.
        /// </summary>
        public bool GetCars(CommonCompany commonCompany) {
            var companyQuanelinCars = GetCars(commonCompany.Id);
            if (companyQuanelinCars != null) {
                PopulateCars(commonCompany, companyQuanelinCars);
            }

            return true;
        }

        /// <summary>
        /// Maps each export record to a car by position: slots 0 to 10 and 12 are read and slot 11
        /// is the dictionary key. Slots 13 to 22 are requested by GetCars but not read here.
        /// </summary>
        private bool
            PopulateCars(CommonCompany commonCompany,
                QuanelinGetEmployeeResponse companyQuanelinCars) {
            // Only records that produce a car advance the counter, so car keys run 0, 1, 2 with no
            // gaps even when records are skipped.
            var i = 0;

            foreach (var emp in companyQuanelinCars.GetEmployeesExport) {
                // Records with no exported values are skipped entirely. Any other record is
                // assumed to hold at least 13 values, up to index 12.
                if (emp.ExportVariableValues.Length > 0) {
                    // Dictionary.Add throws ArgumentException if the same key appears twice. That
                    // exception is not caught inside this method.
                    _employeeNumberToCar.Add
                        (emp.ExportVariableValues[11].Value, emp);
                    var commonCar = commonCompany.Cars.Item
                        (i++, true, true);
                    commonCar.Make = emp.ExportVariableValues[0].Value;
                    commonCar.Model = emp.ExportVariableValues[1].Value;
                    commonCar.Registered =
                        emp.ExportVariableValues[2].Value.ToDateTime();
                    commonCar.FuelType =
                        emp.ExportVariableValues[3].Value.ToFuelType();
                    commonCar.CO2Emissions =
                        emp.ExportVariableValues[4].Value.ToInt();
                    commonCar.ZeroEmissionMileage =
                        emp.ExportVariableValues[5].Value.ToInt();
                    commonCar.EngineSize =
                        emp.ExportVariableValues[6].Value.ToInt();
                    commonCar.Price = emp.ExportVariableValues[7].Value
                        .ToDecimal();
                    commonCar.AccessoriesPrice =
                        emp.ExportVariableValues[8].Value.ToDecimal();
                    commonCar.DaysUnavailable =
                        emp.ExportVariableValues[9].Value.ToInt();
                    // Set to the inverse of the flag at slot 10, so a value that converts to false
                    // yields true.
                    commonCar.HasApprovedEmissionsValue =
                        !emp.ExportVariableValues[10].Value.ToBool();
                    // The car name comes from slot 12, which the layout in GetCars requests as the
                    // registration number.
                    commonCar.Name = emp.ExportVariableValues[12].Value;
                }
            }

            return true;
        }

        /// <summary>
        /// Works in two stages. It first lists every live and leaver employee (archived employees
        /// excluded), then requests the car layout for those employees in batches and joins the
        /// replies into one response.
        /// </summary>
        private QuanelinGetEmployeeResponse GetCars(int payrollNumber) {
            QuanelinGetEmployeeResponse payrollWideEmployeesCarDetails = null;
            try {
                var client = Client.Instance();

                var allEmployeesRequest =
                    new QuanelinGetAllEmployeesRequest();
                allEmployeesRequest.PayrollNumber = payrollNumber;
                allEmployeesRequest.GetLive = true;
                allEmployeesRequest.GetLeaver = true;
                allEmployeesRequest.GetArchived = false;
                var allEmployeesResponse = client.PostResponse(
                    Client.EmployeeEndpoint + "/GetAll",
                    allEmployeesRequest.ToQuanelinJsonString());

                // Stored in a class field, so the employee list stays available after this call.
                // The field is overwritten each time this method runs.
                _quanelinAllEmployees =
                    allEmployeesResponse.Content
                        .JConvert<QuanelinGetAllEmployeesResponse>();

                // The order of these 23 slots is the index order PopulateCars reads back, so
                // reordering or inserting a slot shifts every later field.
                var exportLayoutEmployee = new ExportLayoutEmployee();
                exportLayoutEmployee.ExportVariables = new ExportVariable[23];
                exportLayoutEmployee.ExportVariables[0] =
                    new ExportVariable(3330, 0); // Make
                exportLayoutEmployee.ExportVariables[1] =
                    new ExportVariable(3340, 0); // Model
                exportLayoutEmployee.ExportVariables[2] =
                    new ExportVariable(3400, 0); // Date of first Registration
                exportLayoutEmployee.ExportVariables[3] =
                    new ExportVariable(3390, 0); // Fuel Type
                exportLayoutEmployee.ExportVariables[4] =
                    new ExportVariable(3610, 0); // Co2 Emissions
                exportLayoutEmployee.ExportVariables[5] =
                    new ExportVariable(3612, 0); // Zero emission rate
                exportLayoutEmployee.ExportVariables[6] =
                    new ExportVariable(3370, 0); // Engine size
                exportLayoutEmployee.ExportVariables[7] =
                    new ExportVariable(3410, 0); // Value of Car
                exportLayoutEmployee.ExportVariables[8] =
                    new ExportVariable(3430, 0); // Price of Accessories
                exportLayoutEmployee.ExportVariables[9] =
                    new ExportVariable(3380, 0); // Days Unavailable
                exportLayoutEmployee.ExportVariables[10] =
                    new ExportVariable(3611, 0); // Approved CO2% flag
                exportLayoutEmployee.ExportVariables[11] =
                    new ExportVariable(310, 0); // Employee number
                exportLayoutEmployee.ExportVariables[12] =
                    new ExportVariable(3360, 0); // Registration Number
                exportLayoutEmployee.ExportVariables[13] =
                    new ExportVariable(3310, 0); // Personalisation
                exportLayoutEmployee.ExportVariables[14] =
                    new ExportVariable(3320, 0); // Make Description
                exportLayoutEmployee.ExportVariables[15] =
                    new ExportVariable(3710, 0); // Fuel For Accessories Flag
                exportLayoutEmployee.ExportVariables[16] =
                    new ExportVariable(3440, 0); // Business Contribution
                exportLayoutEmployee.ExportVariables[17] =
                    new ExportVariable(3433, 0); // Make Description
                exportLayoutEmployee.ExportVariables[18] =
                    new ExportVariable(3510, 0); // Available from
                exportLayoutEmployee.ExportVariables[19] =
                    new ExportVariable(3540, 0); // Available to
                exportLayoutEmployee.ExportVariables[20] =
                    new ExportVariable(3434, 0); // Make Description
                exportLayoutEmployee.ExportVariables[21] =
                    new ExportVariable(3670, 0); // List price value of car
                exportLayoutEmployee.ExportVariables[22] =
                    new ExportVariable(3450, 0); // For all private use flag
                exportLayoutEmployee.BaseFileType = 7;
                exportLayoutEmployee.IncludeArchived = false;
                exportLayoutEmployee.IncludeLeaver = true;
                exportLayoutEmployee.IncludeLive = true;
                exportLayoutEmployee.SalaryFigure = 1;

                // Splits the employees into batches of _employeeBatchSize. For example, a batch
                // size of 50 and 120 employees gives batches of 50, 50 and 20.
                var employeeBatches = new List<List<GetEmployee>>();
                var batch = new List<GetEmployee>();
                for (var i = 0; i < _quanelinAllEmployees
                    .GetAllEmployeesResponse.Length; i++) {
                    var emp = _quanelinAllEmployees
                        .GetAllEmployeesResponse[i];
                    var empLookUp = new GetEmployee();
                    empLookUp.DateOfBirth = emp.DateOfBirth;
                    empLookUp.EmployeeNumber = emp.EmployeeNumber;
                    empLookUp.NiNumber = emp.NiNumber;
                    empLookUp.QuanelinEmployeeId =
                        emp.QuanelinEmployeeId;
                    batch.Add(empLookUp);
                    // A batch is closed as soon as it reaches the batch size. The trailing partial
                    // batch is added after the loop.
                    if (batch.Count == _employeeBatchSize) {
                        employeeBatches.Add(batch);
                        batch = new List<GetEmployee>();
                    }
                }

                // With zero employees no batch is created, no request is sent, and the method
                // returns null, so the public GetCars adds no cars.
                if (batch.Count > 0) {
                    employeeBatches.Add(batch);
                }

                // Batches are posted one after another with the same layout and payroll number.
                foreach (var b in employeeBatches) {
                    var quanelinRequest =
                        new QuanelinGetEmployeeRequest(exportLayoutEmployee,
                            b.ToArray(), payrollNumber);
                    var quanelinEmployeesCarDetailsInBatch =
                        client.PostResponse(Client.EmployeeEndpoint
                            , quanelinRequest.ToQuanelinJsonString()).Content
                            .JConvert<QuanelinGetEmployeeResponse>();
                    // The combined response is created lazily on the first batch and starts with
                    // an empty array, so Concat always has a non-null left side.
                    if (payrollWideEmployeesCarDetails == null) {
                        payrollWideEmployeesCarDetails =
                            new QuanelinGetEmployeeResponse();
                        payrollWideEmployeesCarDetails.GetEmployeesExport =
                            new GetEmployeesExport[0];
                    }

                    // Each batch's records are appended in batch order, so the combined records
                    // follow the order of the employee list.
                    payrollWideEmployeesCarDetails.GetEmployeesExport =
                        payrollWideEmployeesCarDetails.GetEmployeesExport
                            .Concat(quanelinEmployeesCarDetailsInBatch
                                .GetEmployeesExport).ToArray();
                }
            } catch (Exception e) {
                // A failure in any batch discards the records already collected, because the
                // result is reset to null below.
                _commonAudit.Add(string.Format(
                    "Exception getting company cars from " +
                    "Quanelin payroll number {0}. Exception message: {1}",
                    payrollNumber,
                    e.GetAllExceptionMessages()), APIAuditLevel.Warning);
                payrollWideEmployeesCarDetails = null;
            }

            return payrollWideEmployeesCarDetails;
        }

        #endregion Cars

        #region Departments

        /// <summary>
        /// Departments are mapped only when the fetch succeeded. The method returns true either
        /// way.
        /// </summary>
        public bool GetDepartments(CommonCompany commonCompany) {
            var companyQuanelinDepartments = GetDepartments(commonCompany.Id);
            if (companyQuanelinDepartments != null) {
                PopulateDepartments(commonCompany, companyQuanelinDepartments);
            }

            return true;
        }

        /// <summary>
        /// Each department is keyed by the number at slot 0, converted with ToInt. The remaining
        /// seven slots follow the layout order in GetDepartments exactly.
        /// </summary>
        private bool PopulateDepartments(CommonCompany commonCompany,
            QuanelinGetPayrollResponse companyQuanelinDepartments) {
            foreach (var dep in companyQuanelinDepartments.PayrollObjects) {
                // A reply that repeats a department number passes the same key to Item twice, so
                // the later record's values are written last.
                var commonDepartment = commonCompany.Departments.Item
                    (dep.ExportVariableValues[0].Value.ToInt(), true,
                        true);
                commonDepartment.Name = dep.ExportVariableValues[1].Value;
                commonDepartment.Code = dep.ExportVariableValues[2].Value;
                commonDepartment.Address.Line1 =
                    dep.ExportVariableValues[3].Value;
                commonDepartment.Address.Line2 =
                    dep.ExportVariableValues[4].Value;
                commonDepartment.Address.Line3 =
                    dep.ExportVariableValues[5].Value;
                commonDepartment.Address.Line4 =
                    dep.ExportVariableValues[6].Value;
                commonDepartment.Address.Postcode =
                    dep.ExportVariableValues[7].Value;
            }

            return true;
        }

        /// <summary>
        /// Requests an 8-variable payroll export with base file type 25, one payroll object per
        /// department. It fails to null, like the other fetchers.
        /// </summary>
        private QuanelinGetPayrollResponse
            GetDepartments(int payrollNumber) {
            QuanelinGetPayrollResponse quanelinDepartments;
            try {
                var client = Client.Instance();

                var exportLayoutPayroll =
                    new ExportLayoutPayroll {
                        ExportVariables = new ExportVariable[8]
                    };
                exportLayoutPayroll.ExportVariables[0] =
                    new ExportVariable(6610, 0); // Department Number
                exportLayoutPayroll.ExportVariables[1] =
                    new ExportVariable(6620, 0); // Name
                exportLayoutPayroll.ExportVariables[2] =
                    new ExportVariable(6720, 0); // code
                exportLayoutPayroll.ExportVariables[3] =
                    new ExportVariable(6640, 0); // address line 1
                exportLayoutPayroll.ExportVariables[4] =
                    new ExportVariable(6650, 0); // address line 2
                exportLayoutPayroll.ExportVariables[5] =
                    new ExportVariable(6660, 0); // address line 3
                exportLayoutPayroll.ExportVariables[6] =
                    new ExportVariable(6670, 0); // address line 4
                exportLayoutPayroll.ExportVariables[7] =
                    new ExportVariable(6680, 0); // postcode
                exportLayoutPayroll.BaseFileType = 25;
                var quanelinRequest = new QuanelinGetPayrollRequest
                    (exportLayoutPayroll, payrollNumber);
                quanelinDepartments =
                    client.PostResponse(Client.PayrollEndpoint
                        , quanelinRequest.ToQuanelinJsonString()).Content
                        .JConvert<QuanelinGetPayrollResponse>();
            } catch (Exception e) {
                _commonAudit.Add(string.Format(
                    "Exception getting departments from " +
                    "Quanelin payroll number {0}. Exception message: {1}",
                    payrollNumber,
                    e.GetAllExceptionMessages()), APIAuditLevel.Warning);
                quanelinDepartments = null;
            }

            return quanelinDepartments;
        }

        #endregion Departments

        #region Attachment Types

        /// <summary>
        /// Values are explicit and not contiguous: 8 and 9 are not defined, so casting those
        /// numbers gives unnamed enum values.
        /// </summary>
        public enum QuanelinAttachmentType {
            CCAEO = 1,
            CTO = 2,
            ScottishAE = 3,
            Fine = 4,
            DWPLower = 5,

            DWPHigher = 6,
            WelshAE = 7,
            Maximum = 10,
            AEOPriority = 11,
            AEONon = 12,
            CSA = 13,
            ScottishCMATax = 14,
            ScottishCMANoTax = 15,
            CMEC = 16,
            DWP = 17
        }

        #endregion Attachment Types

        #region Constructor

        /// <summary>
        /// The audit must be assigned before the first Add call, which writes the connection
        /// message immediately.
        /// </summary>
        public SourceService(IConfig config, IAPIAuditUpgrade commonAudit) {
            _commonAudit = commonAudit;
            _commonAudit.Add("Connected To Quanelin", APIAuditLevel.Information);
            _configuration = config;
        }

        #endregion Constructor

        #region Dispose

        /// <summary>
        /// Clears both references instead of implementing IDisposable. After this, any call that
        /// writes to the audit or reads the configuration throws NullReferenceException.
        /// </summary>
        public bool Dispose() {
            _commonAudit = null;
            _configuration = null;

            return true;
        }

        #endregion Dispose
        #endregion Companies

        #region Companies

        #region GetCompanies

        /// <summary>
        /// Lists every payroll with a GET request. Only payrolls with import/export setting 1 whose
        /// tax year equals the configured one become companies. It returns false only when the
        /// outer request or the loop throws.
        /// </summary>
        public bool GetCompanies(CommonProduct commonProduct) {
            try {
                var client = Client.Instance();
                var getResp =
                    client.GetResponse(Client.PayrollEndpoint + "/GetAll");
                var quanelinAllCompanies =
                    getResp.Content
                        .JConvert<QuanelinGetAllPayrollsResponse>();
                foreach (var payCompany in quanelinAllCompanies
                    .GetAllPayrollsResponse) {
                    // Payrolls with any other setting are skipped without a request or an audit
                    // entry.
                    if (payCompany.PayrollImportExportSetting == 1L) {
                        // A second request per payroll fetches two values. A failure inside it is
                        // audited and returns null, which skips only that payroll.
                        var quanelinCompanyDetails =
                            GetTaxYearAndPayrunStatus((int)payCompany
                                .PayrollNumber);
                        if (quanelinCompanyDetails != null &&
                            quanelinCompanyDetails.SuccessIndicator) {
                            // PayrollObjects[0] must exist. An empty array throws here, and the
                            // outer handler catches it, which stops processing of the remaining
                            // payrolls while keeping the companies added so far.
                            if (quanelinCompanyDetails
                                .PayrollObjects[0].ExportVariableValues[0]
                                .Value.ToInt() ==
                                _configuration
                                    .TaxYear) {
                                // The company is keyed by the payroll number narrowed from long to
                                // int.
                                var
                                    commonCompany =
                                        commonProduct.Companies.Item(
                                            (int)
                                            payCompany.PayrollNumber, true,
                                            true);
                                commonCompany.DatabaseYearVersion =
                                    _configuration.TaxYear;
                                commonCompany.CompanyUsesProductPassword =
                                    false;
                                // Slot 1 of the tax year request, converted with ToBool.
                                commonCompany.AllCalculatedPeriodsFinalised =
                                    quanelinCompanyDetails.PayrollObjects[0]
                                        .ExportVariableValues[1].Value
                                        .ToBool();
                                // For example, payroll number 12 gives "Payroll 12".
                                commonCompany.FileLocation = string.Format(
                                    "Payroll {0}", payCompany.PayrollNumber);
                                PopulateCompanyDetails(payCompany,
                                    commonCompany);
                            }
                        }
                    }
                }
            } catch (Exception e) {
                // Companies added before the exception stay in the product even though the method
                // returns false.
                _commonAudit.Add(
                    "Exception getting collection of all payrolls " +
                    "from Quanelin. Exception message: " +
                    e.GetAllExceptionMessages(), APIAuditLevel.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The employee count adds live and leaver counts before the cast, so 40 live and 5 leavers
        /// give 45. The ceased trading date is always cleared.
        /// </summary>
        private void
            PopulateCompanyDetails(GetAllPayrollsResponse
                    companyQuanelin,
                CommonCompany commonCompany) {
            commonCompany.Name = companyQuanelin.PayrollName;
            commonCompany.CeasedTradingDate = null;
            commonCompany.EmployeeCount =
                (int)(companyQuanelin.EmployeeCountLive +
                      companyQuanelin.EmployeeCountLeaver);
        }

        /// <summary>
        /// Slot 0 is read by GetCompanies as the tax year and slot 1 as the finalised flag, so
        /// these two slots must keep this order.
        /// </summary>
        private QuanelinGetPayrollResponse
            GetTaxYearAndPayrunStatus(int payrollNumber) {
            QuanelinGetPayrollResponse quanelinCompanyDetails;
            try {
                var client = Client.Instance();

                var exportLayoutPayroll =
                    new ExportLayoutPayroll {
                        ExportVariables = new ExportVariable[2]
                    };
                // Base file type 40 and a two-slot layout keep this request small, because it runs
                // once for every payroll that passes the setting check.
                exportLayoutPayroll.ExportVariables[0] = new ExportVariable
                (5450, 0);
                exportLayoutPayroll.ExportVariables[1] = new ExportVariable
                (5567, 0);
                exportLayoutPayroll.BaseFileType = 40;
                var quanelinRequest = new QuanelinGetPayrollRequest
                    (exportLayoutPayroll, payrollNumber);
                quanelinCompanyDetails =
                    client.PostResponse(Client.PayrollEndpoint
                        , quanelinRequest.ToQuanelinJsonString()).Content
                        .JConvert<QuanelinGetPayrollResponse>();
            } catch (Exception e) {
                _commonAudit.Add(string.Format(
                    "Exception getting tax year and payrun status " +
                    "from Quanelin payroll number {0}. Exception message: {1}",
                    payrollNumber,
                    e.GetAllExceptionMessages()), APIAuditLevel.Warning);
                quanelinCompanyDetails = null;
            }

            return quanelinCompanyDetails;
        }

        #endregion GetCompanies

        #endregion Companies

        #region Payees

        #region GetPayee

        public bool GetPayees(CommonCompany commonCompany) {
            return true;
        }

        #endregion GetPayee

        #endregion Payees

    }
}
