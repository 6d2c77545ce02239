/*
 * Turns common P11 period records into request payloads and gives the collection its POST
 * endpoint. P11HistoryRequests.Populate keeps only the periods with nonzero niable pay, maps each
 * one through P11HistoryRequest.Populate, and stores the owning employee as Parent. URL then reads
 * the Id of Parent and the Id of Parent's own Parent at runtime to build the path. Of the
 * endpoints, only the POST one returns a value; reading any other throws NotImplementedException.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    public class P11HistoryRequest
    {
        [JsonProperty("taxYear", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]

        public TaxYear TaxYear { get; set; }

        [JsonProperty("payPeriod", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]

        public PayPeriods PayPeriod { get; set; }

        [JsonProperty("periodNumber", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int PeriodNumber { get; set; }

        [JsonProperty("niablePay", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal NiablePay { get; set; }

        [JsonProperty("payDate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime PayDate { get; set; }

        /// <summary>
        /// Copies the employee's niable pay for the period, the pay date and the period number as
        /// they are, and converts the tax year and pay frequency into this API's enums through
        /// extension methods.
        /// </summary>
        public static P11HistoryRequest Populate(CommonP11History commonP11History)
        {
            return new P11HistoryRequest
            {
                NiablePay = commonP11History.EmployeeNiableThisPeriod,
                PayDate = commonP11History.PayDate,
                TaxYear = commonP11History.TaxYear.ToTaxYear(),
                PeriodNumber = commonP11History.PeriodNumber,
                PayPeriod = commonP11History.PayFrequency.ToPayPeriod(),
            };
        }
    }

    public class P11HistoryRequests : List<P11HistoryRequest>, IRestable
    {
        [JsonIgnore]
        public object Parent { get; set; }

        [JsonIgnore]
        public string URL => $"employers/{((dynamic)Parent).Parent.Id}/employees/{((dynamic)Parent).Id}/";

        [JsonIgnore]
        public string PostAPIEndPoint => URL + "p11history";

        /// <summary>
        /// Any read of this or the following endpoint properties throws, so this collection can
        /// only be posted.
        /// </summary>
        [JsonIgnore]
        public string PutAPIEndPoint => throw new NotImplementedException();

        [JsonIgnore]
        public string GetAllAPIEndPoint => throw new NotImplementedException();

        [JsonIgnore]
        public string GetAPIEndPoint => throw new NotImplementedException();

        [JsonIgnore]
        public string DeleteAPIEndPoint => throw new NotImplementedException();

        public static P11HistoryRequests Populate(Employee parent, List<CommonP11History> p11Histories)
        {
            var p11HistoryRequests = new P11HistoryRequests
            {
                Parent = parent
            };

            // Only periods whose niable pay is exactly zero are dropped, and the input order is
            // kept. For example, records with 0, 150.00 and -20.00 give two requests, so negative
            // amounts are kept.
            p11Histories.Where(p => p.EmployeeNiableThisPeriod != 0).ToList().ForEach(x =>
            {
                p11HistoryRequests.Add(P11HistoryRequest.Populate(x));
            });

            return p11HistoryRequests;
        }
    }
}
