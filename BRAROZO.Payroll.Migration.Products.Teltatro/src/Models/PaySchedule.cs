/*
 * Builds the pay schedule for one migrated payroll and holds it in the JSON shape that is posted
 * to an employer-scoped endpoint. Populate reads a CommonPayroll and fills in the frequency, tax
 * year, name and ordinal. It then takes the earliest unfinalised period and passes it to
 * PopulateFirstPeriodWorkDates for the first work dates. Next it sets the first payment date, and
 * only after that calls DefineCustomPeriodLengths, which reads that payment date. Warnings about
 * guessed dates go to the supplied audit under the given company. Equals compares two schedules
 * using only the properties this instance has set.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using CommonPeriod = BRAROZO.Payroll.Migration.CommonAPI.PayrollShared.CommonPeriod;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// Parent, inherited from BaseModel, has to be assigned before the endpoint properties are
    /// read, because URL is built from Parent.Id.
    /// </summary>
    public class PaySchedule : BaseModel, IRestable, IEquatable<PaySchedule>
    {
        [JsonProperty("name", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(100)]
        public string Name { get; set; }

        /// <summary>
        /// DisallowNull allows the property to be missing from incoming JSON but rejects an
        /// explicit null. NullValueHandling.Ignore leaves it out of outgoing JSON while it is
        /// unset. The same pairing repeats on the properties below.
        /// </summary>
        [JsonProperty("ordinal", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? Ordinal { get; set; }

        [JsonProperty("taxYear", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public TaxYear? TaxYear { get; set; }

        [JsonProperty("payPeriod", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public PayPeriods? PayPeriod { get; set; }

        [JsonProperty("firstPeriodEndDate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? FirstPeriodEndDate { get; set; }

        [JsonProperty("firstPaymentDate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? FirstPaymentDate { get; set; }

        [JsonProperty("paymentDateType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public Enums.PaymentDateType? PaymentDateType { get; set; }

        /// <summary>
        /// Only DefineCustomPeriodLengths fills this, and only for Custom schedules, adding one
        /// entry for each interval still left in the year.
        /// </summary>
        [JsonProperty("periodLengths", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<int> PeriodLengths { get; set; }

        [JsonProperty("hasOpenPayRunPeriod", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? HasOpenPayRunPeriod { get; set; }

        [JsonProperty("lastPeriodEndDate", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? LastPeriodEndDate { get; set; }

        [JsonProperty("lastPeriodNumber", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int? LastPeriodNumber { get; set; }

        [JsonProperty("employeeCount", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? EmployeeCount { get; set; }

        [JsonProperty("isRequired", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsRequired { get; set; }

        [JsonProperty("isConfigured", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsConfigured { get; set; }

        [JsonProperty("isYearCompleted", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsYearCompleted { get; set; }

        [JsonProperty("yearEndTasks", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<string> YearEndTasks { get; set; }

        [JsonProperty("payRuns", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<Item> PayRuns { get; set; }

        [JsonProperty("currentPayRun", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Item CurrentPayRun { get; set; }

        [JsonProperty("nextPayRun", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public PayRun NextPayRun { get; set; }

        /// <summary>
        /// This property is not nullable, so it is always serialized; on schedules that are not
        /// Monthly it keeps the enum's default value.
        /// </summary>
        [JsonProperty("periodEndDateType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public Enums.PaymentDateType PeriodEndDateType { get; set; }

        /// <summary>
        /// Not sent to the API; holds the start date chosen by PopulateFirstPeriodWorkDates.
        /// </summary>
        [JsonIgnore]
        public DateTime? FirstPeriodStartDate { get; set; }

        #region Non-serialized properties

        [JsonIgnore]
        public string URL => string.Format("employers/{0}", Parent.Id);

        /// <summary>
        /// Enum values are interpolated by name; an unset value becomes an empty segment, e.g.
        /// TaxYear null, Monthly, ordinal 1 gives employers/{id}/schedules//Monthly/1.
        /// </summary>
        [JsonIgnore]
        public string PostAPIEndPoint => $"{URL}/schedules/{TaxYear}/{PayPeriod}/{Ordinal}";
        /// <summary>
        /// These members are marked Obsolete with the error flag set, so any code that references
        /// them fails to compile.
        /// </summary>
        [JsonIgnore, Obsolete("This property is not implemented", true)]
        public string PutAPIEndPoint => throw new NotImplementedException();

        [JsonIgnore, Obsolete("This property is not implemented", true)]
        public string GetAPIEndPoint => throw new NotImplementedException();
        [JsonIgnore, Obsolete("This property is not implemented", true)]
        public string GetAllAPIEndPoint => $"{URL}/schedules/{TaxYear}";

        [JsonIgnore, Obsolete("This property is not implemented", true)]

        public string DeleteAPIEndPoint => throw new NotImplementedException();
        #endregion

        /// <summary>
        /// Matching is one-sided. Name is always compared, but every other property that is null on
        /// this instance matches anything on other, and only the set ones must be equal. So a
        /// sparse schedule can equal a fuller one while the reverse call returns false.
        /// PaymentDateType is compared only when this schedule is Monthly, the one case in which
        /// Populate sets it. Collections and pay-run objects are compared with their own Equals,
        /// not element by element.
        /// </summary>
        public bool Equals(PaySchedule other)
        {
            return other is not null &&
                   Name == other.Name &&
                   (!Ordinal.HasValue || EqualityComparer<int?>.Default.Equals(Ordinal, other.Ordinal)) &&
                   (!TaxYear.HasValue || EqualityComparer<TaxYear?>.Default.Equals(TaxYear, other.TaxYear)) &&
                   (!PayPeriod.HasValue || EqualityComparer<PayPeriods?>.Default.Equals(PayPeriod, other.PayPeriod)) &&
                   (!FirstPeriodEndDate.HasValue || EqualityComparer<DateTime?>.Default.Equals(FirstPeriodEndDate, other.FirstPeriodEndDate)) &&
                   (!FirstPaymentDate.HasValue || EqualityComparer<DateTime?>.Default.Equals(FirstPaymentDate, other.FirstPaymentDate)) &&
                   (!PaymentDateType.HasValue || PayPeriod != PayPeriods.Monthly || EqualityComparer<Enums.PaymentDateType?>.Default.Equals(PaymentDateType, other.PaymentDateType)) &&
                   (PeriodLengths is null || EqualityComparer<ICollection<int>>.Default.Equals(PeriodLengths, other.PeriodLengths)) &&
                   (!HasOpenPayRunPeriod.HasValue || EqualityComparer<bool?>.Default.Equals(HasOpenPayRunPeriod, other.HasOpenPayRunPeriod)) &&
                   (!LastPeriodEndDate.HasValue || EqualityComparer<DateTime?>.Default.Equals(LastPeriodEndDate, other.LastPeriodEndDate)) &&
                   (!LastPeriodNumber.HasValue || EqualityComparer<int?>.Default.Equals(LastPeriodNumber, other.LastPeriodNumber)) &&
                   (!EmployeeCount.HasValue || EqualityComparer<int?>.Default.Equals(EmployeeCount, other.EmployeeCount)) &&
                   (!IsRequired.HasValue || EqualityComparer<bool?>.Default.Equals(IsRequired, other.IsRequired)) &&
                   (!IsConfigured.HasValue || EqualityComparer<bool?>.Default.Equals(IsConfigured, other.IsConfigured)) &&
                   (!IsYearCompleted.HasValue || EqualityComparer<bool?>.Default.Equals(IsYearCompleted, other.IsYearCompleted)) &&
                   (YearEndTasks is null || EqualityComparer<ICollection<string>>.Default.Equals(YearEndTasks, other.YearEndTasks)) &&
                   (PayRuns is null || EqualityComparer<ICollection<Item>>.Default.Equals(PayRuns, other.PayRuns)) &&
                   (CurrentPayRun is null || EqualityComparer<Item>.Default.Equals(CurrentPayRun, other.CurrentPayRun)) &&
                   (NextPayRun is null || EqualityComparer<PayRun>.Default.Equals(NextPayRun, other.NextPayRun));
        }

        #region Populate Methods
        /// <summary>
        /// commonPayroll is cast to CommonPeriod for the frequency and payment-date type, and to
        /// CommonData for the description and name.
        /// </summary>
        public static PaySchedule Populate(BRAROZO.Payroll.Migration.CommonAPI.Payroll.CommonPayroll commonPayroll, Employer parent, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            var paySchedule = new PaySchedule
            {
                Parent = parent,
                PayPeriod = ((CommonPeriod)commonPayroll).Frequency.ToPayPeriod(),
                TaxYear = commonPayroll.Year.ToTaxYear(),
                Name = ((CommonData)commonPayroll).Description
            };

            // The ordinal is the occurrence of this frequency, which separates schedules of the
            // same frequency and year in PostAPIEndPoint.
            paySchedule.Ordinal = commonPayroll.OccurenceOfFrequency;
            // The description set above is only a fallback; a non-blank Name replaces it.
            if (!string.IsNullOrWhiteSpace(((CommonData)commonPayroll).Name))
            {
                paySchedule.Name = ((CommonData)commonPayroll).Name;
            }

            // Periods are sorted by tax start date and the first one not finalised is taken. If
            // every period is finalised or the list is empty, firstPeriod is null and the default
            // dates apply.
            var firstPeriod = commonPayroll.PayrollPeriods
                .OrderBy(payrollPeriod => payrollPeriod.TaxDates.From).FirstOrDefault(payrollPeriod => payrollPeriod.Finalised == false);

            // Sets FirstPeriodStartDate and FirstPeriodEndDate from this period, or leaves the
            // defaults when it is null.
            PopulateFirstPeriodWorkDates(commonPayroll, paySchedule, firstPeriod, audit, auditCompany);

            // Uses the period's pay date unless there is no period or that date is
            // DateTime.MinValue. The fallback is the same EndDateOfFirstPeriod value that
            // FirstPeriodEndDate defaults to.
            paySchedule.FirstPaymentDate = firstPeriod != null && firstPeriod.PayDate.IsNotMinValue() ? firstPeriod.PayDate : paySchedule.PayPeriod.EndDateOfFirstPeriod(commonPayroll.Year);


            //Custom
            DefineCustomPeriodLengths(commonPayroll, paySchedule, audit, auditCompany);

            // The payment-date and period-end types are set only for Monthly schedules, which
            // matches the Monthly condition in Equals.
            if (paySchedule.PayPeriod == PayPeriods.Monthly)
            {
                paySchedule.PaymentDateType = ((CommonPeriod)commonPayroll).PaymentDateType.ToPaymentDateType();//map paydayonthelast in to PaymentDateType
                paySchedule.PeriodEndDateType = paySchedule.WorkPeriodIsEntireMonth() ? Enums.PaymentDateType.LastDay : Enums.PaymentDateType.SameDate;
            }

            return paySchedule;
        }

        /// <summary>
        /// Starts from defaults of 6 April in the payroll's year, the start of the UK tax year, and
        /// EndDateOfFirstPeriod. It then overrides them from the period's work dates if those are
        /// populated, otherwise from its tax dates with an audit warning. A null period, or one
        /// with neither set of dates populated, keeps the defaults without any warning.
        /// </summary>
        private static void PopulateFirstPeriodWorkDates(BRAROZO.Payroll.Migration.CommonAPI.Payroll.CommonPayroll commonPayroll, PaySchedule paySchedule, CommonPayrollPeriod? commonPayrollPeriod, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            paySchedule.FirstPeriodStartDate = new DateTime(commonPayroll.Year, 4, 6);
            paySchedule.FirstPeriodEndDate = paySchedule.PayPeriod.EndDateOfFirstPeriod(commonPayroll.Year);

            if (commonPayrollPeriod?.PeriodDates != null && commonPayrollPeriod.PeriodDates.Populated == true)
            {
                paySchedule.FirstPeriodStartDate = commonPayrollPeriod.PeriodDates.From;
                paySchedule.FirstPeriodEndDate = commonPayrollPeriod.PeriodDates.To;
            }
            else if (commonPayrollPeriod?.TaxDates != null && commonPayrollPeriod.TaxDates.Populated == true)
            {
                //use the tax dates for Period dates as we should already have matched each period with a Work Period,
                //for anything that doesn't match we will have a start date of 06/04 which after null values, is the only one we can default to
                paySchedule.FirstPeriodStartDate = commonPayrollPeriod.TaxDates.From;
                paySchedule.FirstPeriodEndDate = commonPayrollPeriod.TaxDates.To;
                // The message passes through ReplaceProductNames and is recorded at Warning level
                // under the PaySchedule help category.
                audit.Add(auditCompany, ("Pay schedule " + paySchedule.Name + " missing Work Period start and end dates, has been migrated to [NextGenName] using HMRC Tax periods. Please check and amend if necessary.").ReplaceProductNames(),
                    APIAuditLevel.Warning, HelpCentreCategory.PaySchedule);
            }
        }

        /// <summary>
        /// Does nothing unless the schedule is Custom. Otherwise it picks an interval and a count
        /// of intervals per year from the frequency code, then adds one entry for each interval
        /// still left after the first payment date. It reads FirstPaymentDate.Value, which Populate
        /// assigns just before calling it.
        /// </summary>
        private static void DefineCustomPeriodLengths(BRAROZO.Payroll.Migration.CommonAPI.Payroll.CommonPayroll commonPayroll, PaySchedule paySchedule, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            if (paySchedule.PayPeriod != PayPeriods.Custom)
            {
                return;
            }

            // dayInterval is counted in weeks, because the divisor below multiplies it by 7. Each
            // pair covers 52 weeks in total: 13x4, 26x2, 52x1 and 1x52.
            int dayInterval = 0;
            int intervalLength = 0;

            switch (((CommonPeriod)commonPayroll).Frequency)
            {
                case "Q": //Quarterly, sets ruleset so it calculates quarterly dates
                    dayInterval = 13;
                    intervalLength = 4;
                    break;
                case "B": //Bi-annual, sets ruleset so it calculates half-yearly dates
                    dayInterval = 26;
                    intervalLength = 2;
                    break;
                case "A": //Annual, sets ruleset so it calculates annual dates
                    dayInterval = 52;
                    intervalLength = 1;
                    break;
                // Any frequency code other than Q, B or A falls through to this weekly case.
                default: //Weekly, sets ruleset so it calculates weekly dates
                    dayInterval = 1;
                    intervalLength = 52;
                    break;
            }

            //figure out how many days in between the start of the year and the first pay date
            int initialInterval = (paySchedule.FirstPaymentDate!.Value - new DateTime(commonPayroll.Year, 4, 6)).Days / (7 * dayInterval) + 1;//weeks in between starting the 6th April and the payment date? we use 7 because that's the amount to a week, and we multiply by the interval to correctly figure out the weeks between payments
            // Worked example: a Quarterly schedule for 2023 with its first payment on 1 Sep 2023
            // is 148 days after 6 Apr. 148 / 91 = 1 in integer division, plus 1 gives
            // initialInterval 2, so the loop adds 13 three times. If initialInterval is greater
            // than intervalLength, the list stays empty.
            paySchedule.PeriodLengths = new List<int>();
            for(int i = initialInterval; i <= intervalLength; i++) paySchedule.PeriodLengths.Add(dayInterval);

            // This warning is recorded for every Custom schedule, whatever lengths were produced.
            audit.Add(auditCompany, ("Pay schedule " + paySchedule.Name + " in [NextGenName] may have incorrect start and end dates. Please check and amend.").ReplaceProductNames(),
                APIAuditLevel.Warning, HelpCentreCategory.PaySchedule);
        }
        #endregion
    }
}
