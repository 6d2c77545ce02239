/*
 * Turns one source pay grade into a payload posted under its pay spine. Populate links the grade
 * to its spine through Parent, and maps the source's lower and upper point ids to the ids of the
 * matching spinal points. URL and PostAPIEndPoint then read the spine's id and its parent's id, so
 * Parent and its own Parent must be set before the endpoint is read.
 */
namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Payload for one pay grade on a pay spine, built from a source grade and posted to the
    /// service; only the POST endpoint is usable.
    /// </summary>
    public class PaySpineGrade : BaseModel, IRestable
    {
        [JsonProperty("name", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Name
        {
            get;
            set;
        }


        /// <summary>
        /// On writing, a null id is left out of the JSON; with DisallowNull, reading JSON that
        /// holds an explicit null for it throws.
        /// </summary>
        [JsonProperty("lowerPointUniqueId", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? LowerPointUniqueId
        {
            get;
            set;
        }


        [JsonProperty("upperPointUniqueId", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? UpperPointUniqueId
        {
            get;
            set;
        }


        [JsonProperty("upperPointUseMax", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? UpperPointUseMax
        {
            get;
            set;
        }


        /// <summary>
        /// The date is written through DateFormatConverter, and a null date is left out of the
        /// JSON.
        /// </summary>
        [JsonProperty("effectiveDate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(Converters.DateFormatConverter))]
        public DateTime? EffectiveDate
        {
            get;
            set;
        }

        /// <summary>
        /// Populate never sets this, so it keeps its default value; being non-nullable, it is
        /// always written despite the ignore-null setting.
        /// </summary>
        [JsonProperty("uniqueId", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid UniqueId
        {
            get;
            set;
        }

        [JsonIgnore]
        public string URL
        {
            get
            {
                // The employer is the spine's parent.
                return
                    string.Format
                        (
                            "employers/{0}/payspines/{1}/",
                            this.Parent.Parent.Id,
                            this.Parent.Id
                        );
            }
        }

        [JsonIgnore]
        public string PostAPIEndPoint
        {
            get
            {
                // For example, with employer id 12 and spine id 7, this gives
                // "employers/12/payspines/7/paygrades".
                return this.URL + "paygrades";
            }
        }

        /// <summary>
        /// Obsolete with error set makes direct references fail to compile, but a call through the
        /// interface still reaches the getter and throws.
        /// </summary>
        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string PutAPIEndPoint
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAllAPIEndPoint
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAPIEndPoint
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string DeleteAPIEndPoint
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public static PaySpineGrade Populate(CommonPaySpineGrade commonPaySpineGrade, PaySpine parent, List<SpinalPoint> spinalPoints)
        {
            // Parent is set at construction so the endpoint properties can resolve the spine and
            // employer ids.
            PaySpineGrade PaySpineGrade = new PaySpineGrade { Parent = parent, EffectiveDate = commonPaySpineGrade.EffectiveDate };
            // A source point id with no matching spinal point, or a null list, leaves the id null,
            // and the ignore-null setting then drops the field from the JSON.
            PaySpineGrade.LowerPointUniqueId = spinalPoints?.FirstOrDefault(sp => sp.SourceId == commonPaySpineGrade.LowerPointId)?.Id;
            PaySpineGrade.Name = commonPaySpineGrade.Name;
            // If several spinal points share a SourceId, FirstOrDefault takes the first in list
            // order.
            PaySpineGrade.UpperPointUniqueId = spinalPoints?.FirstOrDefault(sp => sp.SourceId == commonPaySpineGrade.UpperPointId)?.Id;
            // Copied as given; no check is made here against UpperPointUniqueId being set too.
            PaySpineGrade.UpperPointUseMax = commonPaySpineGrade.UpperPointUseMax;

            return PaySpineGrade;
        }
    }
}
