/*
 * Maps company, payroll and benefit data from Quanelin export responses onto the common migration
 * objects. GetCompany first resets the per-company cached state through ClearCachedCompanyData,
 * then copies fixed-position export values into the CommonCompany and fills opening balances and
 * EVC details. GetPayrolls gathers the distinct one-character pay frequency codes of the cached
 * employees into the shared _payFrequencies string and creates one payroll per code, numbered by
 * the shared _payrollId counter. Both of these fields are reset only in ClearCachedCompanyData, so
 * GetCompany has to run before GetPayrolls for each company; otherwise codes and ids from the
 * previous company carry over. Payroll periods are matched through an id built from the tax year,
 * the frequency code and a scaled period number, and P11D section codes are translated into common
 * benefit categories and subtypes.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Quanelin.Extensions;
using BRAROZO.Payroll.Migration.Products.Quanelin.Objects;
using System;
using System.Linq;

namespace BRAROZO.Payroll.Migration.Products.Quanelin.Services
{
    public partial class SourceService
    {
        #region public methods

        /// <summary>
        /// Both strings are trimmed and then matched exactly and case-sensitively. A code not
        /// listed leaves the benefit untouched. A listed code with an unlisted description sets
        /// only the category and no subtype. Only A, B1, L, M3 and M4 carry a subtype, and each of
        /// these sets a different property.
        /// </summary>
        public void SetCommonEmployeeBenefitDetails(CommonEmployeeBenefit commonEmployeeBenefit, string p11dCodeQuanelin, string p11dDescriptionQuanelin)
        {
            // Trimming lets padded values such as "A " or "B1  " match the cases below. A null
            // code or description throws here.
            p11dCodeQuanelin = p11dCodeQuanelin.Trim();
            p11dDescriptionQuanelin = p11dDescriptionQuanelin.Trim();
            switch (p11dCodeQuanelin)
            {
                case "A":
                    commonEmployeeBenefit.P11dCategory = P11dCategory.AssetsTransferred;
                    // Section A descriptions select the AssetType. The catch-all matches only the
                    // mixed-case "Other", not "OTHER".
                    switch (p11dDescriptionQuanelin)
                    {
                        case "CARS":
                            commonEmployeeBenefit.AssetType = BenefitDetailsAssetType.Cars;
                            break;
                        case "PROPERTY":
                            commonEmployeeBenefit.AssetType = BenefitDetailsAssetType.Property;
                            break;
                        case "PRECIOUS METALS":
                            commonEmployeeBenefit.AssetType = BenefitDetailsAssetType.PreciousMetals;
                            break;
                        case "Other":
                            commonEmployeeBenefit.AssetType = BenefitDetailsAssetType.Other;
                            break;
                    }
                    break;

                case "B1":
                    commonEmployeeBenefit.P11dCategory = P11dCategory.PaymentsOnBehalf;
                    // Section B1 descriptions select the PaymentType. Any other text leaves
                    // PaymentType as it was.
                    switch (p11dDescriptionQuanelin)
                    {
                        case "DOMESTIC BILLS":
                            commonEmployeeBenefit.PaymentType = BenefitDetailsPaymentType.DomesticBills;
                            break;
                        case "ACCOUNTANCY FEES":
                            commonEmployeeBenefit.PaymentType = BenefitDetailsPaymentType.AccountancyFees;
                            break;
                        case "PRIVATE EDUCATION":
                            commonEmployeeBenefit.PaymentType = BenefitDetailsPaymentType.PrivateEducation;
                            break;
                        case "PRIVATE CAR EXPENSES":
                            commonEmployeeBenefit.PaymentType = BenefitDetailsPaymentType.PrivateCarExpenses;
                            break;
                        case "SEASON TICKETS":
                            commonEmployeeBenefit.PaymentType = BenefitDetailsPaymentType.SeasonTickets;
                            break;
                        case "Other":
                            commonEmployeeBenefit.PaymentType = BenefitDetailsPaymentType.Other;
                            break;
                    }
                    break;

                case "B2":
                    commonEmployeeBenefit.P11dCategory = P11dCategory.UnborneTax;
                    break;

                case "C":
                    commonEmployeeBenefit.P11dCategory = P11dCategory.Vouchers;
                    break;

                case "D":
                    commonEmployeeBenefit.P11dCategory = P11dCategory.Accommodation;
                    break;

                case "E":
                    commonEmployeeBenefit.P11dCategory = P11dCategory.MileageAllowance;
                    break;

                case "I":
                    commonEmployeeBenefit.P11dCategory = P11dCategory.Medical;
                    break;

                case "J":
                    commonEmployeeBenefit.P11dCategory = P11dCategory.QualifyingRelocationExpenses;
                    break;

                case "K":
                    commonEmployeeBenefit.P11dCategory = P11dCategory.Services;
                    break;

                case "L":
                    commonEmployeeBenefit.P11dCategory = P11dCategory.AssetsAtEmployeeDisposal;
                    // Section L descriptions select the UseOfAssetType for assets placed at the
                    // employee's disposal.
                    switch (p11dDescriptionQuanelin)
                    {
                        case "HOLIDAY ACCOMMODATION":
                            commonEmployeeBenefit.UseOfAssetType = BenefitDetailsUseOfAssetType.HolidayAccommodation;
                            break;
                        case "TIMESHARE ACCOMMODATION":
                            commonEmployeeBenefit.UseOfAssetType = BenefitDetailsUseOfAssetType.TimeshareAccommodation;
                            break;
                        case "AIRCRAFT":
                            commonEmployeeBenefit.UseOfAssetType = BenefitDetailsUseOfAssetType.Aircraft;
                            break;
                        case "BOAT":
                            commonEmployeeBenefit.UseOfAssetType = BenefitDetailsUseOfAssetType.Boat;
                            break;
                        case "CORPORATE HOSPITALITY":
                            commonEmployeeBenefit.UseOfAssetType = BenefitDetailsUseOfAssetType.CorporateHospitality;
                            break;
                        case "Other":
                            commonEmployeeBenefit.UseOfAssetType = BenefitDetailsUseOfAssetType.Other;
                            break;
                    }
                    break;

                case "M3":
                    commonEmployeeBenefit.P11dCategory = P11dCategory.OtherClass1AItems;
                    // Section M3 uses "EDUCATIONAL ASSISTANCE CL1A", while M4 uses the plain
                    // "EDUCATIONAL ASSISTANCE". The suffix therefore decides which of the two
                    // EducationalAssitance values is set.
                    switch (p11dDescriptionQuanelin)
                    {
                        case "SUBSCRIPTIONS AND FEES":
                            commonEmployeeBenefit.Class1AType = BenefitDetailsClass1AType.SubscriptionsAndFees;
                            break;
                        case "EDUCATIONAL ASSISTANCE CL1A":
                            commonEmployeeBenefit.Class1AType = BenefitDetailsClass1AType.EducationalAssitance;
                            break;
                        case "NON-QUALIFYING RELOCATION BEN":
                            commonEmployeeBenefit.Class1AType = BenefitDetailsClass1AType.NonQualifyingRelocationBenefit;
                            break;
                        case "STOP LOSS CHARGES":
                            commonEmployeeBenefit.Class1AType = BenefitDetailsClass1AType.StopLossCharges;
                            break;
                        case "Other":
                            commonEmployeeBenefit.Class1AType = BenefitDetailsClass1AType.Other;
                            break;
                    }
                    break;

                case "M4":
                    commonEmployeeBenefit.P11dCategory = P11dCategory.OtherNonClass1AItems;
                    switch (p11dDescriptionQuanelin)
                    {
                        case "SUBS AND PROFESSIONAL FEES":
                            commonEmployeeBenefit.NonClass1AType = BenefitDetailsNonClass1AType.SubscriptionsAndFees;
                            break;
                        case "NURSERY PLACES":
                            commonEmployeeBenefit.NonClass1AType = BenefitDetailsNonClass1AType.NurseryPlaces;
                            break;
                        case "EDUCATIONAL ASSISTANCE":
                            commonEmployeeBenefit.NonClass1AType = BenefitDetailsNonClass1AType.EducationalAssitance;
                            break;
                        case "LOANS WRITTEN OR WAIVED":
                            commonEmployeeBenefit.NonClass1AType = BenefitDetailsNonClass1AType.LoansWrittenOrWaived;
                            break;
                        case "Other":
                            commonEmployeeBenefit.NonClass1AType = BenefitDetailsNonClass1AType.Other;
                            break;
                    }
                    break;

                case "M5":
                    commonEmployeeBenefit.P11dCategory = P11dCategory.DirectorTax;
                    break;

                case "N1":
                    commonEmployeeBenefit.P11dCategory = P11dCategory.TravellingAndSubsistence;
                    break;

                case "N2":
                    commonEmployeeBenefit.P11dCategory = P11dCategory.Entertainment;
                    break;

                case "N4":
                    commonEmployeeBenefit.P11dCategory = P11dCategory.HomeTelephone;
                    break;

                case "N5":
                    commonEmployeeBenefit.P11dCategory = P11dCategory.NonQualifyingRelocationExpenses;
                    break;

                case "N6":
                    commonEmployeeBenefit.P11dCategory = P11dCategory.OtherExpenses;
                    break;
            }
        }

        /// <summary>
        /// Returns true without reading or changing the employee, so no non-statutory leave is
        /// copied.
        /// </summary>
        public bool GetEmployeeNonStatutoryLeaves(CommonEmployee commonEmployee)
        {
            return true;
        }

        /// <summary>
        /// Reads the first seven characters as Sunday through Saturday. Only an upper-case 'Q'
        /// marks a qualifying day, and any other character sets that day to false. Every day is
        /// assigned, so earlier values are always overwritten. A string shorter than seven
        /// characters throws IndexOutOfRangeException, and extra characters are ignored. Example:
        /// "NQQQQQN" gives Monday to Friday true and Sunday and Saturday false.
        /// </summary>
        private static void PopulateSSPWorkingPattern(CommonEmployeeWorkingPattern workingPattern, string quanelinQualifyingPattern)
        {
            //Check 1st character (Sunday)
            if (quanelinQualifyingPattern[0] == 'Q')
            {
                workingPattern.Sunday = true;
            }
            else
            {
                workingPattern.Sunday = false;
            }
            //Check 2nd character (Monday)
            if (quanelinQualifyingPattern[1] == 'Q')
            {
                workingPattern.Monday = true;
            }
            else
            {
                workingPattern.Monday = false;
            }
            //Check 3rd character (Tuesday)
            if (quanelinQualifyingPattern[2] == 'Q')
            {
                workingPattern.Tuesday = true;
            }
            else
            {
                workingPattern.Tuesday = false;
            }
            //Check 4th character (Wednesday)
            if (quanelinQualifyingPattern[3] == 'Q')
            {
                workingPattern.Wednesday = true;
            }
            else
            {
                workingPattern.Wednesday = false;
            }
            //Check 5th character (Thursday)
            if (quanelinQualifyingPattern[4] == 'Q')
            {
                workingPattern.Thursday = true;
            }
            else
            {
                workingPattern.Thursday = false;
            }
            //Check 6th character (Friday)
            if (quanelinQualifyingPattern[5] == 'Q')
            {
                workingPattern.Friday = true;
            }
            else
            {
                workingPattern.Friday = false;
            }
            //Check 7th character (Saturday)
            if (quanelinQualifyingPattern[6] == 'Q')
            {
                workingPattern.Saturday = true;
            }
            else
            {
                workingPattern.Saturday = false;
            }
        }

        /// <summary>
        /// Appends each new frequency code to _payFrequencies and then creates one payroll per
        /// character, in first-seen order. If _quanelinAllEmployees is null, payrolls are still
        /// created for any codes already held in _payFrequencies. Always returns true.
        /// </summary>
        public bool GetPayrolls(CommonCompany commonCompany)
        {
            char[] payFrequencies;
            if (_quanelinAllEmployees != null)
            {
                foreach (var employee in _quanelinAllEmployees.GetAllEmployeesResponse)
                {
                    // GetPayFrequency returns "" for code 3 and for unlisted codes, and
                    // string.Contains("") is true, so those employees never add a code or get a
                    // payroll. Example: frequencies 1, 5, 1, 3 build "WM", which yields two
                    // payrolls.
                    if(!_payFrequencies.Contains(GetPayFrequency(employee.PayFrequency)))
                    {
                        _payFrequencies += GetPayFrequency(employee.PayFrequency);
                    }
                }
            }
            payFrequencies = _payFrequencies.ToCharArray();
            foreach (var payFrequency in payFrequencies)
            {
                PopulatePayroll(commonCompany, payFrequency);
            }
            return true;
        }

        /// <summary>
        /// Increments _payrollId before the lookup, so the first payroll after
        /// ClearCachedCompanyData gets id 1, the next gets 2, and so on. Always returns true.
        /// </summary>
        private bool PopulatePayroll(CommonCompany commonCompany, char payFrequency)
        {
            _payrollId++;
            CommonPayroll commonPayroll;
            commonPayroll = commonCompany.Payrolls.Item(_payrollId, true, true);
            // The char is appended to the existing Frequency. When Frequency starts null or empty,
            // the result is the single code, such as "2", which GetUniqueIDForPayPeriod compares
            // against.
            commonPayroll.Frequency += payFrequency;
            commonPayroll.Year = commonCompany.DatabaseYearVersion;
            return true;        
        }

        /// <summary>
        /// Maps the Quanelin frequency number to a one-character code. Code 3 and any unlisted value
        /// yield an empty string.
        /// </summary>
        private string GetPayFrequency(int quanelinPayFrequency)
        {
            // The empty default is what lets GetPayrolls skip code 3 and unknown codes through its
            // Contains check.
            string payFrequency = "";
            switch (quanelinPayFrequency)
            {
                case 1:
                    payFrequency = "W";
                    break;
                case 2:
                    payFrequency = "2";
                    break;
                case 4:
                    payFrequency = "4";
                    break;
                case 5:
                    payFrequency = "M";
                    break;
                case 6:
                    payFrequency = "Q";
                    break;
                case 7:
                    payFrequency = "B";
                    break;
                case 8:
                    payFrequency = "A";
                    break;
            }
            return payFrequency;
        }

        /// <summary>
        /// Returns true without adding or changing any period on the payroll.
        /// </summary>
        public bool GetPayrollPeriods(CommonPayroll commonPayroll)
        {
            return true;
        }

        /// <summary>
        /// Reads one block of export values starting at startIndex: offset 4 holds the period
        /// number, offset 1 the pay date, and offsets 5 and 6 the period start and end. Only an
        /// existing period whose UniqueId matches is updated, and it is marked both calculated and
        /// finalised. If none matches, nothing is created and the method still returns true.
        /// </summary>
        private bool PopulatePayrollPeriod(CommonPayroll commonPayroll, GetEmployeesExport getEmployeesExport, int startIndex)
        {
            // The id must be built with the same payroll frequency that was used when the periods
            // were created, or no period will match.
            var uniqueId = GetUniqueIDForPayPeriod(commonPayroll, getEmployeesExport.ExportVariableValues[startIndex + 4].Value.ToInt(0));
            CommonPayrollPeriod commonPayrollPeriod = commonPayroll.PayrollPeriods.FirstOrDefault(payrollPeriod => payrollPeriod.UniqueId == uniqueId);
            if (commonPayrollPeriod != null)
            {
                commonPayrollPeriod.PayDate = getEmployeesExport.ExportVariableValues[startIndex + 1].Value.ToDateTime();
                commonPayrollPeriod.PeriodDates.From = getEmployeesExport.ExportVariableValues[startIndex + 5].Value.ToDateTime();
                commonPayrollPeriod.PeriodDates.To = getEmployeesExport.ExportVariableValues[startIndex + 6].Value.ToDateTime();
                commonPayrollPeriod.Calculated = true;
                commonPayrollPeriod.Finalised = true;
            }            
            return true;
        }

        /// <summary>
        /// Builds the tax year, then the frequency code, then the period multiplied by a factor and
        /// padded to at least two digits. Example: frequency "2" and period 3 give the tax year
        /// followed by "206". Frequency "W" and period 7 give the tax year followed by "W07".
        /// Values of 100 or more keep all their digits, so "4" with period 26 ends in "4104".
        /// </summary>
        private string GetUniqueIDForPayPeriod(CommonPayroll commonPayroll, int period)
        {
            var periodDesignationFactor = 1;
            // Only "2" and "4" scale the period. Every other code, including "W" and "M", keeps
            // factor 1.
            switch (commonPayroll.Frequency)
            {
                case "2": // 2 Weekly
                    periodDesignationFactor = 2;
                    break;
                case "4": // 4 Weekly
                    periodDesignationFactor = 4;
                    break;
            }
            return _pmTaxYear.ToString() + commonPayroll.Frequency + ((period * periodDesignationFactor).ToString("00"));
        }

        /// <summary>
        /// Resets every per-company cache so the next company starts fresh. _payrollId returns to 0
        /// so the next payroll gets id 1. _payFrequencies is set to "" rather than null because
        /// GetPayrolls calls Contains and ToCharArray on it.
        /// </summary>
        private void ClearCachedCompanyData()
        {
            _employeeNumberToCar.Clear();
            _adjustmentCodes.Clear();
            _componentNumberToAdjustmentId.Clear();
            _deductionNumberToAdjustmentId.Clear();
            _quanelinGetEmployeeResponseEmployees = null;
            _quanelinGetEmployeeResponseComponents = null;
            _quanelinGetEmployeeResponseDeductions = null;
            _quanelinGetEmployeeResponseBenefits = null;
            _quanelinGetEmployeeResponseP11Histories = null;
            _payrollId = 0;
            _payFrequencies = "";
        }

        /// <summary>
        /// The caches are cleared before the fetch, so they are reset even when no details come
        /// back. If the response is null, the company is left unchanged, opening balances and EVC
        /// details are not filled, and the method still returns true.
        /// </summary>
        public bool GetCompany(CommonCompany commonCompany)
        {
            ClearCachedCompanyData();
            var quanelinPayrollResponse = GetCompanyDetails(commonCompany.Id);
            if (quanelinPayrollResponse != null)
            {
                PopulateCompany(commonCompany, quanelinPayrollResponse);
            }
            return true;
        }

        /// <summary>
        /// Every value comes from the first payroll object by fixed position, so that object must
        /// hold at least 22 export values (indices 0 to 21). Positions 7 and 8 map to district
        /// number and employer reference, and positions 12 and 13 map to Corporation Tax reference
        /// and SAUTR.
        /// </summary>
        private void PopulateCompany(CommonCompany commonCompany, QuanelinGetPayrollResponse companyQuanelin)
        {
            commonCompany.Address.Line1 = companyQuanelin.PayrollObjects[0].ExportVariableValues[0].Value;
            commonCompany.Address.Line2 = companyQuanelin.PayrollObjects[0].ExportVariableValues[1].Value;
            commonCompany.Address.Line3 = companyQuanelin.PayrollObjects[0].ExportVariableValues[2].Value;
            commonCompany.Address.Line4 = companyQuanelin.PayrollObjects[0].ExportVariableValues[3].Value;
            commonCompany.Address.Postcode = companyQuanelin.PayrollObjects[0].ExportVariableValues[4].Value;
            commonCompany.TaxDistrictName = companyQuanelin.PayrollObjects[0].ExportVariableValues[5].Value;
            commonCompany.TaxAccountNo = companyQuanelin.PayrollObjects[0].ExportVariableValues[6].Value;
            commonCompany.TaxEmployerRef = companyQuanelin.PayrollObjects[0].ExportVariableValues[8].Value;
            commonCompany.TaxDistrictNo = companyQuanelin.PayrollObjects[0].ExportVariableValues[7].Value;
            commonCompany.SmallEmployerRelief = companyQuanelin.PayrollObjects[0].ExportVariableValues[9].Value.ToBool(false);
            commonCompany.EmploymentAllowance = companyQuanelin.PayrollObjects[0].ExportVariableValues[10].Value.ToBool(false);
            commonCompany.MaxEmploymentAllowance = companyQuanelin.PayrollObjects[0].ExportVariableValues[11].Value.ToDecimal();
            commonCompany.SAUTR = companyQuanelin.PayrollObjects[0].ExportVariableValues[13].Value;
            commonCompany.CoTaxRef = companyQuanelin.PayrollObjects[0].ExportVariableValues[12].Value;
            // Apprenticeship levy is always switched off here, even though the maximum levy at
            // position 14 is still copied.
            commonCompany.ApprenticeshipLevyEnabled = false;
            commonCompany.MaxApprenticeshipLevy = companyQuanelin.PayrollObjects[0].ExportVariableValues[14].Value.ToDecimal();
            // Quarterly returns are on only when position 15 is exactly "Q". Any other value,
            // including "q" or padded text, gives false.
            commonCompany.QuarterlyReturns = companyQuanelin.PayrollObjects[0].ExportVariableValues[15].Value == "Q" ? true: false;
            commonCompany.AutoEnrolmentSettings.StagingDate = companyQuanelin.PayrollObjects[0].ExportVariableValues[16].Value.ToDateTime();
            commonCompany.AutoEnrolmentSettings.ReEnrolmentDate = companyQuanelin.PayrollObjects[0].ExportVariableValues[17].Value.ToDateTime();
            commonCompany.AutoEnrolmentSettings.PreviousReEnrolmentDate = DateTime.MinValue;
            var lengthInMonths = companyQuanelin.PayrollObjects[0].ExportVariableValues[18].Value.ToInt(0);
            var enforce = companyQuanelin.PayrollObjects[0].ExportVariableValues[19].Value.ToBool(false);
            // Positions 18 to 20 hold the deferral length in months, the enforce flag and the
            // deferral period. The eligible jobholder settings always take the length and period.
            var deferralPeriod = companyQuanelin.PayrollObjects[0].ExportVariableValues[20].Value.ToDeferralPeriod();
            commonCompany.AutoEnrolmentSettings.DeferralPeriodEligibleJobholderLength = lengthInMonths;
            commonCompany.AutoEnrolmentSettings.DeferralPeriodEligibleJobholder = deferralPeriod;
            // New starter deferral is copied only when the enforce flag is true. Otherwise those
            // settings keep whatever they held before.
            if (enforce)
            {
                commonCompany.AutoEnrolmentSettings.DeferralPeriodNewStarter = deferralPeriod;
                commonCompany.AutoEnrolmentSettings.DeferralPeriodNewStarterLength = lengthInMonths;
            }

            var pensionFundId = companyQuanelin.PayrollObjects[0].ExportVariableValues[21].Value.ToInt(0);
            // A fund id of 0 is treated as no fund, so the existing PensionFund.Id is left in
            // place.
            if (pensionFundId != 0)
            {
                commonCompany.AutoEnrolmentSettings.PensionFund.Id = pensionFundId;
            }
            // These steps run only after the company fields above are set, and only when company
            // details were returned.
            PopulateCompanyOpeningBalances(commonCompany);
            PopulateCompanyEvcDetails(commonCompany);
        }
        #endregion
    }
}
