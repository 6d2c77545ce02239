/*
 * Defines the employee resource sent to and read from the Teltatro API, and builds it from a
 * common employee record. Populate hands each section to that section's own Populate and passes
 * the same audit objects to each, then copies the tags and the EVC id. The endpoint properties
 * derive every address from the parent employer's id and, for single-employee calls, from this
 * object's Id. Equals compares only the sections and flags this instance has set, so a populated
 * object can be matched against one fetched from the API.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// Called an employee in teltatro
    /// </summary>
    public class Employee : BaseModel, IRestable, IEquatable<Employee>, ICanReturnId
    {
        #region constructor
        public Employee()
        {
            // DO NOT DELETE: Break point in this method to check the structure of the constructor
            // returned from Teltatro
        }

        #endregion constructor

        #region json properties

        /// <summary>
        /// Populate never sets Id, so it is null until read back from the API, and while it is null
        /// it is omitted from the JSON.
        /// </summary>
        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        [JsonProperty("personalDetails", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public PersonalDetails PersonalDetails { get; set; }

        [JsonProperty("employmentDetails", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public EmploymentDetails EmploymentDetails { get; set; }

        [JsonProperty("autoEnrolment", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public AutoEnrolment AutoEnrolment { get; set; }

        [JsonProperty("leaveSettings", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public LeaveSettings LeaveSettings { get; set; }

        [JsonProperty("rightToWork", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public RightToWork RightToWork { get; set; }

        [JsonProperty("bankDetails", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public BankDetails BankDetails { get; set; }

        /// <summary>
        /// Pass in the string codes
        /// </summary>
        [JsonProperty("tags", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<string> Tags { get; set; }

        [JsonProperty("payOptions", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public PayOptions PayOptions { get; set; }

        [JsonProperty("status", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public EmployeeStatus? Status { get; set; }

        [JsonProperty("aeNotEnroledWarning", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? AeNotEnroledWarning { get; set; }

        /// <summary>
        /// StringLength is checked only by DataAnnotations validation; Newtonsoft serialization
        /// does not enforce it.
        /// </summary>
        [JsonProperty("sourceSystemId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(50)]
        public string SourceSystemId { get; set; }

        [JsonProperty("evcId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? EvcId { get; set; }

        #endregion json properties

        #region API end points

        /// <summary>
        /// Every endpoint builds on this, so reading any endpoint while Parent is null throws
        /// NullReferenceException.
        /// </summary>
        [JsonIgnore]
        public string URL { get { return string.Format("employers/{0}/", Parent.Id); } }

        [JsonIgnore]
        public string PostAPIEndPoint
        {
            get
            {
                return this.URL + "employees";
            }
        }

        [JsonIgnore]
        public string PutAPIEndPoint
        {
            get
            {
                // Example: a Parent.Id of P and an Id of E give employers/P/employees/E. If Id is
                // null, string.Format inserts an empty string, which gives employers/P/employees/,
                // the same address as the collection.
                return this.URL + string.Format("employees/{0}", this.Id);
            }
        }

        [JsonIgnore]
        public string GetAllAPIEndPoint
        {
            get
            {
                return this.URL + "employees";
            }
        }

        [JsonIgnore]
        public string GetAPIEndPoint
        {
            get
            {
                return this.URL + string.Format("employees/{0}", this.Id);
            }
        }

        [JsonIgnore]
        public string DeleteAPIEndPoint
        {
            get
            {
                return this.URL + string.Format("employees/{0}", this.Id);
            }
        }

        #endregion API end points

        #region methods

        #region interface implementation

        public bool Equals(Employee other)
        {
            // Id, Tags, SourceSystemId and EvcId are not compared, and each section that is null
            // on this side is skipped. Equality is therefore one-sided: a.Equals(b) can be true
            // while b.Equals(a) is false.
            return other != null &&
                   (PersonalDetails == null || EqualityComparer<PersonalDetails>.Default.Equals(PersonalDetails, other.PersonalDetails)) &&
                   (EmploymentDetails == null || EqualityComparer<EmploymentDetails>.Default.Equals(EmploymentDetails, other.EmploymentDetails)) &&
                   (AutoEnrolment == null || EqualityComparer<AutoEnrolment>.Default.Equals(AutoEnrolment, other.AutoEnrolment)) &&
                   (LeaveSettings == null || EqualityComparer<LeaveSettings>.Default.Equals(LeaveSettings, other.LeaveSettings)) &&
                   (RightToWork == null || EqualityComparer<RightToWork>.Default.Equals(RightToWork, other.RightToWork)) &&
                   (BankDetails == null || EqualityComparer<BankDetails>.Default.Equals(BankDetails, other.BankDetails)) &&
                   (PayOptions == null || EqualityComparer<PayOptions>.Default.Equals(PayOptions, other.PayOptions)) &&
                   (!Status.HasValue || EqualityComparer<EmployeeStatus?>.Default.Equals(Status, other.Status)) &&
                   (!AeNotEnroledWarning.HasValue || EqualityComparer<bool?>.Default.Equals(AeNotEnroledWarning, other.AeNotEnroledWarning));
        }

        #endregion interface implementation

        public static Employee Populate(CommonEmployee commonEmployee, Employer parent, EmployerWorkingPatterns workingPatterns,
            List<PayCode> payComponents, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany, EmployeePayCodeMigrationOption employeePayCodeMigrationOption)
        {
            // RightToWork, Status, AeNotEnroledWarning and SourceSystemId are not set here, so
            // they are omitted when serialized. EvcId is null when EVCSettings is null.
            Employee ret = new Employee
            {
                Parent = parent,
                PersonalDetails = PersonalDetails.Populate(commonEmployee, audit, auditCompany),
                EmploymentDetails = EmploymentDetails.Populate(commonEmployee, workingPatterns, audit, auditCompany),
                PayOptions = PayOptions.Populate(commonEmployee, payComponents, audit, auditCompany, employeePayCodeMigrationOption),
                BankDetails = BankDetails.Populate(commonEmployee.BankAccount, audit, auditCompany, commonEmployee.GetType(), commonEmployee.Code),
                AutoEnrolment = AutoEnrolment.Populate(commonEmployee, audit, auditCompany),
                LeaveSettings = LeaveSettings.Populate(commonEmployee, audit, auditCompany),
                EvcId = commonEmployee.EVCSettings?.EvcId.ToGuidIfValid()
            };

            // This runs after every section builder, so it forwards to the audit objects whatever
            // warnings WarningsToAdd holds at that point.
            Utils.AddMessagesAndWarnings(commonEmployee.WarningsToAdd, audit, auditCompany);

            // Enumerable.Any throws on a null collection, so commonEmployee.Tags must not be null.
            // When it is empty, Tags stays null and the tags key is left out rather than sent as
            // an empty array.
            if (commonEmployee.Tags.Any())
            {
                ret.Tags = new List<string>();
                // Only each tag's Code is sent, in source order, with duplicates kept.
                commonEmployee.Tags.ForEach(x => ret.Tags.Add(x.Code));
            }

            return ret;
        }

        #endregion methods
    }
}
