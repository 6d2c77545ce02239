/*
 * Turns a CommonEmployee into the personal details model sent as JSON, filling in defaults where
 * the source is unusable and logging an audit warning for each value it changes. Populate builds
 * the object, handing address, partner, marital status and gender conversion to other helpers,
 * then checks the raw employee again to decide which warnings to add. Equals compares most fields
 * one by one. The Json attributes set which keys must appear when reading and drop null values
 * when writing.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class PersonalDetails : IEquatable<PersonalDetails>
    {
        /// <summary>
        /// DisallowNull with Ignore means the key may be missing from incoming JSON but an explicit
        /// null is rejected, and a null Address is left out when writing.
        /// </summary>
        [JsonProperty("address", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Address Address { get; set; }

        /// <summary>
        /// Required.Always makes deserialization fail if the key is absent or null; the value is
        /// read and written through TolerantEnumConverter.
        /// </summary>
        [JsonProperty("maritalStatus", Required = Required.Always), Required(AllowEmptyStrings = true)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public Enums.MaritalStatus MaritalStatus { get; set; }

        /// <summary>
        /// StringLength only takes effect when DataAnnotations validation is run on the object; it
        /// does not shorten the value.
        /// </summary>
        [JsonProperty("title", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), StringLength(30)]
        public string Title { get; set; }

        [JsonProperty("firstName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), StringLength(30)]
        public string FirstName { get; set; }

        [JsonProperty("middleName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), StringLength(30)]
        public string MiddleName { get; set; }

        [JsonProperty("lastName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), StringLength(30)]
        public string LastName { get; set; }

        [JsonProperty("previousSurName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), StringLength(35)]
        public string PreviousSurName { get; set; }

        [JsonProperty("email", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), StringLength(100)]
        public string Email { get; set; }

        /// <summary>
        /// A non-nullable bool is never null, so Ignore never drops it and the key is always
        /// written.
        /// </summary>
        [JsonProperty("emailPayslip", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool EmailPayslip { get; set; }

        [JsonProperty("passwordProtectPayslip", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool PasswordProtectPayslip { get; set; }

        /// <summary>
        /// Populate copies this straight from the employee, with no length limit applied.
        /// </summary>
        [JsonProperty("pdfPassword", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string PdfPassword { get; set; }

        [JsonProperty("emailStatement", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool EmailStatement { get; set; }

        [JsonProperty("photoUrl", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), StringLength(250)]
        public string PhotoUrl { get; set; }

        [JsonProperty("telephone", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), StringLength(30)]
        public string Telephone { get; set; }

        [JsonProperty("mobile", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), StringLength(30)]
        public string Mobile { get; set; }

        /// <summary>
        /// Required.Always means the key must be present; Populate replaces DateTime.MinValue with
        /// a fixed default so a real-looking date is always sent.
        /// </summary>
        [JsonProperty("dateOfBirth", Required = Required.Always), Required(AllowEmptyStrings = true)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime DateOfBirth { get; set; }

        /// <summary>
        /// Populate never sets this, so it stays null and is left out of the JSON unless set
        /// elsewhere.
        /// </summary>
        [JsonProperty("statePensionAge", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? StatePensionAge { get; set; }

        [JsonProperty("gender", Required = Required.Always), Required(AllowEmptyStrings = true)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public Gender Gender { get; set; }

        [JsonProperty("niNumber", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), StringLength(15)]
        public string NiNumber { get; set; }

        [JsonProperty("passportNumber", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore), StringLength(25)]
        public string PassportNumber { get; set; }

        [JsonProperty("partnerDetails", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public PartnerDetails PartnerDetails { get; set; }

        /// <summary>
        /// Field-by-field equality; PhotoUrl and StatePensionAge are not compared, so two objects
        /// that differ only there count as equal.
        /// </summary>
        public bool Equals(PersonalDetails other)
        {
            // Address and PartnerDetails go through the default comparer, so two nulls are equal
            // and otherwise their own Equals decides.
            return other != null &&
                    EqualityComparer<Address>.Default.Equals(Address, other.Address) &&
                    MaritalStatus == other.MaritalStatus &&
                    Title == other.Title &&
                    FirstName == other.FirstName &&
                    MiddleName == other.MiddleName &&
                    LastName == other.LastName &&
                    PreviousSurName == other.PreviousSurName &&
                    Email == other.Email &&
                    EmailPayslip == other.EmailPayslip &&
                    PasswordProtectPayslip == other.PasswordProtectPayslip &&
                    PdfPassword == other.PdfPassword &&
                    EmailStatement == other.EmailStatement &&
                    Telephone == other.Telephone &&
                    Mobile == other.Mobile &&
                    DateOfBirth.Equals(other.DateOfBirth) &&
                    Gender == other.Gender &&
                    NiNumber == other.NiNumber &&
                    PassportNumber == other.PassportNumber &&
                    EqualityComparer<PartnerDetails>.Default.Equals(PartnerDetails, other.PartnerDetails);
        }

        /// <summary>
        /// Builds the model from the employee and writes a Warning audit entry against auditCompany
        /// for each value it had to change; commonEmployee must not be null.
        /// </summary>
        public static PersonalDetails Populate(CommonEmployee commonEmployee, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            // The fallback used both as the stored birth date and in the warning text, so the two
            // always match.
            DateTime defaultBirthDate = new DateTime(1980, 01, 01);

            // Blank or whitespace emails become null so they are omitted from the JSON. Passport
            // numbers over 25 characters keep their first 25, so a 30-character value loses its
            // last 5, while a null one stays null because the null-safe comparison is false and
            // Substring is skipped. EmailStatement, PhotoUrl and StatePensionAge are not set here.
            PersonalDetails personalDetails = new PersonalDetails
            {
                Address = Address.Populate(commonEmployee.Address),
                MaritalStatus = commonEmployee.MaritalStatus.ToMaritalStatus(),
                Title = commonEmployee.Title,
                FirstName = commonEmployee.Forename,
                MiddleName = commonEmployee.Middlenames,
                LastName = commonEmployee.Surname,
                PreviousSurName = commonEmployee.PreviousSurname,
                Email = string.IsNullOrWhiteSpace(commonEmployee.Email) ? null : commonEmployee.Email,
                Telephone = commonEmployee.Telephone,
                Mobile = commonEmployee.Mobile,
                DateOfBirth = commonEmployee.BirthDate == DateTime.MinValue ? defaultBirthDate : commonEmployee.BirthDate,
                Gender = commonEmployee.IsMale.ToGender(),
                NiNumber = commonEmployee.NINo,
                PassportNumber = commonEmployee.PassportNo?.Length <= 25 ? commonEmployee.PassportNo : commonEmployee.PassportNo?.Substring(0, 25),
                PartnerDetails = PartnerDetails.Populate(commonEmployee.Partner),
                EmailPayslip = commonEmployee.EmailPayslip,
                PasswordProtectPayslip = commonEmployee.PasswordProtectPayslip,
                PdfPassword = commonEmployee.PdfPassword,
            };

            // Repeats the length test on the raw value so the warning appears only when truncation
            // happened; a null passport number compares as false and is not reported.
            if (commonEmployee.PassportNo?.Length > 25)
            {
                audit.Add(
                    auditCompany,
                    $"Employee [{commonEmployee.Code}] has a passport number longer than 25 characters, it has been reduced to meet the character limit, please check the passport number is correct for this employee.",
                    APIAuditLevel.Warning,
                    HelpCentreCategory.PersonalDetails
                    );
            }

            // Tests the source BirthDate, not the substituted one, because after substitution the
            // model no longer shows that the date was missing.
            if (commonEmployee.BirthDate == DateTime.MinValue)
            {
                audit.Add(
                    auditCompany,
                    $"Employee [{commonEmployee.Code}] has no date of birth set, this has been changed to the default value of {defaultBirthDate.ToString("dd/MM/yyyy")}.",
                    APIAuditLevel.Warning,
                    HelpCentreCategory.PersonalDetails
                    );
            }
            return personalDetails;
        }
    }
}
