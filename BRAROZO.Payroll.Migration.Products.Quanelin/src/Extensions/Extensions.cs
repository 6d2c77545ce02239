/*
 * Converts raw Quanelin single-letter and numeric codes and text fields into the shared payroll
 * enums, dates and decimals, and serializes objects to indented camel-case JSON. Each method is a
 * standalone extension with no shared state. Most mappers fall back to a fixed value on an
 * unrecognized code instead of throwing, so a bad code quietly becomes a plausible value.
 * ToMaritalStatus, RemoveUnwantedCharacters and ToDateTime throw on null input, and ToDateTime
 * also throws on malformed input.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Text.RegularExpressions;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using static BRAROZO.Payroll.Migration.CommonAPI.Payroll.CommonCar;

namespace BRAROZO.Payroll.Migration.Products.Quanelin.Extensions
{
    public static class Extensions
    {
        public static string ToQuanelinJsonString<T>(this T thing)
        {
            // TypeNameHandling.Auto writes a $type entry only where an object's runtime type
            // differs from its declared type, so derived types can be rebuilt on reading.
            JsonSerializerSettings jsonSettings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.Auto,
                Formatting = Formatting.Indented,
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };
            return JsonConvert.SerializeObject(thing, jsonSettings);
        }

        public static PaymentMethod ToPaymentMethod(this string input)
        {
            // Case matters except for C and B: "c" gives Bacs, but "q" falls through to Cash, as
            // does null.
            switch (input)
            {
                case "C":
                case "c":
                    return PaymentMethod.Bacs;
                case "B":
                case "b":
                case "P":
                case "R":
                    return PaymentMethod.Cheque;
                case "Q":
                    return PaymentMethod.Cheque;
                default:
                    return PaymentMethod.Cash;
            }
        }

        public static MaritalStatus ToMaritalStatus(this string maritalStatus)
        {
            // ToUpper makes the match case-insensitive, but a null input throws before any match
            // is tried.
            return maritalStatus.ToUpper() switch
            {
                "S" => MaritalStatus.Single,
                "M" => MaritalStatus.Married,
                "D" => MaritalStatus.Divorced,
                "W" => MaritalStatus.Widowed,
                "V" => MaritalStatus.CivilPartnership,
                _ => MaritalStatus.Unknown
            };
        }

        public static DeferralPeriod ToDeferralPeriod(this string strDeferralPeriod)
        {
            // Exact, case-sensitive match; lower-case codes and unknown values both end up as
            // Days.
            if (strDeferralPeriod == "D")
                return DeferralPeriod.Days;
            if (strDeferralPeriod == "W")
                return DeferralPeriod.Weeks;
            if (strDeferralPeriod == "M")
                return DeferralPeriod.Months;
            return DeferralPeriod.Days;
        }

        public static AEWorkerStatus ToAeWorkerStatus(this int input)
        {
            // Codes 0 and 1, and every unrecognized number including negatives, map to
            // EligibleJobHolder.
            return input switch
            {
                0 or 1 => AEWorkerStatus.EligibleJobHolder,
                2 => AEWorkerStatus.Exclude,
                3 => AEWorkerStatus.NonEligibleJobHolder,
                4 => AEWorkerStatus.EntitledWorker,
                _ => AEWorkerStatus.EligibleJobHolder
            };
        }

        public static string RemoveUnwantedCharacters(this string input, 
            string allowSpecialCharacters = "")
        {
            // The allowed characters go unescaped inside a regex character class, so characters
            // such as ], ^, - or a backslash keep their regex meaning there.
            Regex rgx = new Regex("[^A-Z0-9" + allowSpecialCharacters + "]");
            // Input is upper-cased before matching, so lower-case letters survive as capitals:
            // "ab-c 1" with allowSpecialCharacters " " gives "ABC 1".
            return rgx.Replace(input.ToUpper(), "");
        }

        public static CommonAPI.PayBasis ToCommonPayBasis(this string rateIndicator)
        {
            // Only "H" means hourly; "S", any other code and null all give Monthly.
            return rateIndicator switch
            {
                "H" => CommonAPI.PayBasis.Hourly,
                "S" => CommonAPI.PayBasis.Monthly,
                _ => CommonAPI.PayBasis.Monthly
            };
        }

        public static HoursNormallyWorked ToHoursWorked(this decimal input)
        {
            // Cases are tested top down, so each bound is exclusive: 15.9 gives LessThan16, 16
            // gives MoreThan16, 24 gives MoreThan24, 30 or more gives MoreThan30, and a negative
            // value also gives LessThan16.
            switch(input)
            {
                case 0:
                    return HoursNormallyWorked.NotRegular;
                case < 16:
                    return HoursNormallyWorked.LessThan16;
                case < 24:
                    return HoursNormallyWorked.MoreThan16;
                case < 30:
                    return HoursNormallyWorked.MoreThan24;
                default:
                    return HoursNormallyWorked.MoreThan30;
            }
        }

        public static DateTime ToDateTime(this string input)
        {
            var returnDate = DateTime.MinValue;
            // The all-zero string is treated as no date and returns DateTime.MinValue.
            if (input != "0000-00-00")
            {
                // Expects year-month-day parts split on hyphens. Fewer than three parts throws
                // IndexOutOfRangeException, and an impossible month or day makes the DateTime
                // constructor throw.
                var dateSplit = input.Split('-');
                var year = dateSplit[0].ToInt();
                var month = dateSplit[1].ToInt();
                var day = dateSplit[2].ToInt();

                returnDate = new DateTime(year, month, day);
            }

            return returnDate;
        }

        public static decimal ToDecimal(this string input)
        {
            decimal returnValue;
            try
            {
                // Parsing follows the current culture's number format. Any failure is swallowed
                // and gives 0, so bad text cannot be told apart from a real zero.
                returnValue = Convert.ToDecimal(input);
            }
            catch
            {
                returnValue = 0;
            }

            return returnValue;
        }

        public static EFuelType ToFuelType(this string fuelType)
        {
            // Codes are matched case-sensitively; any unlisted code gets the same result as "A",
            // namely Electric.
            return fuelType switch
            {
                "A"=>EFuelType.Electric,
                "D"=>EFuelType.Diesel,
                "F"=>EFuelType.Petrol,
                "H"=>EFuelType.Hybrid,
                "E" => EFuelType.Gas,
                _ => EFuelType.Electric
            };
        }

        public static PensionProvider ToPensionProvider(this int pensionProvider)
        {
            // Codes 5 and 6 map to Nest and the other listed codes to Papdis. Any unlisted code
            // returns -1 cast to PensionProvider, which need not be a named member.
            switch (pensionProvider)
            {
                case 25: return PensionProvider.Papdis;
                case 16: return PensionProvider.Papdis;
                case 15: return PensionProvider.Papdis;
                case 18:
                case 26:
                case 44:
                case 11: return PensionProvider.Papdis;
                case 10:
                case 24: return PensionProvider.Papdis;
                case 8:
                case 23: return PensionProvider.Papdis;
                case 7:
                case 20: return PensionProvider.Papdis;
                case 5:
                case 6: return PensionProvider.Nest;
                case 4: return PensionProvider.Papdis;
                case 17: return PensionProvider.Papdis;
                default:
                    return (PensionProvider)(-1);
            }
        }
    }
}
