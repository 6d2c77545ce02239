/*
 * Holds an employee note for a REST API and is serialised with Newtonsoft.Json. Populate copies
 * the text and date from a common note and sets Parent to the employee. That parent chain later
 * builds the POST address, so Parent must be set before PostAPIEndPoint is read.
 */
using System;
using System.Collections.Generic;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using Newtonsoft.Json;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class Note : BaseModel, IRestable, ICanReturnId
    {
        /// <summary>
        /// DisallowNull together with NullValueHandling.Ignore means a null is dropped when
        /// writing, while an explicit JSON null makes reading throw. DocumentCount, Employee and Id
        /// use the same pair.
        /// </summary>
        [JsonProperty("noteDate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime NoteDate { get; set; }

        [JsonProperty("noteText", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string NoteText { get; set; }

        [JsonProperty("createdBy", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string CreatedBy { get; set; }

        [JsonProperty("updatedBy", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string UpdatedBy { get; set; }

        [JsonProperty("type", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public NoteType Type { get; set; }

        [JsonProperty("documentCount", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? DocumentCount { get; set; }

        [JsonProperty("documents", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<Item> Documents { get; set; }

        [JsonProperty("employee", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Item Employee { get; set; }

        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        [JsonIgnore]
        public string URL { get { return "employers/" + Parent.Parent.Id + "/employees/" + Parent.Id + "/"; } }

        [JsonIgnore]
        public string PostAPIEndPoint { get { return URL + "notes"; } }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string PutAPIEndPoint { get { throw new NotImplementedException(); } }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAPIEndPoint { get { throw new NotImplementedException(); } }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAllAPIEndPoint { get { throw new NotImplementedException(); } }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string DeleteAPIEndPoint { get { throw new NotImplementedException(); } }

        public static Note Populate(CommonEmployeeNote commonEmployeeNote, Employee parent)
        {
            // Only Parent, NoteText and NoteDate are copied. The rest stay unset, and the nullable
            // or reference ones among them are left out of the JSON.
            return new Note
            {
                Parent = parent,
                NoteText = commonEmployeeNote.NoteText,
                NoteDate = commonEmployeeNote.NoteDate
            };
        }

    }
}
