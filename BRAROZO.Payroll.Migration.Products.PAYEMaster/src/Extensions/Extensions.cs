/*
 * Translates raw values stored by the PAYEMaster source (integer codes, one-letter or short text
 * codes and eight-digit date strings) into the common API enums and normalised strings used by the
 * migration. Every method is a stateless static extension, so the class holds no shared state and
 * needs no call order. Some conversions run in two steps: an integer becomes a PAYEMaster enum,
 * which then maps to the common enum (attachment orders, statutory leave, auto-enrolment status),
 * and the new-starter deferral check reuses the deferral-period mapping. Unrecognised inputs fall
 * to a fixed default rather than throwing, though methods that call ToUpper on a null string throw
 * NullReferenceException.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.Products.PAYEMaster.Services.SourceService;
using System;

namespace BRAROZO.Payroll.Migration.Products.PAYEMaster.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// Source values correspond to CAP.PAYEEMaster.Types.AttachmentTypes*.Type
        /// </summary>
        public static BRAROZO.Payroll.Migration.CommonAPI.AttachmentOrderType ToAttachmentOrderType(this PayeMasterAttachmentType input)
        {
            // Several source types collapse onto Deo: StudentLoan, NonPriorityOrder, Other and,
            // through the default, any unlisted value such as PostgraduateLoan. The student and
            // postgraduate loan cases therefore cannot be told apart from the result, and only
            // PayeMasterAttachmentTypeIsStudentLoan keeps them separate.
            switch (input)
            {
                //DEO Student Loan
                case PayeMasterAttachmentType.StudentLoan:
                    return BRAROZO.Payroll.Migration.CommonAPI.AttachmentOrderType.Deo;
                case PayeMasterAttachmentType.DeoCSA:
                    return BRAROZO.Payroll.Migration.CommonAPI.AttachmentOrderType.Csa;
                case PayeMasterAttachmentType.CouncilTax:
                    return BRAROZO.Payroll.Migration.CommonAPI.AttachmentOrderType.Ctaeo;
                case PayeMasterAttachmentType.CommunityChg:
                    return BRAROZO.Payroll.Migration.CommonAPI.AttachmentOrderType.CcPost92;
                case PayeMasterAttachmentType.EarningsArrestment:
                    return BRAROZO.Payroll.Migration.CommonAPI.AttachmentOrderType.Ea;
                case PayeMasterAttachmentType.FinesFixedDednAEO:
                    return BRAROZO.Payroll.Migration.CommonAPI.AttachmentOrderType.Mcaeo;
                case PayeMasterAttachmentType.PriorityOrder:
                    return BRAROZO.Payroll.Migration.CommonAPI.AttachmentOrderType.AeoP;
                case PayeMasterAttachmentType.NonPriorityOrder:
                    return BRAROZO.Payroll.Migration.CommonAPI.AttachmentOrderType.Deo;
                case PayeMasterAttachmentType.Other:
                    return BRAROZO.Payroll.Migration.CommonAPI.AttachmentOrderType.Deo;
                case PayeMasterAttachmentType.DeoNewPEP:
                    return BRAROZO.Payroll.Migration.CommonAPI.AttachmentOrderType.Csa2012;
                case PayeMasterAttachmentType.DirectEarningsDEA:
                    return BRAROZO.Payroll.Migration.CommonAPI.AttachmentOrderType.Dea;
                case PayeMasterAttachmentType.CouncilTaxWales:
                    return BRAROZO.Payroll.Migration.CommonAPI.AttachmentOrderType.CtaeoWales;
                case PayeMasterAttachmentType.DEAHigher:
                    return BRAROZO.Payroll.Migration.CommonAPI.AttachmentOrderType.DeaHigher;
                default:
                    return BRAROZO.Payroll.Migration.CommonAPI.AttachmentOrderType.Deo;
            }
        }

        public static bool PayeMasterAttachmentTypeIsStudentLoan(this PayeMasterAttachmentType input)
        {
            // Only StudentLoan and PostgraduateLoan return true. PostgraduateLoan has no case in
            // ToAttachmentOrderType and reaches its Deo default, so this method is the only place
            // it is told apart.
            switch (input)
            {
                case PayeMasterAttachmentType.StudentLoan:
                    return true;
                case PayeMasterAttachmentType.PostgraduateLoan:
                    return true;
                default: 
                    return false;
            }
        }

        public static BRAROZO.Payroll.Migration.CommonAPI.AttachmentPaymentMethod ToCommonAttachmentPaymentMethod(this Int32 input)
        {
            // Only 1 and 2 select Contingency and Bacs. Zero and every unlisted number, negatives
            // included, give None.
            switch (input)
            {
                case 0:
                    return AttachmentPaymentMethod.None;
                case 1:
                    return AttachmentPaymentMethod.Contingency;
                case 2:
                    return AttachmentPaymentMethod.Bacs;
            }
            return AttachmentPaymentMethod.None;
        }

        public static PayeMasterAttachmentType ToPayeMasterAttachmentOrderType(this Int32 input)
        {
            // Maps stored order codes 1 to 14 to the source enum. Codes 4 and 6 both give
            // CommunityChg, and so does any code outside 1 to 14, such as 0. FinesFixedDednAEO is
            // therefore never produced here, and a later ToAttachmentOrderType call gives CcPost92
            // for all three cases.
            switch (input)
            {
                case 1: return PayeMasterAttachmentType.StudentLoan;
                case 2: return PayeMasterAttachmentType.DeoCSA;
                case 3: return PayeMasterAttachmentType.CouncilTax;
                case 4: return PayeMasterAttachmentType.CommunityChg;
                case 5: return PayeMasterAttachmentType.EarningsArrestment;
                case 6: return PayeMasterAttachmentType.CommunityChg;
                case 7: return PayeMasterAttachmentType.PriorityOrder;
                case 8: return PayeMasterAttachmentType.NonPriorityOrder;
                case 9: return PayeMasterAttachmentType.Other;
                case 10: return PayeMasterAttachmentType.DeoNewPEP; //DeoNewPEP- 2I: new style PEP
                case 11: return PayeMasterAttachmentType.DirectEarningsDEA; //DirectEarningsDEA-12I: new style DEA
                case 12: return PayeMasterAttachmentType.PostgraduateLoan;
                case 13: return PayeMasterAttachmentType.CouncilTaxWales;
                case 14: return PayeMasterAttachmentType.DEAHigher;
                default: return PayeMasterAttachmentType.CommunityChg; ;
            }
        }

        public static string ToPayFrequency(this string input)
        {
            // The input is upper-cased first, so "mont", "Week" and "forn" all match. The result
            // is always one of the one-character codes M, W, 2 or 4. Any other text, including an
            // empty string, becomes "W". A null input throws at ToUpper.
            switch (input.ToUpper())
            {
                case "M":
                case "MONT":
                    return "M";
                case "WEEK":
                case "W":
                    return "W";
                case "2":
                case "FORN":
                    return "2";
                case "LUNA":
                case "4":
                    return "4";
                default:
                    return "W";
            }
        }

        public static bool EqualsString(this string firstValue, string secondValue, StringComparison comparisonType = StringComparison.OrdinalIgnoreCase)
	    {
		    // The comparison defaults to OrdinalIgnoreCase, so "abc".EqualsString("ABC") is true.
		    // string.Equals treats two nulls as equal and a null against any string as unequal.
		    return string.Equals(firstValue, secondValue, comparisonType);
	    }
        
        /// <summary>
        /// Returns an alternative input if input is considered unusable (null, empty, whitespace)
        /// </summary>
        /// <param name="input">String to check for value</param>
        /// <param name="defaultValue">Default value</param>
        /// <returns>Supplied string, or alternative</returns>
        public static string ValidString(this string input, string defaultValue)
        {
            // Whitespace-only strings count as unusable, so " ".ValidString("N/A") returns "N/A".
            // A non-blank value such as " x " is returned unchanged and is not trimmed.
            return (string.IsNullOrWhiteSpace(input) ? defaultValue : input);
        }

        public static CommonAPI.PaymentMethod ToPaymentMethod(this string input)
        {
            // Matching is exact and case-sensitive: only upper-case "X", "C" and "Q" pick Cheque,
            // Cash and GovernmentTokenVoucher. Lower-case codes, empty strings and null all fall
            // to Bacs, because a switch on a null string reaches default without throwing.
            switch (input)
            {
                case "X":
                    return CommonAPI.PaymentMethod.Cheque;
                case "C":
                    return CommonAPI.PaymentMethod.Cash;
                case "Q":
                    return CommonAPI.PaymentMethod.GovernmentTokenVoucher;
                default:
                    return CommonAPI.PaymentMethod.Bacs;
            }
        }

       

        public static CommonAPI.StatutoryLeaveType ToCommonStatutoryLeaveType(this Int32 input)
        {
            // The integer is converted to the source enum first. Enum.TryParse succeeds for any
            // numeric string within the enum's underlying range, even when no member has that
            // value, so an undefined code such as 99 reaches this switch and takes the Maternity
            // default. SAP and ASPPA both map to SharedParentalAdoption, and ASPP and ShPP both
            // map to SharedParental.
            switch (input.ToPayeMasterStatutoryLeaveType())
            {
                case PayeMasterStatutoryLeaveType.SAP:
                    return StatutoryLeaveType.SharedParentalAdoption;
                case PayeMasterStatutoryLeaveType.SMP:
                    return StatutoryLeaveType.Maternity;
                case PayeMasterStatutoryLeaveType.OSPPA:
                    return StatutoryLeaveType.PaternityAdoption;
                case PayeMasterStatutoryLeaveType.OSPP:
                    return StatutoryLeaveType.Paternity;
                case PayeMasterStatutoryLeaveType.SSP:
                    return StatutoryLeaveType.Sick;
                case PayeMasterStatutoryLeaveType.ASPPA:
                    return StatutoryLeaveType.SharedParentalAdoption;
                case PayeMasterStatutoryLeaveType.ASPP:
                    return StatutoryLeaveType.SharedParental;
                case PayeMasterStatutoryLeaveType.ShPP:
                    return StatutoryLeaveType.SharedParental;
                case PayeMasterStatutoryLeaveType.SPBP:
                    return StatutoryLeaveType.Bereavement;
                case PayeMasterStatutoryLeaveType.SNCP:
                    return StatutoryLeaveType.NeonatalCare;
                default:
                    return StatutoryLeaveType.Maternity;
            }
        }

        public static PayeMasterStatutoryLeaveType ToPayeMasterStatutoryLeaveType(this Int32 input)
        {
            // The SMP fallback applies only when TryParse fails. A number that names no member
            // still parses and is returned as that raw value.
            if (!Enum.TryParse(input.ToString(), out PayeMasterStatutoryLeaveType output))
            {
                return PayeMasterStatutoryLeaveType.SMP;
            }
            return output;
        }

        public static DateTime? ToDateFromYYYYMMDD(this string input)
        {
            DateTime result = default;
            //"20210401";
            if (!input.IsBlank() && input.Length == 8)
            {
                // The "yyyyMMdd" text is rebuilt as "dd/MM/yyyy", so "20210401" becomes
                // "01/04/2021". This DateTime.TryParse overload reads the text using the current
                // culture's date order, so day and month come out as arranged only under a
                // day-first culture. Input that is blank or not exactly eight characters long
                // skips parsing.
                DateTime.TryParse($"{input.Substring(6, 2)}/{input.Substring(4, 2)}/{input.Substring(0, 4)}", out result);
            }
            // A failed parse and a skipped parse both leave result at DateTime.MinValue, and both
            // return null instead of a date.
            return  (result > DateTime.MinValue) ? result : default(DateTime?) ;
        }

        /// <summary>
        /// Convert the password to the format used by Payroll
        /// </summary>
        public static string DecryptPassword(this string passwordString, bool caseSensitive = true )
        {
            // Delegates to Utils.Decrypt and passes caseSensitive through unchanged.
            return Utils.Decrypt(passwordString, caseSensitive);
        } 
        public static Int32 DecryptCompaniesAllowed(this Int32 companyLimit)
        {
            return Utils.DecryptCompaniesNumber(companyLimit);
        } 

        


        public static PaymentDateType ToPaymentDateType(this Int32 input)
        {
            // Codes 1 to 3 choose LastDay, Middle and Start. Zero and every other number give
            // SameDate.
            switch (input)
            {
                case 1:
                    return PaymentDateType.LastDay;
                case 2:
                    return PaymentDateType.Middle;
                case 3:
                    return PaymentDateType.Start;
                default:
                    return PaymentDateType.SameDate;
            }
        }

        /// <summary>
        /// Converts the marital status text stored by PAYEMaster (compared case-insensitively) to the common marital status.
        /// </summary>
        /// <param name="maritalStatus"></param>
        /// <returns>CommonAPI.MaritalStatus</returns>
        public static MaritalStatus ToMaritalStatus(this string maritalStatus)
        {
            // A null status throws at ToUpper. Any other unlisted text, such as "SEPARATED" or an
            // empty string, becomes Unknown.
            switch (maritalStatus.ToUpper())
            {
                case "SINGLE":
                    return MaritalStatus.Single;
                case "MARRIED":
                    return MaritalStatus.Married;
                case "DIVORCED":
                    return MaritalStatus.Divorced;
                case "WIDOWED":
                    return MaritalStatus.Widowed;
                default:
                    return MaritalStatus.Unknown;
            }
        }

        public static OverseasSecondmentStatus ToOverseasSecondmentStatus(this string secondmentStatus)
        {
            // Matching is case-sensitive. Unknown codes, lower-case letters and null all get the
            // same MoreThan183Days result as "A", so a defaulted value cannot afterwards be told
            // apart from an explicit A.
            switch (secondmentStatus)
            {
                case "A":
                    return OverseasSecondmentStatus.MoreThan183Days;
                case "B":
                    return OverseasSecondmentStatus.LessThan183Days;
                case "C":
                    return OverseasSecondmentStatus.BothInAndOutOfUK;
                default:
                    return OverseasSecondmentStatus.MoreThan183Days;
            }
        }

        public static DeferralPeriod ToDeferralPeriod(this Int32 deferralPeriod)
        {
            // Only 1 to 5 name a month count. Zero, negatives and values above 5 all give None.
            switch (deferralPeriod)
            {
                case 1:
                    return CommonAPI.DeferralPeriod.OneMonth;
                case 2:
                    return CommonAPI.DeferralPeriod.TwoMonths;
                case 3:
                    return CommonAPI.DeferralPeriod.ThreeMonths;
                case 4:
                    return CommonAPI.DeferralPeriod.FourMonths;
                case 5:
                    return CommonAPI.DeferralPeriod.FiveMonths;
                default:
                    return CommonAPI.DeferralPeriod.None;
            }
        }

        /// <summary>
        /// New starter deferral value. Periods that convert to one or two months translate to `false`; all other values return `true`.
        /// </summary>
        /// <param name="postponementPeriod">Int32</param>
        /// <returns>boolean</returns>
        public static Boolean ToNewStarterDeferralType(this Int32 postponementPeriod)
        {
            DeferralPeriod deferralPeriod = postponementPeriod.ToDeferralPeriod();
            // Because the check goes through ToDeferralPeriod, only raw values 1 and 2 return
            // false. Zero, 3, 4, 5 and any unmapped number return true; for example, 3 gives
            // ThreeMonths and therefore true.
            if ((deferralPeriod == CommonAPI.DeferralPeriod.OneMonth) || (deferralPeriod == CommonAPI.DeferralPeriod.TwoMonths))
            {
                return false;
            }
            return  true;
        }

        /// <summary>
        /// Converts a PAYEMaster auto-enrolment worker status value
        /// </summary>
        /// <param name="input">Int32</param>
        /// <returns>PayeMasterAEWorkerStatus</returns>
        public static PayeMasterAEWorkerStatus ToPayeMasterAEWorkerStatus(this Int32 input)
        {
            // Zero and any value outside 0 to 4 both give None, so an unknown code cannot be told
            // apart from an unset one.
            switch (input)
            {
                case 0:
                    return PayeMasterAEWorkerStatus.None;
                case 1:
                    return PayeMasterAEWorkerStatus.EligibleJobHolder;
                case 2:
                    return PayeMasterAEWorkerStatus.NonEligibleJobHolder;
                case 3:
                    return PayeMasterAEWorkerStatus.EntitledWorker;
                case 4:
                    return PayeMasterAEWorkerStatus.Exclude;
                default:
                    return PayeMasterAEWorkerStatus.None;
            }
        }

        public static AEWorkerStatus ToAeWorkerStatus(this PayeMasterAEWorkerStatus input)
        {
            // Each source status maps one to one, with None renamed to NotSet. The default catches
            // only enum values outside the five named members.
            switch (input)
            {
                case PayeMasterAEWorkerStatus.None:
                    return AEWorkerStatus.NotSet;
                case PayeMasterAEWorkerStatus.EligibleJobHolder:
                    return AEWorkerStatus.EligibleJobHolder;
                case PayeMasterAEWorkerStatus.NonEligibleJobHolder:
                    return AEWorkerStatus.NonEligibleJobHolder;
                case PayeMasterAEWorkerStatus.EntitledWorker:
                    return AEWorkerStatus.EntitledWorker;
                case PayeMasterAEWorkerStatus.Exclude:
                    return AEWorkerStatus.Exclude;
                default:
                    return AEWorkerStatus.NotSet;
            }
        }

        /// <summary>
        /// Can be used to clean a string of any unwanted characters. All alphanumeric characters remain.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="allowSpecialCharacters"></param>
        /// <returns>string</returns>
        public static string RemoveUnwantedCharacters(this string input, string allowSpecialCharacters = "")
        {
            // The allowed characters are inserted into the regex character class without escaping.
            // Characters that have meaning inside a class, such as '-', ']' or '\', therefore act
            // as class syntax rather than as literals.
            System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex($"[^A-Z0-9{allowSpecialCharacters}]");
            // The input is upper-cased before matching, so lower-case letters survive as capitals:
            // "ab-1 c" gives "AB1C", or "AB1 C" when a space is allowed. A null input throws at
            // ToUpper.
            return rgx.Replace(input.ToUpper(), "");
        }

        public static PayBasis ToCommonPayBasis(this string rateIndicator)
        {
            // Only an exact upper-case "H" gives Hourly. "h", an empty string, null and every
            // other indicator give Monthly.
            return (rateIndicator == "H") ? PayBasis.Hourly : PayBasis.Monthly;
        }

        public static HoursNormallyWorked ToHoursWorked(this decimal input)
        {
            decimal hours = input;

            // Zero is caught first and placed in the top band, not in LessThan16 where the
            // comparisons below would put it.
            switch (hours)
            {
                case 0:
                    return HoursNormallyWorked.MoreThan30;
            };

            // Each band includes its lower bound and excludes its upper one: 15.9 gives
            // LessThan16, 16 gives MoreThan16, 24 gives MoreThan24, and 30 or more gives
            // MoreThan30. Negative values fall into LessThan16.
            if (hours < 16)
            {
                return HoursNormallyWorked.LessThan16;
            }
            if (hours < 24)
            {
                return HoursNormallyWorked.MoreThan16;
            }
            if (hours < 30)
            {
                return HoursNormallyWorked.MoreThan24;
            }
            return HoursNormallyWorked.MoreThan30;
        }

    }


}
