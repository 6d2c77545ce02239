/*
 * Maps Quanelin payroll export data onto the common employee and company model: year-to-date
 * totals, NI letter totals, the pension split, EVC settings, P11 period histories, pension funds
 * and the company bank account. Export values are read by fixed position, so every index used here
 * has to match the position of that variable in the export layout that produced it. The
 * company-level fetch methods build a layout, post it to the payroll endpoint through the shared
 * Client instance and deserialise the reply. If that fails, the exception is written to the audit
 * and null is returned, so the matching populate step is skipped and the existing data stays as it
 * was.
 */
using System;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.Products.Quanelin.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Quanelin.Objects;

namespace BRAROZO.Payroll.Migration.Products.Quanelin.Services {
    public partial class SourceService
    {
        /// <summary>
        /// Copies each leave field from source to target. From and To are assigned onto the
        /// target's existing LeaveDates object instead of replacing the reference, so the target
        /// must already have LeaveDates, and the two objects never end up sharing one LeaveDates
        /// instance.
        /// </summary>
        private void CopyCommonEmployeeStatutoryLeaveSpp(CommonEmployeeStatutoryLeave commonEmployeeStatutoryLeaveSource, CommonEmployeeStatutoryLeave commonEmployeeStatutoryLeaveTarget)
        {
            commonEmployeeStatutoryLeaveTarget.StatutoryLeaveType = commonEmployeeStatutoryLeaveSource.StatutoryLeaveType;
            commonEmployeeStatutoryLeaveTarget.AverageEarnings = commonEmployeeStatutoryLeaveSource.AverageEarnings;
            commonEmployeeStatutoryLeaveTarget.LeaveDates.From = commonEmployeeStatutoryLeaveSource.LeaveDates.From;
            commonEmployeeStatutoryLeaveTarget.LeaveDates.To = commonEmployeeStatutoryLeaveSource.LeaveDates.To;
            commonEmployeeStatutoryLeaveTarget.OpeningBalance = commonEmployeeStatutoryLeaveSource.OpeningBalance;
            commonEmployeeStatutoryLeaveTarget.PayFrequency = commonEmployeeStatutoryLeaveSource.PayFrequency;
            commonEmployeeStatutoryLeaveTarget.BabyDueDate = commonEmployeeStatutoryLeaveSource.BabyDueDate;
            commonEmployeeStatutoryLeaveTarget.BabyBornDate = commonEmployeeStatutoryLeaveSource.BabyBornDate;
            commonEmployeeStatutoryLeaveTarget.MatchingDate = commonEmployeeStatutoryLeaveSource.MatchingDate;
            commonEmployeeStatutoryLeaveTarget.PlacementDate = commonEmployeeStatutoryLeaveSource.PlacementDate;
            commonEmployeeStatutoryLeaveTarget.ExpectedPlacementDate = commonEmployeeStatutoryLeaveSource.ExpectedPlacementDate;
        }

