/*
 * Models an employee loan that is sent to the API as JSON by a POST under its employer and
 * employee. Populate copies the figures from a CommonEmployeeLoan and attaches the owning Employee
 * as Parent. URL then builds the route from that parent chain, and PostAPIEndPoint adds the loans
 * segment. The other endpoints are marked obsolete and throw, so creating a loan is the only
 * operation the model supports.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Net.Http;
using System.Net.Http.Headers;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using System.ComponentModel.DataAnnotations;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// Parent is not declared here, so it comes from BaseModel. URL expects it to be an employee
    /// whose own Parent is the employer.
    /// </summary>
    internal class Loan : BaseModel, IRestable, ICanReturnId
    {
        [JsonProperty("issueDate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? IssueDate { get; set; }

        /// <summary>
        /// StringLength only takes effect when DataAnnotations validation is run. The JSON
        /// serializer does not truncate or reject longer values.
        /// </summary>
        [StringLength(100)]
        [JsonProperty("reference", Required =Required.Default, NullValueHandling =NullValueHandling.Ignore)]
        public string Reference { get; set; }

        [JsonProperty("payCode", Required =Required.Default, NullValueHandling =NullValueHandling.Ignore)]
        public string PayCode { get; set; }

        [JsonProperty("loanAmount", Required = Required.DisallowNull,NullValueHandling =NullValueHandling.Ignore)]
        public decimal? LoanAmount { get; set; }

        [JsonProperty("periodAmount", Required = Required.DisallowNull,NullValueHandling =NullValueHandling.Ignore)]
        public decimal? PeriodAmount { get; set; }

        [JsonProperty("amountRepaid", Required = Required.DisallowNull,NullValueHandling =NullValueHandling.Ignore)]
        public decimal? AmountRepaid { get; set; }

        [JsonProperty("previouslyPaid", Required = Required.DisallowNull,NullValueHandling =NullValueHandling.Ignore)]
        public decimal? PreviouslyPaid { get; set; }

        [JsonProperty("balance", Required = Required.DisallowNull,NullValueHandling =NullValueHandling.Ignore)]
        public decimal? Balance { get; set; }

        [JsonProperty("isSettled", Required = Required.DisallowNull,NullValueHandling =NullValueHandling.Ignore)]
        public bool? IsSettled { get; set; }

        [JsonProperty("isPaused", Required = Required.DisallowNull,NullValueHandling =NullValueHandling.Ignore)]
        public bool? IsPaused { get; set; }

        /// <summary>
        /// Id is nullable, so a loan built by Populate has no id and the key is left out of the
        /// POST body.
        /// </summary>
        [JsonProperty("id", Required = Required.DisallowNull,NullValueHandling =NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        [JsonIgnore]
        public string URL => "employers/" + Parent.Parent.Id + "/employees/" + Parent.Id + "/";

        [JsonIgnore]
        public string PostAPIEndPoint => URL + "loans";

        [JsonIgnore]
        [Obsolete("This property is not implemented",true)]
        public string PutAPIEndPoint => throw new NotImplementedException();

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAPIEndPoint => throw new NotImplementedException();

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string GetAllAPIEndPoint => throw new NotImplementedException();

        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
        public string DeleteAPIEndPoint => throw new NotImplementedException();


        #region Population methods

        /// <summary>
        /// Use this method to get an employee loan model based on the given commmon employee loan model populated off of the BRAROZO Payroll database
        /// </summary>
        /// <param name="commoneEmployeeLoan"></param>
        /// <returns></returns>
        public static Loan Populate(CommonEmployeeLoan commoneEmployeeLoan, Employee parent)
        {
            // AmountRepaid, Balance, IsSettled, IsPaused and Id are not set here. They stay null,
            // so serialization leaves them out. The source Code field becomes PayCode.
            return new Loan()
            {
                Parent = parent,
                IssueDate = commoneEmployeeLoan.IssueDate,
                PayCode = commoneEmployeeLoan.Code,
                LoanAmount = commoneEmployeeLoan.LoanAmount,
                PeriodAmount = commoneEmployeeLoan.PeriodAmount,
                PreviouslyPaid = commoneEmployeeLoan.PreviouslyPaid,
                Reference = commoneEmployeeLoan.Reference
            };
        }
        #endregion
    }
}
