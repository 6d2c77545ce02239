/*
 * Maps FlexiPay pay codes, read from a dynamic payload, onto the common company model. Additions
 * and deductions-from-gross become CommonAdjustment entries, and rates of pay become CommonRate
 * entries. Each is appended to the company's collections. Every code created is also recorded in
 * the shared _adjustmentCodes list. Rate codes are checked against that list and given a numeric
 * suffix when already taken, so uniqueness covers only codes added before the rate is populated.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using System;
using System.Collections.Generic;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BRAROZO.Payroll.Migration.Products.FlexiPay.Services;
using BRAROZO.Payroll.Migration.Products.FlexiPay.Extensions;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    public partial class SourceService
    {
        private void GetDeductionsFromFlexiPay(CommonCompany commonCompany, dynamic fpPayCodes)
        {
            if (fpPayCodes != null)
            {
                JArray jArray = GetJArray(fpPayCodes, "deduction");
                if (jArray != null)
                {
                    foreach (var item in jArray)
                    {
                        item["system_code"].Value<bool?>();
                    }
                }
            }
        }

        /// <summary>
        /// Only entries whose system_code is exactly false are converted; true or a JSON null gives
        /// a non-false bool? and the entry is skipped. If GetJArray yields null, the company is
        /// left unchanged.
        /// </summary>
        private void GetDeductionsFromGrossFromFlexiPay(CommonCompany commonCompany, dynamic fpPayCodes)
        {
            if (fpPayCodes != null)
            {
                JArray jArray = GetJArray(fpPayCodes, "deduction-from-gross");
                if (jArray != null)
                {
                    foreach (var item in jArray)
                    {
                        bool? dict_deduc = item["system_code"].Value<bool?>();
                        if (dict_deduc == false)
                        {
                            CommonAdjustment commonAdjustment = CommonAdjustmentFromFlexiPayDeductionFromGross(
                                commonCompany, item);
                            // The code is recorded without a uniqueness check, but later rate
                            // codes are compared against it.
                            _adjustmentCodes.Add(commonAdjustment.Code);
                        }
                    }
                }
            }
        }

        private void GetAdditionsFromFlexiPay(CommonCompany commonCompany, dynamic fpPayCodes)
        {
            if (fpPayCodes != null)
            {
                JArray jArray = GetJArray(fpPayCodes, "addition");
                if (jArray != null)
                {
                    foreach (var item in jArray)
                    {
                        bool? dict_deduc = item["system_code"].Value<bool?>();
                        if (dict_deduc == false)
                        {
                            CommonAdjustment commonAdjustment = CommonAdjustmentFromFlexiPayAddition(
                                commonCompany, item);
                            _adjustmentCodes.Add(commonAdjustment.Code);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies one addition entry into a new adjustment requested at position Count + 1 of the
        /// company's adjustments. The Code comes straight from period_value_field.short_name and is
        /// not truncated or made unique here.
        /// </summary>
        private static CommonAdjustment CommonAdjustmentFromFlexiPayAddition(CommonCompany commonCompany, JToken item)
        {
            CommonAdjustment commonAdjustment = commonCompany.CompanyAdjustments.Item(commonCompany.CompanyAdjustments.Count + 1, true, true);
            commonAdjustment.Name = item["name"].ToString();
            commonAdjustment.Description = item["period_value_field"]["display_name"].ToString();
            commonAdjustment.Code = item["period_value_field"]["short_name"].ToString();
            commonAdjustment.IsTaxable = item["taxable"].Value<bool>();
            commonAdjustment.IsNiable = item["subject_to_ni"].Value<bool>();
            // Qualifying and Pensionable are both driven by the single pension_calculated flag.
            commonAdjustment.Qualifying = item["pension_calculated"].Value<bool>();
            commonAdjustment.Pensionable = item["pension_calculated"].Value<bool>();
            // This false flag, together with the taxable/subject_to_ni source fields, is what
            // separates an addition from the deduction-from-gross mapping below.
            commonAdjustment.IsDeduction = false;
            commonAdjustment.IsTermination = false;
            commonAdjustment.IsSportingTestimonial = false;
            commonAdjustment.IsAccruedHolidayPay = false;
            commonAdjustment.Multiplier = 1.0M;
            commonAdjustment.CalculationMethod = CalculationMethod.OnActualValue;

            return commonAdjustment;
        }

        private static CommonAdjustment CommonAdjustmentFromFlexiPayDeductionFromGross(CommonCompany commonCompany, JToken item)
        {
            CommonAdjustment commonAdjustment = commonCompany.CompanyAdjustments.Item(commonCompany.CompanyAdjustments.Count + 1, true, true);
            commonAdjustment.Name = item["name"].ToString();
            commonAdjustment.Description = item["period_value_field"]["display_name"].ToString();
            commonAdjustment.Code = item["period_value_field"]["short_name"].ToString();
            // For deductions from gross, the deductible_for_* flags feed IsTaxable, IsNiable,
            // Qualifying and Pensionable in the same positions the addition mapping uses for its
            // own flags.
            commonAdjustment.IsTaxable = item["deductible_for_tax"].Value<bool>();
            commonAdjustment.IsNiable = item["deductible_for_ni"].Value<bool>();
            commonAdjustment.Qualifying = item["deductible_from_pensionable_pay"].Value<bool>();
            commonAdjustment.Pensionable = item["deductible_from_pensionable_pay"].Value<bool>();
            commonAdjustment.IsDeduction = true;
            commonAdjustment.IsTermination = false;
            commonAdjustment.IsSportingTestimonial = false;
            commonAdjustment.IsAccruedHolidayPay = false;
            commonAdjustment.Multiplier = 1.0M;
            commonAdjustment.CalculationMethod = CalculationMethod.OnActualValue;

            return commonAdjustment;
        }

        /// <summary>
        /// Reads from the stored _fpPayCodes rather than a parameter, and reports true whatever the
        /// payload holds.
        /// </summary>
        public bool GetRates(CommonCompany commonCompany)
        {
            GetRatesOfPayFromFlexiPay(commonCompany, _fpPayCodes);

            return true;
        }

        private void GetRatesOfPayFromFlexiPay(CommonCompany commonCompany, dynamic fpPayCodes)
        {
            if (fpPayCodes != null)
            {
                JArray jArray = GetJArray(fpPayCodes, "rate-of-pay");
                if (jArray != null)
                {
                    foreach (var item in jArray)
                    {
                        bool? dict_deduc = item["system_code"].Value<bool?>();
                        if (dict_deduc == false)
                        {
                            decimal? rateMultiplier = item["rate_multiplier"].Value<decimal?>();
                            // Only non-system rates with a multiplier of exactly 1.0 are kept; a
                            // null multiplier or, for example, 1.5 is skipped.
                            if (rateMultiplier == 1.0M)
                            {
                                PopulateRate(commonCompany, item);
                            }
                        }
                    }
                }
            }
        }

        private void PopulateRate(CommonCompany commonCompany, JToken item)
        {
            CommonRate commonRate = commonCompany.CompanyRates.Item(commonCompany.CompanyRates.Count + 1, true, true);
            // Unlike adjustments, the rate code is made unique against _adjustmentCodes, while
            // Name and Description both take display_name.
            commonRate.Code = CreateAdjustmentCode(item["result_field"]["short_name"].Value<string>());
            commonRate.Name = item["result_field"]["display_name"].Value<string>();
            commonRate.Description = item["result_field"]["display_name"].Value<string>();
            commonRate.IsPensionable = true;

            commonRate.IsPensionable = true;
            // Registering the code means a later rate with the same short_name gets a suffixed
            // code instead.
            _adjustmentCodes.Add(commonRate.Code);
        }

        /// <summary>
        /// Passes "()" to RemoveUnwantedCharacters and keeps at most the first 20 characters, so a
        /// 25-character short name loses its last 5 before the uniqueness search.
        /// </summary>
        private string CreateAdjustmentCode(string code)
        {
            int limit = 20;
            int attempt = 1;
            string tempCode = code.RemoveUnwantedCharacters("()");
            if (tempCode.Length > limit)
            {
                tempCode = tempCode.Substring(0, limit);
            }
            return FindUniqueCode(tempCode, tempCode, ref attempt, limit);
        }
        /// <summary>
        /// Recursive search that starts with attempt at 1 and bumps it to 2 before the first check.
        /// If "OVERTIME" is taken, it tries "OVERTIME2", then "OVERTIME3", always building from
        /// origCode, until a code is not in the list.
        /// </summary>
        private string FindUniqueCode(string origCode, string code, ref int attempt, int maxLength)
        {
            attempt += 1;

            if (AlreadyExists(_adjustmentCodes, code))
            {
                return FindUniqueCode(origCode, BuildNewCodeFromAttempt(origCode, attempt, maxLength), ref attempt, maxLength);
            }

            return code;
        }
        private string BuildNewCodeFromAttempt(string origCode, int attempt, int maxLength)
        {

            // When the suffix would push past maxLength, trailing characters are replaced by the
            // number. For a 20-character code, attempt 2 keeps the first 19 characters plus "2",
            // and attempt 10 keeps 18 plus "10".
            if ($"{origCode}{attempt}".Length > maxLength)
            {
                return origCode.Substring(0, (origCode.Length - attempt.ToString().Length)) + attempt.ToString();
            }

            return origCode + attempt.ToString();
        }
        /// <summary>
        /// List.Contains compares strings ordinally and case-sensitively, so "Bonus" and "BONUS"
        /// count as different codes.
        /// </summary>
        private bool AlreadyExists(List<string> codes, string code)
        {
            return codes.Contains(code);
        }

        /// <summary>
        /// Reads no data and always reports success.
        /// </summary>
        public bool GetFactors(CommonCompany commonCompany)
        {
            return true;
        }

    }

}
