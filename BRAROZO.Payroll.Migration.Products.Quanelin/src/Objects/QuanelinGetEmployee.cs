/*
 * Shapes for exporting chosen variables for specific employees of one payroll. A request combines
 * the payroll number, an ExportLayoutEmployee that says which variables, criteria and employee
 * statuses to use, and the employees to fetch. Each GetEmployeesExport result echoes the
 * employee's identity fields and carries a success flag, an error message and the exported values.
 */
using static BRAROZO.Payroll.Migration.CommonAPI.Payroll.CommonEmployee;
using Newtonsoft.Json;
using System;

namespace BRAROZO.Payroll.Migration.Products.Quanelin.Objects
{
    public class QuanelinGetEmployeeRequest
    {
        /// <summary>
        /// The layout and employee array are stored by reference, so later changes by the caller
        /// still show up when the request is serialized.
        /// </summary>
        public QuanelinGetEmployeeRequest(
            ExportLayoutEmployee exportLayoutEmployee,
            GetEmployee[] arrGetEmployees,
            Int64 payrollNumber)
        {
            ExportLayoutEmployee = exportLayoutEmployee;
            GetEmployees = arrGetEmployees;
            PayrollNumber = payrollNumber;
        }

        [JsonProperty("payrollNumber")]
        public Int64 PayrollNumber { get; set; }

        [JsonProperty("exportLayout")]
        public ExportLayoutEmployee ExportLayoutEmployee { get; set; }

        [JsonProperty("getEmployees")]
        public GetEmployee[] GetEmployees { get; set; }
    }

    public class ExportLayoutEmployee
    {
        [JsonProperty("salaryFigure")]
        public System.Int64 SalaryFigure { get; set; }
        [JsonProperty("includeLive")]
        public bool IncludeLive { get; set; }
        [JsonProperty("includeLeaver")]
        public bool IncludeLeaver { get; set; }
        [JsonProperty("includeArchived")]
        public bool IncludeArchived { get; set; }
        [JsonProperty("baseFileType")]
        public long BaseFileType { get; set; }
        [JsonProperty("exportVariables")]
        public ExportVariable[] ExportVariables { get; set; }
        /// <summary>
        /// Unlike ExportLayoutPayroll, no default instance is created here, so this serializes as
        /// null unless the caller sets it.
        /// </summary>
        [JsonProperty("exportCriteria")]
        public ExportSelectionCriteria ExportCriteria { get; set; }
    }

    /// <summary>
    /// Identifies one employee to export by source ID, employee number, NI number and date of
    /// birth.
    /// </summary>
    public class GetEmployee
    {
        [JsonProperty("quanelinEmployeeID")]
        public string QuanelinEmployeeId { get; set; }
        [JsonProperty("employeeNumber")]
        public string EmployeeNumber { get; set; }
        [JsonProperty("niNumber")]
        public string NiNumber { get; set; }
        [JsonProperty("dateOfBirth")]
        public DateTime? DateOfBirth { get; set; }
    }

    public class QuanelinGetEmployeeResponse
    {
        [JsonProperty("getEmployeesExport")]
        public GetEmployeesExport[] GetEmployeesExport { get; set; }
    }

    public class GetEmployeesExport
    {
        [JsonProperty("quanelinEmployeeID")]
        public string QuanelinEmployeeId { get; set; }
        [JsonProperty("employeeNumber")]
        public string EmployeeNumber { get; set; }
        [JsonProperty("niNumber")]
        public string NiNumber { get; set; }
        [JsonProperty("dateOfBirth")]
        public DateTime? DateOfBirth { get; set; }
        /// <summary>
        /// Check this per employee: one entry can carry its failure in ErrorMessage while other
        /// entries in the same response succeed.
        /// </summary>
        [JsonProperty("successIndicator")]
        public bool SuccessIndicator { get; set; }
        [JsonProperty("errorMessage")]
        public string ErrorMessage { get; set; }
        [JsonProperty("exportVariableValues")]
        public ExportVariableValue[] ExportVariableValues { get; set; }
    }
}