        private bool PopulateEmployeeYearToDates(CommonEmployee commonEmployee, GetEmployeesExport getEmployeesExport)
        {
            // Indices 77 to 88 hold the fixed year-to-date amounts, and each is converted with
            // ToDecimal. Index 88, the postgraduate loan, is also the base offset for the NI
            // letter blocks below.
            commonEmployee.YearToDateValues.TaxableGross = getEmployeesExport.ExportVariableValues[77].Value.ToDecimal();
            commonEmployee.YearToDateValues.TaxPaid = getEmployeesExport.ExportVariableValues[78].Value.ToDecimal();
            // ShPP is the sum of two adjacent export values. For example, 150.00 at index 79 and
            // 50.00 at index 80 give ShPP 200.00. SPP on its own line is built the same way from
            // indices 83 and 84.
            commonEmployee.YearToDateValues.ShPP = getEmployeesExport.ExportVariableValues[79].Value.ToDecimal() + getEmployeesExport.ExportVariableValues[80].Value.ToDecimal();
            commonEmployee.YearToDateValues.SAP = getEmployeesExport.ExportVariableValues[81].Value.ToDecimal();
            commonEmployee.YearToDateValues.SMP = getEmployeesExport.ExportVariableValues[82].Value.ToDecimal();
            commonEmployee.YearToDateValues.SPP = getEmployeesExport.ExportVariableValues[83].Value.ToDecimal() + getEmployeesExport.ExportVariableValues[84].Value.ToDecimal();
            commonEmployee.YearToDateValues.SPBP = getEmployeesExport.ExportVariableValues[85].Value.ToDecimal();
            commonEmployee.YearToDateValues.Class1A = getEmployeesExport.ExportVariableValues[86].Value.ToDecimal();
            commonEmployee.YearToDateValues.StudentLoan = getEmployeesExport.ExportVariableValues[87].Value.ToDecimal();
            commonEmployee.YearToDateValues.PostgraduateLoan = getEmployeesExport.ExportVariableValues[88].Value.ToDecimal();
            // SNCP is read from index 381, which lies well beyond the NI letter blocks.
            commonEmployee.YearToDateValues.SNCP = getEmployeesExport.ExportVariableValues[381].Value.ToDecimal();

            // Each NI letter uses a block of seven consecutive values that starts just after index
            // 88. Letter 0 reads indices 89 to 95, and letter 1 reads 96 to 102. The last block
            // ends at 88 + 7 × letter count, so up to 23 letters stay below the pension values at
            // index 250. The export must contain every index the loop reaches, or the indexing
            // throws.
            for (int letterIndex = 0; letterIndex < _niLetters.Length; letterIndex++)
            {
                // LetterNo continues on from however many totals the list already holds, so the
                // numbering starts at 1 only when the list is empty. Calling this method again on
                // the same employee appends a second set of letters.
                commonEmployee.YearToDateValues.NILetterYTDTotals.Add(new CommonNILetterYTDTotals
                {
                    LetterNo = commonEmployee.YearToDateValues.NILetterYTDTotals.Count + 1,
                    NILetter = _niLetters[letterIndex].ToString(),
                    NIEarnings1A =  getEmployeesExport.ExportVariableValues[88 + (letterIndex * 7) + 1].Value.ToDecimal(),
                    NIEarnings1B =  getEmployeesExport.ExportVariableValues[88 + (letterIndex * 7) + 2].Value.ToDecimal(),
                    NIEarnings1C =  getEmployeesExport.ExportVariableValues[88 + (letterIndex * 7) + 3].Value.ToDecimal() + getEmployeesExport.ExportVariableValues[88 + (letterIndex * 7) + 4].Value.ToDecimal(),
                    NIEE =  getEmployeesExport.ExportVariableValues[88 + (letterIndex * 7) + 5].Value.ToDecimal(),
                    NIER =  getEmployeesExport.ExportVariableValues[88 + (letterIndex * 7) + 6].Value.ToDecimal(),
                    GrossNIable =  getEmployeesExport.ExportVariableValues[88 + (letterIndex * 7) + 7].Value.ToDecimal()
                });
            }

            // Employee and employer pension year-to-date amounts come from indices 250 and 251,
            // after the NI letter blocks.
            commonEmployee.YearToDateValues.EmployeesPension = getEmployeesExport.ExportVariableValues[250].Value.ToDecimal();
            commonEmployee.YearToDateValues.EmployersPension = getEmployeesExport.ExportVariableValues[251].Value.ToDecimal();

            // Looks up the company fund whose Id equals the employee's fund number. The
            // null-conditional stops a missing PensionDetails from throwing. If several funds
            // match, the first one is used.
            var commonPensionFund = commonEmployee.Payroll.Company.PensionFunds.FirstOrDefault((fund) => fund.Id == commonEmployee.PensionDetails?.PensionFundNo);
            if (commonPensionFund != null)
            {
                // Only a fund that is not taxable and is NIable counts the employee pension as
                // net. In every other case the amount goes to NotNetPension, so exactly one of the
                // two holds the value. For example, with Taxable false, Niable true and 120.00
                // employee pension, NetPension is 120.00 and NotNetPension is 0. Funds filled by
                // PopulatePensionFunds have Niable set to false, so for those funds the whole
                // amount goes to NotNetPension.
                commonEmployee.YearToDateValues.NetPension = (commonPensionFund.Taxable == false && commonPensionFund.Niable == true ? commonEmployee.YearToDateValues.EmployeesPension : decimal.Zero);
                commonEmployee.YearToDateValues.NotNetPension = (commonPensionFund.Taxable == false && commonPensionFund.Niable == true ? decimal.Zero : commonEmployee.YearToDateValues.EmployeesPension);
            }
            else
            {
                // When no fund matches, the whole employee pension is treated as net, and
                // NotNetPension is not touched.
                commonEmployee.YearToDateValues.NetPension = commonEmployee.YearToDateValues.EmployeesPension;
            }
            
            // Returns true in every case. Bad input shows up as an exception from the indexing or
            // conversion, not as a false result.
            return true;
        }

