/*
 * Translates FlexiPay text codes into the common API's enums and short codes. Each converter is a
 * switch with a catch-all arm, so an unrecognised value maps silently to a fixed fallback instead
 * of failing. Case handling differs between methods: some upper-case or lower-case the input
 * first, while others compare exactly. Methods that change case throw on null input, but
 * exact-match methods send null to their fallback. There are also small string helpers and a
 * conversion that falls back to a default value.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Extensions
{
    public static class FlexiPayExtensions
    {
        public static AttachmentOrderType ToAttachmentOrderType(this string input)
        {
            // Upper-casing lets "p" and "P" both match. Any unlisted letter becomes Bailiff, the
            // same result as "N".
            return input.ToUpper() switch
            {
                "P" => AttachmentOrderType.ECStudentLoan,
                "F" => AttachmentOrderType.Aeo,
                "E" => AttachmentOrderType.Maintenance,
                "N" => AttachmentOrderType.Bailiff,
                "H" => AttachmentOrderType.HomeOfficeDebt,
                "O" => AttachmentOrderType.TradeUnionFees,
                "M" => AttachmentOrderType.AeoNp,
                "I" => AttachmentOrderType.Insolvency,
                "A" => AttachmentOrderType.AccessToWork,
                "C" => AttachmentOrderType.AttachmentStudentLoanCustomerContribution,
                "V" => AttachmentOrderType.CourtFee,
                "T" => AttachmentOrderType.CourtFeeNonMolestation,
                "U" => AttachmentOrderType.CourtFeeArrearsOfMaintenance,
                _ => AttachmentOrderType.Bailiff
            };
        }

        public static string ToPayFrequency(this string input)
        {
            // Returns single-character frequency codes, so "4-Weekly" gives "4". Anything
            // unlisted, such as "ANNUAL", gives "W".
            return input.ToUpper() switch
            {
                "MONTHLY" => "M",
                "WEEKLY" => "W",
                "FORTNIGHTLY" => "2",
                "4-WEEKLY" => "4",
                _ => "W"
            };
        }

        public static PaymentMethod ToPaymentMethod(this string input)
        {
            // Case-sensitive, so "Cash" maps to Unknown. A null input also reaches the default
            // arm.
            return input switch
            {
                "cash" => PaymentMethod.Cash,
                "cheque" or "giro" => PaymentMethod.Cheque,
                "credit" or "autopay" => PaymentMethod.Credit,
                "bacs" => PaymentMethod.Bacs,
                _ => PaymentMethod.Unknown
            };
        }

        public static int ToStudentLoanPlanType(this string input)
        {
            // Returns the enum's integer value. Unknown or null input gives the Plan1 value.
            return input switch
            {
                "plan_1" => (int)StudentLoanPlan.Plan1,
                "plan_2" => (int)StudentLoanPlan.Plan2,
                "scottish" => (int)StudentLoanPlan.PlanScot,
                _ => (int)StudentLoanPlan.Plan1
            };
        }

        public static StatutoryLeaveType ToCommonStatutoryLeaveType(this string input)
        {
            // Unlisted leave types fall back to Maternity.
            return input.ToLower() switch
            {
                "adoption" => StatutoryLeaveType.Adoption,
                "bereavement" => StatutoryLeaveType.Bereavement,
                "maternity" => StatutoryLeaveType.Maternity,
                "shared_parental" => StatutoryLeaveType.SharedParental,
                "paternity" => StatutoryLeaveType.Paternity,
                "neonatal_care" => StatutoryLeaveType.NeonatalCare,
                _ => StatutoryLeaveType.Maternity,
            };
        }

        public static AEWorkerStatus ToAeWorkerStatus(this string input, bool? exclude)
        {
            // A true exclude flag wins before input is read, so input may be null here. A flag
            // that is null or false falls through to the text mapping.
            if (exclude == true)
            {
                return AEWorkerStatus.Exclude;
            }
            return input.ToLower() switch
            {
                "undetermined" => AEWorkerStatus.NotSet,
                "eligible_jobholder" => AEWorkerStatus.EligibleJobHolder,
                "ineligible_jobholder" => AEWorkerStatus.NonEligibleJobHolder,
                "entitled_worker" => AEWorkerStatus.EntitledWorker,
                "exclude" => AEWorkerStatus.Exclude,
                _ => AEWorkerStatus.NotSet,
            };
        }

        public static string RemoveUnwantedCharacters(this string input, string allowSpecialCharacters = "")
        {
            // The allowed characters are inserted as-is into a character class, so characters such
            // as ']' or '\' must be escaped. Example: "ab-12 c" with " " allowed is upper-cased to
            // "AB-12 C", then the hyphen is removed, giving "AB12 C".
            Regex rgx = new Regex($"[^A-Z0-9{allowSpecialCharacters}]");
            return rgx.Replace(input.ToUpper(), "");
        }
        public static HoursNormallyWorked ToHoursWorked (this string input)
        {
            // Exact match only. Null or unknown text gives MoreThan30, and "16_to_24" maps to
            // MoreThan16.
            return input switch
            {
                "up_to_16" => HoursNormallyWorked.LessThan16,
                "16_to_24" => HoursNormallyWorked.MoreThan16,
                "24_to_30" => HoursNormallyWorked.MoreThan24,
                "other" => HoursNormallyWorked.NotRegular,
                _ => HoursNormallyWorked.MoreThan30
            };
        }
        public static string FormatWith(this string format, params object[] args)
        {
            // string.Format throws FormatException when a placeholder index exceeds the number of
            // arguments.
            return string.Format(format, args);
        }

        /// <summary>
        /// Not an extension method. It converts through the string form of input, so
        /// ConvertToSafe&lt;int&gt;("42") gives 42. A null input or a parse failure is caught and
        /// returns defaultValue, so ConvertToSafe&lt;int&gt;("abc", 5) gives 5.
        /// </summary>
        public static T ConvertToSafe<T>(object input, T defaultValue = default)
        {
            try
            {
                var converter = TypeDescriptor.GetConverter(typeof(T));
                if (converter != null)
                {
                    dynamic result = converter.ConvertFromString(input.ToString());
                    return (T)result;
                }
                return defaultValue;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
