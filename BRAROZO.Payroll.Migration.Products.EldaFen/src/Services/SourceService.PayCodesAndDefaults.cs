/*
 * Reads company rates, factors, adjustments and employee templates from the payroll source
 * database over OleDb and maps them onto the common migration objects of a company. Each Get
 * method builds its SQL and passes it to PopulateItems with a callback that reads the current row
 * and fills one item on the company. Rates, factors and adjustments all get their codes from
 * CreateAdjustmentCode, which checks against the shared adjustmentCodes list. The order in which
 * the Get methods run therefore decides which item keeps a plain code and which gets a numeric
 * suffix. Adjustments also get tax and NI flags from their category or pension sub-classification.
 * Employee templates copy only the fields listed in each row's FieldsUsed, which is held in the
 * shared fieldsInUse field.
 */
using System;
using System.Data.OleDb;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.Products.EldaFen.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using System.Collections.Generic;
using Microsoft.CSharp.RuntimeBinder;
using BRAROZO.Payroll.Migration.Products.EldaFen.Extensions;

namespace BRAROZO.Payroll.Migration.Products.EldaFen.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Builds the IROS logon from the IROSID and IROSPassword columns. The reader must already
        /// be positioned on the company row, because nothing here advances it.
        /// </summary>
        private CommonLogon IROSLogonFromCompany(OleDbDataReader dataReader)
        {
            return new CommonLogon()
            {
                Username = dataReader.Read<string>("IROSID"),
                Password = dataReader.Read<string>("IROSPassword")
            };
        }
        /// <summary>
        /// The comparison is exact and case-sensitive, so only "N" gives false. Values such as "n"
        /// or "Y" both count as inbound.
        /// </summary>
        private bool IROSInBoundFromCompany(OleDbDataReader dataReader)
        {
            return dataReader.Read<string>("IROSInBound") != "N";
        }
        public bool GetPayCodeSets(BRAROZO.Payroll.Migration.CommonAPI.Payroll.CommonCompany commonCompany)
        {
            return true;
        }
        public bool GetPaySpines(BRAROZO.Payroll.Migration.CommonAPI.Payroll.CommonCompany commonCompany)
        {
            return true;
        }
        public bool GetSpinalPoints(BRAROZO.Payroll.Migration.CommonAPI.Payroll.CommonPaySpine commonPaySpine)
        {
            return true;
        }
        public bool GetPaySpineGrades(BRAROZO.Payroll.Migration.CommonAPI.Payroll.CommonPaySpine commonPaySpine)
        {
            return true;
        }
        public bool GetOccupationalPolicies(BRAROZO.Payroll.Migration.CommonAPI.Payroll.CommonCompany commonCompany)
        {
            return true;
        }
        public bool GetServiceBands(BRAROZO.Payroll.Migration.CommonAPI.Payroll.CommonOccupationalPolicy commonOccupationalPolicy)
        {
            return true;
        }
        public bool GetEntitlementBands(BRAROZO.Payroll.Migration.CommonAPI.Payroll.CommonServiceBand commonServiceBand)
        {
            return true;
        }
        public bool GetRates(BRAROZO.Payroll.Migration.CommonAPI.Payroll.CommonCompany commonCompany)
        {            
            string sql = null;
            // The inner join drops any rate whose NarrativeNo has no matching narrative ID, so
            // such a rate never reaches PopulateCompanyRates.
            sql = @"SELECT CompanyRates.RateNo, 
                              CompanyRates.DefaultValue,
                              CompanyRates.Pensionable, 
                              CompanyRates.Qualifying, 
                              CompanyRateFactorNarratives.Narrative
                      FROM CompanyRates 
                      INNER JOIN CompanyRateFactorNarratives ON CompanyRates.NarrativeNo = CompanyRateFactorNarratives.ID; ";
            // PopulateCompanyRates registers each rate code in adjustmentCodes. Codes made later
            // for factors and adjustments are then checked against these.
            PopulateItems<CommonCompany>(commonCompany, sql, PopulateCompanyRates);
            return true;
        }
        public bool GetFactors(CommonCompany commonCompany)
        {            
            string sql = null;
            // FactorNo > 1 leaves out factors numbered 1 or lower. As with rates, the inner join
            // drops a factor whose narrative is missing.
            sql = @"SELECT CompanyFactors.FactorNo, 
                              CompanyFactors.FactorValue,
                              CompanyRateFactorNarratives.Narrative
                      FROM CompanyFactors 
                      INNER JOIN CompanyRateFactorNarratives ON CompanyFactors.NarrativeNo = CompanyRateFactorNarratives.ID 
                      WHERE CompanyFactors.FactorNo > 1";
            PopulateItems<CommonCompany>(commonCompany, sql, PopulateCompanyFactors);
            return true;
        }
        public bool GetAdjustments(CommonCompany commonCompany)
        {
            string sql = null;
            // string.Format puts 0 and 2 into the IN list, so only adjustments with Classification
            // 0 or 2 are read. Classification 0 is also the value PopulateCompanyAdjustment tests
            // before setting its payment-type flags.
            sql = string.Format(@"SELECT 
                        AdjustmentNo,
                        Description,
                        DefaultValue,
                        LoLimit,
                        HiLimit,
                        Category,
                        Type,
                        CalculationBasis,
                        RangeSetting,
                        ClearDown,
                        PercentOfBasicHours,
                        PercentOfOTHours,
                        PercentOfSalary,
                        PercentOfSMP,
                        PercentOfSSP,
                        PercentLessTax,
                        PercentLessNI,
                        AssociatedRateNo,
                        FormulaNumber,
                        Disabled,
                        IncludeInHolidayAccrual,
                        ReportGroup,
                        PercentOfHoliday,
                        DisplayOrder,
                        SubtractBasicRateTax,
                        HideFromPayslip,
                        Classification,
                        SubClassification,
                        Pensionable,
                        Agency,
                        BenefitInKind,	
                        Pension,
                        CSA60PEP,
                        Qualifying,
                        P11dCategory,
                        RemotePFID,
                        CarBenefit,
                        RoundUp,
                        BenefitInKindType,
                        IsSystem
                    FROM CompanyAdjustments
                    WHERE Classification IN ({0},
                                             {1}) ",
            0,
            2);
            PopulateItems<CommonCompany>(commonCompany, sql, PopulateCompanyAdjustment);
            return true;

        }
        /// <summary>
        /// Fills one adjustment from the current row. Classification, Type, ReportGroup,
        /// CalculationBasis and Category are cast to enums up front. SubClassification stays an int
        /// because its meaning depends on the classification: for pensions it is compared with
        /// AdjustmentPensionType values, and for classification 0 with AdjustmentPaymentType
        /// values.
        /// </summary>
        private bool PopulateCompanyAdjustment(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            CommonAdjustment commonAdjustment = commonCompany.CompanyAdjustments.Item(dataReader.Read<int>("AdjustmentNo"), true, true);

            AdjustmentClassification payrollClassification = (AdjustmentClassification)dataReader.Read<int>("Classification");
            
            int payrollSubClassification = dataReader.Read<int>("SubClassification");
            AdjustmentType payrollAdjustmentType = (AdjustmentType)dataReader.Read<int>("Type");
            AdjustmentReportGroup payrollReportGroup = (AdjustmentReportGroup)dataReader.Read<int>("ReportGroup");
            AdjustmentCalculationBasis payrollCalculationBasis = (AdjustmentCalculationBasis)dataReader.Read<int>("CalculationBasis");
            AdjustmentCategory payrollAdjustmentCategory = (AdjustmentCategory)dataReader.Read<int>("Category");           

            // Code, Name and Description all come from Description. Only Code goes through
            // CreateAdjustmentCode, so it may be cut to 20 characters or carry a numeric suffix
            // while Name keeps the full text.
            commonAdjustment.Code = CreateAdjustmentCode(dataReader.Read<string>("Description"));
            commonAdjustment.Name = dataReader.Read<string>("Description");
            commonAdjustment.Description = dataReader.Read<string>("Description");
            commonAdjustment.Qualifying = dataReader.Read<bool>("Qualifying");
            commonAdjustment.Pensionable = dataReader.Read<bool>("Pensionable");
            commonAdjustment.BenefitInKind = dataReader.Read<bool>("BenefitInKind");
            commonAdjustment.SubtractBasicRateTax = dataReader.Read<bool>("SubtractBasicRateTax");
            commonAdjustment.StandardValue = dataReader.Read<decimal>("DefaultValue");
            commonAdjustment.Agency = dataReader.Read<int>("Agency");
            // IsAccruedHolidayPay is false for every adjustment, and no selected column feeds it.
            commonAdjustment.IsAccruedHolidayPay = false;
            commonAdjustment.IsDeduction = payrollAdjustmentType == AdjustmentType.Deduction;
            commonAdjustment.IsAnAEO = payrollClassification == AdjustmentClassification.AttachmentOfEarningsOrder;
            commonAdjustment.IsAPension = payrollClassification == AdjustmentClassification.Pension;
            // Each pension flag below requires IsAPension first. A non-pension row whose
            // SubClassification happens to equal a pension type value therefore still gets false.
            commonAdjustment.IsEmployeesPension = commonAdjustment.IsAPension && payrollReportGroup == AdjustmentReportGroup.PenEmployee;
            commonAdjustment.IsPercentagePension = commonAdjustment.IsAPension && payrollCalculationBasis == AdjustmentCalculationBasis.PercentageOfSpecified;
            commonAdjustment.IsERsNISaving = commonAdjustment.IsAPension && payrollSubClassification == (int)AdjustmentPensionType.EmployersNICSaving;
            // IsAVCPension covers both AVC and FSAVC. IsAEBandedPensionType covers both auto-enrol
            // types plus PersonalPension, so one row can have both IsAEBandedPensionType and
            // IsPercentagePension true.
            commonAdjustment.IsAVCPension = commonAdjustment.IsAPension && (payrollSubClassification == (int)AdjustmentPensionType.AVC || payrollSubClassification == (int)AdjustmentPensionType.FSAVC);
            commonAdjustment.IsAEBandedPensionType = commonAdjustment.IsAPension && (payrollSubClassification == (int)AdjustmentPensionType.AutoEnrolNoTaxRelief || payrollSubClassification == (int)AdjustmentPensionType.AutoEnrolTaxReflief || payrollSubClassification == (int)AdjustmentPensionType.PersonalPension);
            // The notional and payment-type flags all require classification 0. For example, a row
            // with Classification 2 and a SubClassification equal to AdjustmentPaymentType.Loan
            // leaves IsLoan false.
            commonAdjustment.IsNotional = (int)payrollClassification == 0 &&
                (payrollAdjustmentCategory == AdjustmentCategory.TaxablePaymentInKind 
                || payrollAdjustmentCategory == AdjustmentCategory.NIablePaymentInKind 
                || payrollAdjustmentCategory == AdjustmentCategory.BothPaymentInKind); 
            commonAdjustment.IsTermination = (int)payrollClassification == 0 && payrollSubClassification == (int)AdjustmentPaymentType.Termination;
            commonAdjustment.IsSportingTestimonial = (int)payrollClassification == 0 && payrollSubClassification == (int)AdjustmentPaymentType.SportingTestimonial;
            commonAdjustment.IsFlexiDdPension = (int)payrollClassification == 0 && payrollSubClassification == (int)AdjustmentPaymentType.FlexiDifferencePension;
            commonAdjustment.IsFlexiDdDeathBenefit = (int)payrollClassification == 0 && payrollSubClassification == (int)AdjustmentPaymentType.FlexiDifferenceDeathBenefit;
            commonAdjustment.IsSeriousIllHealth = (int)payrollClassification == 0 && payrollSubClassification == (int)AdjustmentPaymentType.SeriousIllHealthComm;
            commonAdjustment.IsNetToGross = (int)payrollClassification == 0 && payrollSubClassification == (int)AdjustmentPaymentType.NetToGross;
            commonAdjustment.IsLoan = (int)payrollClassification == 0 && payrollSubClassification == (int)AdjustmentPaymentType.Loan;
            commonAdjustment.IsDisplayItemPayment = (int)payrollClassification == 0 && payrollSubClassification == (int)AdjustmentPaymentType.DisplayItemPayment;
            commonAdjustment.IsDisplayItemDeduction = (int)payrollClassification == 0 && payrollSubClassification == (int)AdjustmentPaymentType.DisplayItemDeduction;
            commonAdjustment.IsStudentLoanRefund = (int)payrollClassification == 0 && payrollSubClassification == (int)AdjustmentPaymentType.StudentLoanRefund;
            commonAdjustment.IsPostgraduateStudentLoanRefund = (int)payrollClassification == 0 && payrollSubClassification == (int)AdjustmentPaymentType.PostGraduateStudentLoanRefund;
            commonAdjustment.IsSSPContra = (int)payrollClassification == 0 && payrollSubClassification == (int)AdjustmentPaymentType.SickPayContra;
            // Sick days are recognised by name rather than by sub-classification. The row needs
            // classification 0, IsSystem true and a Description of "SICK DAYS" ignoring case, so
            // "Sick Days" matches but a renamed system item does not.
            commonAdjustment.IsSickDays = (int)payrollClassification == 0 && dataReader.Read<bool>("IsSystem") && dataReader.Read<string>("Description").Equals("SICK DAYS", StringComparison.CurrentCultureIgnoreCase);
            commonAdjustment.CalculationMethod = payrollCalculationBasis.ToCommonCalculationMethod();            
            // AssignTaxNIRule reads IsAPension and IsAnAEO, so it has to run after those flags are
            // set above.
            AssignTaxNIRule(commonAdjustment, payrollSubClassification, payrollAdjustmentCategory);
            // Only non-AEO, non-pension codes are added to adjustmentCodes. Uniqueness checks made
            // after this point do not see AEO or pension codes.
            if (!commonAdjustment.IsAnAEO && !commonAdjustment.IsAPension)
            {
                adjustmentCodes.Add(commonAdjustment.Code);
            }

            return true;
        }
        /// <summary>
        /// Starts every adjustment as taxable and NI-able, then overrides. Pensions are decided by
        /// sub-classification and other non-AEO adjustments by category. An AEO enters neither
        /// branch, so it stays taxable and NI-able.
        /// </summary>
        private void AssignTaxNIRule(CommonAdjustment commonAdjustment, int ipbSubClassification, AdjustmentCategory ipbAdjustmentCategory)
        {
            commonAdjustment.IsTaxable = true;
            commonAdjustment.IsNiable = true;
            if (commonAdjustment.IsAPension)
            {
                PopulatePensionAdjustmentTaxandNIRule(commonAdjustment, ipbSubClassification);
            }

            if (!commonAdjustment.IsAPension && !commonAdjustment.IsAnAEO)
            {
                PopulateAdjustmentTaxandNIRule(commonAdjustment, ipbAdjustmentCategory);
            }
        
        }
        /// <summary>
        /// Maps the category, passed in the parameter named ipbSubClassification.
        /// ApplyBeforeTaxCalcOnly and TaxablePaymentInKind are taxable only. ApplyBeforeNICalcOnly
        /// and NIablePaymentInKind are NI-able only. ApplyAfterTaxAndNICalc, DisplayOnly and
        /// StudentLoanRefund are neither. Every other listed case, and any unlisted value, is both.
        /// </summary>
        private void PopulateAdjustmentTaxandNIRule(CommonAdjustment commonAdjustment, AdjustmentCategory ipbSubClassification)
        {
            switch (ipbSubClassification)
            {
                case AdjustmentCategory.ApplyBeforeTaxAndNICalc:
                    commonAdjustment.IsTaxable = true;
                    commonAdjustment.IsNiable = true;
                    break;
                case AdjustmentCategory.ApplyBeforeTaxCalcOnly:
                    commonAdjustment.IsTaxable = true;
                    commonAdjustment.IsNiable = false;
                    break;
                case AdjustmentCategory.ApplyBeforeNICalcOnly:
                    commonAdjustment.IsTaxable = false;
                    commonAdjustment.IsNiable = true;
                    break;
                case AdjustmentCategory.ApplyAfterTaxAndNICalc:
                    commonAdjustment.IsTaxable = false;
                    commonAdjustment.IsNiable = false;
                    break;
                case AdjustmentCategory.DisplayOnly:
                    commonAdjustment.IsTaxable = false;
                    commonAdjustment.IsNiable = false;
                    break;
                case AdjustmentCategory.PayAdvance:
                    commonAdjustment.IsTaxable = true;
                    commonAdjustment.IsNiable = true;
                    break;
                case AdjustmentCategory.NIablePaymentInKind:
                    commonAdjustment.IsTaxable = false;
                    commonAdjustment.IsNiable = true;
                    break;
                case AdjustmentCategory.TaxablePaymentInKind:
                    commonAdjustment.IsTaxable = true;
                    commonAdjustment.IsNiable = false;
                    break;
                case AdjustmentCategory.NetToGross:
                    commonAdjustment.IsTaxable = true;
                    commonAdjustment.IsNiable = true;
                    break;
                case AdjustmentCategory.BothPaymentInKind:
                    commonAdjustment.IsTaxable = true;
                    commonAdjustment.IsNiable = true;
                    break;
                case AdjustmentCategory.StudentLoanRefund:
                    commonAdjustment.IsTaxable = false;
                    commonAdjustment.IsNiable = false;
                    break;
                default:
                    commonAdjustment.IsTaxable = true;
                    commonAdjustment.IsNiable = true;
                    break;
            }
        }
        /// <summary>
        /// Maps the pension sub-classification, passed in the parameter named
        /// ipbAdjustmentCategory. PersonalPension, FSAVC and AutoEnrolNoTaxRelief stay taxable and
        /// NI-able. NetPayArrangement, AVC and AutoEnrolTaxReflief are NI-able but not taxable. Any
        /// other value, including EmployersNICSaving, is neither.
        /// </summary>
        private void PopulatePensionAdjustmentTaxandNIRule(CommonAdjustment commonAdjustment, int ipbAdjustmentCategory)
        {
            switch ((AdjustmentPensionType)ipbAdjustmentCategory)
            {
                case AdjustmentPensionType.PersonalPension:
                case AdjustmentPensionType.FSAVC:
                case AdjustmentPensionType.AutoEnrolNoTaxRelief:
                    commonAdjustment.IsTaxable = true;
                    commonAdjustment.IsNiable = true;
                    break;
                   
                case AdjustmentPensionType.NetPayArrangement: 
                case AdjustmentPensionType.AVC:
                case AdjustmentPensionType.AutoEnrolTaxReflief:
                    commonAdjustment.IsTaxable = false;
                    commonAdjustment.IsNiable = true;
                    break;
                default:
                    commonAdjustment.IsTaxable = false;
                    commonAdjustment.IsNiable = false;
                    break;

            }
            
        }

        /// <summary>
        /// Turns a description into a code of at most 20 characters. "()" is handed to
        /// RemoveUnwantedCharacters, the result is cut to 20, and FindUniqueCode starts from
        /// attempt 1. Because the cut happens before the uniqueness check, two descriptions that
        /// share their first 20 characters collide and the later one gets a suffix. Nothing here
        /// adds the code to adjustmentCodes; the callers do that.
        /// </summary>
        private string CreateAdjustmentCode(string code)
        {
            int attempt = 1;
            int maxLength = 20;
            string cleanCode = code.RemoveUnwantedCharacters("()");
            if (cleanCode.Length > maxLength)
            {
                cleanCode = cleanCode.Substring(0, maxLength);
            }
            return FindUniqueCode(cleanCode, cleanCode, ref attempt, maxLength);
        }

        /// <summary>
        /// Recursive function used to find a unique code.  If the initial code already exists then it attempts to
        /// create a new one by appending the attempt number to the origional code.  If this new code already exists, then it will increment
        /// the number again.  This is done until a unique number has been found.
        /// </summary>
        private string FindUniqueCode(string origCode, string code, ref int attempt, int maxLength)
        {
            // The counter is incremented before the check, so the first clash gives suffix 2. For
            // example, if "Bonus" is taken the result is "Bonus2", then "Bonus3" if that is taken
            // too. Each taken code adds one level of recursion.
            attempt++;
            // Uniqueness is checked only against adjustmentCodes. A code is in that list only if
            // the caller added it after creation. Rate and factor codes are added as they are
            // made.
            if (AlreadyExists(adjustmentCodes, code))
            {
                // Every retry is rebuilt from origCode rather than from the previous attempt, so
                // suffixes replace each other and never pile up: "Bonus3" can occur, never
                // "Bonus23". The ref counter carries the attempt number through the recursive
                // calls.
                return FindUniqueCode(origCode, BuildNewCodeFromAttempt(origCode, attempt, maxLength), ref attempt, maxLength);
            }
            else
            {
                return code;
            }
        }

        /// <summary>
        /// Returns a new code, if adding the next attempt number will exceed the maximum number of characters in a correct code,
        /// then it removes the overflow characters on the end of the code in the origional code.
        /// </summary>
        private string BuildNewCodeFromAttempt(string origCode, int attempt, int maxLength)
        {
            // With maxLength 20, a 20-character origCode "ABCDEFGHIJKLMNOPQRST" at attempt 2 gives
            // 21 characters, so one character is dropped: "ABCDEFGHIJKLMNOPQRS2". Attempt 10 drops
            // two: "ABCDEFGHIJKLMNOPQR10". "Bonus" at attempt 2 fits as it is and becomes
            // "Bonus2".
            string newCode = string.Format("{0}{1}", origCode, attempt);
            if (newCode.Length > maxLength)
            {
                return origCode.Substring(0, origCode.Length - attempt.ToString().Length) + attempt.ToString();
            }
            else
            {
                return origCode + attempt.ToString();
            }
        }

        /// <summary>
        /// List&lt;string&gt;.Contains compares ordinally and case-sensitively, so "BONUS" and
        /// "Bonus" count as different codes.
        /// </summary>
        private bool AlreadyExists(List<string> codes, string code)
        {
            return codes.Contains(code);
        }
        private bool PopulateCompanyRates(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            CommonRate commonRate = commonCompany.CompanyRates.Item(dataReader.Read<int>("RateNo"), true, true);
            // A narrative equal to "Basic" in any case gets " Rate" appended, so "Basic" becomes
            // "Basic Rate". Factors append " Factor" instead, so the basic rate and basic factor
            // get distinct codes rather than one of them becoming "Basic2". Other narratives are
            // used as they stand.
            string rateDescription = dataReader.Read<string>("Narrative") + (dataReader.Read<string>("Narrative").Equals("Basic", StringComparison.CurrentCultureIgnoreCase) ? " Rate" : string.Empty);
            commonRate.Description = rateDescription;
            commonRate.Name = rateDescription;
            commonRate.Code = CreateAdjustmentCode(rateDescription);
            commonRate.IsQualifying = dataReader.Read<bool>("Qualifying");
            commonRate.IsPensionable = dataReader.Read<bool>("Pensionable");
            commonRate.DefaultValue = dataReader.Read<decimal>("DefaultValue");
            adjustmentCodes.Add(commonRate.Code);
            return true;
        }
        private bool PopulateCompanyFactors(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            CommonFactor commonFactor = commonCompany.CompanyFactors.Item(dataReader.Read<int>("FactorNo"), true, true);
            // Works the same way as for rates. A narrative shared by a rate and a factor, other
            // than Basic, gives the second one processed a numeric suffix.
            string factorDescription = dataReader.Read<string>("Narrative") + (dataReader.Read<string>("Narrative").Equals("Basic", StringComparison.CurrentCultureIgnoreCase) ? " Factor" : string.Empty);
            commonFactor.Description = factorDescription;
            commonFactor.Name = factorDescription;
            commonFactor.Code = CreateAdjustmentCode(factorDescription);
            // FactorValue becomes the factor's Multiplier.
            commonFactor.Multiplier = dataReader.Read<decimal>("FactorValue");
            adjustmentCodes.Add(commonFactor.Code);
            return true;
        }
        public bool GetEmployeeDefaults(CommonCompany commonCompany)
        {
            string sql = null;
            sql = @"SELECT 
                           AccessLevel,
                           CostCentre,
                           DepartmentNo,
                           Director,
                           Extra10,
                           Extra11,
                           Extra12,
                           Extra13,
                           Extra14,
                           Extra15,
                           Extra16,
                           Extra17,
                           Extra18,
                           Extra19,
                           Extra2,
                           Extra20,
                           Extra21,
                           Extra22,
                           Extra23,
                           Extra24,
                           Extra25,
                           Extra3,
                           Extra4,
                           Extra5,
                           Extra6,
                           Extra7,
                           Extra8,
                           Extra9,
                           FieldsUsed,
                           HolidayEntitlement,
                           HolidayLeft,
                           HolidayPeriod,
                           HolidayRate,
                           JobTitle,
                           Male,
                           MaritalStatus,
                           NextPayPeriod,
                           NICode,
                           PayMethod,
                           PayPeriod,
                           PRSIClass,
                           RoundingActive,
                           Salary,
                           SalaryYTD,
                           SCONNo,
                           Status,
                           TaxCode,
                           TemplateName,
                           TemplateNo,
                           Title,
                           Week1
                         FROM EmployeeTemplates";
            // There is no WHERE clause, so every row of EmployeeTemplates becomes one defaults
            // entry keyed by TemplateNo.
            PopulateItems<CommonCompany>(commonCompany, sql, PopulateEmployeeDefaults);
            return true;
        }
        private bool PopulateEmployeeDefaults(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            // The code is TemplateName passed through RemoveUnwantedCharacters with an empty
            // character set. Unlike adjustment codes, it is not truncated or checked for
            // uniqueness.
            CommonEmployeeDefaults singleDefault = commonCompany.EmployeeDefaults.Item(dataReader.Read<int>("TemplateNo"), true, true);
            singleDefault.Code = dataReader.Read<string>("TemplateName").RemoveUnwantedCharacters("");
            PopulateSingleDefault(commonCompany, singleDefault, dataReader);
            commonCompany.EmployeeDefaults.Add(singleDefault);
            return true;
        }
        private void PopulateSingleDefault(CommonCompany company, CommonEmployeeDefaults singleDefault, OleDbDataReader dataReader)
        {
            // fieldsInUse is a class field that is overwritten for each template, so after all
            // rows are read it holds the list of the last template. A column not named in
            // FieldsUsed stays unset on singleDefault even when the row holds a value.
            fieldsInUse = FieldsInUseFromDatabase(dataReader.Read<string>("FieldsUsed"));
            foreach (var fieldId in fieldsInUse)
            {
                PopulateSpecificDefaultField(company, fieldId, singleDefault, dataReader);
            }
        }
        private void PopulateSpecificDefaultField(CommonCompany company, EmployeeDefaultsFieldID fieldId, CommonEmployeeDefaults singleDefault, OleDbDataReader dataReader)
        {
            // Column names come from the enum member names via ToString, so each handled member
            // must match its SQL column name exactly. The direct casts expect non-null values,
            // since casting DBNull to string or to a nullable value type throws
            // InvalidCastException. DepartmentNo is the exception, because DepartmentFromDefault
            // checks for null first.
            switch (fieldId)
            {
                case EmployeeDefaultsFieldID.Title:
                    singleDefault.Title = (string)dataReader[EmployeeDefaultsFieldID.Title.ToString()];
                    break;
                case EmployeeDefaultsFieldID.DepartmentNo:
                    singleDefault.Department = DepartmentFromDefault(company, dataReader);
                    break;
                case EmployeeDefaultsFieldID.Male:
                    singleDefault.Male = (bool?)dataReader[EmployeeDefaultsFieldID.Male.ToString()];
                    break;
                case EmployeeDefaultsFieldID.Status:
                    singleDefault.EmploymentStatus = DefaultsEmploymentStatusFromBusiness(dataReader);
                    break;
                case EmployeeDefaultsFieldID.TaxCode:
                    singleDefault.TaxCode = (string)dataReader[EmployeeDefaultsFieldID.TaxCode.ToString()];
                    break;
                case EmployeeDefaultsFieldID.Week1:
                    singleDefault.Week1 = (bool?)dataReader[EmployeeDefaultsFieldID.Week1.ToString()];
                    break;
                case EmployeeDefaultsFieldID.NICode:
                    // An NI letter that IsNoERsNISufferedLetter accepts is replaced by
                    // CommonUtils.DefaultNILetter and sets ErsNINotPayable to true. Any other
                    // letter is copied as it is, with ErsNINotPayable false.
                    singleDefault.NIRate = ((string)dataReader[EmployeeDefaultsFieldID.NICode.ToString()]).IsNoERsNISufferedLetter() ? CommonUtils.DefaultNILetter : ((string)dataReader[EmployeeDefaultsFieldID.NICode.ToString()]);
                    singleDefault.ErsNINotPayable = ((string)dataReader[EmployeeDefaultsFieldID.NICode.ToString()]).IsNoERsNISufferedLetter();
                    break;
                case EmployeeDefaultsFieldID.Director:
                    singleDefault.Director = (bool?)dataReader[EmployeeDefaultsFieldID.Director.ToString()];
                    break;
                case EmployeeDefaultsFieldID.PayPeriod:
                    singleDefault.PayFrequency = NullablePayFrequencyFromBusiness(dataReader);
                    break;
                case EmployeeDefaultsFieldID.PayMethod:
                    singleDefault.PayMethod = NullablePaymentMethodFromBusiness(dataReader);
                    break;
                case EmployeeDefaultsFieldID.Salary:
                    singleDefault.Salary = (decimal?)dataReader[EmployeeDefaultsFieldID.Salary.ToString()];
                    break;
                case EmployeeDefaultsFieldID.HolidayPeriod:
                    singleDefault.HolidayPeriod = NullableHolidayPeriodFromDefaults(dataReader);
                    break;
                case EmployeeDefaultsFieldID.HolidayRate:
                    singleDefault.HolidayRate = (decimal?)dataReader[EmployeeDefaultsFieldID.HolidayRate.ToString()];
                    break;
                case EmployeeDefaultsFieldID.HolidayEntitlement:
                    singleDefault.HolidayEntitlement = (decimal?)dataReader[EmployeeDefaultsFieldID.HolidayEntitlement.ToString()];
                    break;
                case EmployeeDefaultsFieldID.HolidayLeft:
                    singleDefault.HolidayLeft = (decimal?)dataReader[EmployeeDefaultsFieldID.HolidayLeft.ToString()];
                    break;
                case EmployeeDefaultsFieldID.JobTitle:
                    singleDefault.JobTitle = (string)dataReader[EmployeeDefaultsFieldID.JobTitle.ToString()];
                    break;
                case EmployeeDefaultsFieldID.MaritalStatus:
                    singleDefault.MaritalStatus = NullableMaritalStatusFromDefaults(dataReader);
                    break;
                // A listed field id without a case leaves singleDefault untouched.
                default:
                    break;
            }
        }
        /// <summary>
        /// Returns null when DepartmentNo is null or 0. Otherwise it returns the first department
        /// in company.Departments with that Id, or null if none matches. For example, DepartmentNo
        /// 3 against departments with Ids 1 and 2 gives null. Departments must already be loaded on
        /// the company for the link to be made.
        /// </summary>
        private CommonDepartment DepartmentFromDefault(CommonCompany company, OleDbDataReader dataReader)
        {
            if (dataReader.ReadIsNull<int>(EmployeeDefaultsFieldID.DepartmentNo.ToString()))
            {
                return null;
            }
            int departmentId = dataReader.Read<int>(EmployeeDefaultsFieldID.DepartmentNo.ToString());
            if (departmentId == 0)
            {
                return null;
            }
            return company.Departments.FirstOrDefault(x => x.Id == departmentId);
        }
    }
}
