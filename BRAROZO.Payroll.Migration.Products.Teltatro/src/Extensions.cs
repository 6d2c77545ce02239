/*
 * Converts values from the shared migration model into the destination's own enums, dates and
 * flags, and supplies small parsing, validation and audit helpers used while migrating payroll
 * data. Most enum mappings go through ConvertIntToEnum, which matches by underlying number and
 * falls back to a caller-given default when that number is not defined in the target enum. The
 * text mappings normalise or compare codes and fall back to a fixed value rather than throwing.
 * The helpers keep no state, so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using static BRAROZO.Payroll.Migration.CommonAPI.Payroll.CommonCar;
using BRAROZO.Payroll.Migration.Products.Teltatro.Models;
using Newtonsoft.Json;
using EDeferralPeriod = BRAROZO.Payroll.Migration.CommonAPI.DeferralPeriod;

namespace BRAROZO.Payroll.Migration.Products.Teltatro
{
    using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;

    /// <summary>
    /// Stateless extension methods; each result depends only on the arguments and, for the date
    /// checks, on today's date.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Only AccrualDays becomes Accrual_Days; every other period type, including non-accrual
        /// ones, is treated as money accrual. ToHolidayType below maps non-accrual types to Days
        /// instead.
        /// </summary>
        public static HolidayType ToAccrualHolidayType(this HolidayPeriodType holidayPeriodType)
        {
            return holidayPeriodType == HolidayPeriodType.AccrualDays
                ? HolidayType.Accrual_Days
                : HolidayType.Accrual_Money;
        }

        /// <summary>
        /// Compares calendar dates only, so a time later today returns false; only tomorrow or
        /// later counts.
        /// </summary>
        public static bool IsInFuture(this DateTime input)
        {
            return input.Date > DateTime.Today;
        }

        /// <summary>
        /// A missing comparison date yields false; otherwise the time parts of both values are
        /// dropped before comparing.
        /// </summary>
        public static bool IsAfterDate(this DateTime input, DateTime? dateToCompareAgaint)
        {
            if (!dateToCompareAgaint.HasValue)
            {
                return false;
            }

            return input.Date > dateToCompareAgaint.Value.Date;
        }

        /// <summary>
        /// First accepts the text as an absolute URI. If that fails, as for a bare host name with
        /// no scheme, it retries with an https scheme prepended, and it returns null when both
        /// attempts fail.
        /// </summary>
        public static Uri ToUri(this string input)
        {
            if (Uri.TryCreate(input, UriKind.Absolute, out var output))
            {
                return output;
            }

            var withHttps = "https://" + input;
            if (Uri.TryCreate(withHttps, UriKind.Absolute, out output))
            {
                return output;
            }

            return null;
        }

        /// <summary>
        /// Uses the date part, so DateTime.MinValue carrying any time of day also becomes null;
        /// other values are returned with their time intact.
        /// </summary>
        public static DateTime? NullIfMinDate(this DateTime input)
        {
            if (input.Date == DateTime.MinValue.Date)
            {
                return null;
            }

            return input;
        }

        /// <summary>
        /// NotSet maps to NoDuties rather than null; any status not listed returns null, so callers
        /// can tell an unmapped value apart.
        /// </summary>
        public static AeStatus? ToAeEmployeeState(this AEWorkerStatus input)
        {
            switch (input)
            {
                case AEWorkerStatus.NotSet:
                    return AeStatus.NoDuties;
                case AEWorkerStatus.EligibleJobHolder:
                    return AeStatus.Eligible;
                case AEWorkerStatus.NonEligibleJobHolder:
                    return AeStatus.NonEligible;
                case AEWorkerStatus.EntitledWorker:
                    return AeStatus.Entitled;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on the single letters A, B and C; null, lower-case or any
        /// other text gives Unknown.
        /// </summary>
        public static StarterDeclaration ToStarterDeclartion(this string starterDec)
        {
            switch (starterDec)
            {
                case "A": return StarterDeclaration.A;
                case "B": return StarterDeclaration.B;
                case "C": return StarterDeclaration.C;
                default: return StarterDeclaration.Unknown;
            }
        }

        /// <summary>
        /// Both shared parental variants collapse into one SharedParental leave type; any statutory
        /// type not listed becomes Unauthorised.
        /// </summary>
        public static LeaveType ToLeaveType(this StatutoryLeaveType statutoryLeaveType)
        {
            switch (statutoryLeaveType)
            {
                case StatutoryLeaveType.Sick:
                    return LeaveType.Sick;
                case StatutoryLeaveType.Maternity:
                    return LeaveType.Maternity;
                case StatutoryLeaveType.PaternityAdoption:
                    return LeaveType.PaternityAdoption;
                case StatutoryLeaveType.Paternity:
                    return LeaveType.Paternity;
                case StatutoryLeaveType.Adoption:
                    return LeaveType.Adoption;
                case StatutoryLeaveType.SharedParentalAdoption:
                case StatutoryLeaveType.SharedParental:
                    return LeaveType.SharedParental;
                case StatutoryLeaveType.Bereavement:
                    return LeaveType.Bereavement;
                case StatutoryLeaveType.NeonatalCare:
                    return LeaveType.NeonatalCare;
                default:
                    return LeaveType.Unauthorised;
            }
        }

        /// <summary>
        /// Only Holiday is recognised; every other non-statutory type is exported as Unauthorised
        /// leave.
        /// </summary>
        public static LeaveType ToNonStatutoryLeaveType(this NonStatutoryType nonstatutoryLeaveType)
        {
            return nonstatutoryLeaveType == NonStatutoryType.Holiday ? LeaveType.Holiday : LeaveType.Unauthorised;
        }

        /// <summary>
        /// Maps by numeric value and falls back to WeeksInPeriod for an undefined number; since
        /// that default is non-null, .Value cannot throw here.
        /// </summary>
        public static StatPayFrequency ToStatPayFrequency(this StatutoryPayFrequency statutoryPayFrequency)
        {
            return ((int) statutoryPayFrequency).ConvertIntToEnum<StatPayFrequency>(StatPayFrequency.WeeksInPeriod).Value;
        }

        /// <summary>
        /// Plain Diesel maps to the non-6d diesel type and Diesel6D to 6d; any unlisted fuel type
        /// defaults to Petrol.
        /// </summary>
        public static BenefitDetailsCarPowerType ToBenefitDetailsCarPowerType(this EFuelType fuelType)
        {
            switch (fuelType)
            {
                case EFuelType.Diesel:
                    return BenefitDetailsCarPowerType.DieselNon6d;
                case EFuelType.Petrol:
                    return BenefitDetailsCarPowerType.Petrol;
                case EFuelType.Diesel6D:
                    return BenefitDetailsCarPowerType.Diesel6d;
                case EFuelType.Electric:
                    return BenefitDetailsCarPowerType.Electric;
                case EFuelType.Hybrid:
                    return BenefitDetailsCarPowerType.Hybrid;
                default:
                    return BenefitDetailsCarPowerType.Petrol;
            }
        }

        /// <summary>
        /// Although the return type is nullable, every path returns a value: cash and cheque keep
        /// their method, and all others, including Unknown, become Credit.
        /// </summary>
        public static PayMethod? ToPayMethod(this PaymentMethod paymentMethod)
        {
            switch (paymentMethod)
            {
                case PaymentMethod.Cash:
                    return PayMethod.Cash;
                case PaymentMethod.Cheque:
                    return PayMethod.Cheque;
                case PaymentMethod.Unknown:
                case PaymentMethod.Credit:
                case PaymentMethod.Bacs:
                case PaymentMethod.FasterPayments:
                    return PayMethod.Credit;
                default:
                    return PayMethod.Credit;
            }
        }

        /// <summary>
        /// Derives the rule from the two relief flags: taxable and NI-able gives ReliefAtSource,
        /// NI-able only gives NetPayArrangement, and neither gives SalarySacrifice. The remaining
        /// combination, taxable but not NI-able, returns null.
        /// </summary>
        public static PensionRule? ToPensionRule(this CommonPensionFund commonPensionFund)
        {
            if (commonPensionFund.Taxable && commonPensionFund.Niable)
            {
                return PensionRule.ReliefAtSource;
            }

            if (!commonPensionFund.Taxable && commonPensionFund.Niable)
            {
                return PensionRule.NetPayArrangement;
            }

            if (!commonPensionFund.Taxable && !commonPensionFund.Niable)
            {
                return PensionRule.SalarySacrifice;
            }

            return null;
        }

        /// <summary>
        /// NotSet and any provider not listed fall back to the generic Papdis format.
        /// </summary>
        public static PensionCsvFormat ToPensionCsvFormat(this CommonAPI.PensionProvider input)
        {
            switch (input)
            {
                case CommonAPI.PensionProvider.Nest: return PensionCsvFormat.Nest;
                case CommonAPI.PensionProvider.Now: return PensionCsvFormat.NowPensions;
                case CommonAPI.PensionProvider.Aviva: return PensionCsvFormat.Aviva;
                case CommonAPI.PensionProvider.Aegon: return PensionCsvFormat.Aegon;
                case CommonAPI.PensionProvider.PeoplePension: return PensionCsvFormat.PeoplesPension;
                case CommonAPI.PensionProvider.ScottishWidows: return PensionCsvFormat.ScottishWidowsAssistMe;
                case CommonAPI.PensionProvider.StandardLife: return PensionCsvFormat.StandardLifeWorkplaceHub;
                case CommonAPI.PensionProvider.NotSet: return PensionCsvFormat.Papdis;
                case CommonAPI.PensionProvider.TeachersPensionMcr:
                    return PensionCsvFormat.TeachersPensionMcr;
                case CommonAPI.PensionProvider.TeachersPensionMdc:
                    return PensionCsvFormat.TeachersPensionMdc;
                case CommonAPI.PensionProvider.LgpsCivicaUpm:
                    return PensionCsvFormat.LgpsCivicaUpm;
                case CommonAPI.PensionProvider.LgpsIConnect:
                    return PensionCsvFormat.LgpsIConnect;
                default: return PensionCsvFormat.Papdis;
            }
        }

        public static TeachersPensionEmploymentType ToTeachersPensionEmploymentType(
            this CommonAPI.TeachersPensionEmploymentType input)
        {
            // Undefined numbers fall back to FullTime.
            return ((int) input).ConvertIntToEnum<TeachersPensionEmploymentType>(TeachersPensionEmploymentType.FullTime).Value;
        }

        /// <summary>
        /// The three start-of-next-pay-period options all become PayPeriods; their offset is
        /// carried separately by ToEJDeferralPeriod. Unlisted values default to Days.
        /// </summary>
        public static DeferalPeriodType ToDeferalPeriodType(this EDeferralPeriod input)
        {
            switch (input)
            {
                case EDeferralPeriod.Days: return DeferalPeriodType.Days;
                case EDeferralPeriod.Months: return DeferalPeriodType.Months;
                case EDeferralPeriod.Weeks: return DeferalPeriodType.Weeks;
                case EDeferralPeriod.StartofNextPayPeriod:
                case EDeferralPeriod.StartofNextPayPeriodPlusOne:
                case EDeferralPeriod.StartofNextPayPeriodPlusTwo:
                    return DeferalPeriodType.PayPeriods;
                default: return DeferalPeriodType.Days;
            }
        }

        public static bool ToDeferalPeriodIsMonths(this EDeferralPeriod input)
        {
            if (input == EDeferralPeriod.Months)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Supported means the underlying number lies in 0 to 3 inclusive; the check is on the
        /// numeric value, not on member names.
        /// </summary>
        public static bool DeferalPeriodIsSupported(this EDeferralPeriod input)
        {
            if ((int) input >= 0 && (int) input < 4)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Weeks are converted to days, so 3 weeks gives 21, while days and months pass through
        /// unchanged; every other option, including the pay-period ones, gives 0.
        /// </summary>
        public static int ToStarterDeferralPeriod(this int period, EDeferralPeriod postponementPeriod)
        {
            switch (postponementPeriod)
            {
                case EDeferralPeriod.Days:
                    return period;
                case EDeferralPeriod.Weeks:
                    return period * 7;
                case EDeferralPeriod.Months:
                    return period;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Unlike ToStarterDeferralPeriod, weeks are not converted to days. The pay-period options
        /// ignore the given period and become the fixed counts 1, 2 and 3, None becomes 0, and
        /// anything else keeps the period.
        /// </summary>
        public static int ToEJDeferralPeriod(this int period, EDeferralPeriod postponementPeriod)
        {
            switch (postponementPeriod)
            {
                case EDeferralPeriod.Days: return period;
                case EDeferralPeriod.Weeks: return period;
                case EDeferralPeriod.Months: return period;
                case EDeferralPeriod.StartofNextPayPeriod: return 1;
                case EDeferralPeriod.StartofNextPayPeriodPlusOne: return 2;
                case EDeferralPeriod.StartofNextPayPeriodPlusTwo: return 3;
                case EDeferralPeriod.None: return 0;
                default: return period;
            }
        }

        /// <summary>
        /// Blank or null input is taken as the UK as a whole.
        /// </summary>
        public static Country ToCountry(this string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return Country.Uk;

            // Normalises the name before matching, so " Northern Ireland " becomes
            // "NORTHERNIRELAND"; any unrecognised name, including other country names, maps to
            // OutsideUk.
            var name = input.Trim().ToUpper().Replace(" ", string.Empty);

            switch (name)
            {
                case "UK": return Country.Uk;
                case "UNITEDKINGDOM": return Country.Uk;

                case "ENGLAND": return Country.England;
                case "SCOTLAND": return Country.Scotland;
                case "WALES": return Country.Wales;
                case "NORTHERNIRELAND": return Country.NorthernIreland;
                case "NI": return Country.NorthernIreland;

                default: return Country.OutsideUk;
            }
        }

        /// <summary>
        /// Looks up the member named "Year" plus the number, so 2024 gives "Year2024". When no such
        /// member exists, the highest defined tax year is returned instead, so years outside the
        /// enum's range clamp to the latest one.
        /// </summary>
        public static Enums.TaxYear ToTaxYear(this int taxYear)
        {
            var text = $"Year{taxYear}";
            if (!Enum.TryParse(text, out Enums.TaxYear taxYearEnum))
            {
                return Enum.GetValues(typeof(Enums.TaxYear))
                    .Cast<Enums.TaxYear>()
                    .Max();
            }

            return taxYearEnum;
        }

        /// <summary>
        /// Codes are matched case-sensitively. "OnHold" and any unknown or null code are treated as
        /// Monthly, and A, B and Q all become Custom.
        /// </summary>
        public static PayPeriods ToPayPeriod(this string frequency)
        {
            switch (frequency)
            {
                case "M":
                case "OnHold":
                    return PayPeriods.Monthly;
                case "4":
                    return PayPeriods.FourWeekly;
                case "2":
                    return PayPeriods.Fortnightly;
                case "W":
                    return PayPeriods.Weekly;
                case "A":
                case "B":
                case "Q":
                    return PayPeriods.Custom;
                default:
                    return PayPeriods.Monthly;
            }
        }

        public static PayBasis ToPayBasis(this CommonAPI.PayBasis payBasisType)
        {
            // This converter and the similar ones below rely on the shared and destination enums
            // using the same numbers for the same meanings; undefined numbers take the stated
            // default.
            return ((int) payBasisType).ConvertIntToEnum<PayBasis>(PayBasis.Monthly).Value;
        }

        public static MaritalStatus ToMaritalStatus(this CommonAPI.MaritalStatus maritalStatus)
        {
            return ((int) maritalStatus).ConvertIntToEnum<MaritalStatus>(MaritalStatus.Unknown).Value;
        }

        public static Gender ToGender(this bool isMale)
        {
            return isMale ? Gender.Male : Gender.Female;
        }

        /// <summary>
        /// The comparison is done on the upper-cased text, so "agent" and "Agent" both match;
        /// anything unrecognised is treated as Employer.
        /// </summary>
        public static RtiSenderType ToRtiSenderType(this string sender)
        {
            switch (sender.ToUpper())
            {
                case "AGENT":
                    return RtiSenderType.Agent;
                case "BUREAU":
                    return RtiSenderType.Bureau;
                case "EMPLOYER":
                    return RtiSenderType.Employer;
                case "OTHER":
                    return RtiSenderType.Other;
                default:
                    return RtiSenderType.Employer;
            }
        }

        public static PaymentDateType ToPaymentDateType(this CommonAPI.PaymentDateType paymentDateType)
        {
            return ((int) paymentDateType).ConvertIntToEnum<PaymentDateType>(PaymentDateType.SameDate).Value;
        }

        public static HoursNormallyWorked ToHoursNormallyWorked(this CommonAPI.HoursNormallyWorked hoursNormallyWorked)
        {
            return ((int) hoursNormallyWorked).ConvertIntToEnum<HoursNormallyWorked>(HoursNormallyWorked.NotRegular).Value;
        }

        /// <summary>
        /// Only plan codes 0, 1, 2 and 4 are recognised; any other number, 3 included, gives None.
        /// </summary>
        public static StudentLoan ToStudentLoan(this int planType)
        {
            switch (planType)
            {
                case 0:
                    return StudentLoan.None;
                case 1:
                    return StudentLoan.PlanOne;
                case 2:
                    return StudentLoan.PlanTwo;
                case 4:
                    return StudentLoan.PlanFour;
                default:
                    return StudentLoan.None;
            }
        }

        #region Extensions for CommonAdjustment

        /// <summary>
        /// Returns true only when the adjustment carries none of these flags; pension, AEO,
        /// termination, testimonial, car, benefit-in-kind and accrued-holiday items are left out of
        /// the employer export.
        /// </summary>
        public static bool ExportToDestinationForEmployer(this CommonAdjustment adjustment)
        {
            return !adjustment.IsAPension &&
                   !adjustment.IsAnAEO &&
                   !adjustment.IsTermination &&
                   !adjustment.IsSportingTestimonial &&
                   !adjustment.CarBenefit &&
                   !adjustment.BenefitInKind &&
                   !adjustment.IsAccruedHolidayPay;
        }

        /// <summary>
        /// True when any listed flag is set. This check is independent of
        /// ExportToDestinationForEmployer, so an item may be exported and still be warned about.
        /// </summary>
        public static bool WarnOnExportToDestinationForEmployer(this CommonAdjustment adjustment)
        {
            return adjustment.IsERsNISaving ||
                   adjustment.IsDisplayItemPayment ||
                   adjustment.IsDisplayItemDeduction ||
                   adjustment.IsStudentLoanRefund ||
                   adjustment.IsPostgraduateStudentLoanRefund ||
                   adjustment.IsSSPContra ||
                   adjustment.IsSickDays ||
                   adjustment.IsUnsupportedType;
        }

        #endregion

        /// <summary>
        /// No default is given, so an undefined number yields null.
        /// </summary>
        public static AttachmentOrderType? ToAttachmentOrderType(this CommonAPI.AttachmentOrderType attachmentType)
            => ((int) attachmentType).ConvertIntToEnum<AttachmentOrderType>(null);

        /// <summary>
        /// Matches by GetHashCode alone, not Equals, so two items count as the same whenever their
        /// hash codes agree. A null collection or a null item gives false.
        /// </summary>
        public static bool ItemAlreadyExists<T>(this ICollection<T> items, T itemToFind)
            where T : IEquatable<T>
        {
            if (items == null || itemToFind == null)
                return false;

            return items.Any(item => item.GetHashCode() == itemToFind.GetHashCode());
        }

        /// <summary>
        /// Uses the same hash-code match as ItemAlreadyExists and returns the Id of the first
        /// match, or null when nothing matches or either argument is null.
        /// </summary>
        public static Guid? IdOfItem<T>(this ICollection<T> items, T itemToFind)
            where T : ICanReturnId
        {
            if (items == null || itemToFind == null)
                return null;

            return items.FirstOrDefault(item => item.GetHashCode() == itemToFind.GetHashCode())?.Id;
        }

        /// <summary>
        /// Returns the first item whose hash code equals that of itemToFind, or default(T) when the
        /// collection is null or nothing matches.
        /// </summary>
        public static T GetEquivalentItem<T>(this ICollection<T> items, T itemToFind)
            where T : IEquatable<T>
        {
            if (items == null)
                return default(T);

            return items.FirstOrDefault(item => item.GetHashCode() == itemToFind.GetHashCode());
        }

        public static OverseasSecondmentStatus ToOverseasSecondmentStatus(
            this CommonAPI.OverseasSecondmentStatus overseasSecondmentStatus)
        {
            // GetValueOrDefault is used here; with a non-null default the result is the same as
            // .Value.
            return ((int) overseasSecondmentStatus)
                .ConvertIntToEnum<OverseasSecondmentStatus>(OverseasSecondmentStatus.MoreThan183Days)
                .GetValueOrDefault();
        }

        public static BenefitType ToBenefitType(this P11dCategory p11DCategory)
        {
            // Numbers not defined in BenefitType fall back to OtherExpenses.
            return ((int) p11DCategory).ConvertIntToEnum<BenefitType>(BenefitType.OtherExpenses).GetValueOrDefault();
        }

        /// <summary>
        /// Both percentage methods become PercentageOfGross; any method not listed falls through to
        /// FixedAmount.
        /// </summary>
        public static PayCodeCalculationType ToCalculationType(this CalculationMethod calculationMethod)
        {
            switch (calculationMethod)
            {
                case CalculationMethod.PercentageHierarchical:
                case CalculationMethod.PercentageOfSpecified:
                    return PayCodeCalculationType.PercentageOfGross;
                case CalculationMethod.MultipleOfDailyRate:
                    return PayCodeCalculationType.MultipleOfDailyRate;
                case CalculationMethod.MultipleOfHourlyRate:
                    return PayCodeCalculationType.MultipleOfHourlyRate;
            }

            return PayCodeCalculationType.FixedAmount;
        }

        /// <summary>
        /// Prefers the error text extracted from the response; if there is none, it writes one
        /// entry built from the status message, the HTTP method and the request URI.
        /// </summary>
        public static void AddApiExecptions(this IAPIAuditUpgrade audit, IAPIAuditCompany company, string prefix,
            Response response)
        {
            var teltatroError = response.Extract<ApiException>();
            if (teltatroError != null && !string.IsNullOrWhiteSpace(teltatroError.Error))
            {
                // Each non-empty line of the error text becomes its own audit entry at Error
                // level, prefixed when a prefix is given; a blank prefix still leaves a leading
                // space.
                var split = teltatroError.Error.Split(new[] {Environment.NewLine},
                    StringSplitOptions.RemoveEmptyEntries);
                foreach (var e in split)
                    audit.Add(company, $"{(string.IsNullOrWhiteSpace(prefix) ? string.Empty : prefix)} {e}", APIAuditLevel.Error, null);
                // Returning here keeps the generic status entry from being added on top of the
                // detailed ones.
                return;
            }

            audit.Add(company, $"{(string.IsNullOrWhiteSpace(prefix) ? string.Empty : prefix)} {response.StatusMessage} {response.RequestMessage.Method}" +
                               $" {response.RequestMessage.RequestUri}", APIAuditLevel.Error, null);
        }

        /// <summary>
        /// Any deserialisation failure is swallowed and gives default(T): null for reference types,
        /// and zero or empty for value types.
        /// </summary>
        public static T JConvert<T>(this string source)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(source);
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Drops the time, then sets 23:59:59 of the same day, and null stays null. ToEndOfMorning
        /// gives 11:59:59 and ToStartOfAfternoon gives 12:00:00 in the same way.
        /// </summary>
        public static DateTime? ToEndOfDay(this DateTime? input)
            => input?.Date.AddHours(23).AddMinutes(59).AddSeconds(59);

        public static DateTime? ToEndOfMorning(this DateTime? input)
            => input?.Date.AddHours(11).AddMinutes(59).AddSeconds(59);

        public static DateTime? ToStartOfAfternoon(this DateTime? input)
            => input?.Date.AddHours(12);

        public static DateTime? ToStartOfDay(this DateTime? input)
            => input?.Date;

        /// <summary>
        /// First-period end dates are fixed offsets from 5 April of the given year. For 2024,
        /// monthly ends on 5 May, four-weekly on 3 May (5 April plus 28 days), fortnightly on 19
        /// April and weekly on 12 April. A null or custom frequency takes the monthly date.
        /// </summary>
        public static DateTime? EndDateOfFirstPeriod(
            this PayPeriods? frequency,
            int taxYear)
        {
            switch (frequency)
            {
                case PayPeriods.Monthly:
                    return new DateTime(taxYear, 5, 5);
                case PayPeriods.FourWeekly:
                    return new DateTime(taxYear, 4, 5).AddDays(28);
                case PayPeriods.Fortnightly:
                    return new DateTime(taxYear, 4, 5).AddDays(14);
                case PayPeriods.Weekly:
                    return new DateTime(taxYear, 4, 5).AddDays(7);
                default:
                    return new DateTime(taxYear, 5, 5);
            }
        }

        /// <summary>
        /// Title-cases the text with en-GB rules and parses it ignoring case, so "uat" or "UAT"
        /// match Uat. Unrecognised text, and any exception such as one from null input, returns
        /// Uat.
        /// </summary>
        public static DesinationEnvironment ToEnvironment(this string input)
        {
            try
            {
                if (!Enum.TryParse(new System.Globalization.CultureInfo("en-GB", false).TextInfo.ToTitleCase(input), true, out DesinationEnvironment desEnv))
                {
                    desEnv = DesinationEnvironment.Uat;
                }

                return desEnv;
            }
            catch
            {
                return DesinationEnvironment.Uat;
            }
        }

        /// <summary>
        /// Maps by member name rather than by number, so both enums must share names; unmatched
        /// names give StandardCsv.
        /// </summary>
        public static BankPaymentInstructionsCsvFormat ToBankPaymentInstructionsCsvFormat(
            this CommonAPI.BankPaymentInstructionsCsvFormat input)
        {
            if (Enum.TryParse(input.ToString(), out BankPaymentInstructionsCsvFormat format))
            {
                return format;
            }

            return BankPaymentInstructionsCsvFormat.StandardCsv;
        }

        /// <summary>
        /// Null gives false; otherwise the result is true only when the day equals the month's
        /// length, such as 29 February in a leap year.
        /// </summary>
        public static bool IsLastDateOfMonth(this DateTime? input)
        {
            if (!input.HasValue)
            {
                return false;
            }

            return input.Value.Day == DateTime.DaysInMonth(input.Value.Year, input.Value.Month);
        }

        /// <summary>
        /// A schedule counts as whole-month only when its first period ends on a month's last day
        /// and starts on the 1st. The start date is read only after the end-date check passes.
        /// </summary>
        public static bool WorkPeriodIsEntireMonth(this PaySchedule paySchedule)
        {
            if (paySchedule == null)
                return false;

            if (paySchedule.FirstPeriodEndDate.IsLastDateOfMonth() && paySchedule.FirstPeriodStartDate.Value.Day == 1)
                return true;

            return false;
        }

        /// <summary>
        /// Accepts either the full name or its initial after trimming, upper-casing and removing
        /// spaces, so "sole trader" and "s" both match; blank or unknown text gives SoleTrader.
        /// </summary>
        public static CISSubContractorType ToCISSubContractorType(this string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return CISSubContractorType.SoleTrader;

            var name = input.Trim().ToUpper().Replace(" ", string.Empty);

            switch (name)
            {
                case "SOLETRADER":
                case "S":
                    return CISSubContractorType.SoleTrader;

                case "PARTNERSHIP":
                case "P":
                    return CISSubContractorType.Partnership;

                case "COMPANY":
                case "C":
                    return CISSubContractorType.Company;

                case "TRUST":
                case "T":
                    return CISSubContractorType.Trust;

                default:
                    return CISSubContractorType.SoleTrader;
            }
        }

        public static CISTaxStatus ToCISTaxStatus(this CommonAPI.CISTaxStatus input)
        {
            // Undefined numbers fall back to NetOfHigherDeduction.
            return ((int) input).ConvertIntToEnum<CISTaxStatus>(CISTaxStatus.NetOfHigherDeduction).Value;
        }

        /// <summary>
        /// Unlike ToAccrualHolidayType, this maps non-accrual types to Days.
        /// </summary>
        public static HolidayType ToHolidayType(this HolidayPeriodType input)
        {
            switch (input)
            {
                case HolidayPeriodType.AccrualDays:
                    return HolidayType.Accrual_Days;
                case HolidayPeriodType.AccrualAmount:
                    return HolidayType.Accrual_Money;
                default:
                    return HolidayType.Days;
            }
        }

        /// <summary>
        /// The nullable overload of ConvertIntToEnum returns null both for a null input and for an
        /// undefined number.
        /// </summary>
        public static AeExclusionCode? ToAeExclusionCode(this CommonAPI.AeExclusionCode? input)
            => ((int?) input).ConvertIntToEnum<AeExclusionCode>(null);

        public static bool SortCodeIsValid(this string sortcode)
        {
            if (sortcode == null)
                return false;
            // Hyphens are optional at each position, so "12-34-56", "123456" and "12-3456" all
            // match. Match searches the whole string, so six digits bounded by non-word characters
            // anywhere in it also pass.
            var regex = new Regex("\\b[0-9]{2}-?[0-9]{2}-?[0-9]{2}\\b");
            var regex2 = new Regex("\\b[0-9]{6}\\b");
            return regex.Match(sortcode).Success || regex2.Match(sortcode).Success;
        }

        public static bool BankAccountNumberIsValid(this string accountNumber)
        {
            if (accountNumber == null)
                return false;
            // Requires eight digits with word boundaries; as with sort codes, the match may sit
            // anywhere in a longer string.
            var regex = new Regex("\\b[0-9]{8}\\b");
            return regex.Match(accountNumber).Success;
        }

        public static BenefitDeclarationType ToBenefitDeclarationType(this CommonAPI.BenefitDeclarationType input)
        {
            return ((int) input).ConvertIntToEnum<BenefitDeclarationType>(BenefitDeclarationType.Paye).Value;
        }

        public static BenefitDetailsAssetType? ToBenefitDetailsAssetType(this CommonAPI.BenefitDetailsAssetType? input)
            => ((int?) input).ConvertIntToEnum<BenefitDetailsAssetType>(null);

        public static BenefitDetailsClass1AType? ToBenefitDetailsClass1AType(this CommonAPI.BenefitDetailsClass1AType? input)
            => ((int?) input).ConvertIntToEnum<BenefitDetailsClass1AType>(null);

        public static BenefitDetailsNonClass1AType? ToBenefitDetailsNonClass1AType(this CommonAPI.BenefitDetailsNonClass1AType? input)
            => ((int?) input).ConvertIntToEnum<BenefitDetailsNonClass1AType>(null);

        public static BenefitDetailsPaymentType? ToBenefitDetailsPaymentType(this CommonAPI.BenefitDetailsPaymentType? input)
            => ((int?) input).ConvertIntToEnum<BenefitDetailsPaymentType>(null);

        public static BenefitDetailsUseOfAssetType? ToBenefitDetailsUseOfAssetType(this CommonAPI.BenefitDetailsUseOfAssetType? input)
            => ((int?) input).ConvertIntToEnum<BenefitDetailsUseOfAssetType>(null);

        public static PayCodeMultiplierType ToPayCodeMultiplierType(this CommonAPI.PayCodeMultiplierType input)
        {
            return ((int) input).ConvertIntToEnum<PayCodeMultiplierType>(PayCodeMultiplierType.None).Value;
        }

        public static AssumedPensionablePay? ToAssumedPensionablePay(this CommonAPI.AssumedPensionablePay? input)
            => ((int?) input).ConvertIntToEnum<AssumedPensionablePay>(null);

        public static LgpsFund? ToLgpsFund(this CommonAPI.LgpsFund? input)
            => ((int?) input).ConvertIntToEnum<LgpsFund>(null);

        /// <summary>
        /// Returns null, instead of throwing, for blank text or for text that Guid.TryParse
        /// rejects.
        /// </summary>
        public static Guid? ToGuidIfValid(this string textToConvert)
        {
            if (string.IsNullOrWhiteSpace(textToConvert))
                return null;

            if (Guid.TryParse(textToConvert, out var result))
                return result;

            return null;
        }

        /// <summary>
        /// All migrates every element and None migrates none. For any other option, an element
        /// moves only if its value is non-zero, or if it is net-to-gross with a non-zero target, so
        /// value 0 with target 250 still migrates.
        /// </summary>
        public static bool ShouldBeMigrated<T>(
            this T payElement,
            EmployeePayCodeMigrationOption employeePayCodeMigrationOption)
            where T : ICommonEmployeePayElement
        {
            if (employeePayCodeMigrationOption == EmployeePayCodeMigrationOption.All)
            {
                return true;
            }

            return employeePayCodeMigrationOption != EmployeePayCodeMigrationOption.None
                ? payElement.Value != 0 || payElement.IsNetToGross && payElement.TargetNetToGrossValue.HasValue && (payElement.TargetNetToGrossValue.Value != 0)
                : false;
        }

        public static McrPayCategory? ToMcrPayCategory(this CommonAPI.McrPayCategory? mcrPayCategory)
            => ((int?) mcrPayCategory).ConvertIntToEnum<McrPayCategory>(null);

        /// <summary>
        /// Only the pre-2014 final pay category is carried over; null and every other category give
        /// null.
        /// </summary>
        public static LgpsPayCategory? ToLgpsPayCategory(this CommonAPI.LgpsPayCategory? lgpsPayCategory)
        {
            if (!lgpsPayCategory.HasValue)
            {
                return null;
            }

            switch (lgpsPayCategory)
            {
                case CommonAPI.LgpsPayCategory.LgpsFinalPayPre2014:
                    return LgpsPayCategory.LgpsFinalPayPre2014;
                default:
                    return null;
            }
        }

        public static AnnualRoundingRule? ToAnnualRoundingRule(this CommonAPI.AnnualRoundingRule? annualRoundingRule)
            => ((int?) annualRoundingRule).ConvertIntToEnum<AnnualRoundingRule>(null);

        public static IncrementRule? ToIncrementRule(this CommonAPI.IncrementRule? incrementRule)
            => ((int?) incrementRule).ConvertIntToEnum<IncrementRule>(null);

        public static OccupationalPolicyType ToOccupationalPolicyType(this CommonAPI.OccupationalPolicyType occupationalPolicyType)
        {
            return ((int) occupationalPolicyType).ConvertIntToEnum<OccupationalPolicyType>(OccupationalPolicyType.Maternity).Value;
        }

        public static OccupationalPolicySicknessYear ToOccupationalPolicySicknessYear(this CommonAPI.OccupationalPolicySicknessYear occupationalPolicySicknessYear)
        {
            return ((int) occupationalPolicySicknessYear).ConvertIntToEnum<OccupationalPolicySicknessYear>(OccupationalPolicySicknessYear.Fixed).Value;
        }

        /// <summary>
        /// Null and undefined inputs both become NotApplicable, so despite the nullable return type
        /// the result is never null.
        /// </summary>
        public static OccupationalPolicyPayCalculatedOn? ToOccupationalPolicyPayCalculatedOn(this CommonAPI.OccupationalPolicyPayCalculatedOn? occupationalPolicyPayCalculatedOn)
        {
            var value = ((int?) occupationalPolicyPayCalculatedOn)
                .ConvertIntToEnum<OccupationalPolicyPayCalculatedOn>(OccupationalPolicyPayCalculatedOn.NotApplicable).Value;
            return value;
        }

        public static OccupationalPolicyEntitlement ToOccupationalPolicyEntitlement(this CommonAPI.OccupationalPolicyEntitlement occupationalPolicyEntitlement)
        {
            return ((int) occupationalPolicyEntitlement).ConvertIntToEnum<OccupationalPolicyEntitlement>(OccupationalPolicyEntitlement.Days).Value;
        }

        public static CalendarMonth? ToCalendarMonth(this CommonAPI.CalendarMonth? calendarMonth)
        {
            return ((int?) calendarMonth).ConvertIntToEnum<CalendarMonth>(null);
        }

        /// <summary>
        /// Same "Year" plus number lookup as ToTaxYear but without the fallback, so callers can
        /// detect an unsupported year.
        /// </summary>
        public static bool AvailableAsTaxYearInTeltatro(this int taxYear)
        {
            var text = $"Year{taxYear}";
            return Enum.TryParse(text, out Enums.TaxYear taxYearEnum);
        }

        /// <summary>
        /// Enum.IsDefined requires the number to equal a declared member, so combinations of flag
        /// values are not accepted and take the default.
        /// </summary>
        public static T? ConvertIntToEnum<T>(this int value, T? defaultValue) where T : struct
        {
            if (Enum.IsDefined(typeof(T), value))
            {
                return (T) Enum.ToObject(typeof(T), value);
            }

            return defaultValue;
        }

        /// <summary>
        /// A null input goes straight to the default; otherwise this defers to the non-nullable
        /// overload.
        /// </summary>
        public static T? ConvertIntToEnum<T>(this int? value, T? defaultValue) where T : struct
        {
            if (!value.HasValue)
            {
                return defaultValue;
            }

            return (value.Value).ConvertIntToEnum(defaultValue);
        }
    }
}
