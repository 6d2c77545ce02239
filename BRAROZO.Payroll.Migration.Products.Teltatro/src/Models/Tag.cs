/*
 * Represents an employer-level tag for the API: it is built from a common tag, compared by code,
 * and addressed by code under its employer's URL. Populate shortens over-long names to fit the
 * 50-character title and records each shortening in the audit. Get, put and delete endpoints all
 * end in the tag code, while post and get-all use the collection path.
 */
using System;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public partial class Tag : BaseModel, IRestable, IEquatable<Tag>
    {
        /// <summary>
        /// These length limits are checked only when data-annotation validation runs. Populate
        /// truncates Title but passes Code through unchanged.
        /// </summary>
        [JsonProperty("code", Required = Required.Always)]
        [Required]
        [StringLength(20, MinimumLength = 1)]
        public string Code { get; set; }

        [JsonProperty("title", Required = Required.Always)]
        [Required(AllowEmptyStrings = true)]
        [StringLength(50)]
        public string Title { get; set; }

        [JsonProperty("color", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(6)]
        public string? Color { get; set; }
        [JsonIgnore]
        public string URL => $"employers/{Parent.Id}/";
        [JsonIgnore]
        public string PostAPIEndPoint => $"{URL}tags";
        [JsonIgnore]
        public string PutAPIEndPoint => $"{URL}tags/{Code}";
        [JsonIgnore]
        public string GetAPIEndPoint => $"{URL}tags/{Code}";
        [JsonIgnore]
        public string GetAllAPIEndPoint => $"{URL}tags";
        [JsonIgnore]
        public string DeleteAPIEndPoint => $"{URL}tags/{Code}";
        /// <summary>
        /// Code matches ignoring case, a null Title on this side matches any title, and Color is
        /// not compared.
        /// </summary>
        public bool Equals(Tag? tag)
        {
            return tag is not null &&
                string.Equals(Code, tag.Code, StringComparison.OrdinalIgnoreCase) &&
                (Title is null || Title == tag.Title);
        }
        public static Tag Populate(CommonTag commonTag, Employer parent, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            // Same limit as the StringLength(50) on Title. For example, a 62-character name
            // becomes its first 50 characters, and one Information audit entry names both
            // versions. commonTag.Name must not be null, because its Length is read.
            var tagTitleMaxLength = 50;
            Tag tag = new Tag
            {
                Parent = parent,
                Code = commonTag.Code,
                Title = commonTag.Name.Length > tagTitleMaxLength ? commonTag.Name.Substring(0, tagTitleMaxLength) : commonTag.Name,
            };

            if (commonTag.Name.Length > tagTitleMaxLength)
            {
                audit.Add(auditCompany, $"Tag [{commonTag.Name}] has been shortened to [{tag.Title}].", APIAuditLevel.Information, HelpCentreCategory.Tag);
            }
            return tag;
        }
    }
}