        /// <summary>
        /// The EVC id is the Quanelin employee id itself. The restrict and delete rights come from
        /// export indices 257 and 258, converted with ToBool.
        /// </summary>
        private void PopulateEmployeeEvcSettings(CommonEmployee commonEmployee, GetEmployeesExport getEmployeesExport)
        {
            commonEmployee.EVCSettings.EvcId = getEmployeesExport.QuanelinEmployeeId;  
            commonEmployee.EVCSettings.RightToRestrict = getEmployeesExport.ExportVariableValues[257].Value.ToBool();
            commonEmployee.EVCSettings.RightToDelete = getEmployeesExport.ExportVariableValues[258].Value.ToBool();
        }

        /// <summary>
        /// Fetches the company's EVC identifier and real-time opt-in with a two-variable payroll
        /// export request. An exception during the request or deserialisation is audited, and the
        /// company's EVC settings then stay unchanged.
        /// </summary>
        private void PopulateCompanyEvcDetails(CommonCompany commonCompany)
        {
            QuanelinGetPayrollResponse quanelinPayroll = null;
            try
            {
                Client client = Client.Instance();
                ExportLayoutPayroll quanelinExportLayout = new ExportLayoutPayroll
                {
                    ExportVariables = new ExportVariable[2]
                };

                // The position of each variable in this array sets its position in the response:
                // value 0 is read as EvcId and value 1 as OptIn.
                quanelinExportLayout.ExportVariables[0] = new ExportVariable(5359, 0); // EVC BRAROZO Identifier
                quanelinExportLayout.ExportVariables[1] = new ExportVariable(5361, 0); // Opt-In to Real Time Processing
                quanelinExportLayout.BaseFileType = 40; //Full Payroll                        

                QuanelinGetPayrollRequest quanelinGetPayrollRequest = new QuanelinGetPayrollRequest(quanelinExportLayout, commonCompany.Id);
                quanelinPayroll = client.PostResponse(Client.PayrollEndpoint, quanelinGetPayrollRequest.ToQuanelinJsonString()).Content.JConvert<QuanelinGetPayrollResponse>();
            }
            catch (Exception exception)
            {
                _commonAudit.Add(string.Format("Exception getting company EVC details from Quanelin payroll number {0}. Exception message: {1}", commonCompany.Id, exception.GetAllExceptionMessages()), APIAuditLevel.Error);
            }

            // This block runs only when the request and deserialisation succeeded. It reads the
            // first payroll object, so the response must contain at least one.
            if (quanelinPayroll != null)
            {
                commonCompany.EVCSettings.EvcId = quanelinPayroll.PayrollObjects[0].ExportVariableValues[0].Value;
                commonCompany.EVCSettings.OptIn = quanelinPayroll.PayrollObjects[0].ExportVariableValues[1].Value.ToBool();
            }
        }

        /// <summary>
        /// Reports success without reading any data or changing the company.
        /// </summary>
        public Boolean GetNominalCodes(CommonCompany commonCompany)
        {
            return true;
        }

