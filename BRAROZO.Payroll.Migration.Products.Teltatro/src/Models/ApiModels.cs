/*
 * Models of the Teltatro API's bodies, most of them built from their common counterparts by a
 * static Populate and written to JSON under the lower-camel names in their JsonProperty
 * attributes. Most properties set NullValueHandling.Ignore, so a property left unset is dropped
 * from the body instead of being sent as null. Nested types such as Address, PartnerDetails and
 * EntitlementBand are built inside their parents' Populate. Their Equals methods compare field by
 * field. CostCentre and AnalysisCategoryCode are also resources: their endpoints hang off the
 * employer in Parent and are marked JsonIgnore, so they never enter the body.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// Populate returns null for a null common address, so the parent's address property is then
    /// left out of the JSON.
    /// </summary>
    public class Address : IEquatable<Address>
    {
        [JsonProperty("line1", NullValueHandling = NullValueHandling.Ignore)]
        public string Line1 { get; set; }

        [JsonProperty("line2", NullValueHandling = NullValueHandling.Ignore)]
        public string Line2 { get; set; }

        [JsonProperty("line3", NullValueHandling = NullValueHandling.Ignore)]
        public string Line3 { get; set; }

        [JsonProperty("line4", NullValueHandling = NullValueHandling.Ignore)]
        public string Line4 { get; set; }

        [JsonProperty("line5", NullValueHandling = NullValueHandling.Ignore)]
        public string Line5 { get; set; }

        [JsonProperty("postCode", NullValueHandling = NullValueHandling.Ignore)]
        public string PostCode { get; set; }

        /// <summary>
        /// A nullable enum read through TolerantEnumConverter, so a country text or number the enum
        /// does not know reads back as null instead of failing the whole response.
        /// </summary>
        [JsonProperty("country", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public Country? Country { get; set; }

        /// <summary>
        /// Strings compare by value and case; two null lines match, so two addresses with nothing
        /// set are equal.
        /// </summary>
        public bool Equals(Address other) =>
            other != null && Line1 == other.Line1 && Line2 == other.Line2 && Line3 == other.Line3 && Line4 == other.Line4 &&
            Line5 == other.Line5 && PostCode == other.PostCode && Country == other.Country;

        /// <summary>
        /// The five lines copy across one to one; only the postcode changes name (Postcode), and
        /// the country passes through ToCountry.
        /// </summary>
        public static Address Populate(CommonAddress commonAddress) =>
            commonAddress == null ? null : new Address
            {
                Line1 = commonAddress.Line1,
                Line2 = commonAddress.Line2,
                Line3 = commonAddress.Line3,
                Line4 = commonAddress.Line4,
                Line5 = commonAddress.Line5,
                PostCode = commonAddress.Postcode,
                Country = commonAddress.Country.ToCountry()
            };
    }

    /// <summary>
    /// Holds the partner's name and NI number, taken from the common partner's Forename, Initials,
    /// Surname and NINo. Populate gives null when there is no partner, so nothing is sent.
    /// </summary>
    public class PartnerDetails : IEquatable<PartnerDetails>
    {
        [JsonProperty("firstName", NullValueHandling = NullValueHandling.Ignore)]
        public string FirstName { get; set; }

        [JsonProperty("initials", NullValueHandling = NullValueHandling.Ignore)]
        public string Initials { get; set; }

        [JsonProperty("lastName", NullValueHandling = NullValueHandling.Ignore)]
        public string LastName { get; set; }

        [JsonProperty("niNumber", NullValueHandling = NullValueHandling.Ignore)]
        public string NiNumber { get; set; }

        public bool Equals(PartnerDetails other) =>
            other != null && FirstName == other.FirstName && Initials == other.Initials && LastName == other.LastName && NiNumber == other.NiNumber;

        public static PartnerDetails Populate(CommonEmployeePartner partner) =>
            partner == null ? null : new PartnerDetails
            {
                FirstName = partner.Forename,
                Initials = partner.Initials,
                LastName = partner.Surname,
                NiNumber = partner.NINo
            };
    }

    /// <summary>
    /// There is no Populate here, so whatever builds an RtiContact sets the four fields directly.
    /// Equals compares all four by value.
    /// </summary>
    public class RtiContact : IEquatable<RtiContact>
    {
        [JsonProperty("firstName", NullValueHandling = NullValueHandling.Ignore)]
        public string FirstName { get; set; }

        [JsonProperty("lastName", NullValueHandling = NullValueHandling.Ignore)]
        public string LastName { get; set; }

        [JsonProperty("email", NullValueHandling = NullValueHandling.Ignore)]
        public string Email { get; set; }

        [JsonProperty("telephone", NullValueHandling = NullValueHandling.Ignore)]
        public string Telephone { get; set; }

        public bool Equals(RtiContact other) =>
            other != null && FirstName == other.FirstName && LastName == other.LastName && Email == other.Email && Telephone == other.Telephone;
    }

    /// <summary>
    /// This tool sends no RTI agent, right to work or CIS verification response: the properties stay null.
    /// </summary>
    public class RtiAgent
    {
    }

    public class RightToWork
    {
    }

    public class CisSubContractor
    {
    }

    /// <summary>
    /// Unlike Address.Populate, Populate reads contact.Name straight away, so it needs a non-null
    /// contact. A null contact address still gives a null Address, which is then left out.
    /// </summary>
    public class PensionAdministrator : IEquatable<PensionAdministrator>
    {
        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty("email", NullValueHandling = NullValueHandling.Ignore)]
        public string Email { get; set; }

        [JsonProperty("telephone", NullValueHandling = NullValueHandling.Ignore)]
        public string Telephone { get; set; }

        [JsonProperty("address", NullValueHandling = NullValueHandling.Ignore)]
        public Address Address { get; set; }

        /// <summary>
        /// The addresses compare through EqualityComparer&lt;Address&gt;.Default, which calls
        /// Address.Equals and treats two null addresses as equal.
        /// </summary>
        public bool Equals(PensionAdministrator other) =>
            other != null && Name == other.Name && Email == other.Email && Telephone == other.Telephone &&
            EqualityComparer<Address>.Default.Equals(Address, other.Address);

        public static PensionAdministrator Populate(CommonContact contact) =>
            new PensionAdministrator
            {
                Name = contact.Name,
                Email = contact.Email,
                Telephone = contact.Telephone,
                Address = Address.Populate(contact.Address)
            };
    }

    /// <summary>
    /// Holds a subcontractor's CIS details. Populate copies the common fields under the same names,
    /// except that SubcontractorType becomes Type. Verification is built from the same common
    /// object, not from a separate one.
    /// </summary>
    public class CisDetails
    {
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty("utr", NullValueHandling = NullValueHandling.Ignore)]
        public string Utr { get; set; }

        [JsonProperty("tradingName", NullValueHandling = NullValueHandling.Ignore)]
        public string TradingName { get; set; }

        [JsonProperty("companyUtr", NullValueHandling = NullValueHandling.Ignore)]
        public string CompanyUtr { get; set; }

        [JsonProperty("companyNumber", NullValueHandling = NullValueHandling.Ignore)]
        public string CompanyNumber { get; set; }

        [JsonProperty("vatRegistered", NullValueHandling = NullValueHandling.Ignore)]
        public bool? VatRegistered { get; set; }

        [JsonProperty("vatNumber", NullValueHandling = NullValueHandling.Ignore)]
        public string VatNumber { get; set; }

        [JsonProperty("vatRate", NullValueHandling = NullValueHandling.Ignore)]
        public decimal? VatRate { get; set; }

        [JsonProperty("verification", NullValueHandling = NullValueHandling.Ignore)]
        public CisVerificationDetails Verification { get; set; }

        public static CisDetails Populate(CommonEmployeeCISDetails commonEmployeeCISDetails) =>
            new CisDetails
            {
                Type = commonEmployeeCISDetails.SubcontractorType,
                Utr = commonEmployeeCISDetails.Utr,
                TradingName = commonEmployeeCISDetails.TradingName,
                CompanyUtr = commonEmployeeCISDetails.CompanyUtr,
                CompanyNumber = commonEmployeeCISDetails.CompanyNumber,
                VatRegistered = commonEmployeeCISDetails.VatRegistered,
                VatNumber = commonEmployeeCISDetails.VatNumber,
                VatRate = commonEmployeeCISDetails.VatRate,
                Verification = CisVerificationDetails.Populate(commonEmployeeCISDetails)
            };
    }

    /// <summary>
    /// A band from From to To, with the entitlement bands that apply within it. Description comes
    /// from the common band's Name.
    /// </summary>
    public class ServiceBand
    {
        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        /// <summary>
        /// From and To have no NullValueHandling and are value types, so they are always written,
        /// zero included.
        /// </summary>
        [JsonProperty("from")]
        public int From { get; set; }

        [JsonProperty("to")]
        public int To { get; set; }

        /// <summary>
        /// Starts as an empty list, so the body always carries entitlementBands, even when there
        /// are none, and Populate can add to it straight away.
        /// </summary>
        [JsonProperty("entitlementBands")]
        public List<EntitlementBand> EntitlementBands { get; set; } = new List<EntitlementBand>();

        /// <summary>
        /// Each common entitlement band becomes a new EntitlementBand with the same four values,
        /// kept in the common list's order. The common band's EntitlementBands must not be null for
        /// the foreach.
        /// </summary>
        public static ServiceBand Populate(CommonServiceBand commonServiceBand)
        {
            var serviceBand = new ServiceBand
            {
                Description = commonServiceBand.Name,
                From = commonServiceBand.From,
                To = commonServiceBand.To
            };
            foreach (var band in commonServiceBand.EntitlementBands)
                serviceBand.EntitlementBands.Add(new EntitlementBand { PercentOfPay = band.PercentOfPay, Period = band.Period, PaySspInAddition = band.PaySspInAddition, Order = band.Order });
            return serviceBand;
        }
    }

    /// <summary>
    /// All four values are value types with no NullValueHandling, so each is always written. For
    /// example, a false PaySspInAddition is sent as false.
    /// </summary>
    public class EntitlementBand
    {
        [JsonProperty("percentOfPay")]
        public decimal PercentOfPay { get; set; }

        [JsonProperty("period")]
        public int Period { get; set; }

        [JsonProperty("paySspInAddition")]
        public bool PaySspInAddition { get; set; }

        [JsonProperty("order")]
        public int Order { get; set; }
    }

    /// <summary>
    /// One department an employee belongs to.
    /// </summary>
    public class DepartmentMembership : IEquatable<DepartmentMembership>
    {
        /// <summary>
        /// Code and IsPrimary carry no NullValueHandling, so a null code is sent as null and a
        /// false IsPrimary as false.
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("isPrimary")]
        public bool IsPrimary { get; set; }

        public bool Equals(DepartmentMembership other) => other != null && Code == other.Code && IsPrimary == other.IsPrimary;

        /// <summary>
        /// Populate always sets IsPrimary, so each membership built from a common department is
        /// marked as the primary one.
        /// </summary>
        public static DepartmentMembership Populate(CommonDepartment commonDepartment) =>
            new DepartmentMembership { Code = commonDepartment.Code, IsPrimary = true };
    }

    /// <summary>
    /// Unlike AnalysisCategoryCode, the item endpoints are keyed by Code, not Id. For employer id E
    /// and code ABC, the PUT, GET and DELETE endpoints are all employers/E/costcentres/ABC, and
    /// POST and list use employers/E/costcentres.
    /// </summary>
    public class CostCentre : BaseModel, IRestable
    {
        /// <summary>
        /// Id is left out of the body while it is null.
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("accountingCode", NullValueHandling = NullValueHandling.Ignore)]
        public string AccountingCode { get; set; }

        /// <summary>
        /// This reads Parent.Id, so Parent must be set before any endpoint is asked for. The URL
        /// ends in '/' so that each endpoint only appends its own path.
        /// </summary>
        [JsonIgnore]
        public string URL => "employers/" + Parent.Id + "/";

        [JsonIgnore]
        public string PostAPIEndPoint => URL + "costcentres";

        [JsonIgnore]
        public string PutAPIEndPoint => URL + "costcentres/" + Code;

        [JsonIgnore]
        public string GetAPIEndPoint => URL + "costcentres/" + Code;

        [JsonIgnore]
        public string GetAllAPIEndPoint => URL + "costcentres";

        [JsonIgnore]
        public string DeleteAPIEndPoint => URL + "costcentres/" + Code;

        /// <summary>
        /// Title falls back to the common Name only when the common Title is null, not when it is
        /// empty. A null AccountingCode is left out of the body.
        /// </summary>
        public static CostCentre Populate(CommonCostCentre commonCostCentre, Employer parent) =>
            new CostCentre
            {
                Parent = parent,
                Code = commonCostCentre.Code,
                Title = commonCostCentre.Title ?? commonCostCentre.Name,
                AccountingCode = commonCostCentre.AccountingCode
            };
    }

    /// <summary>
    /// A code within one analysis category of an employer. Its item endpoints use Id, so PUT, GET
    /// and DELETE need the id the API returned for it.
    /// </summary>
    public class AnalysisCategoryCode : BaseModel, IRestable
    {
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Not sent in the body: it only builds the path employers/{employer
        /// id}/analysiscategories/{category id}/ that every endpoint starts from.
        /// </summary>
        [JsonIgnore]
        public string AnalysisCategoryId { get; set; }

        /// <summary>
        /// Not sent: the source's own id of the code, kept for the migration.
        /// </summary>
        [JsonIgnore]
        public int? SourceId { get; set; }

        [JsonIgnore]
        public string URL => "employers/" + Parent.Id + "/analysiscategories/" + AnalysisCategoryId + "/";

        [JsonIgnore]
        public string PostAPIEndPoint => URL + "analysiscategorycodes";

        /// <summary>
        /// While Id is null, the path ends at analysiscategorycodes/, because concatenating a null
        /// Guid? adds an empty string.
        /// </summary>
        [JsonIgnore]
        public string PutAPIEndPoint => URL + "analysiscategorycodes/" + Id;

        [JsonIgnore]
        public string GetAPIEndPoint => URL + "analysiscategorycodes/" + Id;

        [JsonIgnore]
        public string GetAllAPIEndPoint => URL + "analysiscategorycodes";

        [JsonIgnore]
        public string DeleteAPIEndPoint => URL + "analysiscategorycodes/" + Id;

        /// <summary>
        /// Title comes from the common code's Name. Id and SourceId are not set here and stay null
        /// until the caller fills them.
        /// </summary>
        public static AnalysisCategoryCode Populate(CommonAnalysisCode commonAnalysisCode, Employer parent, string analysisCategoryId) =>
            new AnalysisCategoryCode
            {
                Parent = parent,
                AnalysisCategoryId = analysisCategoryId,
                Code = commonAnalysisCode.Code,
                Title = commonAnalysisCode.Name
            };
    }
}
