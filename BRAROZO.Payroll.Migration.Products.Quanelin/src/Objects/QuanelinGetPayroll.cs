/*
 * Request and response shapes for exporting payroll-level variables. A payroll number and an
 * ExportLayoutPayroll name the base file type and variables. The reply carries a success flag, an
 * error message and payroll objects holding the exported values.
 */
using Newtonsoft.Json;
using System;

namespace BRAROZO.Payroll.Migration.Products.Quanelin.Objects
{
    public class QuanelinGetPayrollRequest
    {
        public QuanelinGetPayrollRequest(
            ExportLayoutPayroll exportLayoutPayroll,
            Int64 payrollNumber)
        {
            ExportLayoutPayroll = exportLayoutPayroll;
            PayrollNumber = payrollNumber;
        }

        [JsonProperty("payrollNumber")]
        public Int64 PayrollNumber { get; set; }

        [JsonProperty("exportLayoutPayroll")]
        public ExportLayoutPayroll ExportLayoutPayroll { get; set; }
    }

    public class ExportLayoutPayroll
    {
        [JsonProperty("baseFileType")]
        public Int64 BaseFileType { get; set; }
        [JsonProperty("exportVariables")]
        public ExportVariable[] ExportVariables { get; set; }
        /// <summary>
        /// Created empty by default, so unless replaced, the request carries a criteria object
        /// whose SelectionCondition is 2 and whose other fields are null.
        /// </summary>
        [JsonProperty("exportCriteria")]
        public ExportSelectionCriteria ExportCriteria { get; set; } = new ExportSelectionCriteria();
    }

    public class QuanelinGetPayrollResponse
    {
        [JsonProperty("payrollNumber")]
        public Int64 PayrollNumber { get; set; }
        /// <summary>
        /// Check this before reading PayrollObjects; ErrorMessage sits alongside it in the reply.
        /// </summary>
        [JsonProperty("successIndicator")]
        public bool SuccessIndicator { get; set; }
        [JsonProperty("errorMessage")]
        public string ErrorMessage { get; set; }
        [JsonProperty("payrollObjects")]
        public PayrollObject[] PayrollObjects { get; set; }
    }

    public class PayrollObject
    {
        [JsonProperty("exportVariableValues")]
        public ExportVariableValue[] ExportVariableValues { get; set; }
    }
}
