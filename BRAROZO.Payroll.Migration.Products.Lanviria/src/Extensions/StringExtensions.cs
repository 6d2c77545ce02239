/*
 * Turns text codes from the source system into common API values and formats, and adds small
 * string helpers used across the product code. ToPayFrequency and ToLanviriaFrequency accept
 * either the one-character or the four-letter form, ignore case, convert in opposite directions
 * and default to weekly. The other mappings compare exactly, including case and padding, and send
 * unknown codes to a fixed default.
 */
using System;
using System.Text;
using BRAROZO.Payroll.Migration.CommonAPI;

namespace BRAROZO.Payroll.Migration.Products.Lanviria.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// "forn" gives "2", and an unrecognised value such as "X" gives "W". A null input throws
        /// NullReferenceException at ToUpper.
        /// </summary>
        public static string ToPayFrequency(this string input)
        {
            switch (input.ToUpper())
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
        /// The reverse of ToPayFrequency: "2" gives "FORN", and unknown values give "WEEK".
        /// </summary>
        public static string ToLanviriaFrequency(this string input)
        {
            switch (input.ToUpper())
            {
                case "M":
                case "MONT":
                    return "MONT";
                case "W":
                case "WEEK":
                    return "WEEK";
                case "2":
                case "FORN":
                    return "FORN";
                case "4":
                case "LUNA":
                    return "LUNA";
                default:
                    return "WEEK";
            }
        }

        /// <summary>
        /// Compares ordinally and ignores case by default; two nulls are equal, but null and "" are
        /// not.
        /// </summary>
        public static bool EqualsString(this string firstValue, string secondValue, StringComparison comparisonType = StringComparison.OrdinalIgnoreCase)
        {
            return string.Equals(firstValue, secondValue, comparisonType);
        }

        /// <summary>
        /// A case-sensitive prefix test, so "pene..." is not matched; a null input throws.
        /// </summary>
        public static bool IsLanviriaPension(this string input)
        {
            return input.StartsWith("PENE") || input.StartsWith("PENR") || input.StartsWith("PPEE") || input.StartsWith("PPER") || input.StartsWith("PENA");
        }

        /// <summary>
        /// Whitespace-only text such as "  " counts as missing; the config loader uses this so
        /// blank ini entries take the fallback.
        /// </summary>
        public static string ValidString(this string input, string defaultValue)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return defaultValue;
            }
            return input;
        }

        /// <summary>
        /// Matches upper-case codes only, so "bacs" gives Unknown.
        /// </summary>
        public static PaymentMethod ToPaymentMethod(this string input)
        {
            switch (input)
            {
                case "BACS":
                    return PaymentMethod.Bacs;

                case "TRAN":
                    return PaymentMethod.Credit;
                case "CASH":
                    return PaymentMethod.Cash;
                case "CHEK":
                    return PaymentMethod.Cheque;
                default:

					return PaymentMethod.Unknown ;    
            }
        }

        /// <summary>
        /// Some codes carry a trailing space to make three characters, so "CC" without the space
        /// falls to the AeoNp default; "OT" is matched without padding.
        /// </summary>
        public static AttachmentOrderType ToAttachmentOrderType(this string input)
        {
            switch (input)
            {
                case "CC ":
                    return AttachmentOrderType.Csa;

                case "MO ":
                    return AttachmentOrderType.Mcaeo;
                case "EA ":
                    return AttachmentOrderType.Cma;
                case "DEA":
                    return AttachmentOrderType.Dea;
                case "HEA":
                    return AttachmentOrderType.InlandRevenueGeneric;
                case "OT":
                    return AttachmentOrderType.AeoNp;

                case "CTW":
                    return AttachmentOrderType.Ctaeo;
                default:
                    return AttachmentOrderType.AeoNp;
            }
        }

        /// <summary>
        /// Unknown codes, including "M", map to Sick.
        /// </summary>
        public static StatutoryLeaveType ToCommonStatutoryLeaveType(this string input)
        {
            switch (input)
            {
                case "H":
                    return StatutoryLeaveType.Adoption;

                case "A":
                    return StatutoryLeaveType.Bereavement;
                case "M":
                    return StatutoryLeaveType.Sick;
                case "P":
                    return StatutoryLeaveType.Maternity;
                case "B":
                    return StatutoryLeaveType.SharedParental;
                default:
                    return StatutoryLeaveType.Sick;
            }
        }

        /// <summary>
        /// Writes each ASCII byte as three decimal digits: "AB" gives "065066", so the output is
        /// three times the input length. Characters outside ASCII are encoded as '?' and give
        /// "063", an empty input gives "", and a null input throws from GetBytes.
        /// </summary>
        public static string EncryptPassword(this string passwordString)
        {
            var returnEncryptedString = "";
            var arr = Encoding.ASCII.GetBytes(passwordString);

            for (var i = 0; i < arr.Length; i++)
            {
                returnEncryptedString += arr[i].ToString("000");
            }

            return returnEncryptedString;
        }

        /// <summary>
        /// Only "0" to "3" are recognised; anything else, including null, gives Unknown.
        /// </summary>
        public static MaritalStatus ToMaritalStatus(this string maritalStatus)
        {
            switch (maritalStatus)
            {
                case "0":
                    return MaritalStatus.Single;

                case "1":
                    return MaritalStatus.Married;
                case "2":
                    return MaritalStatus.Divorced;
                case "3":
                    return MaritalStatus.Widowed;
                default:

                    return MaritalStatus.Unknown;
            }
        }
    }
}
