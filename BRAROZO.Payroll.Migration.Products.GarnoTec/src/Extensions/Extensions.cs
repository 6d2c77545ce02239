/*
 * Translates the source system's numeric and text codes into the CommonAPI enums and strings used
 * by the migration. It also has helpers for dates, frequencies and string cleanup. Most converters
 * are a single switch that falls back to a fixed default for any unlisted code, so bad source data
 * never throws there. Payment method, statutory leave, AE worker status and new-starter deferral
 * go through an intermediate enum or converter first: parse or map the raw int, then map that
 * value onward.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using static BRAROZO.Payroll.Migration.Products.GarnoTec.Services.SourceService;

namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// Adjustment ids that IsAttachableAdjustmentId reports as attachable; only these ten
        /// values qualify.
        /// </summary>
        private static readonly List<int> _attachableIds = new List<int>()
        {
            5,8,14,15,16,17,18,19,22,23
        };

        /// <summary>
        /// Converts the value with Convert.ToDateTime, so T must be something that converts to a
        /// date. Returns true on or before 1900-01-01.
        /// </summary>
        public static bool IsAccess97MinDate<T>(this T databaseValueAsTypeT)
        {
            return (Convert.ToDateTime(databaseValueAsTypeT) <= Access97MinDate());
        }

        public static DateTime Access97MinDate()
        {
            return new DateTime(1900, 1, 1);
        }

        /// <summary>
        /// Bands weekly contracted hours. 0 gives NotRegular, under 16 gives LessThan16 (including
        /// negatives), 16 to under 24 gives MoreThan16, 24 to under 30 gives MoreThan24, and 30 and
        /// over gives MoreThan30. For example 20 maps to MoreThan16 and 37.5 to MoreThan30.
        /// </summary>
        public static HoursNormallyWorked ToHoursNormallyWorked(this decimal input)
        {
            var caseSwitchValue = input;
            // The loop body returns on its first pass, so this acts as a single check for zero
            // hours.
            while (caseSwitchValue == 0M)
            {
                return CommonAPI.HoursNormallyWorked.NotRegular;
            }

            if (input < 16)
            {
                return CommonAPI.HoursNormallyWorked.LessThan16;
            }
            else if (input < 24)
            {
                return CommonAPI.HoursNormallyWorked.MoreThan16;
            }
            else if (input < 30)
            {
                return CommonAPI.HoursNormallyWorked.MoreThan24;
            }
            else if (input >= 30)
            {
                return CommonAPI.HoursNormallyWorked.MoreThan30;
            }
            else
            {
                return CommonAPI.HoursNormallyWorked.NotRegular;
            }
        }

        /// <summary>
        /// Codes 0, 1 and 2 map to cash, BACS and cheque. Any other code falls back to cash.
        /// </summary>
        public static AttachmentPaymentMethod ToCommonAttachmentPaymentMethod(this int input)
        {
            switch (input)
            {
                case 0:
                    return AttachmentPaymentMethod.Cash;
                case 1:
                    return AttachmentPaymentMethod.Bacs;
                case 2:
                    return AttachmentPaymentMethod.Cheque;
                default:
                    return CommonAPI.AttachmentPaymentMethod.Cash;
            }
        }

        /// <summary>
        /// Codes 1 to 17 each map to one order type. Any other code is given the same type as code
        /// 1.
        /// </summary>
        public static IPPAttachmentType ToIPPAttachmentOrderType(this int input)
        {
            switch (input)
            {
                case 1:
                    return IPPAttachmentType.CCAEO;

                case 2:
                    return IPPAttachmentType.CTAEO;

                case 3:
                    return IPPAttachmentType.DEOCSA;

                case 4:
                    return IPPAttachmentType.ISDN;

                case 5:
                    return IPPAttachmentType.NPAEO;

                case 6:
                    return IPPAttachmentType.PAEO;

                case 7:
                    return IPPAttachmentType.JAEO;

                case 8:
                    return IPPAttachmentType.MAEO;

                case 9:
                    return IPPAttachmentType.SCAO;

                case 10:
                    return IPPAttachmentType.SCMA;

                case 11:
                    return IPPAttachmentType.SEA;

                case 12:
                    return IPPAttachmentType.FAEO;

                case 13:
                    return IPPAttachmentType.DEOCMS;

                case 14:
                    return IPPAttachmentType.DEA;

                case 15:
                    return IPPAttachmentType.DEAHIGHER;

                case 16:
                    return IPPAttachmentType.FPAEO;

                case 17:
                    return IPPAttachmentType.WCTAEO;


                default:
                    return IPPAttachmentType.CCAEO;
            }
        }

        /// <summary>
        /// Normalises a frequency code after upper-casing it, accepting either the one-character
        /// code or its four-letter word. For example "forn" becomes "2". Unknown text falls back to
        /// weekly "W".
        /// </summary>
        public static string ToPayFrequency(this string input)
        {
            string caseSwitchValue = input.ToUpper();
            switch (caseSwitchValue)
            {
                case "M":
                case "MONT":
                    return "M";

                case "W":
                case "WEEK":
                    return "W";

                case "2":
                case "FORN":
                    return "2";

                case "4":
                case "LUNA":
                    return "4";

                default:
                    return "W";
            }
        }

        /// <summary>
        /// Gives pay periods per year for the codes ToPayFrequency produces: M is 12, W is 52, 2 is
        /// 26 and 4 is 13. Anything else counts as weekly (52).
        /// </summary>
        public static int ToIPPFrequency(this string input)
        {
            string caseSwitchValue = input.ToUpper();
            switch (caseSwitchValue)
            {
                case "M":
                    return 12;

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
        /// Defaults to ordinal case-insensitive comparison. Two nulls compare equal and a null
        /// never equals a non-null string.
        /// </summary>
        public static bool EqualsString(this string firstValue, string secondValue, StringComparison comparisonType = StringComparison.OrdinalIgnoreCase)
        {
            return string.Equals(firstValue, secondValue, comparisonType);
        }

        /// <summary>
        /// Treats null, empty and whitespace-only text as missing and substitutes defaultValue.
        /// </summary>
        public static string ValidString(this string input, string defaultValue)
        {
            if (string.IsNullOrWhiteSpace(input))
                return defaultValue;

            return input;
        }

        /// <summary>
        /// Giro and cheque both become cheque. A code with no named IPPPaymentMethod member reaches
        /// the default and becomes Unknown.
        /// </summary>
        public static PaymentMethod ToPaymentMethod(this int input)
        {
            switch (input.ToIPPPaymentMethod())
            {
                case IPPPaymentMethod.Giro:
                case IPPPaymentMethod.Cheque:
                    return PaymentMethod.Cheque;
                case IPPPaymentMethod.Cash:
                    return PaymentMethod.Cash;

                case IPPPaymentMethod.BACS:
                    return PaymentMethod.Bacs;

                default:
                    return PaymentMethod.Unknown;
            }
        }

        /// <summary>
        /// Enum.TryParse accepts any numeric string, so an int with no named member comes back as
        /// that raw numeric value rather than the BACS fallback.
        /// </summary>
        public static IPPPaymentMethod ToIPPPaymentMethod(this int input)
        {

            IPPPaymentMethod paymentMethod;
            if (Enum.TryParse(input.ToString(), out paymentMethod))
                return paymentMethod;
            return IPPPaymentMethod.BACS;
        }

        /// <summary>
        /// Parses the int into IPPStatutoryLeaveType and maps it to the common leave type. Codes
        /// with no matching case, including unnamed numeric values, become Maternity.
        /// </summary>
        public static CommonAPI.StatutoryLeaveType ToCommonStatutoryLeaveType(this int input)
        {
            var caseSwitchValue = input.ToIPPStatutoryLeaveType();
            switch (caseSwitchValue)
            {
                case IPPStatutoryLeaveType.SAP:
                    return CommonAPI.StatutoryLeaveType.Adoption;
                case IPPStatutoryLeaveType.SMP:
                    return CommonAPI.StatutoryLeaveType.Maternity;
                case IPPStatutoryLeaveType.OSPPA:
                    return CommonAPI.StatutoryLeaveType.PaternityAdoption;
                case IPPStatutoryLeaveType.OSPPB:
                    return CommonAPI.StatutoryLeaveType.Paternity;
                case IPPStatutoryLeaveType.SSP:
                    return CommonAPI.StatutoryLeaveType.Sick;
                case IPPStatutoryLeaveType.ShPPA:
                    return CommonAPI.StatutoryLeaveType.SharedParentalAdoption;
                case IPPStatutoryLeaveType.ShPPB:
                    return CommonAPI.StatutoryLeaveType.SharedParental;
                case IPPStatutoryLeaveType.SPBP:
                    return CommonAPI.StatutoryLeaveType.Bereavement;
                case IPPStatutoryLeaveType.SNCP:
                    return CommonAPI.StatutoryLeaveType.NeonatalCare;
                default:
                    return CommonAPI.StatutoryLeaveType.Maternity;
            }
        }

        /// <summary>
        /// As with ToIPPPaymentMethod, numeric text always parses, so the SMP fallback applies only
        /// if parsing fails.
        /// </summary>
        public static IPPStatutoryLeaveType ToIPPStatutoryLeaveType(this int input)
        {
            IPPStatutoryLeaveType paymentMethod;
            if (Enum.TryParse(input.ToString(), out paymentMethod))
                return paymentMethod;
            return IPPStatutoryLeaveType.SMP;
        }

        /// <summary>
        /// Expects exactly eight characters laid out as year, month, day. Blank input, any other
        /// length, or an impossible date such as month 13 gives null.
        /// </summary>
        public static DateTime? ToDateFromYYYYMMDD(this string input)
        {
            DateTime outputDate = DateTime.MinValue;
            if (!input.IsBlank() && input.Length == 8)
            {

                string dd = input.Substring(6, 2);
                string mm = input.Substring(4, 2);
                string yyyy = input.Substring(0, 4);

                // Rebuilds the value as day/month/year and parses it with that exact format and the
                // invariant culture. A failed parse leaves MinValue, which the check below turns
                // into null.
                DateTime.TryParseExact(dd + "/" + mm + "/" + yyyy, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out outputDate);
            }

            // A successful parse can never produce MinValue, so this comparison separates parsed
            // dates from failures.
            if (outputDate > DateTime.MinValue)
                return outputDate;

            return null;
        }


        /// <summary>
        /// Passes straight through to Utils.Encrypt with the same case-sensitivity flag.
        /// </summary>
        public static string EncryptPassword(this string passwordString, bool caseSensitive = false)
        {
            return Utils.Encrypt(passwordString, caseSensitive);
        }

        public static string DecryptPassword(this string passwordString, bool caseSensitive = false)
        {
            return Utils.Decrypt(passwordString, caseSensitive);
        }

        public static int DecryptCompaniesAllowed(this int companyLimit)
        {
            return Utils.DecryptCompaniesNumber(companyLimit);
        }

        /// <summary>
        /// Only code 2 selects the last-weekday style. Codes 1 and 3 and all others keep the same
        /// date.
        /// </summary>
        public static PaymentDateType ToPaymentDateType(this int input)
        {
            switch (input)
            {
                case 1:
                    return PaymentDateType.SameDate;

                case 2:
                    return PaymentDateType.LastXxxday;

                case 3:
                    return PaymentDateType.SameDate;

                default:
                    return PaymentDateType.SameDate;
            }
        }

        /// <summary>
        /// True only for ids in _attachableIds, for example 14 but not 13.
        /// </summary>
        public static bool IsAttachableAdjustmentId(this int compID)
        {
            return _attachableIds.Contains(compID);
        }

        /// <summary>
        /// Codes 1 to 4 map to single, married, widowed and divorced. Code 5 and anything unlisted
        /// become Unknown.
        /// </summary>
        public static MaritalStatus ToMaritalStatus(this int maritalStatus)
        {
            switch (maritalStatus)
            {
                case 1:
                    return CommonAPI.MaritalStatus.Single;

                case 2:
                    return CommonAPI.MaritalStatus.Married;

                case 3:
                    return CommonAPI.MaritalStatus.Widowed;

                case 4:
                    return CommonAPI.MaritalStatus.Divorced;

                case 5:
                    return CommonAPI.MaritalStatus.Unknown;

                default:
                    return CommonAPI.MaritalStatus.Unknown;
            }
        }

        /// <summary>
        /// Unlisted codes fall back to the same value as code 1.
        /// </summary>
        public static OverseasSecondmentStatus ToOverseasSecondmentStatus(this int secondmentStatus)
        {
            switch (secondmentStatus)
            {
                case 1:
                    return OverseasSecondmentStatus.MoreThan183Days;

                case 2:
                    return OverseasSecondmentStatus.LessThan183Days;

                case 3:
                    return OverseasSecondmentStatus.BothInAndOutOfUK;

                default:
                    return OverseasSecondmentStatus.MoreThan183Days;
            }
        }

        /// <summary>
        /// Codes 0, 1 and 2 map to days, weeks and months. Any other code means no deferral.
        /// </summary>
        public static DeferralPeriod ToDeferralPeriod(this int deferralPeriod)
        {
            switch (deferralPeriod)
            {
                case 0: return DeferralPeriod.Days;
                case 1: return DeferralPeriod.Weeks;
                case 2: return DeferralPeriod.Months;
                default: return DeferralPeriod.None;
            }
        }

        /// <summary>
        /// Returns false for a day or week deferral, and true for months and for any code outside 0
        /// to 2. For example 1 gives false, 2 gives true and 5 (None) gives true.
        /// </summary>
        public static bool ToNewStarterDeferralType(this int postponementPeriod)
        {
            DeferralPeriod deferralPeriod = ToDeferralPeriod(postponementPeriod);
            switch (deferralPeriod)
            {
                case DeferralPeriod.Days:
                case DeferralPeriod.Weeks:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Codes 0 to 4 map in order. Unlisted codes become None, which ToAeWorkerStatus then turns
        /// into NotSet.
        /// </summary>
        public static IPPAEWorkerStatus ToIPPAEWorkerStatus(this int input)
        {
            switch (input)
            {
                case 0: return IPPAEWorkerStatus.None;
                case 1: return IPPAEWorkerStatus.EligibleJobHolder;
                case 2: return IPPAEWorkerStatus.NonEligibleJobHolder;
                case 3: return IPPAEWorkerStatus.EntitledWorker;
                case 4: return IPPAEWorkerStatus.Exclude;
                default: return IPPAEWorkerStatus.None;
            }
        }

        //AE Worker Status
        public static AEWorkerStatus ToAeWorkerStatus(this IPPAEWorkerStatus input)
        {
            switch (input)
            {
                case IPPAEWorkerStatus.None:
                    return AEWorkerStatus.NotSet;
                case IPPAEWorkerStatus.EligibleJobHolder:
                    return AEWorkerStatus.EligibleJobHolder;
                case IPPAEWorkerStatus.NonEligibleJobHolder:
                    return AEWorkerStatus.NonEligibleJobHolder;
                case IPPAEWorkerStatus.EntitledWorker:
                    return AEWorkerStatus.EntitledWorker;
                case IPPAEWorkerStatus.Exclude:
                    return AEWorkerStatus.Exclude;
                default:
                    return AEWorkerStatus.NotSet;
            }
        }


        /// <summary>
        /// Upper-cases the text first, so lower-case letters survive, then strips everything
        /// outside A-Z, 0-9 and the allowed characters. For example "ab-12 c" becomes "AB12C", or
        /// "AB12 C" when " " is allowed. The allowed characters are placed unescaped inside a regex
        /// character class, so characters such as ']', '\' or '-' act as regex syntax.
        /// </summary>
        public static string RemoveUnwantedCharacters(this string input, string allowSpecialCharacters="")
        {
            // Regex for character to replace
            Regex regex = new Regex("[^A-Z0-9" + allowSpecialCharacters + "]");

            return regex.Replace(input.ToUpper(), "");
        }

        //Contractor Payroll - Rates
        public static PayBasis ToCommonPayBasis(this string rateIndicator)
        {
            // The comparison is exact and case-sensitive, so "h", null or any other text all give
            // Monthly.
            if (rateIndicator == "H")
                return PayBasis.Hourly;
            else 
                return PayBasis.Monthly;
        }

        //CIS
        public static string ToSubcontractorType(this int input)
        {
            // Codes 2, 3 and 4 give partnership, trust and company. Everything else, including 1,
            // gives SoleTrader.
            switch (input)
            {
                case 2:
                    return "Partnership";
                case 3:
                    return "Trust";
                case 4:
                    return "Company";
                default:
                    return "SoleTrader";
            }
        }

        /// <summary>
        /// Codes 1 to 3 become the letters A to C. Any other code gives an empty string, meaning no
        /// declaration.
        /// </summary>
        public static string ToStarterDeclaration(this int input)
        {
            switch (input)
            {
                case 1:
                    return "A";
                case 2:
                    return "B";
                case 3:
                    return "C";
                default:
                    return "";
            }
        }

        //AE Exclusion
        public static AeExclusionCode ToAeExclusionCode(this int maritalStatus)
        {
            // Codes 1 and 2 mean an age-range exclusion. Every other code, listed or not, gives
            // NotKnown.
            switch (maritalStatus)
            {
                case 1:
                    return AeExclusionCode.OutsideOfAgeRange;

                case 2:
                    return AeExclusionCode.OutsideOfAgeRange;

                case 7:
                    return AeExclusionCode.NotKnown;

                case 8:
                    return AeExclusionCode.NotKnown;

                case 9:
                    return AeExclusionCode.NotKnown;

                case 10:
                    return AeExclusionCode.NotKnown;

                default:
                    return AeExclusionCode.NotKnown;
            }
        }

        //CIS
        public static CISTaxStatus ToCISTaxStatus(this int input)
        {
            // Code 2 is gross and 3 is net of standard deduction. Code 1 and any unlisted code
            // give the higher-deduction status.
            switch (input)
            {
                case 1:
                    return CISTaxStatus.NetOfHigherDeduction;
                case 2:
                    return CISTaxStatus.Gross;
                case 3:
                    return CISTaxStatus.NetOfStandardDeduction;
                default:
                    return CISTaxStatus.NetOfHigherDeduction;
            }
        }

    }
}
