using System;
using System.Linq;
using System.Text.RegularExpressions;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.Products.Earnie.Services;
using StatutoryLeaveType = BRAROZO.Payroll.Migration.CommonAPI.StatutoryLeaveType;

namespace BRAROZO.Payroll.Migration.Products.Earnie.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// Upper-cases the input and then strips everything outside A-Z and 0-9; for example, "ab-1
        /// c" becomes "AB1C". allowSpecialCharacters is placed raw inside the regex character
        /// class, so ']', '\\', '^' or '-' change the pattern. A null input throws.
        /// </summary>
        public static string RemoveUnwantedCharacters(this string input, string allowSpecialCharacters = "")
        {
            Regex rgx = new Regex($"[^A-Z0-9{allowSpecialCharacters}]");
            return rgx.Replace(input.ToUpper(), "");
        }

        #region DATETIME

        /// <summary>
        /// Returns true if the specified input is equal to, or less than the Access 97 Min Date the reader returns : Evaluated Access 97 Min Date : 1st January 1900
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="databaseValueAsTypeT"></param>
        /// <returns></returns>
        public static bool IsAccess97MinDate<T>(this T databaseValueAsTypeT)
        {
            // The value is converted with Convert.ToDateTime, so a non-date input throws here. Any
            // date up to and including 1 January 1900 counts as "min".
            return Convert.ToDateTime(databaseValueAsTypeT) <= Access97MinDate();
        }

        /// <summary>
        /// Returns the 1st january 1900 date time
        /// </summary>
        /// <returns></returns>
        public static DateTime Access97MinDate()
        {
            return new DateTime(1900, 1, 1);
        }

        #endregion

        #region TYPE EXTENSIONS

        /// <summary>
        /// Convert the Pensim Payment Method into a common payment method 
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static PaymentMethod ToCommomPaymentMethod(this int input)
        {
            switch (input)
            {
                case 1:
                    return PaymentMethod.Cash;
                case 2:
                    return PaymentMethod.Cheque;
                case 3:
                    return PaymentMethod.Bacs;
                case 4:
                    return PaymentMethod.Credit;
                case 5:
                    return PaymentMethod.Credit;
                default:
                    return PaymentMethod.Cash;
            }
        }

        /// <summary>
        /// Converts the specified decimal into Hours Normally Worked
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static HoursNormallyWorked ToHoursNormallyWorked(this decimal input)
        {
            // Exactly zero means no fixed hours. Bands are half-open: for example, 15.99 is under
            // 16, 16 is under 24, and 30 or more is over 30. Negative values fall into under 16.
            switch (input)
            {
                case 0m:
                    return HoursNormallyWorked.NotRegular;
                case decimal value when value < 16:
                    return HoursNormallyWorked.LessThan16;
                case decimal value when value < 24:
                    return HoursNormallyWorked.MoreThan16;
                case decimal value when value < 30:
                    return HoursNormallyWorked.MoreThan24;
                default:
                    return HoursNormallyWorked.MoreThan30;
            }
        }
        #endregion

        #region STRING EXTENSIONS

        /// <summary>
        /// Converts OnHold E32 Pay Frequency to On Hold
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string ToPayFrequency(this string input)
        {
            // Only "H" (in any case) is mapped; every other value is returned unchanged, with its
            // original case.
            string value = input.ToUpper();
            switch (value)
            {
                case "H":
                    return "OnHold";
                default:
                    return input;
            }
        }

        /// <summary>
        /// Converts On Hold E32 Pay Frequency to H
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string ToE32PayFrequency(this string input)
        {
            // This reverses ToPayFrequency for "OnHold" in any case. Both methods throw on null
            // because of ToUpper.
            string value = input.ToUpper();
            switch (value)
            {
                case "ONHOLD":
                    return "H";
                default:
                    return input;
            }
        }

        /// <summary>
        /// Returns the full name of the specified PayFrequency letter
        /// </summary>
        /// <param name="payFrequencyLetter"></param>
        public static string ToPayFrequencyDescription(this string payFrequencyLetter)
        {
            // Matching is case-sensitive, unlike ToPayFrequency, so "m" gives "Unknown".
            switch (payFrequencyLetter)
            {
                case "M": return "Monthly";
                case "W": return "Weekly";
                case "2": return "Two Weekly";
                case "4": return "Four Weekly";
                case "Q": return "Quarterly";
                case "H": return "On Hold";
                default: return "Unknown";
            }
        }

        /// <summary>
        /// Extension to check if the first string equal to the second string
        /// </summary>
        /// <param name="firstValue">The source string value</param>
        /// <param name="secondValue">Value to compare with</param>
        /// <param name="comparisonType">Comparison type i.e Ignore case etc</param>
        /// <returns></returns>
        public static bool EqualsString(this string firstValue, string secondValue, StringComparison comparisonType = StringComparison.OrdinalIgnoreCase)
        {
            // Two nulls compare equal, and null against any string is false.
            return string.Equals(firstValue, secondValue, comparisonType);
        }

        /// <summary>
        /// Returns the passed default value if the specified string is null or whitespace
        /// </summary>
        /// <param name="input"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static string ValidString(this string input, string defaultValue)
        {
            return string.IsNullOrWhiteSpace(input) ? defaultValue : input;
        }
        #endregion

        #region ENUM EXTENSIONS

        /// <summary>
        /// Converts the source attachment order type into the common attachment order type
        /// </summary>
        /// <param name="input"></param>
        /// <param name="csa"></param>
        /// <param name="csa60pep"></param>
        /// <param name="rangeSetting"></param>
        /// <returns></returns>
        public static AttachmentOrderType ToAttachmentOrderType(this Services.SourceService.AttachmentOrderType input, bool csa, bool csa60pep, int rangeSetting)
        {
            // The flags take precedence over the source order type in this order: CSA, then
            // CSA60PEP, then range setting 9.
            if (csa) return AttachmentOrderType.Csa;
            if (csa60pep) return AttachmentOrderType.CSA60PEP;
            if (rangeSetting == 9) return AttachmentOrderType.PPSchedule;

            //N.B It has been confirmed that there is no Earnie instance where there are multiple enteries on the same piopperiod and attchorder fields.
            //      Also, there can be a fine, holiday pay or Non SSP Benfit with AttchOrder set to "Other", in these cases the converted values will be "InlandRevenueGeneric" instead of "FOCGeneric", 
            switch (input)
            {
                case Services.SourceService.AttachmentOrderType.CouncilTaxEW:
                case Services.SourceService.AttachmentOrderType.CouncilTaxEW1998:
                case Services.SourceService.AttachmentOrderType.CouncilTaxEW2007:
                    return AttachmentOrderType.Ctaeo;
                case Services.SourceService.AttachmentOrderType.CouncilTaxScotland:
                    return AttachmentOrderType.Ea;
                case Services.SourceService.AttachmentOrderType.Fine:
                    return AttachmentOrderType.Mcaeo;
                case Services.SourceService.AttachmentOrderType.DEA:
                    return AttachmentOrderType.Dea;
                case Services.SourceService.AttachmentOrderType.DEAHigh:
                    return AttachmentOrderType.DeaHigher;
                case Services.SourceService.AttachmentOrderType.DEAFixed:
                    return AttachmentOrderType.DeaFixed;
                case Services.SourceService.AttachmentOrderType.CouncilTaxWales:
                    return AttachmentOrderType.CtaeoWales;
                default:
                    return AttachmentOrderType.InlandRevenueGeneric;
            }
        }

        /// <summary>
        /// Converts the specified string into HolidayPeriodType
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static HolidayPeriodType ToCommonHolidayPeriodType(this string input)
        {
            switch (input)
            {
                //source system not set
                case "D": return HolidayPeriodType.Days;
                // Any other code, including null, falls back to Day, the same as "D".
                case "H": return HolidayPeriodType.Hours;
                case "W": return HolidayPeriodType.Weeks;
                case "M": return HolidayPeriodType.Months;
                case "A": return HolidayPeriodType.Year; // Not set but set to year as there is an entry in Earnie
                default: return HolidayPeriodType.Days;
            }
        }

        /// <summary>
        /// Workaround  for cases where that diralwance is blank with no hours, So we mapping Day, Month, week then enter hours diralwance  is dependent on holidyperiod type.
        /// </summary>
        /// <param name="diaryEntryDaysForPeriod"></param>
        /// <returns></returns>
        public static decimal ToAdjustedDiaryEntryDaysForPeriod(this decimal diaryEntryDaysForPeriod, HolidayPeriodType holidayPeriodType)
        {
            // A non-zero value is always kept as it is. A zero value is replaced by a fixed
            // per-period figure for Week (0.2), Month (0.05) and Hour (8), and stays zero for Day
            // and Year.
            switch (diaryEntryDaysForPeriod)
            {
                case decimal value when value != 0m:
                    return diaryEntryDaysForPeriod;
                default:
                    switch (holidayPeriodType)
                    {
                        case HolidayPeriodType.Days:
                            return diaryEntryDaysForPeriod;
                        case HolidayPeriodType.Weeks:
                            return .2M;
                        case HolidayPeriodType.Months:
                            return .05M;
                        case HolidayPeriodType.Hours:
                            return 8M;
                        default:
                            return diaryEntryDaysForPeriod;
                    }
            }
        }

        /// <summary>
        /// Converts the Earnie Beneift Type into the common P11D category.
        /// </summary>
        /// <param name="benefitType"></param>
        /// <returns></returns>
        public static P11dCategory ToCommonP11DCategory(this E32_BenefitType benefitType)
        {
            // Only private medical gets its own category; every other benefit type is grouped
            // under Others.
            if (benefitType == E32_BenefitType.PrivateMedical) return P11dCategory.Medical;
            return P11dCategory.OtherExpenses;
        }

        /// <summary>
        /// Converts the Earnie's Tax Status into the common CIS Tax Status
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static CISTaxStatus ToCISTaxStatus(this int input)
        {
            // Codes 20 and 22 map directly and 21 maps to Gross; any other code falls back to the
            // same status as 20.
            switch (input)
            {
                case 20:
                    return CISTaxStatus.NetOfStandardDeduction;
                case 22:
                    return CISTaxStatus.NetOfHigherDeduction;
                case 21: // 21 NoneCN781
                    return CISTaxStatus.Gross;
                default:
                    return CISTaxStatus.NetOfStandardDeduction;
            }
        }

        /// <summary>
        /// Converts the earnie adjust calculation basis into the BRAROZO Calculation method
        /// </summary>
        /// <param name="calculationBasis"></param>
        /// <returns></returns>
        public static CalculationMethod ToCommonCalculationMethod(this AdjustmentCalculationBasis calculationBasis)
        {
            // Any basis not listed falls back to OnActualValue.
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
                case AdjustmentCalculationBasis.PercentageAutoEnrolment:
                    return CalculationMethod.PercentageAutoEnrolment;
                case AdjustmentCalculationBasis.PensionableEarningsPension:
                    return CalculationMethod.PensionableEarningsPension;
                default:
                    return CalculationMethod.OnActualValue;
            }
        }
        #endregion

        #region MONTHLY EXTENSION


        public static DeferralPeriod ToDeferralPeriod(this int deferralPeriod)
        {

            // The int is cast straight to PostponementType, so it must use that enum's numbering;
            // values outside the listed members give N_A.
            switch ((PostponementType)deferralPeriod)
            {
                case PostponementType.Days:
                    return DeferralPeriod.Days;
                case PostponementType.Weeks:
                    return DeferralPeriod.Weeks;
                case PostponementType.Months:
                    return DeferralPeriod.Months;
                case PostponementType.NextPeriod:
                    return DeferralPeriod.StartofNextPayPeriod;
                case PostponementType.NextPlusOne:
                    return DeferralPeriod.StartofNextPayPeriodPlusOne;
                case PostponementType.NextPlusTwo:
                    return DeferralPeriod.StartofNextPayPeriodPlusTwo;
                default:
                    return DeferralPeriod.None;
            }
        }

        /// <summary>
        /// Returns true if the specified int is equal to E32_PostponementPeriod.Months
        /// </summary>
        /// <param name="postponementPeriod"></param>
        /// <returns></returns>
        public static bool IsMonthlyDeferralType(this int postponementPeriod)
        {
            // True only for a value that maps to Months; N_A and every other period give false.
            DeferralPeriod deferralPeriod = postponementPeriod.ToDeferralPeriod();
            if (deferralPeriod == DeferralPeriod.Months) return true;
            return false;
        }
        #endregion
        #region StatutoryLeaveType

        public static StatutoryLeaveType ToCommonStatutoryLeaveType(this EarnieStatutoryLeaveTypes leaveType)
        {
            switch (leaveType)
            {
                case EarnieStatutoryLeaveTypes.Adoption:
                    return StatutoryLeaveType.Adoption;
                case EarnieStatutoryLeaveTypes.SharedParental:
                    return StatutoryLeaveType.SharedParental;
                case EarnieStatutoryLeaveTypes.Paternity:
                    return StatutoryLeaveType.Paternity;
                case EarnieStatutoryLeaveTypes.Paternity_Adoption:
                    return StatutoryLeaveType.PaternityAdoption;
                default:
                    return StatutoryLeaveType.Maternity;
            }
        }
        #endregion

        #region PaymentDateType

        /// <summary>
        /// Converts the Earnie's "Monthly Calendar Pay day" to BRAROZO "PayDateDay"
        /// </summary>
        /// <param name="monthlyCalendarPayDay"></param>
        /// <returns></returns>
        public static PaymentDateType ToPaymentDateTypeFromE32(this int monthlyCalendarPayDay)
        {
            // Codes 1 to 3 are Friday-based rules; any other value, including 0, means pay on a
            // fixed day.
            switch (monthlyCalendarPayDay)
            {
                case 1:
                    return PaymentDateType.Start;
                case 2:
                    return PaymentDateType.Middle;
                case 3:
                    return PaymentDateType.LastXxxday;
                default:
                    return PaymentDateType.SameDate;
            }
        }
        #endregion

        #region Days Of Absence
        /// <summary>
        /// Returns the leaving date of the employee when the specified weeks are added to the employees' start date.
        /// </summary>
        /// <param name="baseDate"></param>
        /// <param name="weeksToAdd"></param>
        /// <returns></returns>
        public static DateTime AddWeeksOfAbsence(this DateTime baseDate, int weeksToAdd)
        {
            // The weeks are turned into days before the inclusive-count rule in AddDaysOfAbsence
            // is applied, so 2 weeks ends on base plus 13 days.
            return baseDate.AddDaysOfAbsence(weeksToAdd * 7);
        }

        /// <summary>
        /// Returns the leaving date of the employee when the specifed days are added to the employees' start date.
        /// </summary>
        /// <param name="baseDate"></param>
        /// <param name="daysToAdd"></param>
        /// <returns></returns>
        public static DateTime AddDaysOfAbsence(this DateTime baseDate, int daysToAdd)
        {
            // The count includes the start day: 1 day returns the base date and 5 days returns the
            // base plus 4. Zero or negative counts return the base date.
            return daysToAdd < 1 ? baseDate : baseDate.AddDays(daysToAdd - 1);
        }
        #endregion

        #region PayrollPeriodNumber

        /// <summary>
        /// Returns the TaxYear from the passed full Payroll Period Number
        /// </summary>
        /// <param name="payrollPeriodNumber"></param>
        /// <returns></returns>
        public static int TaxYearFromFullPayrollPeriodNumber(this int payrollPeriodNumber)
        {
            // Integer division drops the last three digits; for example, 2019012 gives 2019.
            return payrollPeriodNumber / 1000;
        }

        /// <summary>
        /// Returns the PeriodNumber from the passed full Payroll Period Number
        /// </summary>
        /// <param name="payrollPeriodNumber"></param>
        /// <returns></returns>
        public static int PeriodNumberFromFullPayrollPeriodNumber(this int payrollPeriodNumber)
        {
            // Only the last two digits are kept; for example, 2019012 gives 12, so the
            // third-from-last digit is dropped by both methods.
            return payrollPeriodNumber % 100;
        }
        #endregion
    }
}
