/*
 * Response shape for listing payrolls. Each entry gives a payroll's number, names, PAYE reference,
 * source ID and an import/export setting code, plus head counts split into live, leaver and
 * archived employees.
 */
using Newtonsoft.Json;
using System;

namespace BRAROZO.Payroll.Migration.Products.Quanelin.Objects
{
    public class QuanelinGetAllPayrollsResponse
    {
        [JsonProperty("getAllPayrollsResponse")]
        public GetAllPayrollsResponse[] GetAllPayrollsResponse { get; set; }
    }

    public class GetAllPayrollsResponse
    {
        [JsonProperty("payrollNumber")]
        public Int64 PayrollNumber { get; set; }
        [JsonProperty("payrollName")]
        public string PayrollName { get; set; }
        /// <summary>
        /// Kept as a raw numeric code, not interpreted in these types.
        /// </summary>
        [JsonProperty("payrollImportExportSetting")]
        public Int64 PayrollImportExportSetting { get; set; }
        [JsonProperty("companyName")]
        public string CompanyName { get; set; }
        [JsonProperty("payeReference")]
        public string PayeReference { get; set; }
        [JsonProperty("quanelinPayrollID")]
        public string QuanelinPayrollId { get; set; }
        [JsonProperty("employeeCountLive")]
        public Int64 EmployeeCountLive { get; set; }
        [JsonProperty("employeeCountLeaver")]
        public Int64 EmployeeCountLeaver { get; set; }
        [JsonProperty("employeeCountArchive")]
        public Int64 EmployeeCountArchive { get; set; }
    }
}
