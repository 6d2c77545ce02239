/*
 * Provides static extension helpers that translate raw EldaFen values (numeric codes, short text
 * codes, source enums and dates) into the common migration types, plus small string and date
 * utilities. Almost every mapping falls back to a fixed default for unrecognised input instead of
 * throwing, so bad source data silently becomes a plausible value. Pay frequency is a two-step
 * pipeline: ToPayFrequency normalises free text to one of four codes, "M", "W", "2" and "4".
 * ToPayFrequencyDescription and ToTimesPaidInYear match those codes case-sensitively, so raw input
 * should be normalised first. EqualsString is also used by ConcreteProductAPI for its login
 * comparison.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.Products.EldaFen.Services;
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace BRAROZO.Payroll.Migration.Products.EldaFen.Extensions
{
    /// <summary>
    /// Static class Extensions.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Removes the unwanted characters of string.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="allowSpecialCharacters">The allow special characters.</param>
        /// <returns></returns>
        public static string RemoveUnwantedCharacters(this string input, string allowSpecialCharacters = "")
        {
            // The allowed characters are inserted unescaped into a regex character class, so they
            // must be valid there; for example, a hyphen between two characters forms a range.
            Regex regex = new Regex("[^A-Z0-9" + allowSpecialCharacters + "]");
            // The input is uppercased before filtering, so lowercase letters survive as capitals.
            // For example, "ab-c 1!" with a space allowed becomes "ABC 1". A null input throws on
            // ToUpper.
            return regex.Replace(input.ToUpper(), "");
        }
        /// <summary>
        /// Determines whether the specified value is Access 1900 minimum date.
        /// </summary>
        /// <typeparam name="T">Date value</typeparam>
        /// <param name="databaseValueAsTypeT">The database value as type t.</param>
        /// <returns>
        ///   <c>true</c> if the specified value is on or before the access97 minimum date; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAccess97MinDate<T>(this T databaseValueAsTypeT)
        {
            // Values go through Convert.ToDateTime(object): null becomes DateTime.MinValue and so
            // returns true, strings are parsed with the current culture, and non-date types throw.
            // The comparison is inclusive, so midnight on 1 January 1900 itself counts.
            return Convert.ToDateTime(databaseValueAsTypeT) <= Access97MinDate();
        }

        /// <summary>
        /// Access97s the minimum date.
        /// </summary>
        /// <returns></returns>
        public static DateTime Access97MinDate()
        {
            // A new value is created on each call; it carries no time part and has Unspecified
            // kind.
            return new DateTime(1900, 1, 1);
        }

        /// <summary>
        /// To the commom payment method.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static PaymentMethod ToCommomPaymentMethod(this int input)
        {
            // Codes 1 to 4 map one-to-one. Every other value, including 0 and negatives, falls
            // through to Cash below.
            switch (input)
            {
                case 1: return PaymentMethod.Cash;
                case 2: return PaymentMethod.Cheque;
                case 3: return PaymentMethod.Bacs;
                case 4: return PaymentMethod.Credit;
            }
            return PaymentMethod.Cash;
        }

        /// <summary>
        /// To the hours normally worked.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static HoursNormallyWorked ToHoursNormallyWorked(this decimal input)
        {
            // The bands are checked in order with strict less-than comparisons, so each boundary
            // belongs to the higher band. For example, 16 gives MoreThan16, 24 gives MoreThan24,
            // and 30 or more gives MoreThan30. Exactly 0 means NotRegular, while negative values
            // land in LessThan16.
            if (input == 0) return HoursNormallyWorked.NotRegular;
            if (input < 16) return HoursNormallyWorked.LessThan16;
            if (input < 24) return HoursNormallyWorked.MoreThan16;
            if (input < 30) return HoursNormallyWorked.MoreThan24;
            return HoursNormallyWorked.MoreThan30;
        }

        /// <summary>
        /// To the pay frequency.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static string ToPayFrequency(this string input)
        {
            // Uppercasing makes the match case-insensitive, so "luna" and "Luna" both give "4". A
            // null input throws here.
            var val = input.ToUpper();
            switch (val)
            {
                case "4":
                case "LUNA":
                    return "4";
                case "2":
                case "FORN":
                    return "2";
                case "WEEK":
                case "W":
                    return "W";
                case "MONT":
                case "M":
                    return "M";
                // Empty or unrecognised text defaults to weekly, so the result is always one of
                // the four codes the next two methods understand.
                default:
                    return "W";
            }
        }

        /// <summary>
        /// To the pay frequency description.
        /// </summary>
        /// <param name="payFrequencyLetter">The pay frequency letter.</param>
        /// <returns></returns>
        public static string ToPayFrequencyDescription(this string payFrequencyLetter)
        {
            // Matching is case-sensitive with no normalisation, so "m" returns "Unknown"; pass
            // ToPayFrequency output.
            switch (payFrequencyLetter)
            {
                case "M": return "Monthly";
                case "W": return "Weekly";
                case "2": return "Two Weekly";
                case "4": return "Four Weekly";
                default: return "Unknown";
            }
        }

        /// <summary>
        /// To the times paid in year.
        /// </summary>
        /// <param name="payFrequencyLetter">The pay frequency letter.</param>
        /// <returns></returns>
        public static int ToTimesPaidInYear(this string payFrequencyLetter)
        {
            switch (payFrequencyLetter)
            {
                case "M": return 12;
                case "W": return 52;
                case "2": return 26;
                case "4": return 13;
                // An unknown code counts as weekly, so for example "m" gives 52, not 12.
                default: return 52;
            }
        }

        /// <summary>
        /// Equals the string.
        /// </summary>
        /// <param name="firstValue">The first value.</param>
        /// <param name="secondValue">The second value.</param>
        /// <param name="comparisonType">Type of the comparison.</param>
        /// <returns></returns>
        public static bool EqualsString(this string firstValue, string secondValue, StringComparison comparisonType= StringComparison.OrdinalIgnoreCase)
        {
            // The static string.Equals handles nulls: two nulls are equal, and one null is unequal
            // to anything. The default comparison is ordinal and ignores case; ConcreteProductAPI
            // overrides it with a current-culture, case-ignoring comparison.
            return string.Equals(firstValue, secondValue, comparisonType);
        }

        /// <summary>
        /// Null, empty and whitespace-only input all yield defaultValue. Any other input is
        /// returned as-is, without trimming, so " A " stays " A ".
        /// </summary>
        public static string ValidString(this string input, string defaultValue)
        {
            if (string.IsNullOrWhiteSpace(input))
                return defaultValue;
            return input;
        }

        /// <summary>
        /// Converts the source service's attachment order enum to the common one. Most cases map
        /// directly, but the DEA case also depends on deaLimit.
        /// </summary>
        public static AttachmentOrderType ToAttachmentOrderType(this Services.SourceService.AttachmentOrderType input, string deaLimit)
        {
            switch (input)
            {
                case Services.SourceService.AttachmentOrderType.CouncilTax: return AttachmentOrderType.Ctaeo;
                // EarningsArrestmentScotland and DEO both collapse to Ea, so the distinction is
                // lost after conversion.
                case Services.SourceService.AttachmentOrderType.EarningsArrestmentScotland:
                    return AttachmentOrderType.Ea;
                case Services.SourceService.AttachmentOrderType.DEO:return AttachmentOrderType.Ea;
                case Services.SourceService.AttachmentOrderType.Fine: return AttachmentOrderType.Mcaeo;
                case Services.SourceService.AttachmentOrderType.PriorityOrder: return AttachmentOrderType.AeoP;
                case Services.SourceService.AttachmentOrderType.NonPriorityOrder: return AttachmentOrderType.AeoNp;
                case Services.SourceService.AttachmentOrderType.DEOPEP: return AttachmentOrderType.Csa2012;
                case Services.SourceService.AttachmentOrderType.DEA:
                    {
                        // Only a deaLimit equal to "ACTIVE", ignoring case under the current
                        // culture, selects the higher rate. Null or any other text gives plain
                        // Dea.
                        if (deaLimit.EqualsString("ACTIVE", StringComparison.CurrentCultureIgnoreCase))
                            return AttachmentOrderType.DeaHigher;
                        else
                            return AttachmentOrderType.Dea;
                    }
                case Services.SourceService.AttachmentOrderType.DEAFixed: return AttachmentOrderType.DeaFixed;
                case Services.SourceService.AttachmentOrderType.CouncilTaxWales: return AttachmentOrderType.CtaeoWales;
                // Unlisted source types become a non-priority attachment order.
                default: return AttachmentOrderType.AeoNp;
            }
        }

        public static HolidayPeriodType ToCommonHolidayPeriodType(this string input)
        {
            // The codes are single uppercase letters matched case-sensitively. Lowercase or
            // unknown codes, and null, give Days.
            switch (input)
            {
                case "D": return HolidayPeriodType.Days;
                case "H": return HolidayPeriodType.Hours;
                case "W": return HolidayPeriodType.Weeks;
                case "M": return HolidayPeriodType.Months;
                default: return HolidayPeriodType.Days;
            }
        }

        public static P11dCategory ToCommonP11DCategory(this IPB_P11dCategory p11DCategory)
        {
            // Many source categories collapse into one common category. Both loan kinds become
            // Loan, both telephone items become HomeTelephone, and living accommodation and living
            // expense both become Accommodation. Car, fuel, van fuel, credit card and similar
            // items fall to OtherExpenses, as does any unlisted value.
            switch (p11DCategory)
            {
                case IPB_P11dCategory.None: return P11dCategory.OtherExpenses;
                case IPB_P11dCategory.Unspecified: return P11dCategory.OtherExpenses;
                case IPB_P11dCategory.InterestFreeLoan: return P11dCategory.Loan;
                case IPB_P11dCategory.LowInterestLoan: return P11dCategory.Loan;
                case IPB_P11dCategory.NonQualifyingRelocationExpense: return P11dCategory.NonQualifyingRelocationExpenses;
                case IPB_P11dCategory.AssetsTransferredToYou: return P11dCategory.AssetsTransferred;
                case IPB_P11dCategory.PaymentMadeForYou: return P11dCategory.PaymentsOnBehalf;
                case IPB_P11dCategory.AssetsProvidedForPrivateUse: return P11dCategory.OtherExpenses;
                case IPB_P11dCategory.LivingAccommodation: return P11dCategory.Accommodation;
                case IPB_P11dCategory.LivingExpense: return P11dCategory.Accommodation;
                case IPB_P11dCategory.ChauffeursWages: return P11dCategory.OtherExpenses;
                case IPB_P11dCategory.NurseryPlace: return P11dCategory.OtherNonClass1AItems;
                case IPB_P11dCategory.Vouchers: return P11dCategory.Vouchers;
                case IPB_P11dCategory.CreditCards: return P11dCategory.OtherExpenses;
                case IPB_P11dCategory.ServicesProvided: return P11dCategory.Services;
                case IPB_P11dCategory.MileageAllowance: return P11dCategory.MileageAllowance;
                case IPB_P11dCategory.CompanyVan: return P11dCategory.Vans;
                case IPB_P11dCategory.PrivateMedicalDentalInsurance: return P11dCategory.Medical;
                case IPB_P11dCategory.EducationalAssistance: return P11dCategory.OtherExpenses;
                case IPB_P11dCategory.SubscriptionsAndFees: return P11dCategory.OtherExpenses;
                case IPB_P11dCategory.TravelAndSubsistence: return P11dCategory.TravellingAndSubsistence;
                case IPB_P11dCategory.Entertainment: return P11dCategory.Entertainment;
                case IPB_P11dCategory.OtherExpenses: return P11dCategory.OtherExpenses;
                case IPB_P11dCategory.Unused: return P11dCategory.OtherExpenses;
                case IPB_P11dCategory.HomeTelephoneCharges: return P11dCategory.HomeTelephone;
                case IPB_P11dCategory.HomeTelephoneRental: return P11dCategory.HomeTelephone;
                case IPB_P11dCategory.IncomeTaxPaidDirectorsOnly: return P11dCategory.DirectorTax;
                case IPB_P11dCategory.ShareOptions: return P11dCategory.OtherExpenses;
                case IPB_P11dCategory.BalancingCharges: return P11dCategory.OtherExpenses;
                case IPB_P11dCategory.OtherBenefits: return P11dCategory.OtherExpenses;
                case IPB_P11dCategory.CarBenefit: return P11dCategory.OtherExpenses;
                case IPB_P11dCategory.FuelBenefit: return P11dCategory.OtherExpenses;
                case IPB_P11dCategory.QualifyingRelocationExpenses: return P11dCategory.QualifyingRelocationExpenses;
                case IPB_P11dCategory.GeneralExpensesAllowanceForBusinessTravel: return P11dCategory.OtherExpenses;
                case IPB_P11dCategory.GiftsInKind: return P11dCategory.OtherExpenses;
                case IPB_P11dCategory.VanFuelBenefit: return P11dCategory.OtherExpenses;
                default: return P11dCategory.OtherExpenses;
            }
        }

        public static CalculationMethod ToCommonCalculationMethod(this AdjustmentCalculationBasis calculationBasis)
        {
            // Each listed basis maps to the common method of the same name. An unlisted value
            // falls back to OnActualValue.
            switch (calculationBasis)
            {
                case AdjustmentCalculationBasis.OnActualValue: return CalculationMethod.OnActualValue;
                case AdjustmentCalculationBasis.PercentageHierarchical: return CalculationMethod.PercentageHierarchical;
                case AdjustmentCalculationBasis.PercentageOfSpecified: return CalculationMethod.PercentageOfSpecified;
                case AdjustmentCalculationBasis.DisplayOnlyRatePerUnit: return CalculationMethod.DisplayOnlyRatePerUnit;
                case AdjustmentCalculationBasis.BasedOnPreviousDisplayedRate: return CalculationMethod.BasedOnPreviousDisplayedRate;
                case AdjustmentCalculationBasis.SSPContra: return CalculationMethod.SSPContra;
                case AdjustmentCalculationBasis.ValueTimesPeriodsPaid: return CalculationMethod.ValueTimesPeriodsPaid;
                case AdjustmentCalculationBasis.ValueTimesSpecifiedRate: return CalculationMethod.ValueTimesSpecifiedRate;
                case AdjustmentCalculationBasis.Programmable: return CalculationMethod.Programmable;
                default: return CalculationMethod.OnActualValue;
            }
        }

        public static StatutoryLeaveType ToCommonStatutoryLeaveType(this BusinessStatutoryLeaveTypes leaveType)
        {
            // Only four values are named. Every other leave type, whatever it is, becomes
            // Maternity, and NoneOrSharedParental maps to SharedParental.
            switch (leaveType)
            {
                case BusinessStatutoryLeaveTypes.Adoption: return StatutoryLeaveType.Adoption;
                case BusinessStatutoryLeaveTypes.NoneOrSharedParental: return StatutoryLeaveType.SharedParental;
                case BusinessStatutoryLeaveTypes.Paternity: return StatutoryLeaveType.Paternity;
                case BusinessStatutoryLeaveTypes.Paternity_Adoption: return StatutoryLeaveType.PaternityAdoption;
                default: return StatutoryLeaveType.Maternity;
            }
        }


        public static DateTime AddWeeksOfAbsence(this DateTime baseDate, int weeksToAdd)
        {
            // Weeks are turned into days and share the same inclusive counting, so 2 weeks means
            // 14 days and ends 13 days after baseDate.
            return AddDaysOfAbsence(baseDate, weeksToAdd * 7);
        }

        public static DateTime AddDaysOfAbsence(this DateTime baseDate, int daysToAdd)
        {
            // The count is inclusive, so baseDate is day one. For example, 5 days gives baseDate
            // plus 4 days and 1 day gives baseDate itself, while zero or negative counts also
            // return baseDate unchanged.
            if (daysToAdd >= 1)
                return baseDate.AddDays(daysToAdd - 1);
            return baseDate;
        }

        public static int TaxYearFromFullPayrollPeriodNumber(this int payrollPeriodNumber)
        {
            // Integer division drops the last three digits. For example, 123045 gives 123.
            return payrollPeriodNumber / 1000;
        }
        public static int PeriodNumberFromFullPayrollPeriodNumber(this int payrollPeriodNumber)
        {
            // Only the last two digits are kept, so the hundreds digit is ignored by both helpers.
            // For example, 123045 gives 45. Negative input keeps its sign because C# remainders
            // follow the dividend.
            return payrollPeriodNumber % 100;
        }
    }
}
