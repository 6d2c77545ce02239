/*
 * Holds the list of working-pattern items for one employer, used when fetching them all from the
 * API. Parent is dynamic, so Parent.Id is resolved at run time and any object with an Id member
 * fits.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    ///     <see href="https://developer.teltatro.co.uk/api-docs/resources/working_pattern"/>
    /// </summary>
    public class WorkingPatterns : List<Item>, IRestable
    {
        //REST

        [JsonIgnore]
        public dynamic Parent { get; set; }

        [JsonIgnore]
        public string URL
            => "employers/" + Parent.Id + "/";

        [JsonIgnore]
        public string PostAPIEndPoint
            => throw new NotImplementedException();

        [JsonIgnore]
        public string PutAPIEndPoint
            => throw new NotImplementedException();

        [JsonIgnore]
        public string GetAPIEndPoint
            => throw new NotImplementedException();

        /// <summary>
        /// Concatenates the employer path, e.g. Parent.Id 42 gives employers/42/workingpatterns.
        /// </summary>
        [JsonIgnore]
        public string GetAllAPIEndPoint
            => URL + "workingpatterns";

        [JsonIgnore]
        public string DeleteAPIEndPoint
            => throw new NotImplementedException();
    }
}
