/*
 * Maps an auto-enrolment assessment record and its nested action block to and from JSON through
 * Newtonsoft.Json attributes, keeping every value nullable so that keys missing from the input
 * stay null. Equals does a one-sided, field-by-field match of one assessment against another. It
 * hands the nested action to ActionEquals, which compares every action field strictly. The types
 * hold no shared state, and no call order is required.
 */
using Newtonsoft.Json;
using System;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// Every property is nullable or a reference type, so a deserialized instance holds null for
    /// any key the JSON leaves out.
    /// </summary>
    public class AeAssessment : BaseModel, ICanReturnId, IEquatable<AeAssessment>
    {
        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        /// <summary>
        /// In Equals a set date matches only an equal tick count; DateTime equality ignores Kind,
        /// so a UTC and a local value with the same ticks match.
        /// </summary>
        [JsonProperty("assessmentDate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? AssessmentDate { get; set; }

        /// <summary>
        /// TolerantEnumConverter is applied to every enum field here, on reading and on writing.
        /// </summary>
        [JsonProperty("employeeState", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public AeEmployeeState? EmployeeState { get; set; }

        [JsonProperty("age", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? Age { get; set; }

        [JsonProperty("ukWorker", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public AeUKWorker? UkWorker { get; set; }

        [JsonProperty("payPeriod", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public PayPeriods? PayPeriod { get; set; }

        /// <summary>
        /// DisallowNull lets the key be absent from the JSON but rejects an explicit null;
        /// NullValueHandling.Ignore omits unset values when writing.
        /// </summary>
        [JsonProperty("ordinal", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? Ordinal { get; set; }

        /// <summary>
        /// Decimal equality compares numeric value, not scale, so 100.0 here matches 100.00 on the
        /// other assessment.
        /// </summary>
        [JsonProperty("earningsInPeriod", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EarningsInPeriod { get; set; }

        [JsonProperty("qualifyingEarningsInPeriod", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? QualifyingEarningsInPeriod { get; set; }

        [JsonProperty("aeExclusionCode", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public AeExclusionCode? AeExclusionCode { get; set; }

        [JsonProperty("status", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public AeStatus? Status { get; set; }

        /// <summary>
        /// Only null acts as a wildcard here: an empty Reason matches only an empty Reason, and the
        /// comparison is ordinal and case-sensitive.
        /// </summary>
        [JsonProperty("reason", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Reason { get; set; }

        /// <summary>
        /// When this is set but the other assessment's Action is null, ActionEquals returns false
        /// and the whole match fails.
        /// </summary>
        [JsonProperty("action", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public AeAssessmentAction Action { get; set; }

        [JsonProperty("employee", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Item Employee { get; set; }

        /// <summary>
        /// One-sided match: a field left null on this instance is skipped, so it acts as a
        /// wildcard, while any field set here must equal the other's. a.Equals(b) can therefore be
        /// true while b.Equals(a) is false.
        /// </summary>
        public bool Equals(AeAssessment other)
        {
            // Id and Employee are never compared, so two assessments for different records or
            // employees can still match.
            if(other != null && (!AssessmentDate.HasValue || AssessmentDate.Equals(other.AssessmentDate))
                && (!EmployeeState.HasValue || EmployeeState.Equals(other.EmployeeState))
                && (!Age.HasValue || Age.Equals(other.Age))
                && (!UkWorker.HasValue || UkWorker.Equals(other.UkWorker))
                && (!PayPeriod.HasValue || PayPeriod.Equals(other.PayPeriod))
                && (!Ordinal.HasValue || Ordinal.Equals(other.Ordinal))
                && (!EarningsInPeriod.HasValue || EarningsInPeriod.Equals(other.EarningsInPeriod))
                && (!QualifyingEarningsInPeriod.HasValue || QualifyingEarningsInPeriod.Equals(other.QualifyingEarningsInPeriod))
                && (!AeExclusionCode.HasValue || AeExclusionCode.Equals(other.AeExclusionCode))
                && (!Status.HasValue || Status.Equals(other.Status))
                && (Reason == null || Reason == other.Reason)
                && (Action == null || ActionEquals(Action, other.Action))
            )
                return true;
            // This is reached when other is null or any field set here differs; for example, Age
            // 30 here against a null Age there fails, while the reverse call succeeds.
            return false;
        }

        /// <summary>
        /// Called only when a is non-null, so only b needs a null check.
        /// </summary>
        private static bool ActionEquals(AeAssessmentAction a, AeAssessmentAction b)
        {
            // Unlike the outer match, null is no wildcard here: lifted == treats two nulls as
            // equal, but null against false, or null against a Guid, is a mismatch.
            return b != null && a.Action == b.Action && a.EmployeeState == b.EmployeeState
                && a.ActionCompleted == b.ActionCompleted && a.ActionCompletedMessage == b.ActionCompletedMessage
                && a.RequiredLetter == b.RequiredLetter && a.PensionSchemeId == b.PensionSchemeId
                && a.WorkerGroupId == b.WorkerGroupId && a.LetterNotYetSent == b.LetterNotYetSent;
        }
    }

    /// <summary>
    /// Action block carried by an assessment; it has no Equals of its own, which matters for
    /// AeAssessment.Equals.
    /// </summary>
    public class AeAssessmentAction
    {
        [JsonProperty("action", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public AeAction? Action { get; set; }

        [JsonProperty("employeeState", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public AeEmployeeState? EmployeeState { get; set; }

        /// <summary>
        /// Null and false are distinct values for ActionEquals, so an omitted key does not match an
        /// explicit false.
        /// </summary>
        [JsonProperty("actionCompleted", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? ActionCompleted { get; set; }

        /// <summary>
        /// Compared ordinally and case-sensitively, so messages that differ only in letter case do
        /// not match.
        /// </summary>
        [JsonProperty("actionCompletedMessage", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string ActionCompletedMessage { get; set; }

        [JsonProperty("requiredLetter", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public AeStatutoryLetter? RequiredLetter { get; set; }

        /// <summary>
        /// With WorkerGroupId, this is compared by Guid value; a key omitted in the JSON leaves it
        /// null, which matches only another null.
        /// </summary>
        [JsonProperty("pensionSchemeId", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? PensionSchemeId { get; set; }

        [JsonProperty("workerGroupId", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? WorkerGroupId { get; set; }

        [JsonProperty("letterNotYetSent", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? LetterNotYetSent { get; set; }

    }

}
