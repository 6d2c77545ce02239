using System;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// Department object
    /// </summary>
    public class Department : BaseModel, IRestable, IEquatable<Department>
    {
        /// <summary>
        /// Department matching code. Before attempting to store them in Teltatro, Department records are searched for using this code.
        /// If there is a match, and the Title is the same, the Department is not added again.
        /// This repsonse field will be the same as the one sent in the request.
        /// </summary>
        [JsonProperty("code", Required = Required.Always)]
        [Required]
        [StringLength(20, MinimumLength = 1)]
        public string Code { get; set; }

        /// <summary>
        /// Department name
        /// May be an empty string
        /// </summary>
        [JsonProperty("title", Required = Required.Always)]
        [Required(AllowEmptyStrings = true)]
        [StringLength(50)]
        public string Title { get; set; }

        /// <summary>
        /// Colour to use in Teltatro for displaying the department - optional property
        /// </summary>
        [JsonProperty("color", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(6)]
        public string Color { get; set; }

        /// <summary>
        /// Accounting Code to use in Teltatro for displaying the department - optional property
        /// </summary>
        [JsonProperty("accountingCode", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(50)]
        public string AccountingCode { get; set; }

        /// <summary>
        /// Read-only property to show the number of employees in this department in Teltatro
        /// </summary>
        [JsonProperty("employeeCount", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? EmployeeCount { get; set; }

        /// <summary>
        /// SourceID equating to the Paye Period 
        /// </summary>
        [JsonIgnore]
        public string SourceID { get; set; }

        /// <summary>
        /// This property does not exist in API, but missed out when de-serialize API response.
        /// </summary>
        [JsonIgnore]
        public string URL => "employers/" + Parent.Id + "/";

        /// <summary>
        /// Endpoint for Performing HTTP POST operation
        /// </summary>
        [JsonIgnore]
        public string PostAPIEndPoint => URL + "departments";

        /// <summary>
        /// Endpoint for Performing HTTP PUT operation
        /// </summary>
        [JsonIgnore]
        public string PutAPIEndPoint => URL + "departments/" + Code;

        /// <summary>
        /// Endpoint for Performing HTTP GET operation
        /// </summary>
        [JsonIgnore]
        public string GetAPIEndPoint => URL + "departments/" + Code;

        /// <summary>
        /// Endpoint for Performing HTTP GET operation for a bulk of records
        /// </summary>
        [JsonIgnore]
        public string GetAllAPIEndPoint => URL + "departments";

        /// <summary>
        /// Endpoint for Performing HTTP DELETE operation
        /// </summary>
        [JsonIgnore]
        public string DeleteAPIEndPoint => URL + "departments/" + Code;

        /// <summary>
        /// Used in PAYE Assignment deduplication
        /// </summary>
        /// <param name="department">To Compare for Equality</param>
        public bool Equals(Department department)
        {
            // Code matches ignoring case, but Title only when this Title is not null; a null Title
            // here matches any title on the other department, so the check is not symmetric.
            return department != null && string.Equals(Code, department.Code, StringComparison.OrdinalIgnoreCase) && (Title == null || Title == department.Title);
        }

        /// <summary>
        /// Populate a Department object from its corresponding CommonDepartment object
        /// </summary>
        /// <param name="commonDepartment">Common Department Object</param>
        /// <param name="parent">Parent Employer Object</param>
        /// <param name="audit"></param>
        /// <param name="auditCompany"></param>
        /// <returns>Department on success, NULL on failure.</returns>
        public static Department Populate(CommonDepartment commonDepartment, Employer parent, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            // Both limits mirror the StringLength(50) attributes on Title and AccountingCode;
            // change them together or validation will reject what Populate produces.
            const int _titleLength = 50;
            const int _accountingCodeLength = 50;

            // Name is read without a null check, so a CommonDepartment with a null Name throws
            // here rather than returning null. Code is copied as is and is not cut to its
            // 20-character limit.
            var department = new Department
            {
                Parent = parent,
                Code = commonDepartment.Code,
                Title = commonDepartment.Name.Length > _titleLength ? commonDepartment.Name.Substring(0, _titleLength) : commonDepartment.Name,
                AccountingCode = commonDepartment?.AccountingCode?.Length > _accountingCodeLength ? commonDepartment?.AccountingCode?.Substring(0, _accountingCodeLength) : commonDepartment.AccountingCode
            };

            // The audit line is written only when the title was actually cut, e.g. a 63-character
            // name becomes its first 50 characters and one Information entry is logged.
            if (commonDepartment.Name.Length > _titleLength)
            {
                audit.Add(auditCompany, $"Department [{commonDepartment.Name}] has been shortened to [{department.Title}].",
                    APIAuditLevel.Information, HelpCentreCategory.Department);
            }

            // A null AccountingCode gives a null length, the comparison is false, and nothing is
            // logged; the property then stays null and is left out of the JSON.
            if (commonDepartment?.AccountingCode?.Length > _accountingCodeLength)
            {
                // Unlike the title message, this entry carries no HelpCentreCategory.
                audit.Add(auditCompany, $"Accountancy Code [{commonDepartment.AccountingCode}] of Department [{commonDepartment.Name}] has been shortened to [{department.AccountingCode}].",
                    APIAuditLevel.Information);
            }

            // Every path shown returns a department; null is never returned here despite the
            // summary.
            return department;
        }
    }
}
