/*
 * Holds stateless conversion helpers that map Earnie IQ codes, letters and enums onto the common
 * migration model's types, plus small string and date utilities. Most mappings are switch
 * statements that return a fallback for unrecognised input instead of throwing. The fallback
 * differs by method (Cash, Days, Unknown, Gross, 52, None or null), so check the default branch
 * before relying on one. String matches are exact and case-sensitive, except in ToPayFrequency and
 * EqualsString. IsMonthlyDeferralType builds on ToDeferralPeriod, and DataExtensions uses
 * IsDatabaseMinDate to discard floor dates.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.Products.EarnieIQ.Services;
using System;
using System.Text.RegularExpressions;

namespace BRAROZO.Payroll.Migration.Products.EarnieIQ.Extensions

{
    public static class Extensions
    {
        /// <summary>
        /// Uppercases the input, then removes every character outside A-Z, 0-9 and
        /// allowSpecialCharacters. Example: "ab-1!" becomes "AB1". The allowed characters are
        /// inserted raw into a regex character class, so a hyphen between two characters there is
        /// read as a range.
        /// </summary>
        public static string RemoveUnwantedCharacters(this string input, string allowSpecialCharacters = "")
        {
            Regex regex = new Regex("[^A-Z0-9" + allowSpecialCharacters + "]");

            return regex.Replace(input.ToUpper(), "");
        }

        /// <summary>
        /// Converts the value with Convert.ToDateTime and returns true for 1900-01-01 and any
        /// earlier date.
        /// </summary>
        public static bool IsDatabaseMinDate<T>(this T databaseValueAsTypeT)
        {
            return (Convert.ToDateTime(databaseValueAsTypeT) <= DatabaseMinDate());
        }

        public static DateTime DatabaseMinDate()
        {
            return new DateTime(1900, 1, 1);
        }

        /// <summary>
        /// Both Bacs and BankCredit map onto direct payment methods. Any other source value falls
        /// back to Cash.
        /// </summary>
        public static PaymentMethod ToCommomPaymentMethod(this eIQPaymentMethod input)
        {
            switch (input)
            {
                case eIQPaymentMethod.Bacs:
                    return PaymentMethod.Bacs;
                case eIQPaymentMethod.BankCredit:
                    return PaymentMethod.Credit;
                case eIQPaymentMethod.Cash:
                    return PaymentMethod.Cash;
                case eIQPaymentMethod.Cheque:
                    return PaymentMethod.Cheque;
                default:
                    return PaymentMethod.Cash;
            }
        }

        /// <summary>
        /// Example: 0 gives NotRegular, 15.5 gives LessThan16, 16 gives MoreThan16, 24 gives
        /// MoreThan24, and 30 or more gives MoreThan30. A negative value gives LessThan16.
        /// </summary>
        public static HoursNormallyWorked ToHoursNormallyWorked(this decimal hoursWorked)
        {
            decimal hours = hoursWorked;
            if (hours == 0) return HoursNormallyWorked.NotRegular;

            if (hours < 16) return HoursNormallyWorked.LessThan16;
            if (hours < 24) return HoursNormallyWorked.MoreThan16;
            if (hours < 30) return HoursNormallyWorked.MoreThan24;

            return HoursNormallyWorked.MoreThan30;
        }

        /// <summary>
        /// Matches "h" or "H" and returns "OnHold". Every other value is returned unchanged,
        /// keeping its original case.
        /// </summary>
        public static string ToPayFrequency(this string input)
        {
            string inputCaps = input.ToUpper();
            if (inputCaps == "H") return "OnHold";

            return input;
        }

        /// <summary>
        /// Matching is case-sensitive, so "h" gives "Unknown" here even though ToPayFrequency
        /// accepts it.
        /// </summary>
        public static string ToPayFrequencyDescription(this string payFrequencyLetter)
        {
            switch (payFrequencyLetter)
            {
                case "M":
                    return "Monthly";
                case "W":
                    return "Weekly";
                case "2":
                    return "Two Weekly";
                case "4":
                    return "Four Weekly";
                case "Q":
                    return "Quarterly";
                case "H":
                    return "On Hold";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Defaults to ordinal, case-insensitive comparison. Two nulls compare equal, as
        /// string.Equals treats them.
        /// </summary>
        public static bool EqualsString(this string firstValue, string secondValue, StringComparison comparisonType = StringComparison.OrdinalIgnoreCase)
        {
            return string.Equals(firstValue, secondValue, comparisonType);
        }

        /// <summary>
        /// Null, empty and whitespace-only input all return defaultValue.
        /// </summary>
        public static string ValidString(this string input, string defaultValue)
        {

            if (string.IsNullOrWhiteSpace(input)) return defaultValue;
            return input;
        }

        /// <summary>
        /// Several source types collapse onto one common type: CommCharge1992 and CouncilTaxEW both
        /// give Ctaeo, and Fine and PriorityOrder both give Mcaeo. Anything unlisted gives AeoNp.
        /// </summary>
        public static AttachmentOrderType ToAttachmentOrderType(this SourceService.AttachmentOrderType input)
        {
            switch (input)
            {
                case SourceService.AttachmentOrderType.CommCharge1992:
                    return AttachmentOrderType.Ctaeo;
                case SourceService.AttachmentOrderType.CouncilTaxEW:
                    return AttachmentOrderType.Ctaeo;
                case SourceService.AttachmentOrderType.CouncilTaxWales:
                    return AttachmentOrderType.CcPre92;
                case SourceService.AttachmentOrderType.CSA:
                    return AttachmentOrderType.Csa;
                case SourceService.AttachmentOrderType.CSA2012:
                    return AttachmentOrderType.Csa2012;
                case SourceService.AttachmentOrderType.DEA:
                    return AttachmentOrderType.Dea;
                case SourceService.AttachmentOrderType.DEAHigh:
                    return AttachmentOrderType.DeaHigher;
                case SourceService.AttachmentOrderType.DEAFixed:
                    return AttachmentOrderType.DeaFixed;
                case SourceService.AttachmentOrderType.EarningsArrestScotland:
                    return AttachmentOrderType.Ea;
                case SourceService.AttachmentOrderType.Fine:
                    return AttachmentOrderType.Mcaeo;
                case SourceService.AttachmentOrderType.PriorityOrder:
                    return AttachmentOrderType.Mcaeo;
                default:
                    return AttachmentOrderType.AeoNp;
            }
        }

        /// <summary>
        /// Matching is case-sensitive. "AccrualMoney" maps to AccrualAmount, and unrecognised text
        /// falls back to Days.
        /// </summary>
        public static HolidayPeriodType ToCommonHolidayPeriodType( this string input)
        {
            string inputStr = input;
            switch (inputStr)
            {
                case "Days":
                    return HolidayPeriodType.Days;
                case "Weeks":
                    return HolidayPeriodType.Weeks;
                case "Hours":
                    return HolidayPeriodType.Hours;
                case "AccrualMoney":
                    return HolidayPeriodType.AccrualAmount;
                case "AccrualDays":
                    return HolidayPeriodType.AccrualDays;
                case "AccrualHours":
                    return HolidayPeriodType.AccrualHours;
                case "AccrualWeeks":
                    return HolidayPeriodType.AccrualWeeks;
                default:
                    return HolidayPeriodType.Days;
            }
        }

        public static MaritalStatus ToMaritalStatus(this string maritalStatus)
        {
            switch (maritalStatus)
            {
                case "Single":
                    return MaritalStatus.Single;
                case "Married":
                    return MaritalStatus.Married;
                case "Divorced":
                    return MaritalStatus.Divorced;
                case "Widowed":
                    return MaritalStatus.Widowed;
            }

            // for eIQ "Not Specified Or Registered Civil Partner"
            return MaritalStatus.Unknown;

        }

        /// <summary>
        /// Unrecognised text falls back to the same result as "A".
        /// </summary>
        public static OverseasSecondmentStatus ToOverseasSecondmentStatus(this string expatDeclaration)
        {
            switch (expatDeclaration)
            {
                case "A":
                    return OverseasSecondmentStatus.MoreThan183Days;
                case "B":
                    return OverseasSecondmentStatus.LessThan183Days;
                case "C":
                    return OverseasSecondmentStatus.BothInAndOutOfUK;
            }

            return OverseasSecondmentStatus.MoreThan183Days;

        }

        /// <summary>
        /// Example: "M" gives 12, "Q" 4, "W" 52, "2" 26 and "4" 13. Anything else, including "H",
        /// gives 52.
        /// </summary>
        public static int ToTimesPaidInYear(this string payFrequencyLetter)
        {
            switch (payFrequencyLetter)
            {
                case "M":
                    return 12;
                case "Q":
                    return 4;
                case "W":
                    return 52;
                case "2":
                    return 26;
                case "4":
                    return 13;
                default:
                    return 52;
            }
        }

        /// <summary>
        /// Only 22 gives NetOfStandardDeduction. Every other code, including 20 and 21, gives
        /// Gross.
        /// </summary>
        public static CISTaxStatus ToCISTaxStatus(this int input)
        {

            switch (input)
            {
                case 20:
                    return CISTaxStatus.Gross;
                case 22:
                    return CISTaxStatus.NetOfStandardDeduction;
                case 21:
                    return CISTaxStatus.Gross;
                default:
                    return CISTaxStatus.Gross;
            }
        }

        /// <summary>
        /// Each listed basis maps to the same-named method. Anything else falls back to
        /// OnActualValue.
        /// </summary>
        public static CalculationMethod ToCommonCalculationMethod(this AdjustmentCalculationBasis calculationBasis)
        {
            switch (calculationBasis)
            {
                case AdjustmentCalculationBasis.OnActualValue:
                    return CalculationMethod.OnActualValue;
                case AdjustmentCalculationBasis.PercentageHierarchical:
                    return CalculationMethod.PercentageHierarchical;
                case AdjustmentCalculationBasis.PercentageOfSpecified:
                    return CalculationMethod.PercentageOfSpecified;
                case AdjustmentCalculationBasis.DisplayOnlyRatePerUnit:
                    return CalculationMethod.DisplayOnlyRatePerUnit;
                case AdjustmentCalculationBasis.BasedOnPreviousDisplayedRate:
                    return CalculationMethod.BasedOnPreviousDisplayedRate;
                case AdjustmentCalculationBasis.SSPContra:
                    return CalculationMethod.SSPContra;
                case AdjustmentCalculationBasis.ValueTimesPeriodsPaid:
                    return CalculationMethod.ValueTimesPeriodsPaid;
                case AdjustmentCalculationBasis.ValueTimesSpecifiedRate:
                    return CalculationMethod.ValueTimesSpecifiedRate;
                case AdjustmentCalculationBasis.Programmable:
                    return CalculationMethod.Programmable;
                default:
                    return CalculationMethod.OnActualValue;
            }
        }

        /// <summary>
        /// True for the twelve listed attachment-order categories and false for every other
        /// category.
        /// </summary>
        public static bool IsAEODeduction(this AdjustmentCategory eIqCategory) =>
            eIqCategory == AdjustmentCategory.CommunityChargePost92 ||
            eIqCategory == AdjustmentCategory.CouncilTaxEnglandWales ||
            eIqCategory == AdjustmentCategory.EarningsArrestmentOrderScotland ||
            eIqCategory == AdjustmentCategory.PriorityOrder ||
            eIqCategory == AdjustmentCategory.ProtectedEarnings ||
            eIqCategory == AdjustmentCategory.ChildSupportAgency ||
            eIqCategory == AdjustmentCategory.Fine ||
            eIqCategory == AdjustmentCategory.ChildSupportAgencyPPE ||
            eIqCategory == AdjustmentCategory.DirectEarningsAttachment ||
            eIqCategory == AdjustmentCategory.DEAValue ||
            eIqCategory == AdjustmentCategory.DEAHighRate ||
            eIqCategory == AdjustmentCategory.CouncilTaxWales;



        /// <summary>
        /// Only the Value adjustment type is reported as supported.
        /// </summary>
        public static bool IsSupportedAdjustmentType(this AdjustmentType eIQAdjustmentType) =>
            eIQAdjustmentType == AdjustmentType.Value;


        /// <summary>
        /// Only the Annually cleardown setting is reported as supported.
        /// </summary>
        public static bool IsSupportedCleardownSetting(this AdjustmentCleardown cleardownSetting) =>
            cleardownSetting == AdjustmentCleardown.Annually;


        /// <summary>
        /// Casts the integer to PostponementType before matching. Any integer outside the six
        /// listed members gives DeferralPeriod.None.
        /// </summary>
        public static DeferralPeriod ToDeferralPeriod(this int deferralPeriod)
        {
            switch ((PostponementType)deferralPeriod)
            {
                case PostponementType.Days:  return BRAROZO.Payroll.Migration.CommonAPI.DeferralPeriod.Days;
                case PostponementType.Weeks: return BRAROZO.Payroll.Migration.CommonAPI.DeferralPeriod.Weeks;
                case PostponementType.Months:  return BRAROZO.Payroll.Migration.CommonAPI.DeferralPeriod.Months;
                case PostponementType.NextPeriod: return BRAROZO.Payroll.Migration.CommonAPI.DeferralPeriod.StartofNextPayPeriod;
                case PostponementType.NextPlusOne: return BRAROZO.Payroll.Migration.CommonAPI.DeferralPeriod.StartofNextPayPeriodPlusOne;
                case PostponementType.NextPlusTwo: return BRAROZO.Payroll.Migration.CommonAPI.DeferralPeriod.StartofNextPayPeriodPlusTwo;
                default: return DeferralPeriod.None;
            }
        }

        /// <summary>
        /// True only when ToDeferralPeriod yields Months, so unknown integers give false.
        /// </summary>
        public static bool IsMonthlyDeferralType( this int postponementPeriod)
        {
            var deferralType =  postponementPeriod.ToDeferralPeriod();
            return deferralType == DeferralPeriod.Months ? true : false;
        }

        /// <summary>
        /// Codes 1, 2 and 3 select Start, SecondXxxday and ThirdXxxday. Every other value,
        /// including 0, gives SameDate.
        /// </summary>
        public static PaymentDateType ToPaymentDateTypeFromE32(this int monthlyCalendarPayDay)
        {
            switch (monthlyCalendarPayDay)
            {
                case 1: return PaymentDateType.Start;
                case 2: return PaymentDateType.SecondXxxday;
                case 3: return PaymentDateType.ThirdXxxday;
                default: return PaymentDateType.SameDate;
            }
        }

        /// <summary>
        /// Integer division drops the last three digits. Example: 24012 gives 24.
        /// </summary>
        public static int TaxYearFromFullPayrollPeriodNumber(this int payrollPeriodNumber)
        {
            return (int)(payrollPeriodNumber / 1000);
        }

        /// <summary>
        /// Keeps only the last two digits, so the hundreds digit belongs to neither part. Example:
        /// 24012 gives 12, and 24312 also gives 12.
        /// </summary>
        public static int PeriodNumberFromFullPayrollPeriodNumber( this int payrollPeriodNumber)
        {
            return (int)(payrollPeriodNumber % 100);
        }

        /// <summary>
        /// "0" and "1" both give Bacs. Unrecognised codes return null rather than a default, unlike
        /// ToCommomPaymentMethod, so callers can tell a missing method from a mapped one.
        /// </summary>
        public static PaymentMethod? ToPaymentMethod(this string PayMethod)
        {
            switch (PayMethod)
            {
                case "0":
                    return PaymentMethod.Bacs;
                case "1":
                    return PaymentMethod.Bacs;
                case "2":
                    return PaymentMethod.Cash;
                case "3":
                    return PaymentMethod.Cheque;
            }

            return null;
        }
    }
}
