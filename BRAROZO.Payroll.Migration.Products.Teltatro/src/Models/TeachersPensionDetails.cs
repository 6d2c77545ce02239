/*
 * Copies a source employee's Teachers' Pension settings into the API model. The employment type is
 * mapped through ToTeachersPensionEmploymentType, while the salaries, role ids and admin NI number
 * pass straight through. Everything is read from the employee's PensionDetails, so that object
 * must be present before Populate is called.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public partial class TeachersPensionDetails
    {
        /// <summary>
        /// EmploymentType is a non-nullable enum, so it is never null and is always serialized
        /// despite NullValueHandling.Ignore. Its value is read and written through
        /// TolerantEnumConverter.
        /// </summary>
        [JsonProperty("employmentType", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public TeachersPensionEmploymentType EmploymentType { get; set; }

        /// <summary>
        /// Salaries are whole numbers, and a null value is left out of the JSON.
        /// </summary>
        [JsonProperty("fullTimeSalary", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int? FullTimeSalary { get; set; }

        [JsonProperty("partTimeSalaryPaid", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int? PartTimeSalaryPaid { get; set; }

        /// <summary>
        /// The StringLength limits of 15, 20 and 9 apply only under annotation validation. Populate
        /// copies the source strings without trimming them.
        /// </summary>
        [JsonProperty("mcrRoleId1", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(15)]
        public string? McrRoleId1 { get; set; }

        [JsonProperty("mcrRoleId2", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(20)]
        public string? McrRoleId2 { get; set; }

        [JsonProperty("teachersPensionAdminNiNumber", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(9)]
        public string? TeachersPensionAdminNiNumber { get; set; }
        public static TeachersPensionDetails Populate(CommonEmployee sourceEmployee)
        {
            // sourceEmployee.PensionDetails is dereferenced for every value, so if it is null this
            // throws NullReferenceException before any object is built.
            return new TeachersPensionDetails
            {
                EmploymentType = sourceEmployee.PensionDetails.TeachersPensionEmploymentType.ToTeachersPensionEmploymentType(),
                FullTimeSalary = sourceEmployee.PensionDetails.TeachersPensionFullTimeSalary,
                PartTimeSalaryPaid = sourceEmployee.PensionDetails.TeachersPensionPartTimeSalaryPaid,
                McrRoleId1 = sourceEmployee.PensionDetails.McrRoleId1,
                McrRoleId2 = sourceEmployee.PensionDetails.McrRoleId2,
                TeachersPensionAdminNiNumber=sourceEmployee.PensionDetails.TeachersPensionAdminNiNumber,
            };
        }
    }
}
