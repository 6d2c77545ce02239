/*
 * Request and response shapes for listing a payroll's employees. The request names the payroll and
 * flags which of its live, leaver and archived employees to include. The response wraps one
 * summary row per employee with identity fields and pay frequency.
 */
using Newtonsoft.Json;
using System;

namespace BRAROZO.Payroll.Migration.Products.Quanelin.Objects
{
    public class QuanelinGetAllEmployeesRequest
    {
        [JsonProperty("payrollNumber")]
        public Int64 PayrollNumber { get; set; }
        [JsonProperty("getLive")]
        public bool GetLive { get; set; }
        [JsonProperty("getLeaver")]
        public bool GetLeaver { get; set; }
        [JsonProperty("getArchived")]
        public bool GetArchived { get; set; }
    }

    public class QuanelinGetAllEmployeesResponse
    {
        [JsonProperty("getAllEmployeesResponse")]
        public GetAllEmployeesResponse[] GetAllEmployeesResponse { get; set; }
    }

    public class GetAllEmployeesResponse
    {
        [JsonProperty("employeeNumber")]
        public string EmployeeNumber { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("forenames")]
        public string Forenames { get; set; }
        [JsonProperty("surname")]
        public string Surname { get; set; }
        [JsonProperty("niNumber")]
        public string NiNumber { get; set; }
        /// <summary>
        /// Nullable, so a missing or null date of birth deserializes as null instead of failing.
        /// </summary>
        [JsonProperty("dateOfBirth")]
        public DateTime? DateOfBirth { get; set; }
        [JsonProperty("gender")]
        public string Gender { get; set; }
        [JsonProperty("quanelinEmployeeID")]
        public string QuanelinEmployeeId { get; set; }
        /// <summary>
        /// Pay frequency stays as the raw integer code; nothing here maps it.
        /// </summary>
        [JsonProperty("payFrequency")]
        public int PayFrequency { get; set; }
    }
}
