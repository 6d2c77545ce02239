/*
 * Models an employer's pension scheme as JSON for a REST API and builds it from a common pension
 * fund record. Populate copies the fund's fields and adds bank details and an administrator only
 * when those source parts are populated. It then fills the worker groups from the common pension
 * groups, falling back to a single default group. The endpoint properties build their routes from
 * the parent employer's Id and the scheme's Id, so Parent must be set before they are read. Equals
 * and the worker-group helpers compare a built scheme with another scheme, including its groups by
 * name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class PensionScheme : BaseModel, IRestable, ICanReturnId, IEquatable<PensionScheme>
    {
        /// <summary>
        /// With DisallowNull and Ignore, the id may be missing from incoming JSON but may not be an
        /// explicit null, and it is left out of output while unset.
        /// </summary>
        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        /// <summary>
        /// Required.Always means the name must be present in the JSON. The data annotations accept
        /// an empty string but cap the length at 150 characters.
        /// </summary>
        [JsonProperty("name", Required = Required.Always)]
        [Required(AllowEmptyStrings = true)]
        [StringLength(150)]
        public string Name { get; set; }

        [JsonProperty("provider", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public PensionProvider Provider { get; set; }

        [JsonProperty("administrator", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public PensionAdministrator Administrator { get; set; }

        /// <summary>
        /// Required.Default lets this property be missing or null in incoming JSON, unlike the
        /// DisallowNull properties around it.
        /// </summary>
        [JsonProperty("pensionRule", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public PensionRule? PensionRule { get; set; }

        [JsonProperty("qualifyingScheme", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? QualifyingScheme { get; set; }

        [JsonProperty("disableAeLetters", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? DisableAeLetters { get; set; }

        [JsonProperty("subtractBasicRateTax", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? SubtractBasicRateTax { get; set; }

        [JsonProperty("payMethod", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public PayMethod? PayMethod { get; set; }

        [JsonProperty("bankDetails", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public BankDetails BankDetails { get; set; }

        [JsonProperty("useCustomPayCodes", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? UseCustomPayCodes { get; set; }

        [JsonProperty("customPayCodes", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<string> CustomPayCodes { get; set; }

        [JsonProperty("workerGroups", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public IList<WorkerGroup> WorkerGroups { get; set; }

        [JsonProperty("externalDataProviderId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public ExternalDataProviderId? ExternalDataProviderId { get; set; }

        [JsonProperty("externalDataCompany", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public ExternalDataCompany ExternalDataCompany { get; set; }

        /// <summary>
        /// Not serialized. Populate sets it to the Id of the common pension fund the scheme was
        /// built from.
        /// </summary>
        [JsonIgnore]
        public int? SourceId { get; set; }

        /// <summary>
        /// Reads Parent.Id, so it throws if Parent is null. A null Id concatenates as an empty
        /// string, so PutAPIEndPoint becomes "employers/{parentId}/pensionschemes/" with nothing
        /// after the slash.
        /// </summary>
        [JsonIgnore]
        public string URL => "employers/" + Parent.Id + "/";

        [JsonIgnore]
        public string PostAPIEndPoint => URL + "pensionschemes";

        [JsonIgnore]
        public string PutAPIEndPoint => URL + "pensionschemes/" + Id;

        [JsonIgnore]
        public string GetAPIEndPoint => URL + "pensionschemes/" + Id;

        [JsonIgnore]
        public string GetAllAPIEndPoint => URL + "pensionschemes";

        [JsonIgnore]
        public string DeleteAPIEndPoint => URL + "pensionschemes/" + Id;

        /// <summary>
        /// Adds the group only when the existence check finds no equivalent group. The list is
        /// created lazily, just before the first add.
        /// </summary>
        public void AddWorkerGroup(WorkerGroup workerGroup)
        {
            if (IsNewWorkerGroup(workerGroup))
            {
                WorkerGroups ??= new List<WorkerGroup>();
                WorkerGroups.Add(workerGroup);
            }
        }
        public bool IsNewWorkerGroup(WorkerGroup workerGroup) => !WorkerGroupAlreadyExists(workerGroup);
        public bool WorkerGroupAlreadyExists(WorkerGroup workerGroup) => WorkerGroups.ItemAlreadyExists(workerGroup);
        public Guid? IdOfWorkerGroup(WorkerGroup workerGroup) => WorkerGroups.IdOfItem(workerGroup);
        public WorkerGroup GetEquivalentWorkerGroup(WorkerGroup workerGroup) => WorkerGroups.GetEquivalentItem(workerGroup);
        /// <summary>
        /// Returns null when no group has that exact, case-sensitive name, and the first match's Id
        /// when several share it. WorkerGroups must not be null, because LINQ's Any throws on a
        /// null source.
        /// </summary>
        public Guid? IdOfWorkerGroupByName(string workerGroupName) => WorkerGroups.Any(group => group.Name == workerGroupName) ? WorkerGroups.FirstOrDefault(group => group.Name == workerGroupName).Id : null;
        public WorkerGroup WorkerGroupByName(string workerGroupName) => WorkerGroups.FirstOrDefault(group => group.Name == workerGroupName);
        /// <summary>
        /// A null WorkerGroups on this side counts as equal to anything. Otherwise the counts must
        /// match, and each group must equal the first group in other with the same name. For
        /// example, groups {A, B} against {A, C} fail because no C matches B.
        /// </summary>
        public bool WorkerGroupsAreEqual(IList<WorkerGroup> other)
        {
            if (WorkerGroups == null) return true;
            if (other == null) return false;
            if (WorkerGroups.Count() != other.Count) return false;
            foreach (var thisWorkerGroup in WorkerGroups)
            {
                if (!thisWorkerGroup.Equals(other.FirstOrDefault(group => group.Name == thisWorkerGroup.Name)))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Only properties that are set on this instance are compared, so a null here acts as a
        /// wildcard: a scheme with only Name set equals any scheme with that name. Id and SourceId
        /// are never compared. CustomPayCodes goes through the collection's own Equals rather than
        /// item by item.
        /// </summary>
        public bool Equals(PensionScheme other)
        {
            if (other == null) return false;
            return ((Name == other.Name)
                && (Provider == null || EqualityComparer<PensionProvider>.Default.Equals(Provider, other.Provider))
                    && (Administrator == null || EqualityComparer<PensionAdministrator>.Default.Equals(Administrator, other.Administrator))
                        && (PensionRule == null || EqualityComparer<PensionRule?>.Default.Equals(PensionRule, other.PensionRule))
                            && (QualifyingScheme == null || EqualityComparer<bool?>.Default.Equals(QualifyingScheme, other.QualifyingScheme))
                                && (DisableAeLetters == null || EqualityComparer<bool?>.Default.Equals(DisableAeLetters, other.DisableAeLetters))
                                    && (SubtractBasicRateTax == null || EqualityComparer<bool?>.Default.Equals(SubtractBasicRateTax, other.SubtractBasicRateTax))
                                        && (PayMethod == null || EqualityComparer<PayMethod?>.Default.Equals(PayMethod, other.PayMethod))
                                            && (BankDetails == null || EqualityComparer<BankDetails>.Default.Equals(BankDetails, other.BankDetails))
                                                && (UseCustomPayCodes == null || EqualityComparer<bool?>.Default.Equals(UseCustomPayCodes, other.UseCustomPayCodes))
                                                    && (CustomPayCodes == null || EqualityComparer<ICollection<string>>.Default.Equals(CustomPayCodes, other.CustomPayCodes))
                                                        && WorkerGroupsAreEqual(other.WorkerGroups)
                                                            && (ExternalDataProviderId == null || EqualityComparer<ExternalDataProviderId?>.Default.Equals(ExternalDataProviderId, other.ExternalDataProviderId))
                                                                    && (ExternalDataCompany == null || EqualityComparer<ExternalDataCompany>.Default.Equals(ExternalDataCompany, other.ExternalDataCompany)));
        }
        public static PensionScheme Populate(CommonPensionFund commonPensionFund, List<CommonPensionGroup> commonPensionGroups, Employer parent, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            // A teachers' pension always gets the NetPayArrangement rule, whatever rule the fund
            // would otherwise map to.
            var pensionScheme = new PensionScheme
            {
                Parent = parent,
                SourceId = commonPensionFund.Id,
                Name = commonPensionFund.Name,
                QualifyingScheme = commonPensionFund.QualifyingScheme,
                PayMethod = commonPensionFund.PayMethod.ToPayMethod(),
                PensionRule = commonPensionFund.IsATeachersPension ? Enums.PensionRule.NetPayArrangement : commonPensionFund.ToPensionRule(),
                SubtractBasicRateTax = commonPensionFund.TaxReliefAtSource,
                Provider = PensionProvider.Populate(commonPensionFund, parent.Name, audit, auditCompany),
                DisableAeLetters = commonPensionFund.DisableAeLetters
            };
            // Bank details and the administrator stay null unless their source parts are
            // populated, and null properties are omitted from the JSON.
            if (commonPensionFund.BankAccount.Populated)
            {
                pensionScheme.BankDetails = BankDetails.Populate(commonPensionFund.BankAccount, audit, auditCompany, commonPensionFund.GetType(), pensionScheme.Name);
            }
            if (commonPensionFund.AdministratorContact.Populated)
            {
                pensionScheme.Administrator = PensionAdministrator.Populate(commonPensionFund.AdministratorContact);
            }
            // Runs last because the worker groups are built from the fund, which was already
            // copied into the scheme.
            PopulateWorkerGroups(commonPensionFund, commonPensionGroups, pensionScheme, audit, auditCompany);
            return pensionScheme;
        }

        /// <summary>
        /// Worker groups are rebuilt from scratch on every call. Name-based rules decide which
        /// common groups become worker groups.
        /// </summary>
        private static void PopulateWorkerGroups(CommonPensionFund commonPensionFund, List<CommonPensionGroup> commonPensionGroups, PensionScheme pensionScheme, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            // The list must exist before the helpers below call Add and Any on it.
            pensionScheme.WorkerGroups = new List<WorkerGroup>();
            if (commonPensionFund.RequiresWorkerGroups)
            {
                if (commonPensionFund.CompanyBasedWorkerGroups)
                {
                    PopulateCompanyBasedWorkerGroups(commonPensionFund, commonPensionGroups, pensionScheme, audit, auditCompany);
                }
                else
                {
                    PopulateFundBasedWorkerGroups(commonPensionFund, commonPensionGroups, pensionScheme, audit, auditCompany);
                }
            }
            // A teachers' pension always gets an extra "Default Group", even when fund groups were
            // already added. For example, two matching fund groups give three worker groups.
            if (commonPensionFund.IsATeachersPension)
            {
                pensionScheme.WorkerGroups.Add(WorkerGroup.Populate(commonPensionFund, "Default Group", audit, auditCompany));
            }
            // A fund that is not a teachers' pension and gained no groups still gets exactly one
            // "Default Group". This happens when RequiresWorkerGroups is false or no common groups
            // match.
            if (!pensionScheme.WorkerGroups.Any() && !commonPensionFund.IsATeachersPension)
            {
                CreateADefaultWorkerGroup(commonPensionFund, pensionScheme, audit, auditCompany);
            }
        }

        private static void CreateADefaultWorkerGroup(CommonPensionFund commonPensionFund, PensionScheme pensionScheme, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            pensionScheme.WorkerGroups.Add(WorkerGroup.Populate(commonPensionFund, "Default Group", audit, auditCompany));
        }

        /// <summary>
        /// Company-based funds take every common group not flagged ExcludeFromCompanyBasedFunds,
        /// regardless of which fund the group belongs to.
        /// </summary>
        private static void PopulateCompanyBasedWorkerGroups(CommonPensionFund commonPensionFund, List<CommonPensionGroup> commonPensionGroups, PensionScheme pensionScheme, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            if (commonPensionGroups.Any(pensionGroup => !pensionGroup.ExcludeFromCompanyBasedFunds))
            {
                foreach (var item in commonPensionGroups.Where(pensionGroup => !pensionGroup.ExcludeFromCompanyBasedFunds))
                {
                    // Deduplicates by description, so two common groups described "Staff" produce
                    // one worker group.
                    if (!pensionScheme.WorkerGroups.Any(workerGroup => workerGroup.Name == item.Description))
                    {
                        pensionScheme.WorkerGroups.Add(WorkerGroup.Populate(commonPensionFund, item.Description, audit, auditCompany));
                    }
                }
            }
        }

        /// <summary>
        /// Fund-based funds take only the common groups whose PensionFundId equals this fund's Id.
        /// The same description-based deduplication applies.
        /// </summary>
        private static void PopulateFundBasedWorkerGroups(CommonPensionFund commonPensionFund, List<CommonPensionGroup> commonPensionGroups, PensionScheme pensionScheme, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            if (commonPensionGroups.Any(pensionGroup => pensionGroup.PensionFundId == commonPensionFund.Id))
            {
                foreach (var item in commonPensionGroups.Where(pensionGroup => pensionGroup.PensionFundId == commonPensionFund.Id))
                {
                    if (!pensionScheme.WorkerGroups.Any(workerGroup => workerGroup.Name == item.Description))
                    {
                        pensionScheme.WorkerGroups.Add(WorkerGroup.Populate(commonPensionFund, item.Description, audit, auditCompany));
                    }
                }
            }
        }
    }
}
