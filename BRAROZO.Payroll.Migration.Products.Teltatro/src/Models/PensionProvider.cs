using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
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
    /// A pension scheme provider as sent for upload. Nullable fields left null are omitted from the
    /// JSON, and fields marked DisallowNull reject an explicit null when read back.
    /// </summary>
    public class PensionProvider : BaseModel, ICanReturnId, IEquatable<PensionProvider>
    {
        /// <summary>
        /// The ID assigned to this PensionProvider by Teltatro
        /// </summary>
        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        /// <summary>
        /// The name of the PensionProvider
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [StringLength(100)]
        [JsonProperty("name", Required = Required.Always)]
        public string Name { get; set; }

        /// <summary>
        /// Your account number with this provider
        /// </summary>
        [StringLength(100)]
        [JsonProperty("accountNo", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string AccountNo { get; set; }

        /// <summary>
        /// The URL of the Web Portal for logging in and sending contributions
        /// </summary>
        [StringLength(100)]
        [JsonProperty("portal", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public Uri Portal { get; set; }

        /// <summary>
        /// The URL of the provider's Website containing information about their scheme
        /// </summary>
        [StringLength(100)]
        [JsonProperty("website", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public Uri Website { get; set; }

        [JsonProperty("address", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Address Address { get; set; }

        /// <summary>
        /// Telephone number of the provider
        /// </summary>
        [StringLength(100)]
        [JsonProperty("telephone", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Telephone { get; set; }


        /// <summary>
        /// Which version of these specifications you're including in your file. This 
        /// controls which extra fields you can include. The latest version is V1_1
        /// </summary>
        [JsonProperty("papdisVersion", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public PapdisVersion? PapdisVersion { get; set; }

        /// <summary>
        /// ID given for you as an employer by the pension provider.
        /// </summary>
        [StringLength(35)]
        [JsonProperty("papdisProviderId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string PapdisProviderId { get; set; }

        /// <summary>
        /// Scheme Employer Number, used in pension contributions reporting. Must be a string of no more than 40 characters 
        /// </summary>
        [StringLength(40)]
        [JsonProperty("papdisEmployerId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string PapdisEmployerId { get; set; }

        [JsonProperty("csvFormat", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public PensionCsvFormat? CsvFormat { get; set; }

        /// <summary>
        /// Set this to true if the pension provider requires us to exclude net pay that 
        /// takes the employee to nil or minimum wage from the pension contributions 
        /// calculation
        /// </summary>
        [JsonProperty("excludeNilPaidFromContributions", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? ExcludeNilPaidFromContributions { get; set; }

        [JsonProperty("payPeriodDateAdjustment", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? PayPeriodDateAdjustment { get; set; }

        [JsonProperty("miscBoolean1", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? MiscBoolean1 { get; set; }

        [JsonProperty("miscBoolean2", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? MiscBoolean2 { get; set; }

        [StringLength(50)]
        [JsonProperty("miscString1", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string MiscString1 { get; set; }

        [StringLength(50)]
        [JsonProperty("miscString2", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string MiscString2 { get; set; }

        /// <summary>
        /// The amount of time an employee has to opt out before they automatically get enrolled into the scheme
        /// </summary>
        [JsonProperty("optOutWindow", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? OptOutWindow { get; set; }

        [JsonProperty("optOutWindowIsMonths", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? OptOutWindowIsMonths { get; set; }

        /// <summary>
        /// True if the object equals another version of the same object.
        /// </summary>
        public bool Equals(PensionProvider other)
        {
            // A null or unset field on this instance acts as a wildcard, so the comparison is
            // one-sided: a sparse provider equals any fuller provider that matches its set fields.
            return other != null && (Name == null || Name == other.Name) && (AccountNo == null || AccountNo == other.AccountNo) && (Portal == null || Portal == other.Portal)
                && (Website == null || Website == other.Website) && (Address == null || EqualityComparer<Address>.Default.Equals(Address, other.Address)) && (Telephone == null || Telephone == other.Telephone) && (!PapdisVersion.HasValue || PapdisVersion == other.PapdisVersion)
                && (PapdisProviderId == null || PapdisProviderId == other.PapdisProviderId) && (PapdisEmployerId == null || PapdisEmployerId == other.PapdisEmployerId) && (!CsvFormat.HasValue || CsvFormat == other.CsvFormat)
                && (!ExcludeNilPaidFromContributions.HasValue || ExcludeNilPaidFromContributions == other.ExcludeNilPaidFromContributions) && (!PayPeriodDateAdjustment.HasValue || PayPeriodDateAdjustment == other.PayPeriodDateAdjustment)
                && (!MiscBoolean1.HasValue || MiscBoolean1 == other.MiscBoolean1) && (!MiscBoolean2.HasValue || MiscBoolean2 == other.MiscBoolean2) && (MiscString1 == null || MiscString1 == other.MiscString1) && (MiscString2 == null || MiscString2 == other.MiscString2)
                && (!OptOutWindow.HasValue || OptOutWindow == other.OptOutWindow) && (!OptOutWindowIsMonths.HasValue || OptOutWindowIsMonths == other.OptOutWindowIsMonths);
        }

        /// <summary>
        /// Builds an upload provider from a source pension fund, recording audit warnings for links
        /// that cannot be converted and for schemes needing manual setup. The company name argument
        /// is not read here.
        /// </summary>
        public static PensionProvider Populate(CommonPensionFund commonPensionFund, string companyName, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            // The website is converted here and converted again below; both steps use the same
            // input, so the later step only adds the audit warning.
            PensionProvider pensionProvider = new PensionProvider
            {
                Name = commonPensionFund.Name,
                OptOutWindowIsMonths = commonPensionFund.OptOutWindowIsMonths,
                CsvFormat = commonPensionFund.PensionProvider.ToPensionCsvFormat(),
                Website = commonPensionFund.Website.ToUri(),
                OptOutWindow = commonPensionFund.OptOutPeriod,
                AccountNo = commonPensionFund.AccountNo,
                PapdisProviderId = commonPensionFund.PapdisProviderId,
                PapdisEmployerId = commonPensionFund.PapdisEmployerId,
                MiscString1 = commonPensionFund.PaymentSource
            };

            // Address and telephone are only copied when the source contact is marked populated,
            // so a partly filled contact that is not flagged is dropped.
            if (commonPensionFund.ProviderContact.Populated)
            {
                pensionProvider.Address = Address.Populate(commonPensionFund.ProviderContact.Address);
                pensionProvider.Telephone = commonPensionFund.ProviderContact.Telephone;
            }

            // A blank source website never raises a warning; only a non-blank value that fails to
            // convert leaves Website null and is reported for manual entry.
            if (!String.IsNullOrWhiteSpace(commonPensionFund.Website))
            {
                pensionProvider.Website = commonPensionFund.Website.ToUri();
                if (pensionProvider.Website == null)
                {
                    audit.Add(auditCompany, $"Pension Scheme [{pensionProvider.Name}] has an invalid website, you will need to update this manually.", APIAuditLevel.Warning, HelpCentreCategory.PensionProvider);
                }
            }

            // The portal follows the same rule as the website: blank is silently skipped, and an
            // unconvertible value is reported and left null.
            if (!String.IsNullOrWhiteSpace(commonPensionFund.EmployeePortal))
            {
                pensionProvider.Portal = commonPensionFund.EmployeePortal.ToUri();
                if (pensionProvider.Portal == null)
                {
                    audit.Add(auditCompany, $"Pension Scheme [{pensionProvider.Name}] has an invalid portal, you will need to update this manually.", APIAuditLevel.Warning, HelpCentreCategory.PensionProvider);
                }
            }

            // A provider with the NEST format still needs its portal connection and credentials
            // set up by hand, so the user is always warned.
            if (pensionProvider.CsvFormat == PensionCsvFormat.Nest)
            {
                audit.Add(auditCompany, $"Pension Scheme [{pensionProvider.Name}] NEST pension scheme requires manual connection to the portal. You must enter the Employer Reference, Username, and Password manually, if required.",APIAuditLevel.Warning, HelpCentreCategory.PensionProvider);
            }

            return pensionProvider;
        }
    }
}
