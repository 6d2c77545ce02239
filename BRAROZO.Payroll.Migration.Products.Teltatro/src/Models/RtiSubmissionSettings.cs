/*
 * Holds the RTI sender, credential, flag and contact settings serialized as JSON, with every field
 * optional. Populate fills only the sender type, credentials and contact from the common logon,
 * contact and sender values, using empty strings when an input is null. Equals treats any field
 * left null on the calling instance as matching anything, so a partly filled object can be
 * compared against a fully filled one.
 */
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// ICanReturnId is satisfied by the nullable Id below.
    /// </summary>
    public class RtiSubmissionSettings : BaseModel, IEquatable<RtiSubmissionSettings>, ICanReturnId
    {
        /// <summary>
        /// Populate never sets Id, so it stays null and is omitted when writing.
        /// </summary>
        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        [JsonProperty("senderType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public RtiSenderType? SenderType { get; set; }

        /// <summary>
        /// SenderId and Password come from the logon username and password in Populate.
        /// </summary>
        [JsonProperty("senderId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), StringLength(30)]
        public string SenderId { get; set; }

        [JsonProperty("password", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), StringLength(200)]
        public string Password { get; set; }

        /// <summary>
        /// These flags are nullable so an unset value is omitted from the JSON and ignored by
        /// Equals.
        /// </summary>
        [JsonProperty("excludeNilPaid", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? ExcludeNilPaid { get; set; }

        [JsonProperty("includeHashCrossRef", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IncludeHashCrossRef { get; set; }

        [JsonProperty("autoSubmitFps", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? AutoSubmitFps { get; set; }

        [JsonProperty("testInLive", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? TestInLive { get; set; }

        [JsonProperty("useTestGateway", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? UseTestGateway { get; set; }

        [JsonProperty("overrideTimestampValue", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), StringLength(25)]
        public string OverrideTimestampValue { get; set; }

        [JsonProperty("contact", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public RtiContact Contact { get; set; }

        [JsonProperty("agent", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public RtiAgent Agent { get; set; }

        /// <summary>
        /// One-sided comparison: a null field here passes its check whatever the other object
        /// holds. For example, with SenderId null here and "ABC" on settings, the SenderId clause
        /// is true, but with the two objects swapped it is false, so a.Equals(b) and b.Equals(a)
        /// can differ.
        /// </summary>
        public bool Equals(RtiSubmissionSettings settings)
        {
            return settings != null &&
                   (!SenderType.HasValue || EqualityComparer<RtiSenderType?>.Default.Equals(SenderType, settings.SenderType)) &&
                   (SenderId == null || SenderId == settings.SenderId) &&
                   (Password == null || Password == settings.Password) &&
                   (!ExcludeNilPaid.HasValue || EqualityComparer<bool?>.Default.Equals(ExcludeNilPaid, settings.ExcludeNilPaid)) &&
                   (!IncludeHashCrossRef.HasValue || EqualityComparer<bool?>.Default.Equals(IncludeHashCrossRef, settings.IncludeHashCrossRef)) &&
                   (!AutoSubmitFps.HasValue || EqualityComparer<bool?>.Default.Equals(AutoSubmitFps, settings.AutoSubmitFps)) &&
                   (!TestInLive.HasValue || EqualityComparer<bool?>.Default.Equals(TestInLive, settings.TestInLive)) &&
                   (!UseTestGateway.HasValue || EqualityComparer<bool?>.Default.Equals(UseTestGateway, settings.UseTestGateway)) &&
                   (OverrideTimestampValue == null || OverrideTimestampValue == settings.OverrideTimestampValue) &&
                   (Contact == null || EqualityComparer<RtiContact>.Default.Equals(Contact, settings.Contact)) &&
                   (Agent == null || EqualityComparer<RtiAgent>.Default.Equals(Agent, settings.Agent));
        }

        /// <summary>
        /// A null irosLogon gives empty SenderId and Password, and a null irosContact still
        /// produces a Contact with four empty strings, so Contact is never null. A null irosSender
        /// leaves SenderType null. Agent, Id and all flags stay null.
        /// </summary>
        public static RtiSubmissionSettings Populate(CommonLogon irosLogon, CommonContact irosContact, string irosSender) =>
            new RtiSubmissionSettings
            {
                SenderType = irosSender?.ToRtiSenderType(),
                Password = irosLogon == null ? string.Empty : irosLogon.Password,
                SenderId = irosLogon == null ? string.Empty : irosLogon.Username,
                Contact = new RtiContact
                {
                    FirstName = irosContact == null ? string.Empty : irosContact.Forename,
                    LastName = irosContact == null ? string.Empty : irosContact.Surname,
                    Email = irosContact == null ? string.Empty : irosContact.Email,
                    Telephone = irosContact == null ? string.Empty : irosContact.Telephone,
                },
            };
    }
}
