/*
 * Holds subcontractor verification details as a JSON record, with a Populate factory that copies
 * them from the common employee details and an Equals overload that compares two records. Populate
 * sets only the manual flag, number, converted tax status and verification date. The match flag,
 * request and response stay null and are left out of the JSON.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;
using System;
namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models {
    public class CisVerificationDetails {
        [JsonProperty("manuallyEntered", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? ManuallyEntered { get; set; }

        [JsonProperty("matchInsteadOfVerify", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? MatchInsteadOfVerify { get; set; }

        [JsonProperty("number", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Number { get; set; }

        [JsonProperty("date", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? Date { get; set; }

        [JsonProperty("taxStatus", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public CISTaxStatus? TaxStatus { get; set; }

        [JsonProperty("verificationRequest", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? VerificationRequest { get; set; }

        [JsonProperty("verificationResponse", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public CisSubContractor VerificationResponse { get; set; }

        /// <summary>
        /// Compares only ManuallyEntered, Number and TaxStatus, so two records that differ only in
        /// date or verification fields count as equal, and a null argument gives false; as an
        /// overload, it does not replace object.Equals.
        /// </summary>
        public bool Equals(CisVerificationDetails other)
        {
            if(other != null)
            {
                return ManuallyEntered == other.ManuallyEntered &&
                       Number == other.Number &&
                       TaxStatus == other.TaxStatus;
            }
            return false;
        }

        /// <summary>
        /// The argument is dereferenced without a check, so it must not be null.
        /// </summary>
        public static CisVerificationDetails Populate(CommonEmployeeCISDetails commonEmployeeCISDetails)
        {
            return new CisVerificationDetails
            {
                ManuallyEntered = commonEmployeeCISDetails.ManuallyEntered,
                Number = commonEmployeeCISDetails.Number,
                TaxStatus = commonEmployeeCISDetails.TaxStatus.ToCISTaxStatus(),
                Date = commonEmployeeCISDetails.VerifiedDate
            };
        }
    }
}
