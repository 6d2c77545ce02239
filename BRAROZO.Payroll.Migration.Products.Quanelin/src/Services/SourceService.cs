/*
 * Turns Quanelin payroll exports into company pay codes, rates, car allocations and opening
 * balances in the common migration model. GetAdjustments posts two export layouts to the payroll
 * endpoint, one for components and one for deductions. Each returned record becomes a new company
 * adjustment with the next free id, and its source number is mapped to that id. It then appends
 * three fixed loan deductions. GetRates reads those adjustments afterwards, so it must run after
 * GetAdjustments. Every generated code is recorded in _adjustmentCodes, which keeps codes unique
 * across adjustments and rates.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Quanelin.Extensions;
using BRAROZO.Payroll.Migration.Products.Quanelin.Objects;
using BRAROZO.Payroll.Migration.CommonAPI.Base;

namespace BRAROZO.Payroll.Migration.Products.Quanelin.Services
{
    // Operations that get information from the source are performed in this class. 
    // This is a [Serializable] class, instances are persisted during the migration process so use it to transfer information from source or from a config file. e.g. passworks and tokens etc.
    [Serializable]
    public partial class SourceService
    {
        private QuanelinGetEmployeeResponse _quanelinGetEmployeeResponseEmployees;
        private QuanelinGetEmployeeResponse _quanelinGetEmployeeResponseComponents;
        private QuanelinGetEmployeeResponse _quanelinGetEmployeeResponseDeductions;
        private QuanelinGetEmployeeResponse _quanelinGetEmployeeResponseBenefits;
        private QuanelinGetEmployeeResponse _quanelinGetEmployeeResponseP11Histories;

        private const int _employeeBatchSize = 100;
        int _payrollId;

        IConfig _configuration;
        /// <summary>
        /// Receives an Error entry whenever a component or deduction fetch throws. In that case the
        /// fetch returns null and the matching population step is skipped.
        /// </summary>
        IAPIAuditUpgrade _commonAudit;

        #region Properties



        private QuanelinGetAllEmployeesResponse _quanelinAllEmployees;
        #endregion


        public bool GetAnalysisCodes(CommonCompany commonCompany)
        {
            return true;
        }

        /// <summary>
        /// Builds at most one car allocation from the employee's export row in
        /// _employeeNumberToCar. Export values 12 to 22 are read by position, so their order must
        /// match the layout that produced the row. Returns true even when nothing is allocated.
        /// </summary>
        public bool GetCarAllocations(CommonEmployee commonEmployee)
        {
            // Employees with no entry, or whose entry is null, get no allocation.
            if (_employeeNumberToCar.ContainsKey(commonEmployee.EmployeeNo))
            {
                GetEmployeesExport car = _employeeNumberToCar[commonEmployee.EmployeeNo];
                if (car != null)
                {
                    // Value 12 is compared with each company car's Name using ordinal string
                    // equality, and the first exact match is taken. A car named "Van" does not
                    // match "van", and no match means no allocation is created.
                    var carName = car.ExportVariableValues[12].Value;
                    CommonCar matchingCar = null;
                    foreach (var employeeCar in commonEmployee.Company.Cars)
                    {
                        if (employeeCar.Name == carName)
                        {
                            matchingCar = employeeCar;
                            break;
                        }
                    }

                    if (matchingCar != null)
                    {
                        var carAllocation = commonEmployee.CarAllocations.Item(1, true, true);
                        carAllocation.Car = matchingCar;
                        carAllocation.AllocationDates.From = car.ExportVariableValues[13].Value.ToDateTime();
                        carAllocation.AllocationDates.To = car.ExportVariableValues[14].Value.ToDateTime();
                        var benefitType = car.ExportVariableValues[15].Value.ToInt(0);
                        // Only a value above zero gives Paye. Zero or negative gives P11D, so "1"
                        // gives Paye and "0" gives P11D.
                        carAllocation.BenefitDeclarationType = benefitType > 0 ? BenefitDeclarationType.Paye : BenefitDeclarationType.P11D;
                        carAllocation.CarContribution = car.ExportVariableValues[16].Value.ToDecimal();
                        // The source flag is inverted, so a true value in column 17 stores
                        // FreeFuelReinstated as false.
                        carAllocation.FreeFuelReinstated = !car.ExportVariableValues[17].Value.ToBool();
                        carAllocation.FuelDates.From = car.ExportVariableValues[18].Value.ToDateTime();
                        carAllocation.FuelDates.To = car.ExportVariableValues[19].Value.ToDateTime();
                        carAllocation.IncludeInNextFPS = (car.ExportVariableValues[20].Value.ToInt(0) > 0);
                        carAllocation.Paid = car.ExportVariableValues[21].Value.ToDecimal();
                        // The accessories price comes from the matched company car, not from the
                        // export row.
                        carAllocation.PriceOfAccessories = matchingCar.AccessoriesPrice;
                        carAllocation.UsageContribution = car.ExportVariableValues[22].Value.ToDecimal();
                    }
                }
            }



            return true;
        }

        // Write elements to company pay codes to migrate across
        public bool GetAdjustments(CommonCompany commonCompany)
        {
            // The company Id is used as the Quanelin payroll number. A failed fetch returns null,
            // which skips components but still lets deductions and loans be added.
            var companyQuanelinComponent = GetComponents(commonCompany.Id);
            if (companyQuanelinComponent != null)
            {
                PopulateCompanyAdjustmentComponent(commonCompany, companyQuanelinComponent);
            }

            // Deductions run after components, so their adjustment ids and codes follow the
            // component ones and their codes must avoid the component codes.
            var companyQuanelinDeduction = GetDeductions(commonCompany.Id);
            if (companyQuanelinDeduction != null)
            {
                PopulateCompanyAdjustmentDeduction(commonCompany, companyQuanelinDeduction);
            }           

            // Adds three deductions named "Migration Loan 1" to "Migration Loan 3" with codes
            // MIGRATIONLOAN1 to MIGRATIONLOAN3. Each takes the next free id after everything added
            // above.
            for (int count = 1; count <= 3; count++)
            {
                var migrationLoan = commonCompany.CompanyAdjustments.Item(GetNewAdjustmentId(commonCompany), true, true);
                migrationLoan.Name = "Migration Loan " + count.ToString();
                migrationLoan.Code = "MIGRATIONLOAN" + count.ToString();
                migrationLoan.Description = migrationLoan.Name;
                // A multiplier of 1 keeps these loans out of GetRates, which only builds rates for
                // multipliers other than 1.
                migrationLoan.Multiplier = 1;
                migrationLoan.IsDeduction = true;
            }
            
            return true;
        }

        /// <summary>
        /// Maps each component record to a new non-deduction adjustment. Values 0 to 9 are read by
        /// position and follow the order of the export variables requested in GetComponents. Each
        /// record takes a fresh id, so the ids rise in record order.
        /// </summary>
        private bool PopulateCompanyAdjustmentComponent(CommonCompany commonCompany, QuanelinGetPayrollResponse companyQuanelinComponent)
        {
            foreach (PayrollObject componentPayrollObject in companyQuanelinComponent.PayrollObjects)
            {
                var adjustmentid = GetNewAdjustmentId(commonCompany);

                var newAdjustment = commonCompany.CompanyAdjustments.Item(adjustmentid, true, true);

                // Links the source component number from column 0 to the new adjustment id so
                // later lookups can find the adjustment.
                _componentNumberToAdjustmentId.Add(componentPayrollObject.ExportVariableValues[0].Value.ToInt(0), newAdjustment.Id);

                newAdjustment.IsDeduction = false;

                newAdjustment.Name = componentPayrollObject.ExportVariableValues[1].Value;

                // Only null falls back to the name. An empty string is kept as the description,
                // and the code is then built from it.
                if (componentPayrollObject.ExportVariableValues[2].Value != null)
                {
                    newAdjustment.Description = componentPayrollObject.ExportVariableValues[2].Value;
                }
                else
                {
                    newAdjustment.Description = newAdjustment.Name;
                }

                // The code is derived from the description, not the name, and is made unique
                // against every code recorded so far.
                newAdjustment.Code = CreateAdjustmentCode(newAdjustment.Description);

                // Column 3 holds a letter category that sets the tax, NI and real-time class 1A
                // flags. A and E give the same all-false flags, and any unlisted letter falls to
                // the default of taxable and NI-able.
                switch (componentPayrollObject.ExportVariableValues[3].Value)
                {
                    case ("A"):      // Paye and NIC free
                        {
                            newAdjustment.IsTaxable = false;
                            newAdjustment.IsNiable = false;
                            newAdjustment.IsRealTimeClass1aNiable = false;
                            break;
                        }
                    case ("B"):      // Taxable NIC Taxable 
                        {
                            newAdjustment.IsTaxable = true;
                            newAdjustment.IsNiable = true;
                            newAdjustment.IsRealTimeClass1aNiable = false;
                            break;
                        }
                    case ("E"):      // Excluded From P11, exclude from everything 
                        {
                            newAdjustment.IsTaxable = false;
                            newAdjustment.IsNiable = false;
                            newAdjustment.IsRealTimeClass1aNiable = false;
                            break;
                        }
                    case ("N"):      // Tax free, NIC Taxable
                        {
                            newAdjustment.IsTaxable = false;
                            newAdjustment.IsNiable = true;
                            newAdjustment.IsRealTimeClass1aNiable = false;
                            break;
                        }
                    case ("R"):      // real time class 1a
                        {
                            newAdjustment.IsTaxable = true;
                            newAdjustment.IsNiable = false;
                            newAdjustment.IsRealTimeClass1aNiable = true;
                            break;
                        }
                    case ("T"):      // Taxable, NIC free
                        {
                            newAdjustment.IsTaxable = true;
                            newAdjustment.IsNiable = false;
                            newAdjustment.IsRealTimeClass1aNiable = false;
                            break;
                        }
                    default:         // Assume Default Settings are required 
                        {
                            newAdjustment.IsTaxable = true;
                            newAdjustment.IsNiable = true;
                            newAdjustment.IsRealTimeClass1aNiable = false;
                            break;
                        }
                }

                newAdjustment.Qualifying = false;
                newAdjustment.Pensionable = componentPayrollObject.ExportVariableValues[4].Value.ToBool();
                newAdjustment.IsTermination = false;
                newAdjustment.IsSportingTestimonial = false;
                newAdjustment.IsAccruedHolidayPay = false;
                // Column 5 selects how the value is applied. Text matching no case leaves
                // Multiplier and MultiplierType as the new adjustment already held them, and that
                // Multiplier decides whether GetRates makes a rate.
                switch (componentPayrollObject.ExportVariableValues[5].Value)
                {
                    case ("Rate entered"):
                        {
                            newAdjustment.Multiplier = 1;
                            newAdjustment.MultiplierType = PayCodeMultiplierType.Rate;
                            break;
                        }
                    case ("Cash"):
                    case ("Cash restricted"):
                        {
                            newAdjustment.Multiplier = 1;
                            newAdjustment.MultiplierType = PayCodeMultiplierType.Cash;
                            break;
                        }
                    // Only these rate types and "Rate daily base" take the multiplier from column
                    // 6. A value such as 1.5 here later produces a company rate with default value
                    // 1.5.
                    case ("Rate hourly"):
                    case ("Rate OT base"):
                        {
                            newAdjustment.Multiplier = componentPayrollObject.ExportVariableValues[6].Value.ToDecimal();
                            newAdjustment.MultiplierType = PayCodeMultiplierType.Rate;
                            break;
                        }
                    // Uses the same column 6 multiplier but selects the working-day multiplier
                    // type instead of Rate.
                    case ("Rate daily base"):
                        {
                            newAdjustment.Multiplier = componentPayrollObject.ExportVariableValues[6].Value.ToDecimal();
                            newAdjustment.MultiplierType = PayCodeMultiplierType.ATWorkingDayMultiplier;
                            break;
                        }
                }

                newAdjustment.CalculationMethod = CalculationMethod.OnActualValue;

                newAdjustment.IsNetToGross = componentPayrollObject.ExportVariableValues[7].Value.ToBool(); 
                newAdjustment.BenefitInKind = componentPayrollObject.ExportVariableValues[8].Value.ToBool();
                newAdjustment.IsFlexiDdPension = componentPayrollObject.ExportVariableValues[9].Value.ToBool();

                // Recording the code is what makes later calls to CreateAdjustmentCode avoid it.
                // Without this, two components with the same description would get identical
                // codes.
                _adjustmentCodes.Add(newAdjustment.Code);
            }           

            return true;
        }

        /// <summary>
        /// Maps each deduction record to a new deduction adjustment. Only columns 0 to 3 are read,
        /// which matches the four variables GetDeductions requests. All other settings are fixed.
        /// </summary>
        private bool PopulateCompanyAdjustmentDeduction(CommonCompany commonCompany, QuanelinGetPayrollResponse companyQuanelinDeduction)
        {
            foreach (PayrollObject deductionObject in companyQuanelinDeduction.PayrollObjects)
            {
                var adjustmentid = GetNewAdjustmentId(commonCompany);

                var newAdjustment = commonCompany.CompanyAdjustments.Item(adjustmentid, true, true);

                _deductionNumberToAdjustmentId.Add(deductionObject.ExportVariableValues[0].Value.ToInt(0), newAdjustment.Id);

                newAdjustment.IsDeduction = true;

                newAdjustment.Name = deductionObject.ExportVariableValues[1].Value;
                
                if (deductionObject.ExportVariableValues[2].Value != null)
                {
                    newAdjustment.Description = deductionObject.ExportVariableValues[2].Value;
                }
                else
                {
                    newAdjustment.Description = newAdjustment.Name;
                }

                newAdjustment.Code = CreateAdjustmentCode(newAdjustment.Description);

                // The deduction letters differ from the component ones. G and N are taxable but
                // not NI-able, P matches A, T is not taxable but NI-able, and unlisted letters
                // default to taxable and NI-able.
                switch (deductionObject.ExportVariableValues[3].Value)
                {
                    case ("A"):         // paye and nic free
                        {
                            newAdjustment.IsTaxable = false;
                            newAdjustment.IsNiable = false;
                            newAdjustment.IsRealTimeClass1aNiable = false;
                            break;
                        }
                    case ("B"):         // taxable nic taxable
                        {
                            newAdjustment.IsTaxable = true;
                            newAdjustment.IsNiable = true;
                            newAdjustment.IsRealTimeClass1aNiable = false;
                            break;
                        }
                    case ("G"):         // taxable nic Free
                    case ("N"):
                        {
                            newAdjustment.IsTaxable = true;
                            newAdjustment.IsNiable = false;
                            newAdjustment.IsRealTimeClass1aNiable = false;
                            break;
                        }
                    case ("P"):         // PAYE and NIC free, tax free on flexible and cash paid to pension
                        {
                            newAdjustment.IsTaxable = false;
                            newAdjustment.IsNiable = false;
                            newAdjustment.IsRealTimeClass1aNiable = false;
                            break;
                        }
                    case ("T"):         // PAYE free, tax free on flexible
                        {
                            newAdjustment.IsTaxable = false;
                            newAdjustment.IsNiable = true;
                            newAdjustment.IsRealTimeClass1aNiable = false;
                            break;
                        }
                    default:
                        {
                            newAdjustment.IsTaxable = true;
                            newAdjustment.IsNiable = true;
                            newAdjustment.IsRealTimeClass1aNiable = false;
                            break;
                        }
                }

                newAdjustment.Qualifying = false;
                newAdjustment.Pensionable = false;
                newAdjustment.IsTermination = false;
                newAdjustment.IsSportingTestimonial = false;
                newAdjustment.IsAccruedHolidayPay = false;

                // Deductions always use cash with a multiplier of 1, so GetRates never creates a
                // rate from a deduction.
                newAdjustment.Multiplier = 1;
                newAdjustment.MultiplierType = PayCodeMultiplierType.Cash;
                newAdjustment.CalculationMethod = CalculationMethod.OnActualValue;

                newAdjustment.IsNetToGross = false;
                newAdjustment.BenefitInKind = false;
                newAdjustment.IsFlexiDdPension = false;

                // Recorded so later deductions and rates avoid this code.
                _adjustmentCodes.Add(newAdjustment.Code);
            }

            return true;
        }
        /// <summary>
        /// Posts a payroll export request as JSON and converts the response content. It returns
        /// null instead of throwing when anything in the call fails.
        /// </summary>
        private QuanelinGetPayrollResponse GetComponents(int payrollNumber)
        {
            QuanelinGetPayrollResponse response = null;
            try
            {
                var client = Client.Instance();
                var exportLayout = new ExportLayoutPayroll();
                // The position of each variable here is the index
                // PopulateCompanyAdjustmentComponent reads from ExportVariableValues. Reordering
                // or inserting entries shifts every column it maps.
                exportLayout.ExportVariables = new ExportVariable[10];
                exportLayout.ExportVariables[0] = new ExportVariable(310, 0);
                exportLayout.ExportVariables[1] = new ExportVariable(320, 0);
                exportLayout.ExportVariables[2] = new ExportVariable(330, 0);
                exportLayout.ExportVariables[3] = new ExportVariable(350, 0);
                exportLayout.ExportVariables[4] = new ExportVariable(430, 0);
                exportLayout.ExportVariables[5] = new ExportVariable(470, 0);
                exportLayout.ExportVariables[6] = new ExportVariable(480, 0);
                exportLayout.ExportVariables[7] = new ExportVariable(510, 0);
                exportLayout.ExportVariables[8] = new ExportVariable(560, 0);
                exportLayout.ExportVariables[9] = new ExportVariable(570, 0);

                // GetDeductions differs from this request only in this file type and in asking for
                // the first four variables.
                exportLayout.BaseFileType = 27;

                QuanelinGetPayrollRequest getPayroll = new QuanelinGetPayrollRequest(exportLayout, payrollNumber);

                response = client.PostResponse(Client.PayrollEndpoint, getPayroll.ToQuanelinJsonString()).Content.JConvert<QuanelinGetPayrollResponse>();
            }
            catch (Exception ex)
            {
                // Logs the payroll number with all nested exception messages at Error level, then
                // continues with a null result.
                _commonAudit.Add(string.Format("Exception getting component details from Quanelin payroll number {0}. Exception message: {1}", payrollNumber, ex.GetAllExceptionMessages()), APIAuditLevel.Error);
                response = null;
            }
            return response;
        }

        private QuanelinGetPayrollResponse GetDeductions(int payrollNumber)
        {
            QuanelinGetPayrollResponse response = null;
            try
            {
                var client = Client.Instance();
                var exportLayout = new ExportLayoutPayroll();
                exportLayout.ExportVariables = new ExportVariable[4];
                exportLayout.ExportVariables[0] = new ExportVariable(310, 0);
                exportLayout.ExportVariables[1] = new ExportVariable(320, 0);
                exportLayout.ExportVariables[2] = new ExportVariable(330, 0);
                exportLayout.ExportVariables[3] = new ExportVariable(350, 0);

                exportLayout.BaseFileType = 28;

                QuanelinGetPayrollRequest getPayroll = new QuanelinGetPayrollRequest(exportLayout, payrollNumber);

                response = client.PostResponse(Client.PayrollEndpoint, getPayroll.ToQuanelinJsonString()).Content.JConvert<QuanelinGetPayrollResponse>();
            }
            catch (Exception ex)
            {
                _commonAudit.Add(string.Format("Exception getting deduction details from Quanelin payroll number {0}. Exception message: {1}", payrollNumber, ex.GetAllExceptionMessages()), APIAuditLevel.Error);
                response = null;
            }
            return response;
        }

        // Write elements to company rates to migrate across
        public bool GetRates(CommonCompany commonCompany)
        {
            // A fresh list replaces any existing rates, so calling this again rebuilds the rates
            // rather than duplicating them.
            commonCompany.CompanyRates = new CommonDataList<CommonRate, CommonCompany>(commonCompany);

            foreach (var item in commonCompany.CompanyAdjustments)
            {
                // Only adjustments whose multiplier is not 1 get a rate. That covers components
                // with a column 6 multiplier other than 1, or an unmatched column 5 text that left
                // a multiplier other than 1.
                if (item.Multiplier != 1)
                {
                    PopulateRate(commonCompany, item);
                }
            }

            return true;
        }

        /// <summary>
        /// Creates one rate per qualifying adjustment, carrying its qualifying and pensionable
        /// flags and using its multiplier as the default value.
        /// </summary>
        private void PopulateRate(CommonCompany commonCompany, CommonAdjustment item)
        {
            var newRate = new CommonRate();
            // The rate reuses the adjustment's id, so each rate can be matched back to its
            // adjustment by id.
            newRate.Id = item.Id;
            newRate.Name = item.Description;
            newRate.Description = item.Description + " (rate)";
            // The code is built from the description with " (rate)" appended. After the characters
            // in "()" are removed and the result is truncated to 20, it still has to pass the same
            // uniqueness check as the adjustment codes.
            newRate.Code = CreateAdjustmentCode(newRate.Description);
            newRate.IsQualifying = item.Qualifying;
            newRate.IsPensionable = item.Pensionable;
            newRate.DefaultValue = item.Multiplier;
            commonCompany.CompanyRates.Add(newRate);
            // Recording the rate code stops later adjustments or rates from reusing it.
            _adjustmentCodes.Add(newRate.Code);
        }

        /// <summary>
        /// Produces a code of at most 20 characters that is not yet in _adjustmentCodes. The caller
        /// must add the result to that list itself, as every caller here does.
        /// </summary>
        private string CreateAdjustmentCode(string code)
        {
            int _maxCodeLength = 20;
            int attempt = 1;
            // Removes the characters passed as "()" from a copy of the text before the length
            // check.
            var codeCopy = code.RemoveUnwantedCharacters("()");

            // For example, a 25-character result is cut to its first 20 characters.
            if (codeCopy.Length > _maxCodeLength)
            {
                codeCopy = codeCopy.Substring(0, _maxCodeLength);
            }

            // The counter starts at 1 and is raised before each check, so the first suffix tried
            // is 2.
            return FindUniqueCode(codeCopy, codeCopy, ref attempt, _maxCodeLength);
        }

        /// <summary>
        /// Checks the candidate and, on a clash, recurses with the next numbered variant built from
        /// the untruncated original. The shared ref counter ensures each level tries a new number.
        /// Recursion depth grows with the number of clashes for one base code.
        /// </summary>
        private string FindUniqueCode(string origCode, string code, ref int attempt, int maxLength)
        {
            // With "Overtime" taken, attempt becomes 2 and "Overtime2" is tried. If that is also
            // taken, attempt becomes 3 and "Overtime3" is tried.
            attempt++;
            if (AlreadyExists(_adjustmentCodes, code))
            {
                // Each retry starts from origCode, not from the previous candidate, so suffixes
                // replace each other instead of piling up as "Overtime23".
                return FindUniqueCode(origCode, BuildNewCodeFromAttempt(origCode, attempt, maxLength), ref attempt, maxLength);
            }

            return code;
        }

        /// <summary>
        /// Appends the attempt number, trimming the end of the base just enough to stay within
        /// maxLength. Shorter bases simply get the number added.
        /// </summary>
        private string BuildNewCodeFromAttempt(string origCode, int attempt, int maxLength)
        {
            // For a 20-character base and attempt 2, "base2" has 21 characters, so the base is
            // trimmed.
            if (string.Format("{0}{1}", origCode, attempt).Length > maxLength)
            {
                // Removes as many trailing characters as the number has digits. A 20-character
                // base with attempt 2 keeps 19 characters plus "2", and with attempt 10 keeps 18
                // plus "10".
                return origCode.Substring(0, origCode.Length - attempt.ToString().Length) + attempt.ToString();
            }
            else
            {
                return origCode + attempt.ToString();
            }
        }

        /// <summary>
        /// Uses List.Contains with default string equality, which is ordinal and case-sensitive, so
        /// "OVERTIME" and "Overtime" count as different codes.
        /// </summary>
        private bool AlreadyExists(List<string> codes, string code)
        {
            return (codes.Contains(code));
        }

        // Write elements to company factors to migrate across
        public bool GetFactors(CommonCompany commonCompany)
        {
            return true;
        }

        // Write elements to company narratives to migrate across
        public bool GetNarratives(CommonCompany commonCompany)
        {
            return true;
        }


        /// <summary>
        /// Returns one more than the highest adjustment id present, or 1 when there are none or all
        /// ids are below 1. With ids 1, 2 and 5 the result is 6. Each call scans the whole list.
        /// </summary>
        private int GetNewAdjustmentId(CommonCompany commonCompany)
        {
            int newId = 1;
            foreach (var item in commonCompany.CompanyAdjustments)
            {
                // Using >= lets an id equal to the running value still move it up. For example, an
                // id of 1 against the starting 1 gives 2.
                if (item.Id >= newId)
                {
                    newId = item.Id + 1;
                }
            }
            return newId;
        }

        // Write elements to employee payments, deductions and benefits to migrate across
        public bool GetEmployeeDefaults(CommonCompany commonCompany)
        {
            return true;
        }

        /// <summary>
        /// Fetches the opening balances for the company's payroll number and fills them in only
        /// when the fetch gives a non-null result.
        /// </summary>
        private void PopulateCompanyOpeningBalances(CommonCompany commonCompany)
        {
            var companyQuanelinOpeningBalances = GetOpeningBalances(commonCompany.Id);
            if (companyQuanelinOpeningBalances != null)
            {
                PopulateCompanyOpeningBalances(commonCompany, companyQuanelinOpeningBalances);
            }
        }
        /// <summary>
        /// Reads only the first payroll object and requires it to carry at least 15 export values.
        /// Positions 0 to 14 are mapped in a fixed order onto the statutory compensation and
        /// recovery totals, CIS deductions, apprenticeship levy and employment allowance.
        /// </summary>
        private bool PopulateCompanyOpeningBalances(CommonCompany commonCompany, QuanelinGetPayrollResponse companyQuanelinOpeningBalances)
        {
            // Each value is converted with ToDecimal before assignment. The pairs alternate
            // between compensation and recovered, so position 0 is SAP compensation and position 1
            // is SAP recovered.
            commonCompany.OpeningBalances.SapCompensation = companyQuanelinOpeningBalances.PayrollObjects[0].ExportVariableValues[0].Value.ToDecimal();
            commonCompany.OpeningBalances.SapRecovered = companyQuanelinOpeningBalances.PayrollObjects[0].ExportVariableValues[1].Value.ToDecimal();
            commonCompany.OpeningBalances.ShppCompensation = companyQuanelinOpeningBalances.PayrollObjects[0].ExportVariableValues[2].Value.ToDecimal();
            commonCompany.OpeningBalances.ShppRecovered = companyQuanelinOpeningBalances.PayrollObjects[0].ExportVariableValues[3].Value.ToDecimal();
            commonCompany.OpeningBalances.SmpCompensation = companyQuanelinOpeningBalances.PayrollObjects[0].ExportVariableValues[4].Value.ToDecimal();
            commonCompany.OpeningBalances.SmpRecovered = companyQuanelinOpeningBalances.PayrollObjects[0].ExportVariableValues[5].Value.ToDecimal();
            commonCompany.OpeningBalances.SpbpCompensation = companyQuanelinOpeningBalances.PayrollObjects[0].ExportVariableValues[6].Value.ToDecimal();
            commonCompany.OpeningBalances.SpbpRecovered = companyQuanelinOpeningBalances.PayrollObjects[0].ExportVariableValues[7].Value.ToDecimal();
            commonCompany.OpeningBalances.SppCompensation = companyQuanelinOpeningBalances.PayrollObjects[0].ExportVariableValues[8].Value.ToDecimal();
            commonCompany.OpeningBalances.SppRecovered = companyQuanelinOpeningBalances.PayrollObjects[0].ExportVariableValues[9].Value.ToDecimal();
            commonCompany.OpeningBalances.CISDeductionsSuffered = companyQuanelinOpeningBalances.PayrollObjects[0].ExportVariableValues[10].Value.ToDecimal();
            commonCompany.OpeningBalances.ApprenticeshipLevy = companyQuanelinOpeningBalances.PayrollObjects[0].ExportVariableValues[11].Value.ToDecimal();
            commonCompany.OpeningBalances.EmploymentAllowance = companyQuanelinOpeningBalances.PayrollObjects[0].ExportVariableValues[12].Value.ToDecimal();
            commonCompany.OpeningBalances.SncpCompensation = companyQuanelinOpeningBalances.PayrollObjects[0].ExportVariableValues[13].Value.ToDecimal();
            commonCompany.OpeningBalances.SncpRecovered = companyQuanelinOpeningBalances.PayrollObjects[0].ExportVariableValues[14].Value.ToDecimal();

            return true;
        }
    }
}
