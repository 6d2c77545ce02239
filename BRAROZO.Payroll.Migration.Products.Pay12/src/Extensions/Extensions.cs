/*
 * Extension helpers the 12Pay source service uses to turn the source database's text codes, names
 * and dates into common migration values. Most are case-sensitive string switches that return a
 * fixed default for unknown or null input. The frequency helpers translate between 12Pay frequency
 * names and single-character codes and give period multipliers. The name helpers split a forenames
 * field. CreateCode, CreateUniqueCode and BuildNewCode together make short upper-case codes that
 * do not clash with a list of codes already taken.
 */
#region Using Directives

using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.Products.Pay12.Services;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;

#endregion Using Directives
namespace BRAROZO.Payroll.Migration.Products.Pay12.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// BlankDate itself counts as blank, as does any earlier date, including DateTime.MinValue.
        /// </summary>
        public static bool IsBlank(this DateTime p_Date)
        {
            return p_Date <= BlankDate;
        }

        /// <summary>
        /// Case-insensitive ordinal by default. Two nulls compare equal, and null against any text
        /// is unequal.
        /// </summary>
        public static bool EqualsString(this string firstValue, string secondValue, StringComparison comparisonType = StringComparison.OrdinalIgnoreCase)
        {
            return string.Equals(firstValue, secondValue, comparisonType);
        }

        /// <summary>
        /// Whitespace-only input counts as missing, so "  " returns defaultValue.
        /// </summary>
        public static string ValidString(this string input, string defaultValue)
        {
            return (string.IsNullOrWhiteSpace(input) ? defaultValue : input);
        }

        /// <summary>
        /// "Bank" maps to Credit. Any other text, differently cased text or null gives Unknown.
        /// </summary>
        public static PaymentMethod ToPaymentMethod(this string input)
        {
            switch (input)
            {
                case "Bank":
                    return PaymentMethod.Credit;

                case "Cash":
                    return PaymentMethod.Cash;

                case "Cheque":
                    return PaymentMethod.Cheque;

                default:
                    return PaymentMethod.Unknown;
            }
        }
        /// <summary>
        /// Unknown or null input gives Maternity. "SHARED" and "ASHARED" both map to
        /// SharedParental. "PADOPTION" and "APATERNITY" map to PaternityAdoption, while
        /// "APADOPTION" maps to plain Adoption.
        /// </summary>
        public static StatutoryLeaveType ToCommonStatutoryLeaveType(this string input)
        {
            switch (input)
            {
                case "MATERNITY":
                    return StatutoryLeaveType.Maternity;

                case "SICKNESS":
                    return StatutoryLeaveType.Sick;

                case "PATERNITY":
                    return StatutoryLeaveType.Paternity;

                case "ADOPTION":
                    return StatutoryLeaveType.Adoption;

                case "SHARED":
                case "ASHARED":
                    return StatutoryLeaveType.SharedParental;

                case "BEREAVEMENT":
                    return StatutoryLeaveType.Bereavement;

                case "PADOPTION":
                case "APATERNITY":
                    return StatutoryLeaveType.PaternityAdoption;

                case "APADOPTION":
                    return StatutoryLeaveType.Adoption;

                default:
                    return StatutoryLeaveType.Maternity;
            }
        }

        /// <summary>
        /// Unknown or null input gives Holiday, the same as "HOLIDAY".
        /// </summary>
        public static NonStatutoryType ToCommonNoneStatutoryLeaveType(this string input)
        {
            switch (input)
            {
                case "UNAUTHORISED":
                    return NonStatutoryType.Unauthorised;

                case "HOLIDAY":
                    return NonStatutoryType.Holiday;

                case "COMPASSION":
                    return NonStatutoryType.Compassion;

                case "AUTHORISED":
                    return NonStatutoryType.Authorised;

                default:
                    return NonStatutoryType.Holiday;
            }
        }

        /// <summary>
        /// "Day" and "Same" both map to SameDate. Everything else, including "Last" and null, gives
        /// LastDay.
        /// </summary>
        public static PaymentDateType ToPaymentDateType(this string input)
        {
            switch (input)
            {
                case "Day":
                    return PaymentDateType.SameDate;

                case "Last":
                    return PaymentDateType.LastDay;

                case "Same":
                    return PaymentDateType.SameDate;

                default:
                    return PaymentDateType.LastDay;
            }
        }

        /// <summary>
        /// Turns a 12Pay frequency name into the single-character code stored on Payroll.Frequency.
        /// To12PayFrequency reverses it, so "Half" becomes "B" and back to "Half". Both default to
        /// monthly.
        /// </summary>
        public static string ToFrequency(this string input)
        {
            switch (input)
            {
                case "Month": return "M";
                case "Week": return "W";
                case "Fortnight": return "2";
                case "FourWeek": return "4";
                case "Quarter": return "Q";
                case "Half": return "B";
                case "Year": return "A";
                default: return "M";
            }
        }

        public static string To12PayFrequency(this string input)
        {
            switch (input)
            {
                case "M": return "Month";
                case "W": return "Week";
                case "2": return "Fortnight";
                case "4": return "FourWeek";
                case "Q": return "Quarter";
                case "B": return "Half";
                case "A": return "Year";
                default: return "Month";
            }
        }

        /// <summary>
        /// True for the frequencies counted in months: monthly, quarterly, half-yearly and yearly.
        /// </summary>
        public static bool IsMonthly(this string frequency)
        {
            return frequency == "M" || frequency == "Q" || frequency == "B" || frequency == "A";
        }

        /// <summary>
        /// Takes a frequency code, not a name, and converts it to a name first. Month and Week both
        /// give 1, so the result counts months for monthly codes and weeks for weekly ones. For
        /// example, "Q" gives "Quarter" and then 3, and "4" gives 4. An unknown code becomes
        /// "Month" and gives 1.
        /// </summary>
        public static int ToMultiplier(this string input)
        {
            var frequency = input.To12PayFrequency();

            switch (frequency)
            {
                case "Month":
                case "Week": return 1;
                case "Fortnight": return 2;
                case "FourWeek": return 4;
                case "Quarter": return 3;
                case "Half": return 6;
                case "Year": return 12;
                default: return 1;
            }
        }

        /// <summary>
        /// Takes the long frequency name. A code such as "M" is not listed and falls to the default
        /// of 7.
        /// </summary>
        public static int ToDaysInFrequency(this string input)
        {
            switch (input)
            {
                case "Month": return 30;
                case "Week": return 7;
                case "Fortnight": return 14;
                case "FourWeek": return 28;
                case "Quarter": return 91;
                case "Half": return 182;
                case "Year": return 365;
                default: return 7;
            }
        }
        public static MaritalStatus ToMaritalStatus(this string maritalStatus)
        {
            // Upper-cases first, so "m" and "M" both give Married. A null status throws
            // NullReferenceException here.
            switch (maritalStatus.ToUpper())
            {
                case "S":
                    return MaritalStatus.Single;
                case "M":
                    return MaritalStatus.Married;
                case "D":
                    return MaritalStatus.Divorced;
                case "W":
                    return MaritalStatus.Widowed;
                case "P":
                    return MaritalStatus.CivilPartnership;
                default:
                    return MaritalStatus.Unknown;
            }
        }

        public static string GetFirstname(this string forenames)
        {
            // Trims the text, splits on single spaces and takes the first piece, so "  Anne Marie
            // " gives "Anne". Empty text gives an empty string.
            return forenames.Trim().Split(' ').FirstOrDefault().Trim();
        }
        public static string GetMiddleNames(this string forenames)
        {
            // The input is not trimmed, so a leading space makes the first piece empty. In that
            // case the first name stays among the middle names: " Anne Marie" gives "Anne Marie".
            // A single name gives an empty string.
            var names = forenames.Split(' ').ToList();
            names.RemoveAt(0);
            return string.Join(" ", names);
        }

        /// <summary>
        /// Takes the first letter of each middle name, leaving out the first name. For example,
        /// "John Paul George" gives "PG". When there are no middle names, the result is null rather
        /// than empty.
        /// </summary>
        public static string GetInitials(this string forenames)
        {
            var middleNames = forenames.GetMiddleNames();

            if (middleNames.IsBlank())
                return null;

            // Removing empty entries here stops doubled spaces in the middle names from reaching
            // Substring as empty strings.
            var names = middleNames.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            string initials = "";

            names.ForEach(x=> {
                initials += x.Substring(0, 1);
            });

            return initials;
        }

        /// <summary>
        /// Upper-cases the text and strips it to A-Z and 0-9, cuts it to 20 characters and then
        /// adds a number until the code is not in codes. For example, "Night shift" gives
        /// "NIGHTSHIFT", or "NIGHTSHIFT2" if that is taken. The result is not added to codes, so
        /// the caller must record it.
        /// </summary>
        public static string CreateCode(this string code, List<string> codes)
        {
            var maxLength = 20;
            // attempt starts at 1 and is raised before the first rebuild, so the first suffix
            // tried is 2.
            var attempt = 1;

            var newCode = RemoveUnwantedCharacters(code);

            if (newCode.Length > maxLength)
                newCode = newCode.Substring(0, maxLength);

            return CreateUniqueCode(codes, newCode, newCode, ref attempt, maxLength);
        }

        /// <summary>
        /// Each retry rebuilds from origCode rather than from the previous try, so suffixes replace
        /// each other ("A2", then "A3") instead of piling up. attempt is passed by ref, so the
        /// caller sees the last number tried.
        /// </summary>
        public static string CreateUniqueCode(List<string> codes, string origCode, string code, ref int attempt, int maxLength)
        {
            while (codes.CodeAlreadyExists(code))
            {
                attempt++;
                code = origCode.BuildNewCode(attempt, maxLength);
            }

            return code;
        }

        /// <summary>
        /// List.Contains compares ordinally and is case-sensitive. This does not matter for
        /// CreateCode, whose codes are already upper case.
        /// </summary>
        public static bool CodeAlreadyExists(this List<string> codes, string code)
        {
            return codes.Contains(code);
        }

        /// <summary>
        /// Unknown or null input gives MoreThan183Days, the same as "Stay183DaysOrMore".
        /// </summary>
        public static OverseasSecondmentStatus ToOverseasSecondmentStatus(this string secondmentStatus)
        {
            switch (secondmentStatus)
            {
                case "Stay183DaysOrMore":
                    return OverseasSecondmentStatus.MoreThan183Days;

                case "StayLessThan183Days":
                    return OverseasSecondmentStatus.LessThan183Days;

                case "InAndOutUKLivingAbroad":
                    return OverseasSecondmentStatus.BothInAndOutOfUK;

                default:
                    return OverseasSecondmentStatus.MoreThan183Days;
            }
        }
        
        /// <summary>
        /// Unknown or null input gives None.
        /// </summary>
        public static CommonAPI.DeferralPeriod ToDeferralPeriod(this string deferralPeriod)
        {
            switch (deferralPeriod)
            {
                case "Days":
                    return CommonAPI.DeferralPeriod.Days;

                case "Weeks":
                    return CommonAPI.DeferralPeriod.Weeks;

                case "Months":
                    return CommonAPI.DeferralPeriod.Months;

                case "StartOfNextPayPeriod":
                    return CommonAPI.DeferralPeriod.StartofNextPayPeriod;

                case "StartOfNextPlus1PayPeriod":
                    return CommonAPI.DeferralPeriod.StartofNextPayPeriodPlusOne;

                default:
                    return CommonAPI.DeferralPeriod.None;
            }
        }

        /// <summary>
        /// Only Days and Weeks give false. Months, both pay-period options, None and any unlisted
        /// value give true.
        /// </summary>
        public static bool ToNewStarterDeferralType(this string postponementPeriod)
        {
            var result = postponementPeriod.ToDeferralPeriod();
            switch (result)
            {                
                case CommonAPI.DeferralPeriod.Days:
                case CommonAPI.DeferralPeriod.Weeks:
                    return false;

                case CommonAPI.DeferralPeriod.Months:                    
                case CommonAPI.DeferralPeriod.StartofNextPayPeriod :
                case CommonAPI.DeferralPeriod.StartofNextPayPeriodPlusOne:
                default:
                    return true;
            }
        }
        /// <summary>
        /// Matches the source spelling "Jobholder" with a lower-case h, case-sensitively. Any other
        /// text gives NotSet.
        /// </summary>
        public static AEWorkerStatus ToAeWorkerStatus(this string input)
        {
            switch (input)
            {
                case "EligibleJobholder":
                    return AEWorkerStatus.EligibleJobHolder;

                case "NonEligibleJobholder":
                    return AEWorkerStatus.NonEligibleJobHolder;

                case "EntitledWorker":
                    return AEWorkerStatus.EntitledWorker;

                case "ExcludedFromAE":
                    return AEWorkerStatus.Exclude;

                default:
                    return AEWorkerStatus.NotSet;
            }
        }
        /// <summary>
        /// Upper-cases the input and then removes every character outside A-Z, 0-9 and
        /// allowSpecialCharacters. For example, "st. John's" gives "STJOHNS".
        /// allowSpecialCharacters is placed inside the character class as written, so characters
        /// such as "-", "]" or "\" keep their regex meaning there.
        /// </summary>
        public static string RemoveUnwantedCharacters(this string input, string allowSpecialCharacters = "")
        {
            var regexItem = new Regex($"[^A-Z0-9{allowSpecialCharacters}]");
            return regexItem.Replace(input.ToUpper(), "");
        }

        /// <summary>
        /// Appends attempt when the result fits within maxLength. Otherwise it drops as many
        /// trailing characters as attempt has digits. For example, a 20-character code with attempt
        /// 2 loses 1 character and ends in "2", and with attempt 10 it loses 2 characters and ends
        /// in "10".
        /// </summary>
        public static string BuildNewCode(this string origCode, int attempt, int maxLength)
        {
            var checkLength = $"{origCode}{attempt}".Length;
            return checkLength <= maxLength ? $"{origCode}{attempt}" : $"{origCode.Substring(0, (origCode.Length - attempt.ToString().Length))}{attempt}";
        }

        /// <summary>
        /// Each source band moves up one step when mapped: "LessThan24" gives MoreThan16 and
        /// "LessThan30" gives MoreThan24. "Actual" and "Other" give NotRegular. Any other value,
        /// including null, gives MoreThan30.
        /// </summary>
        public static HoursNormallyWorked ToHoursWorked(this string input)
        {
            switch (input)
            {
                case "LessThan16":
                    return HoursNormallyWorked.LessThan16;

                case "LessThan24":
                    return HoursNormallyWorked.MoreThan16;

                case "LessThan30":
                    return HoursNormallyWorked.MoreThan24;

                case "Actual":
                case "Other":
                    return HoursNormallyWorked.NotRegular;

                default:
                    return HoursNormallyWorked.MoreThan30;
            }
        }

        /// <summary>
        /// Unknown or null input gives NetOfHigherDeduction, the same as "High".
        /// </summary>
        public static CISTaxStatus ToCISTaxStatus(this string input)
        {
            switch (input)
            {
                case "High":
                    return CISTaxStatus.NetOfHigherDeduction;

                case "Low":
                    return CISTaxStatus.NetOfStandardDeduction;

                case "Gross":
                    return CISTaxStatus.Gross;

                default:
                    return CISTaxStatus.NetOfHigherDeduction;
            }
        }

        /// <summary>
        /// True only when the number equals one of the AttachmentOfEarnings values, 7801 to 7812.
        /// </summary>
        public static bool IsAOE(this int sequenceNumber)
        {
            return Enum.IsDefined(typeof(AttachmentOfEarnings), sequenceNumber);
        }

        /// <summary>
        /// GetPeriodSalary converts the BASIC element's PaymentFreq here. "Period" and any unknown
        /// or null value give Period, which sends it to its payroll-frequency scaling branch.
        /// </summary>
        public static PaymentFrequency ToPaymentFrequency(this string input)
        {
            switch (input)
            {
                case "Week":
                    return PaymentFrequency.Week;

                case "Month":
                    return PaymentFrequency.Month;

                case "Period":
                    return PaymentFrequency.Period;

                case "Year":
                    return PaymentFrequency.Year;

                default:
                    return PaymentFrequency.Period;
            }
        }

        /// <summary>
        /// The codes match the AttachmentOfEarnings member names. "AOE" gives Aeo while "AEO" gives
        /// AeoP. All three council tax codes share Ctaeo. Unknown or null input gives AeoNp, the
        /// same as "AOENP".
        /// </summary>
        public static AttachmentOrderType ToAttachmentOrderType(this string input)
        {
            switch (input)
            {
                case "AOE":
                    return AttachmentOrderType.Aeo;

                case "AEO":
                    return AttachmentOrderType.AeoP;

                case "DOE":
                    return AttachmentOrderType.Deo;

                case "CMA":
                    return AttachmentOrderType.Cma;

                case "EA":
                    return AttachmentOrderType.Ea;

                case "DEA":
                    return AttachmentOrderType.Dea;

                case "HDEA":
                    return AttachmentOrderType.DeaFixed;

                case "AOENP":
                    return AttachmentOrderType.AeoNp;

                case "CTPRE07":
                case "CTPRE98":
                case "CTPOST07":
                    return AttachmentOrderType.Ctaeo;

                case "CTWALES":
                    return AttachmentOrderType.CtaeoWales;

                default:
                    return AttachmentOrderType.AeoNp;
            }
        }

        /// <summary>
        /// IsBlank compares against this field. It is a static field that is not readonly, so
        /// assigning it changes what every IsBlank call treats as blank.
        /// </summary>
        public static DateTime BlankDate = new DateTime(1900, 1, 1);
    }
}
