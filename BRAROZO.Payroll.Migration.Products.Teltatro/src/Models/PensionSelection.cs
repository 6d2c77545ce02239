/*
 * Models a pension selection that links a pension scheme and one of its worker groups by their
 * ids. The JSON settings let each property be absent but not explicitly null. Equals compares the
 * two ids.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class PensionSelection : BaseModel, IEquatable<PensionSelection>, ICanReturnId
    {
        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        [JsonProperty("pensionSchemeId", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? PensionSchemeId { get; set; }

        [JsonProperty("pensionScheme", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public PensionScheme PensionScheme { get; set; }

        [JsonProperty("workerGroupId", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? WorkerGroupId { get; set; }

        /// <summary>
        /// A null id on this side matches any value, so a selection with neither id set equals
        /// every non-null selection. Id and the embedded PensionScheme object are not compared, and
        /// a null argument returns false.
        /// </summary>
        public bool Equals(PensionSelection selection)
        {
            if (selection != null)
            {
                return (PensionSchemeId == null || EqualityComparer<Guid?>.Default.Equals(PensionSchemeId, selection.PensionSchemeId))
                    && (WorkerGroupId == null || EqualityComparer<Guid?>.Default.Equals(WorkerGroupId, selection.WorkerGroupId));
            }
            return false;
        }
    }
}
