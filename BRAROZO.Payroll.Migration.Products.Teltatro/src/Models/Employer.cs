/*
 * Models an employer as the JSON body and REST paths of the employers resource, and builds one
 * from a CommonCompany. Populate maps the company's fields and hands each nested section to that
 * section type's own Populate, passing the audit objects along so every warning lands in the same
 * audit. It then sets the education payroll flag and the bank details. Equals compares the name,
 * the CRN and the nested sections, and the endpoint properties turn Id into the path for each HTTP
 * operation.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
#pragma warning disable 1591

    public class Employer : BaseModel, IRestable, IEquatable<Employer>, ICanReturnId
    {
        /// <summary>
        /// DisallowNull lets "id" be absent from incoming JSON but rejects an explicit null; with
        /// NullValueHandling.Ignore an unset Id is left out of the body, so an employer built by
        /// Populate, which never sets Id, is sent without one.
        /// </summary>
        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        /// <summary>
        /// Required.Always makes Newtonsoft reject JSON where "name" is missing or null, while the
        /// validation attribute accepts an empty string but not null.
        /// </summary>
        [JsonProperty("name", Required = Required.Always)]
        [Required(AllowEmptyStrings = true)]
        [StringLength(200)]
        public string Name { get; set; }

        [JsonProperty("crn", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(25)]
        public string Crn { get; set; }

        [JsonProperty("logoUrl", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(200)]
        public string LogoUrl { get; set; }

        [JsonProperty("alternativeId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(30)]
        public string AlternativeId { get; set; }

        [JsonProperty("bankPaymentsCsvFormat", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public BankPaymentInstructionsCsvFormat? BankPaymentsCsvFormat { get; set; }

        [JsonProperty("bacsServiceUserNumber", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(6)]
        public string BacsServiceUserNumber { get; set; }

        [JsonProperty("rejectInvalidBankDetails", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? RejectInvalidBankDetails { get; set; }

        [JsonProperty("bankPaymentsReferenceFormat", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(120)]
        public string BankPaymentsReferenceFormat { get; set; }

        [JsonProperty("address", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Address Address { get; set; }

        [JsonProperty("bankDetails", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public BankDetails BankDetails { get; set; }

        [JsonProperty("defaultPayOptions", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public PayOptions DefaultPayOptions { get; set; }

        [JsonProperty("hmrcDetails", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public HmrcDetails HmrcDetails { get; set; }

        [JsonProperty("defaultPension", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public PensionSelection DefaultPension { get; set; }

        [JsonProperty("rtiSubmissionSettings", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public RtiSubmissionSettings RtiSubmissionSettings { get; set; }

        [JsonProperty("autoEnrolmentSettings", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public AutoEnrolmentSettings AutoEnrolmentSettings { get; set; }

        [JsonProperty("leaveSettings", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public LeaveSettings LeaveSettings { get; set; }

        [JsonProperty("settings", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public EmployerSettings Settings { get; set; }

        [JsonProperty("umbrellaSettings", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public UmbrellaSettings UmbrellaSettings { get; set; }

        [JsonProperty("employeeCount", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? EmployeeCount { get; set; }

        [JsonProperty("subcontractorCount", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? SubcontractorCount { get; set; }

        [JsonProperty("startYear", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public TaxYear? StartYear { get; set; }

        [JsonProperty("currentYear", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public TaxYear? CurrentYear { get; set; }

        [JsonProperty("supportAccessEnabled", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? SupportAccessEnabled { get; set; }

        [JsonProperty("archived", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? Archived { get; set; }

        [JsonProperty("canUseBureauFeatures", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? CanUseBureauFeatures { get; set; }

        [JsonProperty("sourceSystemId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(50)]
        public string SourceSystemId { get; set; }

        /// <summary>
        /// This and the two bools below are not nullable, so NullValueHandling.Ignore never drops
        /// them: they are always written, as false when unset.
        /// </summary>
        [JsonProperty("isOptedInToEvc", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool IsOptedInToEvc { get; set; }

        [JsonProperty("evcId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? EvcId { get; set; }

        [JsonProperty("multiRoleEnabled", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool MultiRoleEnabled { get; set; }

        [JsonProperty("educationPayrollEnabled", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool EducationPayrollEnabled { get; set; }

        /// <summary>
        /// Empty, so each endpoint below is just the relative path, for example "employers" for the
        /// collection.
        /// </summary>
        [JsonIgnore]
        public string URL => "";

        [JsonIgnore]
        public string PostAPIEndPoint => URL + "employers";

        /// <summary>
        /// Id is interpolated as it stands: a Guid gives "employers/{guid}", while a null Id gives
        /// "employers/" with nothing after it, so Id must be set before PUT, GET or DELETE.
        /// </summary>
        [JsonIgnore]
        public string PutAPIEndPoint => URL + $"employers/{Id}";

        [JsonIgnore]
        public string GetAllAPIEndPoint => URL + "employers";

        [JsonIgnore]
        public string GetAPIEndPoint => URL + $"employers/{Id}";

        [JsonIgnore]
        public string DeleteAPIEndPoint => URL + $"employers/{Id}";

        /// <summary>
        /// Name and Crn compare as ordinal strings, and two nulls count as equal. Each nested
        /// section and tax year is compared only when this instance has it set, so a null section
        /// here matches anything, and a.Equals(b) can be true while b.Equals(a) is false. Id,
        /// Settings, UmbrellaSettings, the counts, the flags and the remaining strings take no
        /// part.
        /// </summary>
        public bool Equals(Employer employer)
        {
            if (employer == null) { return false; }
            if (Name != employer.Name || Crn != employer.Crn) { return false; }
            // EqualityComparer<T>.Default uses the section type's own IEquatable<T> or Equals
            // override if it has one, and reference equality otherwise.
            if (Address != null && !EqualityComparer<Address>.Default.Equals(Address, employer.Address)) { return false; }
            if (BankDetails != null && !EqualityComparer<BankDetails>.Default.Equals(BankDetails, employer.BankDetails)) { return false; }
            if (DefaultPayOptions != null && !EqualityComparer<PayOptions>.Default.Equals(DefaultPayOptions, employer.DefaultPayOptions)) { return false; }
            if (HmrcDetails != null && !EqualityComparer<HmrcDetails>.Default.Equals(HmrcDetails, employer.HmrcDetails)) { return false; }
            if (DefaultPension != null && !EqualityComparer<PensionSelection>.Default.Equals(DefaultPension, employer.DefaultPension)) { return false; }
            if (RtiSubmissionSettings != null && !EqualityComparer<RtiSubmissionSettings>.Default.Equals(RtiSubmissionSettings, employer.RtiSubmissionSettings)) { return false; }
            if (AutoEnrolmentSettings != null && !EqualityComparer<AutoEnrolmentSettings>.Default.Equals(AutoEnrolmentSettings, employer.AutoEnrolmentSettings)) { return false; }
            if (LeaveSettings != null && !EqualityComparer<LeaveSettings>.Default.Equals(LeaveSettings, employer.LeaveSettings)) { return false; }
            // Compared as TaxYear?, so a year set here against a null year there counts as
            // different.
            if (StartYear != null && !EqualityComparer<TaxYear?>.Default.Equals(StartYear, employer.StartYear)) { return false; }
            if (CurrentYear != null && !EqualityComparer<TaxYear?>.Default.Equals(CurrentYear, employer.CurrentYear)) { return false; }
            return true;
        }

        /// <summary>
        /// commonCompany, its PensionFunds and its BankAccounts must be non-null, because the Any
        /// calls below throw on a null sequence. Properties this method does not set stay null and
        /// are left out of the JSON.
        /// </summary>
        public static Employer Populate(CommonCompany commonCompany, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            // StartYear and CurrentYear both come from DatabaseYearVersion, so they are always
            // equal on a populated employer. EvcId is null when the company has no EVC settings.
            var employer = new Employer()
            {
                Name = commonCompany.Name,
                Crn = commonCompany.ClientRef,
                CurrentYear = commonCompany.DatabaseYearVersion.ToTaxYear(),
                StartYear = commonCompany.DatabaseYearVersion.ToTaxYear(),
                Address = Address.Populate(commonCompany.Address),
                HmrcDetails = HmrcDetails.Populate(commonCompany),
                RtiSubmissionSettings = RtiSubmissionSettings.Populate(commonCompany.IROSLogon, commonCompany.IROSContact, commonCompany.IROSSender),
                LeaveSettings = LeaveSettings.Populate(commonCompany, audit, auditCompany),
                BankPaymentsCsvFormat = commonCompany.DefaultBACSOutputFormat.ToBankPaymentInstructionsCsvFormat(),
                RejectInvalidBankDetails = commonCompany.RejectInvalidEmployeeBankDetails,
                Settings = EmployerSettings.Populate(commonCompany),
                EvcId = commonCompany.EVCSettings?.EvcId.ToGuidIfValid(),
            };
            // Runs after the nested Populate calls that take the same audit objects, so the
            // company's queued warnings are recorded after any raised while building those
            // sections.
            Utils.AddMessagesAndWarnings(commonCompany.WarningsToAdd, audit, auditCompany);
            // Set when at least one fund is flagged IsATeachersPension or IsALgpsPension;
            // otherwise the flag keeps its default of false.
            if (commonCompany.PensionFunds.Any(pf => pf.IsATeachersPension || pf.IsALgpsPension))
            {
                employer.EducationPayrollEnabled = true;
            }
            // Only the first bank account is mapped and any further accounts are not carried over.
            // With no accounts BankDetails stays null and is omitted from the JSON.
            if (commonCompany.BankAccounts.Any())
            {
                employer.BankDetails = BankDetails.Populate(commonCompany.BankAccounts[0], audit, auditCompany, commonCompany.GetType(), "");
            }
            return employer;
        }
    }
}
