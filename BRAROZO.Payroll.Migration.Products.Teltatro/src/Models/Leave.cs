/*
 * Builds payroll leave records from migrated statutory and non-statutory absence data, and shapes
 * each one as a JSON body for a REST endpoint under an employee. Each Populate overload copies and
 * converts the source fields. The statutory overload then runs a fixed series of checks that can
 * rewrite To, BabyDate or TertiaryBabyDate on the new object and write audit entries. Private
 * computed properties derive the leave length in days and a week cap for each type, and one of
 * those checks uses them to trim overlong leave. Calculated members are marked JsonIgnore, so only
 * the data fields are serialized.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Newtonsoft.Json;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// Leave record created for one employee. Parent must be the employee, and the employee's own
    /// Parent supplies the employer id that URL uses.
    /// </summary>
    public class Leave : BaseModel, IRestable, ICanReturnId
    {
        /// <summary>
        /// Every property uses NullValueHandling.Ignore, so a null value is left out of the JSON
        /// body instead of being written as null.
        /// </summary>
        [JsonProperty("providerId", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public ExternalDataProviderId? ProviderId { get; set; }

        [JsonProperty("externalId", NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(100)]
        public string ExternalId { get; set; }

        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public LeaveType? Type { get; set; }

        [JsonProperty("pay", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public LeavePayType? Pay { get; set; }

        /// <summary>
        /// Non-nullable, so it is always serialized and holds the enum's default value when not
        /// set; the non-statutory Populate never sets it.
        /// </summary>
        [JsonProperty("payFrequency", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public StatPayFrequency PayFrequency { get; set; }

        [JsonProperty("paymentTier", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public NeonatalCarePaymentTier? PaymentTier { get; set; }

        /// <summary>
        /// Required.DisallowNull lets the key be absent when reading JSON but makes an explicit
        /// null fail deserialization. A non-nullable bool has no null to reject, so it is always
        /// written.
        /// </summary>
        [JsonProperty("payRunExistsWithStatPay", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool PayRunExistsWithStatPay { get; set; }

        /// <summary>
        /// Both Populate overloads set this to the start of a day. The audit messages and
        /// OverlapsPreviousDates call From.Value, so they need it set.
        /// </summary>
        [JsonProperty("from", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? From { get; set; }

        /// <summary>
        /// End of the leave. When statutory leave exceeds its week cap, AddWarningForInavlidLength
        /// rewrites this to 23:59:59 on the last allowed day.
        /// </summary>
        [JsonProperty("to", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? To { get; set; }

        /// <summary>
        /// StringLength only declares a limit for DataAnnotations validation; serialization neither
        /// truncates nor rejects longer text.
        /// </summary>
        [JsonProperty("notes", NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(300)]
        public string Notes { get; set; }

        [JsonProperty("averageWeeklyEarnings", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AverageWeeklyEarnings { get; set; }

        [JsonProperty("automaticAWECalculation", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? AutomaticAWECalculation { get; set; }

        /// <summary>
        /// Holds the due date, the matching date or the child's death date, depending on leave type
        /// (see GetBabyDateFromLeave). For any type except neonatal care it falls back to From when
        /// empty.
        /// </summary>
        [JsonProperty("babyDate", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? BabyDate { get; set; }

        /// <summary>
        /// Birth date for birth-related types, or the expected placement date (else the matching
        /// date) for adoption types.
        /// </summary>
        [JsonProperty("secondaryBabyDate", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? SecondaryBabyDate { get; set; }

        /// <summary>
        /// Placement date for adoption types, which can be pulled back to From, or the neonatal
        /// care date for neonatal care.
        /// </summary>
        [JsonProperty("tertiaryBabyDate", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? TertiaryBabyDate { get; set; }

        [JsonProperty("overridePaymentDescription", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? OverridePaymentDescription { get; set; }

        [JsonProperty("overridenPaymentDescription", NullValueHandling = NullValueHandling.Ignore)]
        [StringLength(150)]
        public string OverridenPaymentDescription { get; set; }

        [JsonProperty("workingDays", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? WorkingDays { get; set; }

        [JsonProperty("totalDays", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? TotalDays { get; set; }

        [JsonProperty("useAssumedPensionablePay", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? UseAssumedPensionablePay { get; set; }

        [JsonProperty("assumedPensionablePay", NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AssumedPensionablePay { get; set; }

        [JsonProperty("offsetPay", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? OffsetPay { get; set; }

        [JsonProperty("sspPayFromDayOne", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? SspPayFromDayOne { get; set; }

        [JsonProperty("linkedPiw", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public LinkedPiw LinkedPiw { get; set; }

        [JsonProperty("kitSplitDays", NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<DateTime> KitSplitDays { get; set; }

        [JsonProperty("openingPay", NullValueHandling = NullValueHandling.Ignore)]
        public decimal? OpeningPay { get; set; }

        /// <summary>
        /// The statutory Populate sets this true whenever OpeningBalance is non-zero, negative
        /// balances included.
        /// </summary>
        [JsonProperty("useOpeningPay", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool UseOpeningPay { get; set; }

        [JsonProperty("documentCount", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? DocumentCount { get; set; }

        [JsonProperty("documents", NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<Item> Documents { get; set; }

        [JsonProperty("employee", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Item Employee { get; set; }

        [JsonProperty("id", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }



        #region calculated properties

        /// <summary>
        /// Inclusive day count: the whole days between From and To, plus one. For example, From at
        /// 00:00 on the 1st and To at 23:59:59 on the 14th gives 13 + 1 = 14. Null when either end
        /// is missing.
        /// </summary>
        [JsonIgnore]
        private int? NumberOfDays
        {
            get
            {
                if (!From.HasValue || !To.HasValue) return null;
                return ((To.Value - From.Value).Days) + 1;
            }
        }


        /// <summary>
        /// True when the inclusive day count is an exact multiple of seven: 14 days gives true and
        /// 15 gives false.
        /// </summary>
        [JsonIgnore]
        private bool? FullWeeks
        {
            get
            {
                if (!From.HasValue || !To.HasValue) return null;
                return NumberOfDays.Value % 7 == 0;
            }
        }

        /// <summary>
        /// Whole weeks by integer division, so 20 days gives 2. LengthOfStatutoryLeaveValid uses it
        /// only to detect missing dates.
        /// </summary>
        [JsonIgnore]
        private int? NumberOfFullWeeks
        {
            get
            {
                if (!From.HasValue || !To.HasValue) return null;
                return NumberOfDays / 7;
            }
        }

        /// <summary>
        /// Three-state result. It is null when there is no type, when a date is missing, or when
        /// the type is not one of the listed statutory ones. Otherwise it tells whether the day
        /// count fits within MaxWeeksOfStatutoryLeave * 7. Only an explicit false triggers the
        /// To-date trim.
        /// </summary>
        [JsonIgnore]
        private bool? LengthOfStatutoryLeaveValid
        {
            get
            {
                if (!Type.HasValue) return null;
                if (!NumberOfFullWeeks.HasValue) return null;
                if (Type == LeaveType.Maternity ||
                    Type == LeaveType.SharedParental ||
                    Type == LeaveType.Adoption ||
                    Type == LeaveType.SharedParentalAdoption ||
                    Type == LeaveType.Paternity ||
                    Type == LeaveType.PaternityAdoption ||
                    Type == LeaveType.Bereavement ||
                    Type == LeaveType.NeonatalCare)
                {
                    return (NumberOfDays <= MaxWeeksOfStatutoryLeave * 7);
                }
                return null;
            }
        }

        /// <summary>
        /// Week cap for each statutory type; any other type, or no type, falls back to 39. For
        /// example, Paternity is capped at 2 weeks, which is 14 days in the length check.
        /// </summary>
        [JsonIgnore]
        private decimal MaxWeeksOfStatutoryLeave
        {
            get
            {
                if (Type.HasValue)
                {
                    switch (Type)
                    {
                        case LeaveType.Maternity:
                        case LeaveType.Adoption:
                            return 39;
                        case LeaveType.Paternity:
                        case LeaveType.Bereavement:
                        case LeaveType.PaternityAdoption:
                            return 2m;
                        case LeaveType.SharedParental:
                        case LeaveType.SharedParentalAdoption:
                            return 37;
                        case LeaveType.NeonatalCare:
                            return 12;
                    }
                }
                return 39;
            }
        }

        /// <summary>
        /// Relative path built from the employer id (Parent.Parent.Id) and the employee id
        /// (Parent.Id), ending with a slash. Reading it while Parent is null throws a
        /// NullReferenceException.
        /// </summary>
        [JsonIgnore]
        public string URL => "employers/" + Parent.Parent.Id + "/employees/" + Parent.Id + "/";

        /// <summary>
        /// POST is the only endpoint this model provides; leave is created under the employee path,
        /// for example employers/E/employees/P/leave.
        /// </summary>
        [JsonIgnore]
        public string PostAPIEndPoint => URL + "leave";

        /// <summary>
        /// Obsolete with error set to true makes any reference to this member a compile error. If
        /// the getter is reached another way, such as through reflection, it throws
        /// NotImplementedException; the three members below behave the same.
        /// </summary>
        [JsonIgnore]
        [Obsolete("This property is not implemented", true)]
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

        /// <summary>
        /// Rank number for each leave type, from 1 for Maternity up to 10 for Unauthorised. No
        /// type, or any type not listed, gives 11.
        /// </summary>
        [JsonIgnore]
        public int Priority
        {
            get
            {
                if (Type.HasValue)
                {
                    switch (Type.Value)
                    {
                        case LeaveType.Maternity:
                            return 1;

                        case LeaveType.Paternity:
                        case LeaveType.PaternityAdoption:
                            return 2;

                        case LeaveType.SharedParental:
                        case LeaveType.SharedParentalAdoption:
                            return 3;

                        case LeaveType.Adoption:
                            return 4;

                        case LeaveType.Bereavement:
                            return 6;

                        case LeaveType.NeonatalCare:
                            return 7;

                        case LeaveType.Sick:
                            return 8;

                        case LeaveType.Holiday:
                            return 9;

                        case LeaveType.Unauthorised:
                            return 10;
                    }
                }
                return 11;
            }
        }
        #endregion calculated properties

        #region static methods

        /// <summary>
        /// Maps one statutory leave to a Leave with statutory pay and manual average-earnings
        /// calculation, and derives the three baby dates by leave type. It then runs the warning
        /// checks, which can change the new object before it is returned.
        /// </summary>
        public static Leave Populate(CommonEmployeeStatutoryLeave commonStatutoryLeave, Employee employee, BRAROZO.Payroll.Migration.CommonAPI.Audit.IAPIAuditUpgrade audit, BRAROZO.Payroll.Migration.CommonAPI.Audit.IAPIAuditCompany auditCompany)
        {
            // PaymentTier is set only for neonatal care, converting SncpPaymentTier with FirstTier
            // passed as the fallback. Other types leave it null, so it is omitted from the JSON.
            var leave = new Leave
            {
                Parent = employee,

                Pay = LeavePayType.StatutoryPay,
                Type = commonStatutoryLeave.StatutoryLeaveType.ToLeaveType(),
                AverageWeeklyEarnings = commonStatutoryLeave.AverageEarnings,
                AutomaticAWECalculation = false,
                Notes = commonStatutoryLeave.Notes,
                From = commonStatutoryLeave.LeaveDates.From.NullIfMinDate().ToStartOfDay(),
                To = commonStatutoryLeave.LeaveDates.To.NullIfMinDate().ToEndOfDay(),
                BabyDate = GetBabyDateFromLeave(commonStatutoryLeave),
                SecondaryBabyDate = GetSecondaryBabyDateFromLeave(commonStatutoryLeave),
                TertiaryBabyDate = GetTertiaryBabyDateFromLeave(commonStatutoryLeave),

                PaymentTier = commonStatutoryLeave.StatutoryLeaveType == StatutoryLeaveType.NeonatalCare
                ? commonStatutoryLeave.SncpPaymentTier.ConvertIntToEnum<NeonatalCarePaymentTier>(NeonatalCarePaymentTier.FirstTier)
                : (NeonatalCarePaymentTier?)null,
                PayFrequency = commonStatutoryLeave.PayFrequency.ToStatPayFrequency(),
                OpeningPay = commonStatutoryLeave.OpeningBalance,
                UseOpeningPay = commonStatutoryLeave.OpeningBalance != 0,
                OffsetPay = commonStatutoryLeave.OffsetPay
            };

            // Must run before the return below. The checks can rewrite To, BabyDate and
            // TertiaryBabyDate, and the too-early neonatal warning is written even when null is
            // returned.
            RaiseWarningsForLeave(commonStatutoryLeave, employee, audit, auditCompany, leave);

            // Neonatal care flagged as too early produces no record; the caller receives null and
            // has to handle it.
            return commonStatutoryLeave.NeonatalCareLeaveIsTooEarly ? null : leave;
        }

        /// <summary>
        /// Picks the primary date by source type: the due date for birth-related and shared
        /// parental types, the matching date for adoption types, and the child death date for
        /// bereavement. Only neonatal care turns a MinValue due date into null here. Other types
        /// pass MinValue through, and AddWarningForMissingBabyDueDate later replaces it with From.
        /// </summary>
        private static DateTime? GetBabyDateFromLeave(CommonEmployeeStatutoryLeave commonStatutoryLeave)
        {
            switch (commonStatutoryLeave.StatutoryLeaveType)
            {
                case StatutoryLeaveType.Maternity:
                case StatutoryLeaveType.Paternity:
                case StatutoryLeaveType.SharedParental:
                case StatutoryLeaveType.SharedParentalAdoption:
                    return commonStatutoryLeave.BabyDueDate;
                case StatutoryLeaveType.NeonatalCare:
                    return
                        commonStatutoryLeave.BabyDueDate.Date != DateTime.MinValue
                        ? commonStatutoryLeave.BabyDueDate
                        : (DateTime?)null;
                case StatutoryLeaveType.Adoption:
                case StatutoryLeaveType.PaternityAdoption:
                    return commonStatutoryLeave.MatchingDate;
                case StatutoryLeaveType.Bereavement:
                    return commonStatutoryLeave.ChildDeathDate;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gives the birth date for maternity, paternity and neonatal care, or null when its date
        /// part is MinValue. For adoption types it gives the expected placement date, falling back
        /// to the matching date when that is unset.
        /// </summary>
        private static DateTime? GetSecondaryBabyDateFromLeave(CommonEmployeeStatutoryLeave commonStatutoryLeave)
        {
            switch (commonStatutoryLeave.StatutoryLeaveType)
            {
                case StatutoryLeaveType.Maternity:
                case StatutoryLeaveType.Paternity:
                case StatutoryLeaveType.NeonatalCare:
                    return commonStatutoryLeave.BabyBornDate.Date != DateTime.MinValue
                        ? commonStatutoryLeave.BabyBornDate
                        : (DateTime?)null;
                case StatutoryLeaveType.Adoption:
                case StatutoryLeaveType.PaternityAdoption:
                    return commonStatutoryLeave.ExpectedPlacementDate.Date != DateTime.MinValue
                        ? commonStatutoryLeave.ExpectedPlacementDate
                        : commonStatutoryLeave.MatchingDate;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gives the actual placement date for adoption types, falling back to the matching date.
        /// For neonatal care it gives the neonatal care date as it is, with no MinValue check.
        /// </summary>
        private static DateTime? GetTertiaryBabyDateFromLeave(CommonEmployeeStatutoryLeave commonStatutoryLeave)
        {
            switch (commonStatutoryLeave.StatutoryLeaveType)
            {
                case StatutoryLeaveType.Adoption:
                case StatutoryLeaveType.PaternityAdoption:
                    return commonStatutoryLeave.PlacementDate.Date != DateTime.MinValue
                        ? commonStatutoryLeave.PlacementDate
                        : commonStatutoryLeave.MatchingDate;
                case StatutoryLeaveType.NeonatalCare:
                    return commonStatutoryLeave.NeonatalCareDate;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Each check reads the leave as adjusted by the checks before it. The length check can
        /// shorten To, and two checks overwrite baby dates. The split pay, shared parental adoption
        /// and neonatal checks read the source record's flags.
        /// </summary>
        private static void RaiseWarningsForLeave(CommonEmployeeStatutoryLeave commonStatutoryLeave, Employee employee, BRAROZO.Payroll.Migration.CommonAPI.Audit.IAPIAuditUpgrade audit, BRAROZO.Payroll.Migration.CommonAPI.Audit.IAPIAuditCompany auditCompany, Leave leave)
        {
            AddWarningForSplitPay(commonStatutoryLeave, employee, audit, auditCompany, leave);
            AddWarningForShPPWithNoAverageWeeklyEarnings(employee, audit, auditCompany, leave);
            AddWarningForInavlidLength(employee, audit, auditCompany, leave);
            AddWarningForMissingBabyDueDate(employee, audit, auditCompany, leave);
            AddWarningForAdoptionLeaveTooEarly(employee, audit, auditCompany, leave);
            AddWarningForSharedParentalAdoptionLeaveTypeChange(commonStatutoryLeave, employee, audit, auditCompany, leave);
            AddWarningForNeonatalCareLeaveTooEarly(commonStatutoryLeave, employee, audit, auditCompany, leave);
        }

        /// <summary>
        /// The audit entry is the only trace of such a leave, because Populate returns null for it.
        /// </summary>
        private static void AddWarningForNeonatalCareLeaveTooEarly(CommonEmployeeStatutoryLeave commonStatutoryLeave, Employee employee, BRAROZO.Payroll.Migration.CommonAPI.Audit.IAPIAuditUpgrade audit, BRAROZO.Payroll.Migration.CommonAPI.Audit.IAPIAuditCompany auditCompany, Leave leave)
        {
            if (commonStatutoryLeave.NeonatalCareLeaveIsTooEarly)
            {
                audit.Add(auditCompany, $"Employee [{employee.EmploymentDetails.PayrollCode}] Neonatal Care leave starting {leave.From.Value.ToString("dd/MM/yyyy")} does not meet the rules for Neonatal Care leave in [NextGenName], this leave has not been migrated and will need to be completed manually.".ReplaceProductNames());
            }
        }

        /// <summary>
        /// Writes the notice for every source leave of this type; nothing on the new Leave is
        /// changed here.
        /// </summary>
        private static void AddWarningForSharedParentalAdoptionLeaveTypeChange(CommonEmployeeStatutoryLeave commonStatutoryLeave, Employee employee, BRAROZO.Payroll.Migration.CommonAPI.Audit.IAPIAuditUpgrade audit, BRAROZO.Payroll.Migration.CommonAPI.Audit.IAPIAuditCompany auditCompany, Leave leave)
        {
            if (commonStatutoryLeave.StatutoryLeaveType == StatutoryLeaveType.SharedParentalAdoption)
            {
                audit.Add(auditCompany, $"Employee [{employee.EmploymentDetails.PayrollCode}] Shared Parental Pay Adoption leave starting {leave.From.Value.ToString("dd/MM/yyyy")} has been upgraded to Shared Parental Pay in [NextGenName], please check this leave and amend if needed.".ReplaceProductNames());
            }
        }

        /// <summary>
        /// When the leave starts before the placement date, the placement date is moved back to the
        /// start date. For example, From 3 March with placement on 10 March ends with placement on
        /// 3 March. A null placement date makes the lifted comparison false, so nothing happens.
        /// </summary>
        private static void AddWarningForAdoptionLeaveTooEarly(Employee employee, BRAROZO.Payroll.Migration.CommonAPI.Audit.IAPIAuditUpgrade audit, BRAROZO.Payroll.Migration.CommonAPI.Audit.IAPIAuditCompany auditCompany, Leave leave)
        {
            if ((leave.Type == LeaveType.Adoption || leave.Type == LeaveType.PaternityAdoption)
                && (leave.From < leave.TertiaryBabyDate))
            {
                leave.TertiaryBabyDate = leave.From;

                audit.Add(auditCompany, string.Format("Employee [{0}] {1} leave starting {2} created with a Placement Date of {3}.", employee.EmploymentDetails.PayrollCode, leave.Type, leave.From.Value.ToString("dd/MM/yyyy"), leave.TertiaryBabyDate.Value.ToString("dd/MM/yyyy")), APIAuditLevel.Information, HelpCentreCategory.Leave);
            }
        }

        /// <summary>
        /// A missing or MinValue baby date becomes From and is audited as a warning. Neonatal care
        /// is excluded, so it can keep a null BabyDate.
        /// </summary>
        private static void AddWarningForMissingBabyDueDate(Employee employee, BRAROZO.Payroll.Migration.CommonAPI.Audit.IAPIAuditUpgrade audit, BRAROZO.Payroll.Migration.CommonAPI.Audit.IAPIAuditCompany auditCompany, Leave leave)
        {
            if ((leave.BabyDate is null || leave.BabyDate == DateTime.MinValue) && leave.Type != LeaveType.NeonatalCare)
            {
                leave.BabyDate = leave.From;

                audit.Add(auditCompany, string.Format("Employee [{0}] {1} leave starting {2} created with a Baby Due Date of {3}. Baby Due Date can be updated manually.", employee.EmploymentDetails.PayrollCode, leave.Type, leave.From.Value.ToString("dd/MM/yyyy"), leave.BabyDate.Value.ToString("dd/MM/yyyy")), APIAuditLevel.Warning, HelpCentreCategory.Leave);
            }
        }

        /// <summary>
        /// Runs only when the length check returns exactly false. To becomes 23:59:59 on the last
        /// day of the cap, counted from From, with the cap cast to int. For example, Paternity from
        /// 1 May gives From + 13 days, which is 14 May at 23:59:59, and NumberOfDays then equals
        /// 14, within the cap.
        /// </summary>
        private static void AddWarningForInavlidLength(Employee employee, BRAROZO.Payroll.Migration.CommonAPI.Audit.IAPIAuditUpgrade audit, BRAROZO.Payroll.Migration.CommonAPI.Audit.IAPIAuditCompany auditCompany, Leave leave)
        {
            if (leave.LengthOfStatutoryLeaveValid == false)
            {
                leave.To = leave.From.Value.AddDays((((int)leave.MaxWeeksOfStatutoryLeave) * 7) - 1).Date.AddHours(23).AddMinutes(59).AddSeconds(59);

                audit.Add(auditCompany, $"Employee [{employee.EmploymentDetails.PayrollCode}] {leave.Type} leave starting {leave.From.Value.ToString("dd/MM/yyyy")} had it's To date altered to match [NextGenName] validation rules.".ReplaceProductNames(), APIAuditLevel.Information, HelpCentreCategory.Leave);
            }
        }

        /// <summary>
        /// Lifted comparison makes a null AverageWeeklyEarnings unequal to 0, so only an explicit
        /// zero is audited. The entry is at Information level with no help category.
        /// </summary>
        private static void AddWarningForShPPWithNoAverageWeeklyEarnings(Employee employee, BRAROZO.Payroll.Migration.CommonAPI.Audit.IAPIAuditUpgrade audit, BRAROZO.Payroll.Migration.CommonAPI.Audit.IAPIAuditCompany auditCompany, Leave leave)
        {
            if ((leave.Type == LeaveType.SharedParental || leave.Type == LeaveType.SharedParentalAdoption)
                && leave.AverageWeeklyEarnings == 0)
            {
                audit.Add(auditCompany, $"Employee [{employee.EmploymentDetails.PayrollCode}] {leave.Type} leave starting {leave.From.Value.ToString("dd/MM/yyyy")} had no value for average weekly earnings, please enter the value in [NextGenName].".ReplaceProductNames(), APIAuditLevel.Information);
            }
        }

        /// <summary>
        /// Relies on the source record's split flag; this method only audits and does not split or
        /// change anything.
        /// </summary>
        private static void AddWarningForSplitPay(CommonEmployeeStatutoryLeave commonStatutoryLeave, Employee employee, BRAROZO.Payroll.Migration.CommonAPI.Audit.IAPIAuditUpgrade audit, BRAROZO.Payroll.Migration.CommonAPI.Audit.IAPIAuditCompany auditCompany, Leave leave)
        {
            if (commonStatutoryLeave.IsLeavePaySplit)
            {
                audit.Add(auditCompany, $"Employee [{employee.EmploymentDetails.PayrollCode}] {leave.Type} leave has been split into 2 separate leaves and any amounts already paid has been split between these 2 leaves. Please check that the Existing Payments Made value is correct.", APIAuditLevel.Warning, HelpCentreCategory.Leave);
            }
        }

        /// <summary>
        /// Maps a non-statutory absence with pay as usual. To ends at the end of the morning
        /// instead of the end of the day only when the absence is a half day and the employee's
        /// holiday period is counted in days. No length or date checks run, and the new object is
        /// always returned.
        /// </summary>
        public static Leave Populate(CommonEmployeeNonStatutoryLeave commonEmployeeAbsence, Employee employee, BRAROZO.Payroll.Migration.CommonAPI.Audit.IAPIAuditUpgrade audit, BRAROZO.Payroll.Migration.CommonAPI.Audit.IAPIAuditCompany auditCompany)
        {
            var leave = new Leave
            {
                Parent = employee,
                Pay = LeavePayType.PayAsUsual,
                Type = commonEmployeeAbsence.NonStatutoryLeaveType.ToNonStatutoryLeaveType(),
                Notes = commonEmployeeAbsence.Notes,
                From = commonEmployeeAbsence.LeaveDates.From.NullIfMinDate().ToStartOfDay(),
                To = commonEmployeeAbsence.IsHalfDay && commonEmployeeAbsence.Employee.EmployeeHolidaySettings.HolidayPeriod == HolidayPeriodType.Days ? commonEmployeeAbsence.LeaveDates.To.NullIfMinDate().ToEndOfMorning() : commonEmployeeAbsence.LeaveDates.To.NullIfMinDate().ToEndOfDay(),
            };

            // Written once for each migrated absence of either type, so several such absences
            // produce several identical messages.
            if (commonEmployeeAbsence.NonStatutoryLeaveType == NonStatutoryType.Authorised || commonEmployeeAbsence.NonStatutoryLeaveType == NonStatutoryType.Compassion)
            {
                audit.Add(auditCompany, $"Absence types Authorised and Compassion are not supported in [NextGenName]. These absence types will be migrated as Unauthorised Absence.".ReplaceProductNames());
            }

            return leave;
        }

        #endregion static methods

        /// <summary>
        /// Walks each calendar day from From to To inclusive and reports whether any of them
        /// appears in previousDates; for example, the 3rd to the 5th checks the 3rd, 4th and 5th.
        /// List.Contains uses exact DateTime equality, and the loop visits midnight values only, so
        /// entries match only when they are midnight values. From and To must be set. A null or
        /// empty list returns false before they are read.
        /// </summary>
        public bool OverlapsPreviousDates(List<DateTime> previousDates)
        {
            if (previousDates == null || !previousDates.Any()) return false;

            for (DateTime i = From.Value.Date; i.Date <= To.Value.Date; i = i.AddDays(1))
            {
                if (previousDates.Contains(i))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
