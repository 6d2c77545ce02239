/*
 * Reads the company record, its rates, factors and pay-code adjustments from an OleDb source and
 * copies them into the common company model. Each row-level populate method is handed one reader
 * positioned on a row and maps its columns onto a keyed item in the company's collections. Rates,
 * factors and adjustment names are all turned into short unique codes through one shared routine
 * that checks and fills the _adjustmentCodes list. Because of that shared list, the order in which
 * rates, adjustments and factors are loaded decides which item keeps a plain code and which one
 * gets a numeric suffix. PopulateCompany also stores the last finalised weekly and monthly periods
 * in fields for use elsewhere in the class.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.Products.Earnie.Extensions;

namespace BRAROZO.Payroll.Migration.Products.Earnie.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Maps the current company row onto commonCompany and then runs the dependent steps. The
        /// IROS and holiday steps read further columns from the same row. The last two lines query
        /// the audit table using the company's DatabaseYearVersion, so any step that sets that
        /// value must run before them. The method returns true on every path that completes.
        /// </summary>
        private bool PopulateCompany(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            commonCompany.Name = dataReader.Read<string>("Name");
            commonCompany.Address.Line1 = dataReader.Read<string>("Address1");
            commonCompany.Address.Line2 = dataReader.Read<string>("Address2");
            commonCompany.Address.Line3 = dataReader.Read<string>("Address3");
            commonCompany.Address.Line4 = dataReader.Read<string>("Address4");
            commonCompany.Address.Postcode = dataReader.Read<string>("Address5");
            commonCompany.CoTaxRef = dataReader.Read<string>("CoTaxRef");
            commonCompany.SAUTR = dataReader.Read<string>("SAUTR");
            commonCompany.ApprenticeshipLevyEnabled = dataReader.Read<bool>("ApprenticeshipLevy");
            // MaxApprenticeshipLevy is read only when the levy flag is set. Otherwise it is forced
            // to zero and the stored column is ignored.
            commonCompany.MaxApprenticeshipLevy = !commonCompany.ApprenticeshipLevyEnabled ? decimal.Zero : dataReader.Read<decimal>("MaxApprenticeshipLevy");
            commonCompany.TaxAccountNo = dataReader.Read<string>("TaxAccountNumber");
            commonCompany.TaxEmployerRef = dataReader.Read<string>("TaxEmployerRef");
            commonCompany.TaxDistrictNo = dataReader.Read<string>("TaxDistrictNo");
            // Only the first character of PreferencesString is checked: "1" turns small employer
            // relief on, and any other character turns it off.
            commonCompany.SmallEmployerRelief = dataReader.Read<string>("PreferencesString").Substring(0, 1) == "1";
            // The column is read as an int, and only the exact value 1 counts as enabled.
            commonCompany.EmploymentAllowance = dataReader.Read<int>("EmploymentAllowance") == 1;
            // As with the levy, the maximum allowance is zeroed unless the allowance is enabled.
            commonCompany.MaxEmploymentAllowance = !commonCompany.EmploymentAllowance ? decimal.Zero : dataReader.Read<decimal>("MaxEmploymentAllowance");
            commonCompany.IsCISCompany = dataReader.Read<bool>("CISCompany");
            commonCompany.IsUsingEnhancedHoliday = dataReader.Read<bool>("EnhancedHolidayEnabled");

            PopulateIROSFields(commonCompany, dataReader);
            PopulateHolidaySetup(commonCompany, dataReader);
            PopulateCompanyOpeningBalances(commonCompany);
            PopulateCompanyEvcDetails(commonCompany);
            // The false and true arguments pick the weekly and monthly period ranges inside
            // LastFinalisedPeriod's query.
            _lastFinalisedWeek = LastFinalisedPeriod(commonCompany.DatabaseYearVersion, false);
            _lastFinalisedMonth = LastFinalisedPeriod(commonCompany.DatabaseYearVersion, true);

            return true;
        }

        /// <summary>
        /// Sets the company-wide default holiday period and allowance from the row. It always
        /// allows employees to override the holiday setup, whatever the row holds.
        /// </summary>
        private static void PopulateHolidaySetup(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            commonCompany.DefaultHolidayPeriod = dataReader.Read<string>("DefaultHolidayPeriod").ToCommonHolidayPeriodType();
            commonCompany.DefaultHolidayAllowance = dataReader.Read<decimal>("DefaultHolidayAllowance");
            commonCompany.EmployeesCanOverrideHolidaySetup = true;
        }

        /// <summary>
        /// Gathers the online filing contact, logon, inbound flag and sender from columns of the
        /// company row already open in the reader.
        /// </summary>
        private void PopulateIROSFields(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            commonCompany.IROSContact = IROSContactFromCompany(dataReader);
            commonCompany.IROSLogon = IROSLogonFromCompany(dataReader);
            commonCompany.IROSInBound = IROSInBoundFromCompany(dataReader);
            commonCompany.IROSSender = dataReader.Read<string>("IROSSender");
        }

        private CommonContact IROSContactFromCompany(OleDbDataReader dataReader)
        {
            return new CommonContact
            {
                Forename = dataReader.Read<string>("IROSForename"),
                Surname = dataReader.Read<string>("IROSSurname"),
                Title = dataReader.Read<string>("IROSTitle"),
                Email = dataReader.Read<string>("IROSEmail"),
                Telephone = dataReader.Read<string>("IROSTelephone")
            };
        }

        private CommonLogon IROSLogonFromCompany(OleDbDataReader dataReader)
        {
            return new CommonLogon
            {
                Username = dataReader.Read<string>("IROSID"),
                Password = dataReader.Read<string>("IROSPassword")
            };
        }

        /// <summary>
        /// Any value other than "N" or the empty string counts as inbound enabled, so "Y" and other
        /// letters all give true.
        /// </summary>
        private bool IROSInBoundFromCompany(OleDbDataReader dataReader)
        {
            string data = dataReader.Read<string>("IROSInBound");
            return (data != "N" && data != "");
        }

        /// <summary>
        /// Finds the highest period number with a successful live FPS submission in the audit table
        /// for one tax year. Period codes are the tax year, then a 1 for monthly or 0 for weekly,
        /// then two digits. For example, taxYear 2023 with isMonthly true gives the range 2023100
        /// to 2023199, and a Period of 2023107 yields 7 through MOD 100.
        /// </summary>
        private int LastFinalisedPeriod(int taxYear, bool isMonthly)
        {
            // The year and frequency digit are put straight into the SQL text. The two BETWEEN
            // bounds differ only in their last two digits, 00 and 99.
            string commandText = string.Format(@"SELECT MAX(Period MOD 100) AS LastPeriod 
                   FROM [RTIAudit] 
                   WHERE Period Between  {0}{1}00 
                                     AND {2}{3}99
                   AND SubmissionType = 'FPS'
                   AND SubmissionStatus = 'Successful'
                   AND (EntryType = 'Live' OR EntryType = 'DevLive')",
                taxYear.ToString(), isMonthly ? '1' : '0', taxYear.ToString(), isMonthly ? '1' : '0');

            // The query result is read by the alias LastPeriod given in the SELECT.
            return _connection.ReadValueQuery<int>(commandText, "LastPeriod");
        }

        public bool GetPayCodeSets(CommonCompany commonCompany)
        {
            return true;
        }

        public bool GetPaySpines(CommonCompany commonCompany)
        {
            return true;
        }

        public bool GetSpinalPoints(CommonPaySpine commonPaySpine)
        {
            return true;
        }

        public bool GetPaySpineGrades(CommonPaySpine commonPaySpine)
        {
            return true;
        }

        public bool GetOccupationalPolicies(CommonCompany commonCompany)
        {
            return true;
        }

        public bool GetServiceBands(CommonOccupationalPolicy commonOccupationalPolicy)
        {
            return true;
        }

        public bool GetEntitlementBands(CommonServiceBand commonServiceBand)
        {
            return true;
        }

        /// <summary>
        /// Loads every company rate that has a matching narrative row. The INNER JOIN drops rates
        /// whose NarrativeNo has no entry in CompanyRateFactorNarratives. Each row is handed to
        /// PopulateCompanyRates.
        /// </summary>
        public bool GetRates(CommonCompany commonCompany)
        {
            string queryText = @"SELECT CompanyRates.RateNo, 
                              CompanyRates.DefaultValue,
                              CompanyRates.PensionableEarnings, 
                              CompanyRates.QualifyingEarnings, 
                              CompanyRateFactorNarratives.Narrative
                      FROM CompanyRates 
                      INNER JOIN CompanyRateFactorNarratives ON CompanyRates.NarrativeNo = CompanyRateFactorNarratives.ID; ";

            PopulateItems(commonCompany, queryText, PopulateCompanyRates);

            return true;
        }

        /// <summary>
        /// Loads company factors for PopulateCompanyFactors. Factor 1 and any factor whose value is
        /// zero are filtered out in SQL, so they never reach the model.
        /// </summary>
        public bool GetFactors(CommonCompany commonCompany)
        {
            string queryText = @"SELECT CompanyFactors.FactorNo, 
                              CompanyFactors.FactorValue,
                              CompanyRateFactorNarratives.Narrative
                      FROM CompanyFactors 
                      INNER JOIN CompanyRateFactorNarratives ON CompanyFactors.NarrativeNo = CompanyRateFactorNarratives.ID 
                      WHERE CompanyFactors.FactorNo > 1
                      AND CompanyFactors.FactorValue <> 0";

            PopulateItems(commonCompany, queryText, PopulateCompanyFactors);

            return true;
        }

        /// <summary>
        /// Loads adjustments that are not attachment-of-earnings categories, not CSA or CSA60PEP,
        /// and whose RangeSetting is not 9. Each row goes to PopulateCompanyAdjustment.
        /// </summary>
        public bool GetAdjustments(CommonCompany commonCompany)
        {
            // The NOT IN list comes from AEOCategories, so it must stay in step with the
            // categories tested by IsAEODeduction.
            string queryText = @"SELECT AdjustmentNo,
                            AssociatedRateNo,
                            BenefitInKind,
                            BenefitType,
                            CalculationBasis,
                            CarBenefit,
                            Category,
                            ClearDown,
                            ContactID,
                            CSA,
                            CSA60PEP,
                            DefaultValue,
                            Description,
                            Disabled,
                            DisplayOrder,
                            ErsNISaving,
                            ExcludeBasicHours,
                            ExcludeHolidayPay,
                            ExcludeOTHours,
                            ExcludeSalary,
                            ExcludeSSP,
                            ExcludeStatPayments,
                            ExcludeStudentLoan,
                            FormulaNumber,
                            FundNo,
                            Furlough,
                            FurloughTopUp,
                            HideFromPayslip,
                            HiLimit,
                            IncludeInBACS,
                            IncludeInHolidayAccrual,
                            IncludeInTPTierCalc,
                            LoLimit,
                            Pension,
                            PensionableEarnings,
                            PercentLessNI,
                            PercentLessTax,
                            PercentOfBasicHours,
                            PercentOfHoliday,
                            PercentOfOTHours,
                            PercentOfSalary,
                            PercentOfSMP,
                            PercentOfSSP,
                            PercentRoundUp,
                            QualifyingEarnings,
                            RangeSetting,
                            RemotePFID,
                            ReportGroup,
                            SubtractBasicRateTax,
                            Type
                        FROM CompanyAdjustments
                        WHERE Category NOT IN " + AEOCategories() + @"
                        AND CSA = False
                        AND CSA60PEP = False
                        AND RangeSetting <> 9";

            PopulateItems(commonCompany, queryText, PopulateCompanyAdjustment);
            return true;
        }

        /// <summary>
        /// Maps one adjustment row onto the entry for its AdjustmentNo. Most flags come from the
        /// raw Type, Category, CalculationBasis, RangeSetting and ClearDown integers cast to their
        /// enums. The tax and NI rule is applied only after IsAPension and IsDeduction are set,
        /// because AssignTaxNIRule reads both.
        /// </summary>
        private bool PopulateCompanyAdjustment(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            CommonAdjustment commonAdjustment = commonCompany.CompanyAdjustments.Item(dataReader.Read<int>("AdjustmentNo"), true, true);

            AdjustmentType adjustmentType = (AdjustmentType)dataReader.Read<int>("Type");
            int reportGroup = dataReader.Read<int>("ReportGroup");
            AdjustmentCalculationBasis basis = (AdjustmentCalculationBasis)dataReader.Read<int>("CalculationBasis");
            AdjustmentCategory category = (AdjustmentCategory)dataReader.Read<int>("Category");
            AdjustmentRangeSetting rangeSetting = (AdjustmentRangeSetting)dataReader.Read<int>("RangeSetting");
            AdjustmentCleardown cleardown = (AdjustmentCleardown)dataReader.Read<int>("ClearDown");

            // The code is built from Description before this adjustment's own code is recorded, so
            // it is checked for uniqueness only against codes already in _adjustmentCodes.
            commonAdjustment.Code = CreateAdjustmentCode(dataReader.Read<string>("Description"));
            commonAdjustment.Name = dataReader.Read<string>("Description");
            commonAdjustment.Description = dataReader.Read<string>("Description");
            commonAdjustment.Qualifying = dataReader.Read<bool>("QualifyingEarnings");
            commonAdjustment.Pensionable = dataReader.Read<bool>("PensionableEarnings");
            commonAdjustment.BenefitInKind = dataReader.Read<bool>("BenefitInKind");
            commonAdjustment.SubtractBasicRateTax = dataReader.Read<bool>("SubtractBasicRateTax");
            commonAdjustment.StandardValue = dataReader.Read<decimal>("DefaultValue");
            commonAdjustment.Agency = dataReader.Read<int>("FundNo");
            commonAdjustment.IsAccruedHolidayPay = false;
            // Every type other than Payment is treated as a deduction, including
            // DeductionPlusInterest.
            commonAdjustment.IsDeduction = adjustmentType != AdjustmentType.Payment;
            commonAdjustment.IsAnAEO = IsAEODeduction(category);
            commonAdjustment.IsAPension = dataReader.Read<bool>("Pension");
            // Any cleardown other than ClearAnnually is flagged as unsupported.
            commonAdjustment.HasUnsupportedCleardownSetting = cleardown != AdjustmentCleardown.ClearAnnually;
            commonAdjustment.HasRangeSetting = rangeSetting != AdjustmentRangeSetting.None;
            // The next several pension flags are each ANDed with IsAPension, so for a non-pension
            // adjustment they stay false whatever the category or basis.
            commonAdjustment.IsEmployeesPension = commonAdjustment.IsAPension && category != AdjustmentCategory.DisplayOnly;
            commonAdjustment.IsPercentagePension = commonAdjustment.IsAPension && IsPercentageBasis(basis);
            commonAdjustment.IsERsNISaving = commonAdjustment.IsAPension && dataReader.Read<bool>("ErsNISaving");
            commonAdjustment.IsAVCPension = false;
            commonAdjustment.IsAEBandedPensionType = commonAdjustment.IsAPension && basis == AdjustmentCalculationBasis.PercentageAutoEnrolment;
            commonAdjustment.IsNotional = IsNotionalCategory(category);
            commonAdjustment.IsTermination = category == AdjustmentCategory.Termination;
            commonAdjustment.IsSportingTestimonial = category == AdjustmentCategory.SportingTestimonial;
            commonAdjustment.IsFlexiDdPension = category == AdjustmentCategory.FlexiblePensionRightsNonTaxable || category == AdjustmentCategory.FlexiblePensionRightsTaxable;
            commonAdjustment.IsFlexiDdDeathBenefit = category == AdjustmentCategory.PensionDeathBenefitNonTaxable || category == AdjustmentCategory.PensionDeathBenefitTaxable;
            commonAdjustment.IsSeriousIllHealth = category == AdjustmentCategory.IllHealthNonTaxable || category == AdjustmentCategory.IllHealthTaxable;
            commonAdjustment.IsNetToGross = category == AdjustmentCategory.NetToGross;
            commonAdjustment.IsLoan = false;
            commonAdjustment.IsDisplayItemPayment = adjustmentType == AdjustmentType.Payment && category == AdjustmentCategory.DisplayOnly;
            commonAdjustment.IsDisplayItemDeduction = adjustmentType != AdjustmentType.Payment && category == AdjustmentCategory.DisplayOnly;
            commonAdjustment.IsStudentLoanRefund = category == AdjustmentCategory.StudentLoanRefund;
            commonAdjustment.IsPostgraduateStudentLoanRefund = category == AdjustmentCategory.PostGraduateStudentLoanRefund;
            commonAdjustment.IsSSPContra = basis == AdjustmentCalculationBasis.SSPContra;
            commonAdjustment.IsSickDays = category == AdjustmentCategory.SickDayDeduction;
            commonAdjustment.IsUnsupportedType = adjustmentType == AdjustmentType.DeductionPlusInterest;
            commonAdjustment.CalculationMethod = basis.ToCommonCalculationMethod();
            commonAdjustment.IsLinkedToAnotherAdjustment = category == AdjustmentCategory.LinkedToPreviousItem;

            // Must come after IsAPension and IsDeduction are set, because a pension deduction has
            // its tax and NI flags flipped inside.
            AssignTaxNIRule(commonAdjustment, category);

            // Net-to-gross pay codes add a warning-level message to the company's WarningsToAdd.
            // The "[NextGenName]" placeholder in the text is passed through ReplaceProductNames.
            if (commonAdjustment.IsNetToGross)
            {
                commonCompany.WarningsToAdd.Add(new CommonMessage
                {
                    Message = ($"Pay Code [{commonAdjustment.Description}] is a Net to Gross adjustment and some exclusion settings may not be available in [NextGenName]. Please check any employees using this Pay Code are paid correctly.").ReplaceProductNames(),
                    Level = APIAuditLevel.Warning
                });
            }

            // Only codes for items that are neither AEO nor pension are recorded. A later item may
            // therefore produce the same code as an AEO or pension adjustment.
            if (!commonAdjustment.IsAnAEO && !commonAdjustment.IsAPension)
            {
                _adjustmentCodes.Add(commonAdjustment.Code);
            }

            return true;
        }

        /// <summary>
        /// Builds a SQL list such as "(a,b,...)" from the integer values of the nine
        /// attachment-of-earnings categories, in the same set that IsAEODeduction tests.
        /// </summary>
        private string AEOCategories()
        {
            return ("(" + ((int)AdjustmentCategory.AoEFine).ToString() + "," + ((int)AdjustmentCategory.CommunityChargeAOEEnglandWales).ToString()
                   + "," + ((int)AdjustmentCategory.CommunityChargeAOEEnglandWales1998).ToString()
                   + "," + ((int)AdjustmentCategory.CommunityChargeAOEEnglandWales2007).ToString()
                   + "," + ((int)AdjustmentCategory.CommunityChargeAOEScotland).ToString()
                   + "," + ((int)AdjustmentCategory.CouncilTaxWales).ToString() + "," + ((int)AdjustmentCategory.DirectEarningsAttachment).ToString()
                   + "," + ((int)AdjustmentCategory.DirectEarningsAttachmentHighRate).ToString()
                   + "," + ((int)AdjustmentCategory.DirectEarningsAttachmentValue).ToString() + ")");
        }

        /// <summary>
        /// True for the nine attachment-of-earnings categories that AEOCategories also lists.
        /// </summary>
        private bool IsAEODeduction(AdjustmentCategory e32Category)
        {
            return e32Category == AdjustmentCategory.AoEFine
                || e32Category == AdjustmentCategory.CommunityChargeAOEEnglandWales
                || e32Category == AdjustmentCategory.CommunityChargeAOEEnglandWales1998
                || e32Category == AdjustmentCategory.CommunityChargeAOEEnglandWales2007
                || e32Category == AdjustmentCategory.CommunityChargeAOEScotland
                || e32Category == AdjustmentCategory.CouncilTaxWales
                || e32Category == AdjustmentCategory.DirectEarningsAttachment
                || e32Category == AdjustmentCategory.DirectEarningsAttachmentHighRate
                || e32Category == AdjustmentCategory.DirectEarningsAttachmentValue;
        }

        /// <summary>
        /// Treats four calculation bases as percentage based. Only pensions use this check, through
        /// IsPercentagePension.
        /// </summary>
        private bool IsPercentageBasis(AdjustmentCalculationBasis e32CalculationBasis)
        {
            return e32CalculationBasis == AdjustmentCalculationBasis.PensionableEarningsPension
                || e32CalculationBasis == AdjustmentCalculationBasis.PercentageAutoEnrolment
                || e32CalculationBasis == AdjustmentCalculationBasis.PercentageHierarchical
                || e32CalculationBasis == AdjustmentCalculationBasis.PercentageOfSpecified;
        }

        /// <summary>
        /// The three payment-in-kind categories count as notional.
        /// </summary>
        private bool IsNotionalCategory(AdjustmentCategory e32Category)
        {
            return e32Category == AdjustmentCategory.BothPaymentInKind
                || e32Category == AdjustmentCategory.NIablePaymentInKind
                || e32Category == AdjustmentCategory.TaxablePaymentInKind;
        }

        /// <summary>
        /// Sets IsTaxable and IsNiable from the category first. For a pension that is also a
        /// deduction, both flags are then inverted. For example, TeachersPension first gives
        /// taxable and not NIable; if it is a pension deduction, it ends as not taxable but NIable.
        /// </summary>
        private void AssignTaxNIRule(CommonAdjustment commonAdjustment, AdjustmentCategory e32AdjustmentCategory)
        {
            switch (e32AdjustmentCategory)
            {
                case AdjustmentCategory.ApplyBeforeTaxAndNICalc:
                case AdjustmentCategory.NetToGross:
                case AdjustmentCategory.BothPaymentInKind:
                case AdjustmentCategory.NetToGrossSingle:
                case AdjustmentCategory.SickDayDeduction:
                    commonAdjustment.IsTaxable = true;
                    commonAdjustment.IsNiable = true;
                    break;
                case AdjustmentCategory.ApplyBeforeTaxCalcOnly:
                case AdjustmentCategory.TaxablePaymentInKind:
                case AdjustmentCategory.TeachersPension:
                case AdjustmentCategory.LGPSEnglandWales:
                case AdjustmentCategory.LGPSScotland:
                case AdjustmentCategory.FlexiblePensionRightsTaxable:
                case AdjustmentCategory.PensionDeathBenefitTaxable:
                case AdjustmentCategory.IllHealthTaxable:
                    commonAdjustment.IsTaxable = true;
                    commonAdjustment.IsNiable = false;
                    break;
                case AdjustmentCategory.ApplyBeforeNICalcOnly:
                case AdjustmentCategory.NIablePaymentInKind:
                    commonAdjustment.IsTaxable = false;
                    commonAdjustment.IsNiable = true;
                    break;
                case AdjustmentCategory.ApplyAfterTaxAndNICalc:
                case AdjustmentCategory.DisplayOnly:
                case AdjustmentCategory.PayAdvance:
                case AdjustmentCategory.CommunityChargeAOEEnglandWales:
                case AdjustmentCategory.CommunityChargeAOEEnglandWales1998:
                case AdjustmentCategory.CommunityChargeAOEScotland:
                case AdjustmentCategory.LinkedToPreviousItem:
                case AdjustmentCategory.AoEFine:
                case AdjustmentCategory.CommunityChargeAOEEnglandWales2007:
                case AdjustmentCategory.DirectEarningsAttachment:
                case AdjustmentCategory.DirectEarningsAttachmentValue:
                case AdjustmentCategory.FlexiblePensionRightsNonTaxable:
                case AdjustmentCategory.PensionDeathBenefitNonTaxable:
                case AdjustmentCategory.DirectEarningsAttachmentHighRate:
                case AdjustmentCategory.StudentLoanRefund:
                case AdjustmentCategory.TeachersPensionER:
                case AdjustmentCategory.Termination:
                case AdjustmentCategory.IllHealthNonTaxable:
                case AdjustmentCategory.PostGraduateStudentLoanRefund:
                case AdjustmentCategory.SportingTestimonial:
                case AdjustmentCategory.CouncilTaxWales:
                    commonAdjustment.IsTaxable = false;
                    commonAdjustment.IsNiable = false;
                    break;
                // Any category not listed above, including ones added to the enum later, defaults
                // to taxable and NIable.
                default:
                    commonAdjustment.IsTaxable = true;
                    commonAdjustment.IsNiable = true;
                    break;
            }

            // A pension deduction is handled as the opposite of the category's normal treatment.
            // The default case is flipped as well, ending as neither taxable nor NIable.
            if (commonAdjustment.IsAPension && commonAdjustment.IsDeduction)
            {
                commonAdjustment.IsTaxable = !commonAdjustment.IsTaxable;
                commonAdjustment.IsNiable = !commonAdjustment.IsNiable;
            }
        }

        /// <summary>
        /// Turns a description into a code of at most 20 characters that is not yet in
        /// _adjustmentCodes. Attempt starts at 1, so the first suffix tried on a clash is 2.
        /// </summary>
        private string CreateAdjustmentCode(string code)
        {
            int maxLength = 20;
            int attempt = 1;
            // The "()" argument names the characters RemoveUnwantedCharacters is asked to strip
            // before the length check.
            string tidyCode = code.RemoveUnwantedCharacters("()");

            if (tidyCode.Length > maxLength)
            {
                tidyCode = tidyCode.Substring(0, maxLength);
            }

            // The trimmed code is passed both as the base and as the first candidate. Every
            // suffixed attempt is rebuilt from the base, not from an earlier candidate.
            return FindUniqueItemCode(tidyCode, tidyCode, ref attempt, maxLength, _adjustmentCodes);
        }

        /// <summary>
        /// Recursive search for a free code. Attempt is raised before each check, so a clash on
        /// "Overtime" tries "Overtime2", then "Overtime3", and so on until one is not in items. The
        /// list is only read here; callers add the chosen code themselves.
        /// </summary>
        private string FindUniqueItemCode(string origCode, string code, ref int attempt, int maxLength, List<string> items)
        {
            attempt += 1;
            if (CodeAlreadyExists(items, code))
            {
                return FindUniqueItemCode(origCode, BuildNewCodeFromAttempt(origCode, attempt, maxLength), ref attempt, maxLength, items);
            }
            return code;
        }

        /// <summary>
        /// Appends the attempt number, cutting characters from the end of the base just as needed
        /// to stay within maxLength. For example, with a 20-character base and attempt 2, the
        /// length would be 21, so one character is dropped and "2" is appended. With attempt 10,
        /// two characters are dropped.
        /// </summary>
        private string BuildNewCodeFromAttempt(string origCode, int attempt, int maxLength)
        {
            if (($"{origCode}{attempt}").Length > maxLength)
            {
                return (origCode.Substring(0, origCode.Length - attempt.ToString().Length) + attempt.ToString());
            }
            return origCode + attempt.ToString();
        }

        private bool CodeAlreadyExists(List<string> codes, string code)
        {
            return codes.Contains(code);
        }

        /// <summary>
        /// Maps one rate row onto the rate keyed by RateNo. The rate's code always goes into
        /// _adjustmentCodes, so adjustments loaded afterwards must avoid it.
        /// </summary>
        private bool PopulateCompanyRates(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            CommonRate commonRate = commonCompany.CompanyRates.Item(dataReader.Read<int>("RateNo"), true, true);

            // A narrative of "Basic", compared case-insensitively in the current culture, becomes
            // "Basic Rate". Any other narrative is used unchanged for name, description and code.
            string rateName = dataReader.Read<string>("Narrative") + (dataReader.Read<string>("Narrative").Equals("Basic", StringComparison.CurrentCultureIgnoreCase) ? " Rate" : string.Empty);

            commonRate.Description = rateName;
            commonRate.Name = rateName;
            commonRate.Code = CreateAdjustmentCode(rateName);
            commonRate.IsQualifying = dataReader.Read<bool>("QualifyingEarnings");
            commonRate.IsPensionable = dataReader.Read<bool>("PensionableEarnings");
            commonRate.DefaultValue = dataReader.Read<decimal>("DefaultValue");

            _adjustmentCodes.Add(commonRate.Code);

            return true;
        }

        /// <summary>
        /// Maps one factor row onto the factor keyed by FactorNo, storing FactorValue as the
        /// multiplier. The code is checked against _adjustmentCodes, but this method does not add
        /// it to that list.
        /// </summary>
        private bool PopulateCompanyFactors(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            CommonFactor commonFactor = commonCompany.CompanyFactors.Item(dataReader.Read<int>("FactorNo"), true, true);

            // As with rates, "Basic" becomes "Basic Factor" so the base code is not the same as
            // the plain narrative.
            string factorName = dataReader.Read<string>("Narrative") + (dataReader.Read<string>("Narrative").Equals("Basic", StringComparison.CurrentCultureIgnoreCase) ? " Factor" : string.Empty);

            commonFactor.Description = factorName;
            commonFactor.Name = factorName;
            commonFactor.Code = CreateAdjustmentCode(factorName);
            commonFactor.Multiplier = dataReader.Read<decimal>("FactorValue");

            return true;
        }
    }
}
