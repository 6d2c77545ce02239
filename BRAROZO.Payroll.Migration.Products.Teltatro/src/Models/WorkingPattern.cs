/*
 * Models one employer's weekly working pattern as exchanged with the payroll REST API. Json.NET
 * serializes its nullable per-day hours, bank-holiday settings and id, while the endpoint
 * properties build paths under the parent employer's id. The Works* flags reduce each day's hours
 * to worked or not worked, and the named-pattern checks, SetTitleFromDays, Equals and GetHashCode
 * all build on those flags. Populate turns a common pattern's seven booleans into 7.5-hour days
 * and then derives the title, so the days must be set before the title is built.
 */
using JetBrains.Annotations;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    ///     <see href="https://developer.teltatro.co.uk/api-docs/resources/working_pattern"/>
    /// </summary>
    public class WorkingPattern : BaseModel, IEquatable<WorkingPattern>, IRestable, ICanReturnId
    {
        /// <summary>
        /// Required.Always makes Json.NET fail on read or write when title is absent or null, while
        /// an empty string still passes validation; Populate fills it from the days.
        /// </summary>
        [JetBrains.Annotations.NotNull]
        [JsonProperty("title", Required = Required.Always)]
        [Required(AllowEmptyStrings = true)]
        [StringLength(100)]
        public string Title { get; set; }

        /// <summary>
        /// DisallowNull rejects an explicit JSON null on read, and NullValueHandling.Ignore leaves
        /// the property out on write when it is null; the same pair of settings applies to every
        /// day below.
        /// </summary>
        [CanBeNull]
        [JsonProperty("mon", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Mon { get; set; }

        [CanBeNull]
        [JsonProperty("tue", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Tue { get; set; }

        [CanBeNull]
        [JsonProperty("wed", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Wed { get; set; }

        [CanBeNull]
        [JsonProperty("thu", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Thu { get; set; }

        [CanBeNull]
        [JsonProperty("fri", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Fri { get; set; }

        [CanBeNull]
        [JsonProperty("sat", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Sat { get; set; }

        [CanBeNull]
        [JsonProperty("sun", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Sun { get; set; }

        [CanBeNull]
        [JsonProperty("bankHolidays", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public BankHolidayCollection? BankHolidays { get; set; }

        [CanBeNull]
        [JsonProperty("proRataRule", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public ProRataRule? ProRataRule { get; set; }

        [CanBeNull]
        [JsonProperty("bankHolidayDates", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<DateTime> BankHolidayDates { get; set; }

        [CanBeNull]
        [JsonProperty("isDefault", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsDefault { get; set; }

        /// <summary>
        /// Null until assigned; the PUT, GET and DELETE paths insert it directly, and a null id
        /// becomes an empty string, giving a path ending in workingpatterns/.
        /// </summary>
        [CanBeNull]
        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        //REST

        [JsonIgnore]
        public string URL
            => string.Format("employers/{0}/", (object)Parent.Id);

        /// <summary>
        /// Targets the collection path with no id, e.g. parent id 42 gives
        /// employers/42/workingpatterns.
        /// </summary>
        [JsonIgnore]
        public string PostAPIEndPoint
            => URL + "workingpatterns";

        [JsonIgnore]
        public string PutAPIEndPoint
            => URL + string.Format("workingpatterns/{0}", Id);

        [JsonIgnore]
        public string GetAPIEndPoint
            => URL + string.Format("workingpatterns/{0}", Id);

        [JsonIgnore]
        public string GetAllAPIEndPoint
            => throw new NotImplementedException();

        [JsonIgnore]
        public string DeleteAPIEndPoint
            => URL + "workingpatterns/" + Id;

        //Helpers

        private readonly decimal _defaultHours = 7.5M;

        /// <summary>
        /// A null or non-positive Mon counts as not worked, because null &gt; 0 is false for a
        /// nullable decimal. Setting true stores 7.5 hours and false stores 0, so a day with 4
        /// hours reads as true but becomes 7.5 if the flag is reassigned; the other six days follow
        /// the same rule.
        /// </summary>
        [JsonIgnore]
        public bool WorksMon
        {
            get => Mon > 0 ? true : false;
            set { this.Mon = value ? _defaultHours : 0.0M; } 
        }

        [JsonIgnore]
        public bool WorksTue
        {
            get => Tue > 0 ? true : false;
            set { this.Tue = value ? _defaultHours : 0.0M; }
        }

        [JsonIgnore]
        public bool WorksWed
        {
            get => Wed > 0 ? true : false;
            set { this.Wed = value ? _defaultHours : 0.0M; }
        }

        [JsonIgnore]
        public bool WorksThu
        {
            get => Thu > 0 ? true : false;
            set { this.Thu = value ? _defaultHours : 0.0M; }
        }

        [JsonIgnore]
        public bool WorksFri
        {
            get => Fri > 0 ? true : false;
            set { this.Fri = value ? _defaultHours : 0.0M; }
        }

        [JsonIgnore]
        public bool WorksSat
        {
            get => Sat > 0 ? true : false;
            set { this.Sat = value ? _defaultHours : 0.0M; }
        }

        [JsonIgnore]
        public bool WorksSun
        {
            get => Sun > 0 ? true : false;
            set { this.Sun = value ? _defaultHours : 0.0M; }
        }

        /// <summary>
        /// True only for exactly Monday to Friday. The four named checks here are mutually
        /// exclusive, so their order in SetTitleFromDays does not change its outcome.
        /// </summary>
        [JsonIgnore]
        public bool IsStandardWorkingWeek
            => WorksMon && WorksTue && WorksWed && WorksThu && WorksFri && !WorksSat && !WorksSun;

        [JsonIgnore]
        public bool IsWorkingEveryDay
            => WorksMon && WorksTue && WorksWed && WorksThu && WorksFri && WorksSat && WorksSun;

        [JsonIgnore]
        public bool IsWorkingWeekEndsOnly
            => !WorksMon && !WorksTue && !WorksWed && !WorksThu && !WorksFri && WorksSat && WorksSun;

        [JsonIgnore]
        public bool IsNoDays
            => !WorksMon && !WorksTue && !WorksWed && !WorksThu && !WorksFri && !WorksSat && !WorksSun;

        /// <summary>
        /// Starting every day at zero rather than null makes a fresh pattern mean no days worked,
        /// and each day is written into the serialized body instead of being omitted.
        /// </summary>
        public WorkingPattern()
        {
            Mon = 0.0m;
            Tue = 0.0m;
            Wed = 0.0m;
            Thu = 0.0m;
            Fri = 0.0m;
            Sat = 0.0m;
            Sun = 0.0m;
        }

        public void SetTitleFromDays()
        {

            if (IsStandardWorkingWeek) { Title = "Standard Working Week"; return; }

            if (IsWorkingEveryDay) { Title = "Every Day"; return; }

            if (IsWorkingWeekEndsOnly) { Title = "Weekends"; return; }

            if (IsNoDays) { Title = "No Days"; return; }
            
            //otherwise do the thing
            var sb = new StringBuilder();

            // Any other mix lists the worked days Monday first, each followed by a space; the
            // final Trim drops the trailing space, so Mon, Wed and Fri give "Mon Wed Fri".
            if (WorksMon) { sb.Append("Mon "); }
            if (WorksTue) { sb.Append("Tue "); }
            if (WorksWed) { sb.Append("Wed "); }
            if (WorksThu) { sb.Append("Thu "); }
            if (WorksFri) { sb.Append("Fri "); }
            if (WorksSat) { sb.Append("Sat "); }
            if (WorksSun) { sb.Append("Sun "); }

            Title = sb.ToString().Trim();
        }

        /// <summary>
        /// Compares only whether each day is worked, not hours, title, id or bank-holiday data, so
        /// patterns with 7.5 and 4 hours on the same days are equal; a null other gives false.
        /// </summary>
        public bool Equals(WorkingPattern other)
        {
            return other != null
                && this.WorksMon == other.WorksMon
                && this.WorksTue == other.WorksTue
                && this.WorksWed == other.WorksWed
                && this.WorksThu == other.WorksThu
                && this.WorksFri == other.WorksFri
                && this.WorksSat == other.WorksSat
                && this.WorksSun == other.WorksSun;
        }

        public override int GetHashCode()
        {
            // Folds in the same seven flags that Equals compares, so equal patterns hash alike;
            // unchecked lets the multiply-and-add wrap on overflow instead of throwing in a
            // checked build.
            unchecked
            {
                int hash = 227574009;
                hash = (hash * -1521134295) + this.WorksMon.GetHashCode();
                hash = (hash * -1521134295) + this.WorksTue.GetHashCode();
                hash = (hash * -1521134295) + this.WorksWed.GetHashCode();
                hash = (hash * -1521134295) + this.WorksThu.GetHashCode();
                hash = (hash * -1521134295) + this.WorksFri.GetHashCode();
                hash = (hash * -1521134295) + this.WorksSat.GetHashCode();
                hash = (hash * -1521134295) + this.WorksSun.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// A null commonEmployeeWorkingPattern throws NullReferenceException when its days are
        /// read. Each true day becomes 7.5 hours and each false day 0, and the title is derived
        /// only after all seven days are set.
        /// </summary>
        public static WorkingPattern Populate(CommonEmployeeWorkingPattern commonEmployeeWorkingPattern, Employer parent = null)
        {
            var rVal = new WorkingPattern()
            {
                Parent = parent,
                WorksMon = commonEmployeeWorkingPattern.Monday,
                WorksTue = commonEmployeeWorkingPattern.Tuesday,
                WorksWed = commonEmployeeWorkingPattern.Wednesday,
                WorksThu = commonEmployeeWorkingPattern.Thursday,
                WorksFri = commonEmployeeWorkingPattern.Friday,
                WorksSat = commonEmployeeWorkingPattern.Saturday,
                WorksSun = commonEmployeeWorkingPattern.Sunday
            };

            rVal.SetTitleFromDays();
            return rVal;
        }
    }
}