        /// <summary>
        /// Rebuilds the employee's P11 histories from the P11 employee export held in the service.
        /// If that export is null, the method returns without replacing P11Histories. Otherwise the
        /// list is always replaced with a new, empty one, even when this employee is missing from
        /// the export.
        /// </summary>
        public Boolean GetP11Histories(CommonEmployee commonEmployee)
        {
            if (this._quanelinGetEmployeeResponseP11Histories != null)
            {
                // The employee is matched on EmployeeNumber, and the first match wins.
                var employeesExport = this._quanelinGetEmployeeResponseP11Histories.GetEmployeesExport.FirstOrDefault(e => e.EmployeeNumber == commonEmployee.EmployeeNo);

                commonEmployee.P11Histories = new CommonDataList<CommonP11History, CommonEmployee>(commonEmployee);
                if (employeesExport != null)
                {
                    // Export values come in groups of seven per pay period, and integer division
                    // drops any trailing partial group. For example, 21 values give three periods
                    // at offsets 0, 7 and 14, and 20 values give only two.
                    for (var periodIndex = 0; periodIndex < (employeesExport.ExportVariableValues.Length / 7); periodIndex++)
                    {
                        var valueOffset = (periodIndex * 7);

                        // The key is Count + 1, so histories are numbered 1, 2, 3… in the order
                        // the periods appear in the export.
                        var p11History = commonEmployee.P11Histories.Item((commonEmployee.P11Histories.Count + 1), true, true);
                        // Every history gets the configured tax year, whatever pay date the export
                        // holds.
                        p11History.TaxYear = this._configuration.TaxYear; // assume that only p11Histories for this tax year are being populated
                        // Within a group, offset +1 is the pay date, +2 the NIable amount, +3 the
                        // pay frequency code (mapped through GetPayFrequency) and +4 the period
                        // number.
                        p11History.PayFrequency = GetPayFrequency(employeesExport.ExportVariableValues[valueOffset + 3].Value.ToInt());
                        p11History.PeriodNumber = employeesExport.ExportVariableValues[valueOffset + 4].Value.ToInt();
                        p11History.EmployeeNiableThisPeriod = employeesExport.ExportVariableValues[valueOffset + 2].Value.ToDecimal();
                        p11History.PayDate = employeesExport.ExportVariableValues[valueOffset + 1].Value.ToDateTime();

                        // Passes the same group offset, so the payroll period is filled from the
                        // values of this period. It is called once for each period.
                        this.PopulatePayrollPeriod(
                            commonPayroll: commonEmployee.Payroll,
                            getEmployeesExport: employeesExport,
                            startIndex: valueOffset);
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Fetches the company's pension schemes and maps them onto the company's funds. A failed
        /// fetch leaves the funds untouched, and the method still returns true.
        /// </summary>
        public bool GetPensionFunds(CommonCompany commonCompany)
        {
            var quanelinPensionFunds = this.GetPensionFunds(commonCompany.Id);
            if (quanelinPensionFunds != null)
            {
                this.PopulatePensionFunds(commonCompany, quanelinPensionFunds);
            }
            return true;
        }

        /// <summary>
        /// Each payroll object describes one scheme. Its values are read by the positions set in
        /// the layout of GetPensionFunds(int), and the common fund is keyed by the scheme number at
        /// index 0.
        /// </summary>
        private bool PopulatePensionFunds(CommonCompany commonCompany, QuanelinGetPayrollResponse companyQuanelinPensionFunds)
        {
            foreach (var pension in companyQuanelinPensionFunds.PayrollObjects)
            {
                var commonPensionFund = commonCompany.PensionFunds.Item(pension.ExportVariableValues[0].Value.ToInt(), true, true);
                commonPensionFund.Name = pension.ExportVariableValues[1].Value;
                // Name and Description both take the scheme name at index 1.
                commonPensionFund.Description = pension.ExportVariableValues[1].Value;
                // The fund counts as a qualifying scheme only when the value at index 2 converts
                // to an int greater than zero.
                commonPensionFund.QualifyingScheme = (pension.ExportVariableValues[2].Value.ToInt() > 0 ? true : false);
                commonPensionFund.TaxReliefAtSource = false;
                commonPensionFund.Niable = false;
                // Taxable is the inverse of the boolean at index 3. TaxReliefAtSource and Niable
                // above are always false, whatever the export says.
                commonPensionFund.Taxable = !pension.ExportVariableValues[3].Value.ToBool();
                commonPensionFund.PensionProvider = pension.ExportVariableValues[4].Value.ToInt().ToPensionProvider();
                // Employer defaults are set only when the company-basis flag at index 5 is true.
                // The basis code at index 7 then decides how to read the single amount at index 9.
                // N, D or P in either case make it a percentage. F or f make it a fixed value. Any
                // other code clears both. For example, code "f" with "25.00" at index 9 gives
                // EmployersIsPercentage false, DefaultEmployersValue 25.00 and percentage 0.
                if (pension.ExportVariableValues[5].Value.ToBool())
                {
                    // Populate the Contribution properties if company pension
                    switch (pension.ExportVariableValues[7].Value)
                    {
                        case "N":
                        case "n":
                        case "D":
                        case "d":
                        case "P":
                        case "p":                            
                            commonPensionFund.EmployersIsPercentage = true; 
                            commonPensionFund.DefaultEmployersPercentage = pension.ExportVariableValues[9].Value.ToDecimal();
                            commonPensionFund.DefaultEmployersValue = decimal.Zero;
                            break;
                        case "F":
                        case "f":
                            commonPensionFund.EmployersIsPercentage= false; 
                            commonPensionFund.DefaultEmployersPercentage = decimal.Zero; 
                            commonPensionFund.DefaultEmployersValue = pension.ExportVariableValues[9].Value.ToDecimal();
                            break;
                        default:
                            commonPensionFund.EmployersIsPercentage = false;
                            commonPensionFund.DefaultEmployersPercentage = decimal.Zero;
                            commonPensionFund.DefaultEmployersValue = decimal.Zero;
                            break;
                    }
                }
                else
                {
                    // Without a company basis, all employer defaults are cleared so no values
                    // remain from an earlier fund.
                    commonPensionFund.EmployersIsPercentage = false;
                    commonPensionFund.DefaultEmployersPercentage = decimal.Zero; 
                    commonPensionFund.DefaultEmployersValue = decimal.Zero;
                }

                // The employee side works like the employer side, using the flag at index 6, the
                // code at index 8 and the amount at index 10.
                if (pension.ExportVariableValues[6].Value.ToBool())
                {
                    // Populate the Contribution properties if employee pension
                    switch (pension.ExportVariableValues[8].Value)
                    {
                        case "N":
                        case "n":
                        case "D":
                        case "d":
                        case "P":
                        case "p":                            
                            commonPensionFund.EmployeesIsPercentage = true;
                            commonPensionFund.DefaultEmployeesPercentage = pension.ExportVariableValues[10].Value.ToDecimal();
                            commonPensionFund.DefaultEmployeesValue = decimal.Zero;
                            break;
                        case "F":
                        case "f":
                            commonPensionFund.EmployeesIsPercentage = false;
                            commonPensionFund.DefaultEmployeesPercentage = decimal.Zero;
                            commonPensionFund.DefaultEmployeesValue = pension.ExportVariableValues[10].Value.ToDecimal();
                            break;
                        default:
                            commonPensionFund.EmployeesIsPercentage = false;
                            commonPensionFund.DefaultEmployeesPercentage = decimal.Zero;
                            commonPensionFund.DefaultEmployeesValue = decimal.Zero;
                            break;
                    }
                }
                else
                {
                    // Without an employee basis, all employee defaults are cleared.
                    commonPensionFund.EmployeesIsPercentage = false;
                    commonPensionFund.DefaultEmployeesPercentage = decimal.Zero;
                    commonPensionFund.DefaultEmployeesValue = decimal.Zero;                    
                }

                // The payment method codes are matched case-sensitively, unlike the basis codes
                // above, so a lowercase "b" falls through to the default case.
                switch (pension.ExportVariableValues[11].Value)
                {
                    case "B":
                    case "R":
                    case "P":   // Payment types for Pension which require bank account details
                        // A new bank account is built from the sort code, account number, account
                        // name and reference at indices 12 to 15. It replaces any account the fund
                        // already had.
                        commonPensionFund.BankAccount = new CommonBankAccount
                        {
                            Bank = new CommonBank
                            {
                                SortCode = pension.ExportVariableValues[12].Value
                            },
                            AccountNo = pension.ExportVariableValues[13].Value,
                            AccountName = pension.ExportVariableValues[14].Value,
                            Reference1 = pension.ExportVariableValues[15].Value
                        };

                        commonPensionFund.PayMethod = CommonAPI.PaymentMethod.Bacs;
                        break;
                    default: // No bank account for this pension
                        // In the default case BankAccount is not assigned, so a fund that already
                        // had an account keeps it while its pay method becomes Cash.
                        commonPensionFund.PayMethod = CommonAPI.PaymentMethod.Cash;
                        break;
                }
            }
            // Returns true after processing every payroll object, including when there are none.
            return true;
        }

        /// <summary>
        /// Requests the sixteen pension-scheme variables for the given payroll number. The order of
        /// the array has to match the indices read in PopulatePensionFunds. An exception is audited
        /// and null is returned.
        /// </summary>
        private QuanelinGetPayrollResponse GetPensionFunds(int payrollNumber)
        {
            QuanelinGetPayrollResponse response = null;
            try
            {
                Client client = Client.Instance();
                ExportLayoutPayroll quanelinExportLayout = new ExportLayoutPayroll
                {
                    ExportVariables = new ExportVariable[16]
                };

                quanelinExportLayout.ExportVariables[0] = new ExportVariable(310, 0);                                    // Scheme Number
                quanelinExportLayout.ExportVariables[1] = new ExportVariable(330, 0);                                    // Scheme Name
                quanelinExportLayout.ExportVariables[2] = new ExportVariable(380, 0);                                    // AE Status
                quanelinExportLayout.ExportVariables[3] = new ExportVariable(360, 0);                                    // SERPS Code
                quanelinExportLayout.ExportVariables[4] = new ExportVariable(530, 0);                                    // Payment Provider
                quanelinExportLayout.ExportVariables[5] = new ExportVariable(450, 0);                                    // Company Basis
                quanelinExportLayout.ExportVariables[6] = new ExportVariable(490, 0);                                    // Employee Basis
                quanelinExportLayout.ExportVariables[7] = new ExportVariable(460, 0);                                    // Company AE percentage
                quanelinExportLayout.ExportVariables[8] = new ExportVariable(500, 0);                                    // Employee AE percentage
                quanelinExportLayout.ExportVariables[9] = new ExportVariable(470, 0);                                    // Company Fixed Amount
                quanelinExportLayout.ExportVariables[10] = new ExportVariable(510, 0);                                   // Employee Fixed Amount
                quanelinExportLayout.ExportVariables[11] = new ExportVariable(351, 0);                                   // Payment Method
                quanelinExportLayout.ExportVariables[12] = new ExportVariable(352, 0);                                   // Payment Sort code
                quanelinExportLayout.ExportVariables[13] = new ExportVariable(353, 0);                                   // Payment Account number
                quanelinExportLayout.ExportVariables[14] = new ExportVariable(354, 0);                                   // Payment Account name
                quanelinExportLayout.ExportVariables[15] = new ExportVariable(355, 0);                                   // Payment Account Ref 1
                quanelinExportLayout.BaseFileType = 29; //Base Pension Funds File

                QuanelinGetPayrollRequest quanelinGetPayrollRequest = new QuanelinGetPayrollRequest(quanelinExportLayout, payrollNumber);

                //Response
                response = client.PostResponse(Client.PayrollEndpoint, quanelinGetPayrollRequest.ToQuanelinJsonString()).Content.JConvert<QuanelinGetPayrollResponse>();
            }
            catch (Exception exception)
            {
                _commonAudit.Add(string.Format("Exception getting pension details from Quanelin payroll number {0}. Exception message: {1}", payrollNumber, exception.GetAllExceptionMessages()), APIAuditLevel.Error);
            }
            return response;
        }

        public bool GetPensionGroups(CommonCompany commonCompany)
        {
            return true;
        }

        /// <summary>
        /// Fetches the company bank details and, when the fetch succeeds, stores them. The method
        /// always returns true.
        /// </summary>
        public bool GetBankAccounts(CommonCompany commonCompany)
        {            
            var quanelinCompanyBankAccount = this.GetBankAccount(commonCompany);
            if (quanelinCompanyBankAccount != null)
            {
                this.PopulateBankAccount(commonCompany, quanelinCompanyBankAccount);
            }
            return true;
        }

        /// <summary>
        /// Fills a single company bank account stored under key 0, using only the first payroll
        /// object in the response.
        /// </summary>
        private bool PopulateBankAccount(CommonCompany commonCompany, QuanelinGetPayrollResponse companyQuanelinBankAccount)
        {
            var commonBankAccount = commonCompany.BankAccounts.Item(0, true, true);
            commonBankAccount.Bank.Name = companyQuanelinBankAccount.PayrollObjects[0].ExportVariableValues[0].Value;
            commonBankAccount.Bank.BranchName = companyQuanelinBankAccount.PayrollObjects[0].ExportVariableValues[1].Value;
            commonBankAccount.Bank.SortCode = companyQuanelinBankAccount.PayrollObjects[0].ExportVariableValues[2].Value;
            // Index 4 is the account name and index 3 the account number, matching the order of
            // the request layout in GetBankAccount, not the order in which the properties are
            // assigned here.
            commonBankAccount.AccountName = companyQuanelinBankAccount.PayrollObjects[0].ExportVariableValues[4].Value;
            commonBankAccount.AccountNo = companyQuanelinBankAccount.PayrollObjects[0].ExportVariableValues[3].Value;
            commonBankAccount.Reference1 = companyQuanelinBankAccount.PayrollObjects[0].ExportVariableValues[5].Value;

            return true;
        }

        /// <summary>
        /// Requests the six company bank variables from the full payroll file. Their array
        /// positions are the indices read in PopulateBankAccount. An exception is audited and null
        /// is returned.
        /// </summary>
        private QuanelinGetPayrollResponse GetBankAccount(CommonCompany commonCompany)
        {
            QuanelinGetPayrollResponse response = null;

            try
            {
                // Client
                Client client = Client.Instance();
                ExportLayoutPayroll quanelinExportLayout = new ExportLayoutPayroll
                {
                    ExportVariables = new ExportVariable[6]
                };

                quanelinExportLayout.ExportVariables[0] = new ExportVariable(5687, 0); // Bank Name
                quanelinExportLayout.ExportVariables[1] = new ExportVariable(5688, 0); // Bank Branch Name
                quanelinExportLayout.ExportVariables[2] = new ExportVariable(5680, 0); // Bank Sort Code
                quanelinExportLayout.ExportVariables[3] = new ExportVariable(5690, 0); // Bank Account number
                quanelinExportLayout.ExportVariables[4] = new ExportVariable(5689, 0); // Bank Account Name
                quanelinExportLayout.ExportVariables[5] = new ExportVariable(5700, 0); // Bank Account Ref 1
                quanelinExportLayout.BaseFileType = 40; //Full Payroll

                QuanelinGetPayrollRequest quanelinGetPayrollRequest = new QuanelinGetPayrollRequest(quanelinExportLayout, commonCompany.Id);
                response = client.PostResponse(Client.PayrollEndpoint, quanelinGetPayrollRequest.ToQuanelinJsonString()).Content.JConvert<QuanelinGetPayrollResponse>();
            }
            catch (Exception exception)
            {
                _commonAudit.Add(string.Format("Exception getting bank details from Quanelin payroll number {0}. Exception message: {1}", commonCompany.Id, exception.GetAllExceptionMessages()), APIAuditLevel.Error);
            }
            return response;
        }

        /// <summary>
        /// Reports success without reading any data or changing the company.
        /// </summary>
        public bool GetBanks(CommonCompany commonCompany)
        {
            return true;
        }
    }
}
