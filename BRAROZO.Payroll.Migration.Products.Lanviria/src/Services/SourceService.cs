/*
 * Reads one company's source payroll database over OleDb and fills the common migration model:
 * companies, payrolls and periods, employees, pay adjustments and rates, pensions, statutory
 * leave, year-to-date totals and opening balances. Each public Get method builds SQL text and
 * passes it, with a per-row callback, to PopulateItems or PopulateItem, which run it on the shared
 * _connection. Several fields carry results from one call to the next, so order matters.
 * GetCompany opens the connection and sets the director type. GetAdjustments then GetRates build
 * the code list used by the employee pay queries. GetPayrollPeriods builds the other-year pay run
 * list used by GetEmployees and the employee adjustment reads.
 */
#region Using
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Products.Lanviria.Extensions;
using BRAROZO.Payroll.Migration.Products.Lanviria.LanviriaModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

#endregion

namespace BRAROZO.Payroll.Migration.Products.Lanviria.Services
{
    /// <summary>
    /// One instance holds state across calls for the company being read: the open connection, the
    /// cached adjustment and pension lists, and the code and pay run lists built up as SQL
    /// fragments.
    /// </summary>
    [Serializable]
    public class SourceService
    {
        #region Private variables

        /// <summary>
        /// A quoted, comma-separated list of adjustment and rate codes, such as 'A1','B2', dropped
        /// into IN (...) clauses. ConvertToCommonAdjustments starts it with the payment and
        /// deduction codes, GetRates appends the rate codes, and PopulateEmployeePayAdjustments
        /// reads the finished list.
        /// </summary>
        private string _payAdjustmentDescriptionsString;
        /// <summary>
        /// Starts false, and GetEmployees sets it on its first call, so employees paid yearly are
        /// added to the first payroll read and not to any later one.
        /// </summary>
        private bool _annualEmployeesDealtWith;
        /// <summary>
        /// Running payroll number that PopulatePayroll increments for each row. Nothing resets it,
        /// so numbering carries on across calls on the same instance.
        /// </summary>
        private int payrollId;
        /// <summary>
        /// Taken from the company row in PopulateCompany and copied to IsAlternativeDirector for
        /// every director in PopulateEmployee, so GetCompany has to run before GetEmployees.
        /// </summary>
        private bool _directorType;
        private IConfig _configuration;
        private IAPIAuditUpgrade _commonAudit;
        /// <summary>
        /// The connection every query helper uses. GetCompany closes any earlier one and opens a
        /// new one on the company's file location.
        /// </summary>
        private System.Data.OleDb.OleDbConnection _connection;
        #endregion

        #region Migration functions

        #region GetAnalysisCodes
        /// <summary>
        /// No Analysis codes in lanviria
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <returns></returns>
        public bool GetAnalysisCodes(CommonCompany commonCompany)

        {
            // Returns success without reading anything, so the caller's sequence moves on.
            return true;
        }
        #endregion

        #region GetCarAllocations
        /// <summary>
        /// Reads the car benefit rows for one employee, matched on EMP_ID against the quote-escaped
        /// EmployeeNo. Each row is passed to PopulateCarAllocation. The cars themselves must
        /// already be on the company from GetCars, because each allocation looks its car up by
        /// code.
        /// </summary>
        public bool GetCarAllocations(CommonEmployee commonEmployee)
        {

            string sql = @"SELECT DISTINCT
                    RefNo,
                    Car_Identity,  
                    EMP_ID,
                    AccessoriesAfter,
                    CarDateAvailable,
                    CarDateTo,
                    CashEquivelent,
                    Fuel,
                    FuelDateAvailable,
                    FuelDateTo,
                    FuelEquivelent,
                    CapitalContrib
                FROM
                    EmployeeBenefit_Car
                WHERE EMP_ID = '" + EscapeSqlText(commonEmployee.EmployeeNo) + "'";

            return PopulateItems<CommonEmployee>(commonEmployee, sql, PopulateCarAllocation);
        }

        /// <summary>
        /// Fills one allocation, keyed by the row's RefNo, from the car benefit row. The car is
        /// matched by Car_Identity against the company's cars, and the allocation and fuel date
        /// ranges, accessory price, contribution and cash equivalents are copied as read.
        /// </summary>
        private bool PopulateCarAllocation(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
        {
            CommonCarAllocation commonCarAllocation = commonEmployee.CarAllocations.Item(dataReader.Read<int>("RefNo"), true, true);

            // Gives null when no company car has the row's code. The warning below then prints an
            // empty car code rather than failing.
            commonCarAllocation.Car = commonEmployee.Payroll.Company.Cars.FirstOrDefault(car => car.Code == dataReader.Read<string>("Car_Identity"));

            commonCarAllocation.AllocationDates.From = dataReader.Read<DateTime>("CarDateAvailable");
            commonCarAllocation.AllocationDates.To = dataReader.Read<DateTime>("CarDateTo");
            commonCarAllocation.FuelDates.From = dataReader.Read<DateTime>("FuelDateAvailable");
            commonCarAllocation.FuelDates.To = dataReader.Read<DateTime>("FuelDateTo");
            commonCarAllocation.Fuel = dataReader.Read<bool>("Fuel");
            commonCarAllocation.PriceOfAccessories = dataReader.Read<decimal>("AccessoriesAfter");

            commonCarAllocation.CarContribution = dataReader.Read<decimal>("CapitalContrib");
            commonCarAllocation.CarCashEquivalent = dataReader.Read<decimal>("CashEquivelent");
            commonCarAllocation.FuelCashEquivalent = dataReader.Read<decimal>("FuelEquivelent");

            // Adds one warning per allocation read, so an employee with two car rows gets two
            // warnings. ReplaceProductNames fills in the bracketed placeholder before the message
            // is stored.
            commonEmployee.WarningsToAdd.Add(new CommonMessage
            {
                Message = $"Employee [{commonEmployee.Code}] Car [{commonCarAllocation.Car?.Code ?? string.Empty}] has been added. Manual changes are required in [NextGenName] due to how Car Benefits are managed. Please see upgrade guide for more information.".ReplaceProductNames(),
                Level = APIAuditLevel.Warning,
                HelpCentreCategory = HelpCentreCategory.Benefits
            });

            return true;
        }
        #endregion

        #region GetAdjustments


        /// <summary>
        /// Pay codes kept out of every adjustment query: the company adjustment read and both
        /// employee pay queries. A new list is built on each access.
        /// </summary>
        private List<string> _paycodestoIgnore
        {
            get
            {
                return new List<string>() { "TAXP", "STUD", "WFTC", "NIRE", "ATTE", "PGSL", "HOVG", "HOCP", "HO12", "HOMN", "HOVP", "CARD", "NIER", "TAXR", "NIEE", "SYSC" };
            }
        }

        /// <summary>
        /// Wraps each ignored code in single quotes and joins them with commas for an IN clause.
        /// The first two codes give 'TAXP','STUD' and the rest follow the same way.
        /// </summary>
        private string _payCodeToIgnoreString
        {
            get
            {
                return "'" + string.Join("','", _paycodestoIgnore) + "'";

            }
        }

        /// <summary>
        /// Every adjustment row GetAdjustments reads, before it is split into rates, payments and
        /// deductions by the properties below.
        /// </summary>
        private List<Lanviria_CompanyAdjustment> _lanviriaAllPayAdjustments { get; set; }
        /// <summary>
        /// The rows flagged as rates. Returns null, not an empty list, when nothing has been read,
        /// so GetRates needs GetAdjustments to have loaded rows first.
        /// </summary>
        List<Lanviria_CompanyAdjustment> _lanviriaRates
        {
            get
            {
                if (_lanviriaAllPayAdjustments != null && _lanviriaAllPayAdjustments.Count > 0)
                    return _lanviriaAllPayAdjustments.Where(payAdj => payAdj.IsRate).ToList();
                else
                    return null;
            }
        }

        /// <summary>
        /// The rows that are payments and neither rates nor statutory payments. Returns null on an
        /// empty or unset list, like the rates property.
        /// </summary>
        List<Lanviria_CompanyAdjustment> _lanviriaPayments
        {
            get
            {
                if (_lanviriaAllPayAdjustments != null && _lanviriaAllPayAdjustments.Count > 0)
                    return _lanviriaAllPayAdjustments.Where(payAdj => (!payAdj.IsRate && !payAdj.IsStatPayment && payAdj.IsPayment)).ToList();
                else
                    return null;
            }
        }

        /// <summary>
        /// The rows that are deductions and neither rates nor statutory payments. Returns null on
        /// an empty or unset list.
        /// </summary>
        List<Lanviria_CompanyAdjustment> _lanviriaDeductions
        {
            get
            {
                if (_lanviriaAllPayAdjustments != null && _lanviriaAllPayAdjustments.Count > 0)
                    return _lanviriaAllPayAdjustments.Where(payAdj => (!payAdj.IsRate && !payAdj.IsStatPayment && payAdj.IsDeduction)).ToList();
                else
                    return null;
            }
        }

        private List<string> _lanviriaAttachCodes { get; set; }

        /// <summary>
        /// Reads every adjustment row whose code is not in the ignore list, resets the cached
        /// lists, stores each row as it arrives, and then converts the payments and deductions to
        /// company adjustments. It also builds the code list that GetRates extends and the employee
        /// pay queries filter on, so it must run before both.
        /// </summary>
        public bool GetAdjustments(CommonCompany commonCompany)
        {
            string sql = "SELECT " +
                       "[RefNo], " +
                       "[RecordType], " +
                       "[Code], " +
                       "[Description], " +
                       "[AddSub], " +
                       "[Tax], " +
                       "[NI], " +
                       "[Pensions], " +
                       "[PRP], " +
                       "[UNITS], " +
                       "[SYSTEM], " +
                       "[GLOBAL], " +
                       "[DEFAULTRATE], " +
                       "[DEFAULTQUANTITY], " +
                       "[EXTRATYPE], " +
                       "[NOMCRED], " +
                       "[NOMDEBT], " +
                       "[CC_CREDIT], " +
                       "[CC_DEBIT], " +
                       "[DEPTSPLIT], " +
                       "[BASE_ELEMENT], " +
                       "[BASE_FACTOR], " +
                       "[Benefit], " +
                       "[QUAL] " +
                    "FROM [Pay_addPay] " +
                    "WHERE [Code] NOT IN (" + _payCodeToIgnoreString + ")";


            // Fresh lists on each call, so a second company or a repeated call never adds to rows
            // already held.
            _lanviriaAllPayAdjustments = new List<Lanviria_CompanyAdjustment>();
            _lanviriaAttachCodes = new List<string>();
            PopulateItems<CommonCompany>(commonCompany, sql, PopulateCompanyAdjustment);
            ConvertToCommonAdjustments(commonCompany);
            return true;
        }

        /// <summary>
        /// Each row becomes a Lanviria_CompanyAdjustment whose constructor reads the columns
        /// itself. The company is not touched until ConvertToCommonAdjustments runs.
        /// </summary>
        private bool PopulateCompanyAdjustment(CommonCompany commonCompany, System.Data.OleDb.OleDbDataReader dataReader)
        {
            _lanviriaAllPayAdjustments.Add(new Lanviria_CompanyAdjustment(dataReader));

            return true;
        }
        #endregion

        #region GetRates
        /// <summary>
        /// Replaces the company's adjustments with the merged payments and deductions, sorted by
        /// source ID and numbered from 1. Each code is added to the shared code list as it goes,
        /// and the trailing comma is trimmed at the end.
        /// </summary>
        private bool ConvertToCommonAdjustments(CommonCompany commonCompany)
        {

            // Clearing the list here means it holds only this company's codes before GetRates
            // appends to it.
            _payAdjustmentDescriptionsString = "";
            commonCompany.CompanyAdjustments = new CommonDataList<CommonAdjustment, CommonCompany>(commonCompany);


            // Sorting by ID fixes the Id numbering. For example, rows with IDs 7 and 3 get Ids 2
            // and 1.
            foreach (var payDed in _lanviriaPayments.Union(_lanviriaDeductions).OrderBy(payDed => payDed.ID).ToList())
            {
                // Id is the count plus one, and each adjustment is added at the end of the loop
                // before the next is built, so Ids run 1, 2, 3 in sorted order.
                CommonAdjustment commonAdjustment = new CommonAdjustment
                {
                    Id = commonCompany.CompanyAdjustments.Count + 1,
                    Code = payDed.AdjustmentCode,
                    Name = payDed.Description,
                    Description = payDed.Description,
                    Qualifying = payDed.Qual,
                    Pensionable = payDed.Pensionable,
                    BenefitInKind = payDed.Benefit,

                    IsTaxable = payDed.Tax,
                    IsNiable = payDed.Niable,
                    SubtractBasicRateTax = payDed.SubtractBasicTax,
                    CalculationMethod = CalculationMethod.OnActualValue
                };
                // For a pension line, the characters after the first four of the code form the
                // agency number. A code ABCD12 gives agency 12, along with the default rate and
                // the percentage flag. A blank or non-numeric suffix leaves agency, standard value
                // and percentage flag unset.
                if (payDed.IsPension)
                {
                    string agencyCode = payDed.AdjustmentCode.Substring(4, payDed.AdjustmentCode.Length - 4);

                    if (!string.IsNullOrWhiteSpace(agencyCode) && agencyCode.IsNumeric())
                    {
                        commonAdjustment.Agency = Convert.ToInt32(agencyCode);
                        commonAdjustment.StandardValue = payDed.DefaultRate;
                        commonAdjustment.IsPercentagePension = payDed.IsPercentagePension;
                    }
                }

                commonAdjustment.IsAPension = payDed.IsPension;
                commonAdjustment.IsDeduction = payDed.IsDeduction;
                commonAdjustment.IsTermination = payDed.IsTermination;
                commonAdjustment.IsSportingTestimonial = payDed.IsSportingTestimonial;
                commonAdjustment.IsAccruedHolidayPay = payDed.IsAccruedHolidayPay;

                commonCompany.CompanyAdjustments.Add(commonAdjustment);
                // Each code is quote-escaped and followed by a comma, so the list reads 'A','B',
                // until the trim below.
                _payAdjustmentDescriptionsString += "'" + EscapeSqlText(payDed.AdjustmentCode) + "',";
            }
            // Drops the trailing comma: 'A','B', becomes 'A','B'. An empty list, when there were
            // no payments or deductions, stays empty.
            if (!string.IsNullOrWhiteSpace(_payAdjustmentDescriptionsString))  //remove the last comma
            {
                _payAdjustmentDescriptionsString = _payAdjustmentDescriptionsString.Remove(_payAdjustmentDescriptionsString.Length - 1);
            }
            return true;
        }

        /// <summary>
        /// Replaces the company's rates with the rate rows sorted by source ID and numbered from 1,
        /// and appends each rate code to the shared code list. Traced: after adjustments the list
        /// is 'A','B'. A comma is added, giving 'A','B',. Adding rate R1 gives 'A','B','R1',. The
        /// trim gives 'A','B','R1'.
        /// </summary>
        public bool GetRates(CommonCompany commonCompany)
        {
            // The joining comma is added only when adjustment codes are already there, so with no
            // adjustments the list starts straight with the first rate code.
            if (!string.IsNullOrWhiteSpace(_payAdjustmentDescriptionsString))
            {
                _payAdjustmentDescriptionsString += ",";   //add a comma to the string
            }
            // A new list each call, so the sequential Ids set below start again at 1.
            commonCompany.CompanyRates = new CommonDataList<CommonRate, CommonCompany>(commonCompany);
            //convert to common rates from Lanviria adjustments
            foreach (var rate in _lanviriaRates.OrderBy(rate => rate.ID).ToList())
            {
                CommonRate commonRate = new CommonRate
                {
                    Id = (commonCompany.CompanyRates.Count + 1),
                    Code = rate.AdjustmentCode,
                    Name = rate.Description,
                    Description = rate.Description,
                    IsQualifying = rate.Qual,
                    IsPensionable = rate.Pensionable,
                    DefaultValue = rate.DefaultRate

                };
                commonCompany.CompanyRates.Add(commonRate);
                _payAdjustmentDescriptionsString += "'" + EscapeSqlText(rate.AdjustmentCode) + "',";
            }
            // Same trailing-comma trim as in ConvertToCommonAdjustments, leaving a list ready for
            // the IN clauses in the employee pay queries.
            if (!string.IsNullOrWhiteSpace(_payAdjustmentDescriptionsString))  //remove the last comma
            {
                _payAdjustmentDescriptionsString = _payAdjustmentDescriptionsString.Remove(_payAdjustmentDescriptionsString.Length - 1);
            }
            return true;
        }
        #endregion

        #region GetFactors
        /// <summary>
        /// Lanviria doesnt have factors
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <returns></returns>
        public bool GetFactors(CommonCompany commonCompany)
        {
            // Returns success with nothing to read.
            return true;
        }
        #endregion

        #region GetCostCentres
        /// <summary>
        /// Lanviria doesnt have cost centres
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <returns></returns>
        public bool GetCostCentres(CommonCompany commonCompany)
        {
            // Returns success with nothing to read.
            return true;
        }
        #endregion

        #region GetEmployeeAEDetails
        /// <summary>
        /// Called from PopulateEmployee on the same employee row, so it reads the pension and
        /// assessment columns GetEmployees selects. A fund number above zero marks the employee as
        /// in a pension. The AEINOUT flag then picks which assessment date is kept: the in-date as
        /// opt-in date for jobholders or join date for entitled workers, or otherwise the
        /// assessment date as auto-enrolment date.
        /// </summary>
        private bool PopulateEmployeeAEDetails(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
        {
            commonEmployee.PensionDetails.PensionFundNo = dataReader.Read<int>("PensionLink");
            commonEmployee.PensionDetails.PensionEffectiveDate = dataReader.Read<DateTime>("PENSION_EFFECTIVE");
            commonEmployee.PensionDetails.OptOutReferenceNo = dataReader.Read<string>("AEOPTOUTREFNO");

            // The status column is read as text, converted to a number and cast to the enum. A
            // cast does not check the value, so a number the enum lacks passes through unnamed.
            AEWorkerStatus aeWorkerStatus = (AEWorkerStatus)Convert.ToInt32(dataReader.Read<string>("AESTATUS"));
            commonEmployee.PensionDetails.AutoEnrolmentStatus = aeWorkerStatus;
            bool aeInOut = dataReader.Read<bool>("AEINOUT");

            // With no fund (zero or below), none of the dates in this block are set and
            // IsInAPension keeps whatever value it had.
            if (commonEmployee.PensionDetails.PensionFundNo > 0)
            {
                commonEmployee.PensionDetails.IsInAPension = true;

                if (aeInOut)
                {
                    // Workers with any other status get neither an opt-in nor a join date, even
                    // with AEINOUT set.
                    switch (commonEmployee.PensionDetails.AutoEnrolmentStatus)
                    {
                        case (AEWorkerStatus.EligibleJobHolder):
                        case (AEWorkerStatus.NonEligibleJobHolder):
                            {
                                commonEmployee.PensionDetails.OptInDate = dataReader.Read<DateTime>("AEASSESMENTINDATE");
                                break;
                            }
                        case (AEWorkerStatus.EntitledWorker):
                            {
                                commonEmployee.PensionDetails.JoinDate = dataReader.Read<DateTime>("AEASSESMENTINDATE");
                                break;
                            }
                        default:
                            break;
                    }
                }
                else
                {
                    commonEmployee.PensionDetails.AutoEnrolmentDate = dataReader.Read<DateTime>("AEASSESMENTDATE");
                }

            }

            // Membership of a qualifying scheme needs both a fund and one of the three assessed
            // statuses. A fund with any other status leaves the flag alone.
            if (commonEmployee.PensionDetails.PensionFundNo > 0)
            {

                if (aeWorkerStatus == AEWorkerStatus.EligibleJobHolder || aeWorkerStatus == AEWorkerStatus.NonEligibleJobHolder || aeWorkerStatus == AEWorkerStatus.EntitledWorker)
                    commonEmployee.PensionDetails.MemberOfQualifyingScheme = true;
            }
            // Deferral and opt-out dates are copied for every employee, with or without a fund.
            // When the employee has opted out or ceased contributions, the next step records the
            // company's auto-enrolment fund Id as the previous fund, or -1 if the company, its
            // settings or that fund is missing.
            commonEmployee.PensionDetails.DeferralDate = dataReader.Read<DateTime>("DEFERDATE");
            commonEmployee.PensionDetails.OptOutDate = dataReader.Read<DateTime>("AEASSESMENTOUTDATE");

            //In keytome they will have chosen a pension and if the worker has Opted out they will have their pension fund no still on the record so move into previous scheme if they have OptedOut
            if (commonEmployee.PensionDetails.HasOptedOut || commonEmployee.PensionDetails.HasCeasedContributions)
                commonEmployee.PensionDetails.PerviousPensionFundNo = commonEmployee.Company?.AutoEnrolmentSettings?.PensionFund?.Id ?? -1;
            return true;
        }
        #endregion

        #region GetEmployeeAttachments
        /// <summary>
        /// Reads the employee's attachment orders, each left-joined to its payment history and the
        /// pay run of each payment, and sums the amounts per attachment and tax year. An attachment
        /// comes back when it has history in the payroll's year or is still unpaid. An unpaid one
        /// with no history survives the left joins with a null tax year.
        /// </summary>
        public bool GetEmployeeAttachments(CommonEmployee commonEmployee)
        {
            string sql = string.Format(@"SELECT 
                            Pay_Attach.EMPID, 
                            Pay_Attach.SAttach , 
                            Pay_Attach.Attach_Name,
                            Pay_Attach.Total_Paid,
                            Pay_Attach.Total_to_Pay,
                            Pay_Attach.Date_Issued,
                            Pay_Attach.Deduction,
                            Pay_Attach.Order_RefNo,
                            Pay_Attach.Protected,
                            Pay_Attach.Paid, 
                            SUM(AttachHistory.Amount) AS AmountThisYear,
                            SYS_PAYROLL.TaxYear
                          FROM (Pay_Attach LEFT JOIN AttachHistory ON Pay_Attach.Refno = AttachHistory.AttRefno ) LEFT JOIN SYS_PAYROLL ON AttachHistory.PAYRUN = SYS_PAYROLL.REFNO
                          WHERE Pay_Attach.EMPID = '{0}' AND (SYS_PAYROLL.TaxYear = {1} OR Pay_Attach.PAID = FALSE)
                          GROUP BY Pay_Attach.EMPID, 
                            Pay_Attach.SAttach , 
                            Pay_Attach.Attach_Name,
                            Pay_Attach.Total_Paid,
                            Pay_Attach.Total_to_Pay,
                            Pay_Attach.Date_Issued,
                            Pay_Attach.Deduction,
                            Pay_Attach.Order_RefNo,
                            Pay_Attach.Protected,
                            Pay_Attach.Paid, 
                            SYS_PAYROLL.TaxYear", EscapeSqlText(commonEmployee.EmployeeNo), commonEmployee.Payroll.Year);
            return PopulateItems<CommonEmployee>(commonEmployee, sql, PopulateEmployeeAttachment);
        }

        /// <summary>
        /// Numbers attachments in read order, one past the current count. The order type comes from
        /// the code through ToAttachmentOrderType. Date_Issued serves as both issue date and start
        /// date, the Paid flag becomes Stopped, and no admin fee is charged.
        /// </summary>
        private bool PopulateEmployeeAttachment(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
        {
            CommonEmployeeAttachment commonEmployeeAttachment = commonEmployee.Attachments.Item(commonEmployee.Attachments.Count + 1, true, true);

            commonEmployeeAttachment.Code = dataReader.Read<string>("SAttach");
            commonEmployeeAttachment.EmployeeID = dataReader.Read<string>("EMPID");
            commonEmployeeAttachment.Description = dataReader.Read<string>("Attach_Name");
            commonEmployeeAttachment.Type = commonEmployeeAttachment.Code.ToAttachmentOrderType();
            commonEmployeeAttachment.Deduction = dataReader.Read<decimal>("Deduction");
            commonEmployeeAttachment.AmountPreviouslyPaid = dataReader.Read<decimal>("Total_Paid");
            commonEmployeeAttachment.TotalAmountToPay = dataReader.Read<decimal>("Total_to_Pay");
            commonEmployeeAttachment.ProtectedEarnings = dataReader.Read<decimal>("Protected");
            commonEmployeeAttachment.IssueDate = dataReader.Read<DateTime>("Date_Issued");
            commonEmployeeAttachment.ApplyFrom = dataReader.Read<DateTime>("Date_Issued");
            commonEmployeeAttachment.Reference = dataReader.Read<string>("Order_RefNo");
            commonEmployeeAttachment.Stopped = dataReader.Read<bool>("Paid");
            commonEmployeeAttachment.ChargeAdminFee = false;

            return true;
        }
        #endregion

        #region GetEmployeeRates

        #region Employee Pay Adjustments
        /// <summary>
        /// The employee's pay lines as read by PopulateEmployeePayAdjustments. Rates and
        /// adjustments both read from it, and every employee's read starts by clearing it.
        /// </summary>
        private List<LanviRia_EmployeeStandardAdjustments> _lanviriaEmployeeStandardAdjustments
        {
            get; set;
        }


        /// <summary>
        /// Clearing the cache first forces a fresh read for this employee, so lines never carry
        /// over from the previous one. Only the lines measured in HOURS then become employee rates.
        /// </summary>
        public bool GetEmployeeRates(CommonEmployee commonEmployee)
        {
            _lanviriaEmployeeStandardAdjustments = null;
            if (_lanviriaEmployeeStandardAdjustments == null || _lanviriaEmployeeStandardAdjustments.Count() == 0)
            {
                PopulateEmployeePayAdjustments(commonEmployee);
            }
            ConvertToCommonEmployeeRates(commonEmployee);
            return true;
        }

        /// <summary>
        /// Fills the cache from two queries. The first reads the employee's standing pay lines,
        /// with year-to-date amount and quantity summed from pay history. The second adds
        /// history-only codes summed per code, type and units. Both filter on the shared code list
        /// minus the ignored codes, so GetAdjustments, GetRates and GetPayrollPeriods must run
        /// first.
        /// </summary>
        private void PopulateEmployeePayAdjustments(CommonEmployee commonEmployee)
        {
            string sql = @"SELECT 
                        PAY_DETAILS.REFNO, 
                        PAY_DETAILS.EMPID, 
                         PAY_DETAILS.ADDPAY_TYPE, 
                         PAY_DETAILS.QUANTITY, 
                         PAY_DETAILS.UNITS, 
                         PAY_DETAILS.AMOUNT, 
                         PAY_DETAILS.ADDPAY_RECORDTYPE, 
                         PAY_DETAILS.REPEAT, ";
            //if it is the payroll for the year being migrated dont select teh history records bcause they are in pay history for that year
            if (!string.IsNullOrWhiteSpace(_payRunIDsforPreviousYearPaidPeriods))
            {
                // History from pay runs of other tax years is left out of the year-to-date sum.
                // When no such runs were found, the literal 0.00 is used instead of a sum.
                sql += "(Select Sum(Pay_history.Amount) FROM Pay_history WHERE PAY_DETAILS.ADDPAY_TYPE = PAY_HISTORY.ADDPAY_TYPE AND PAY_DETAILS.EMPID = PAY_HISTORY.EMPID AND Pay_history.PAYRUN NOT IN(" + _payRunIDsforPreviousYearPaidPeriods + ")) As YTD, ";
            }
            else
            {
                sql += "0.00 As YTD, ";
            }
            if (!string.IsNullOrWhiteSpace(_payRunIDsforPreviousYearPaidPeriods))
            {
                // The same exclusion for the quantity total, which the rows carry as
                // hours-to-date.
                sql += "(Select Sum(Pay_history.QUANTITY) FROM Pay_history WHERE PAY_DETAILS.ADDPAY_TYPE = PAY_HISTORY.ADDPAY_TYPE AND PAY_DETAILS.EMPID = PAY_HISTORY.EMPID AND Pay_history.PAYRUN NOT IN(" + _payRunIDsforPreviousYearPaidPeriods + ")) As HTD, ";

            }
            else
            {
                sql += "0.00 As HTD, ";
            }

            // The trailing placeholder columns give both queries the same column set, so one row
            // constructor can read either result.
            sql += @"null as IssueDate,
                         0 As Deduction,
                         '' as Reference
                  FROM PAY_DETAILS
                  WHERE PAY_DETAILS.EMPID = '" + EscapeSqlText(commonEmployee.EmployeeNo) + @"' 
                  AND PAY_DETAILS.ADDPAY_TYPE IN (" + _payAdjustmentDescriptionsString + @")
                  AND PAY_DETAILS.ADDPAY_TYPE NOT IN (" + _payCodeToIgnoreString + @")
                  GROUP BY PAY_DETAILS.REFNO, PAY_DETAILS.EMPID, PAY_DETAILS.ADDPAY_TYPE, PAY_DETAILS.QUANTITY, PAY_DETAILS.UNITS, PAY_DETAILS.AMOUNT, PAY_DETAILS.ADDPAY_RECORDTYPE, PAY_DETAILS.REPEAT";
            // The list is created only here, before the first query fills it. The second query
            // then appends to the same list.
            _lanviriaEmployeeStandardAdjustments = new List<LanviRia_EmployeeStandardAdjustments>();
            PopulateItems<CommonEmployee>(commonEmployee, sql, PopulateEmployeeStandardAdjustment);

            // History-only query. Reference, quantity, amount and repeat are fixed at zero, so
            // these lines carry only totals. Only history rows with status 99 count, grouped so
            // each code, type and units combination gives one line.
            sql = @"SELECT 
                       0 AS REFNO,
                       PAY_HISTORY.EMPID, 
                         PAY_HISTORY.ADDPAY_TYPE, 
                         PAY_HISTORY.RECORDTYPE AS ADDPAY_RECORDTYPE, 
                         0 As QUANTITY,   
                         PAY_HISTORY.UNITS, 
                         0 As AMOUNT,
                         0 AS REPEAT,
                         Sum(PAY_HISTORY.AMOUNT) as YTD,
                         Sum(PAY_HISTORY.QUANTITY) as HTD,
                         null as IssueDate,
                         0 As Deduction,
                         '' as Reference   
                  FROM PAY_HISTORY
                  WHERE PAY_HISTORY.EMPID = '" + EscapeSqlText(commonEmployee.EmployeeNo) + @"' 
                  AND PAY_HISTORY.STATUS = 99 ";
            //if it is the payroll for the year being migrated dont select teh history records bcause they are in pay history for that year
            if (!string.IsNullOrWhiteSpace(_payRunIDsforPreviousYearPaidPeriods))
            {
                // Leaves out history from other tax years, the same set the first query excludes.
                sql += @"AND Pay_history.PAYRUN NOT IN( " + _payRunIDsforPreviousYearPaidPeriods + ") ";
            }

            sql += @"AND PAY_HISTORY.ADDPAY_TYPE IN (" + _payAdjustmentDescriptionsString + @")
                  AND PAY_HISTORY.ADDPAY_TYPE NOT IN (" + _payCodeToIgnoreString + @")
                  GROUP BY PAY_HISTORY.EMPID, PAY_HISTORY.ADDPAY_TYPE,  PAY_HISTORY.RECORDTYPE, PAY_HISTORY.UNITS";
            // Runs after the standing-line query, so the duplicate check in
            // PopulateEmployeeStandardAdjustment keeps a code's standing line and skips its
            // history-only row.
            PopulateItems<CommonEmployee>(commonEmployee, sql, PopulateEmployeeStandardAdjustment);

        }

        /// <summary>
        /// Keeps the first line seen for each code, ignoring case. With BASW from the standing
        /// lines and basw later from history, only the standing line is kept. A second standing row
        /// with the same code is dropped the same way.
        /// </summary>
        private bool PopulateEmployeeStandardAdjustment(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
        {
            string payCode = dataReader.Read<string>("ADDPAY_TYPE");
            //dont include history types that are already in there
            if (_lanviriaEmployeeStandardAdjustments.Where(adj => adj.AddPay_type.EqualsString(payCode, StringComparison.OrdinalIgnoreCase)).Count() == 0)
            {
                _lanviriaEmployeeStandardAdjustments.Add(new LanviRia_EmployeeStandardAdjustments(dataReader));
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the employee's rates from the cached lines whose units are HOURS, ignoring
        /// case. The first BASW line can instead become the default hourly pay. Every other line is
        /// matched by trimmed code to a company rate and takes that rate's Id. Lines with no
        /// matching company rate are dropped.
        /// </summary>
        private bool ConvertToCommonEmployeeRates(CommonEmployee commonEmployee)
        {

            commonEmployee.EmployeeRates = new CommonDataList<CommonEmployeeRate, CommonEmployee>(commonEmployee);

            foreach (var empAdj in _lanviriaEmployeeStandardAdjustments.Where(empAdj => empAdj.Units.Equals("HOURS", StringComparison.CurrentCultureIgnoreCase)).ToList())
            {
                //spot the standard rate . This will have been imported as a pay adjustment but we need to put it into some other property
                string empAdjCode = empAdj.AddPay_type;
                // BASW becomes the default hourly pay only while the employee has no period
                // salary, hourly amount, hours or pay code. For example, a BASW line of 12.50 for
                // 160 hours gives an hourly amount of 12.50, 160 hours and an Hourly basis.
                // Because this sets the pay code, any later BASW line falls through to the rate
                // branch.
                if (commonEmployee.PeriodSalary == decimal.Zero && commonEmployee.DefaultHourlyAmount == decimal.Zero && commonEmployee.DefaultHoursWorkedInPeriod == decimal.Zero && string.IsNullOrWhiteSpace(commonEmployee.DefaultHoursPayCode) && empAdjCode == "BASW")
                {
                    commonEmployee.DefaultHourlyAmount = empAdj.Amount;
                    commonEmployee.DefaultHoursWorkedInPeriod = empAdj.Quantity;
                    commonEmployee.DefaultHoursPayCode = empAdjCode;
                    commonEmployee.PayBasis = PayBasis.Hourly;
                }
                else
                {
                    CommonEmployeeRate commonEmployeeRate = new CommonEmployeeRate();

                    // Codes are compared after trimming both sides, so padded codes from either
                    // table still match.
                    CommonRate commonRate = commonEmployee.Payroll.Company.CompanyRates.FirstOrDefault(compRate => compRate.Code.Trim() == empAdj.AddPay_type.Trim());
                    if (commonRate != null)
                    {
                        commonEmployeeRate.Id = commonRate.Id;
                        commonEmployeeRate.Hours = empAdj.Quantity;
                        commonEmployeeRate.Value = empAdj.Amount;
                        commonEmployeeRate.Code = empAdj.AddPay_type;
                        commonEmployeeRate.IsStandard = empAdj.IsStandard;
                        commonEmployeeRate.ValueToDate = empAdj.YearToDate;
                        commonEmployeeRate.HoursToDate = empAdj.HoursToDate;
                        commonEmployee.EmployeeRates.Add(commonEmployeeRate);
                    }
                }


            }
            return true;
        }
        #endregion


        #endregion

        #region GetEmployeeAdjustments
        /// <summary>
        /// Same fresh read as GetEmployeeRates, then converts every line not measured in HOURS.
        /// </summary>
        public bool GetEmployeeAdjustments(CommonEmployee commonEmployee)
        {
            _lanviriaEmployeeStandardAdjustments = null;
            if (_lanviriaEmployeeStandardAdjustments == null || _lanviriaEmployeeStandardAdjustments.Count() == 0)
            {
                PopulateEmployeePayAdjustments(commonEmployee);
            }
            ConvertToCommonEmployeeAdjustments(commonEmployee);
            return true;
        }

        /// <summary>
        /// Rebuilds the employee's adjustments from lines whose units are not HOURS. Pension lines
        /// go into the contribution settings and become no adjustment. Other lines are matched by
        /// trimmed code to a company adjustment, whose Id serves as both Id and AdjustmentNo and
        /// which is linked directly. Unmatched lines are dropped.
        /// </summary>
        private bool ConvertToCommonEmployeeAdjustments(CommonEmployee commonEmployee)
        {
            commonEmployee.EmployeeAdjustments = new CommonDataList<CommonEmployeeAdjustment, CommonEmployee>(commonEmployee);
            foreach (var empAdj in _lanviriaEmployeeStandardAdjustments.Where(empAdj => !empAdj.Units.Equals("HOURS", StringComparison.CurrentCultureIgnoreCase)).ToList())
            {

                if (empAdj.IsPension)
                {
                    DealWithPensionContributions(commonEmployee, empAdj);
                }
                else
                {
                    CommonEmployeeAdjustment commonEmployeeAdjustment = new CommonEmployeeAdjustment();
                    CommonAdjustment commonAdjustment = commonEmployee.Payroll.Company.CompanyAdjustments.FirstOrDefault(compAdj => compAdj.Code.Trim() == empAdj.AddPay_type.Trim());
                    if (commonAdjustment != null)
                    {
                        commonEmployeeAdjustment.Id = commonAdjustment.Id;
                        commonEmployeeAdjustment.Value = empAdj.Amount;
                        commonEmployeeAdjustment.Code = empAdj.AddPay_type;
                        commonEmployeeAdjustment.IsStandard = empAdj.IsStandard;
                        commonEmployeeAdjustment.ValueToDate = empAdj.YearToDate;
                        commonEmployeeAdjustment.AdjustmentNo = commonAdjustment.Id;
                        commonEmployeeAdjustment.Adjustment = commonAdjustment;
                        commonEmployee.EmployeeAdjustments.Add(commonEmployeeAdjustment);

                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Overrides the fund defaults set in PopulateEmployeePensionContributions with the
        /// employee's own pension lines, but only when the employee's fund is among the company's
        /// funds. Each code writes one field. A zero amount never overwrites, so a zero line keeps
        /// the fund default.
        /// </summary>
        private static void DealWithPensionContributions(CommonEmployee commonEmployee, LanviRia_EmployeeStandardAdjustments empAdj)
        {
            CommonPensionFund pensionFund = commonEmployee.Payroll.Company.PensionFunds.FirstOrDefault(fund => fund.Id == commonEmployee.PensionDetails.PensionFundNo);
            if (pensionFund != null)
            {
                if (empAdj.AddPay_type == "PENA" && empAdj.Amount != decimal.Zero)
                {
                    commonEmployee.PensionContributions.AdditionalVoluntaryContribution = empAdj.Amount;
                }
                if (empAdj.AddPay_type == "PPEE" && empAdj.Amount != decimal.Zero)
                {
                    commonEmployee.PensionContributions.EmployeeContributionFlatValue = empAdj.Amount;
                }
                // Whether an employee contribution is a percentage or a flat value follows the
                // fund's flag. On a percentage fund, a line of 5 sets the percentage to 5. PPEE
                // and PENE can both write the flat value, and whichever line comes later in the
                // list wins.
                if (empAdj.AddPay_type == "PENE" && empAdj.Amount != decimal.Zero && pensionFund.EmployeesIsPercentage)
                {
                    commonEmployee.PensionContributions.EmployeeContributionPercentageValue = empAdj.Amount;
                }
                if (empAdj.AddPay_type == "PENE" && empAdj.Amount != decimal.Zero && !pensionFund.EmployeesIsPercentage)
                {
                    commonEmployee.PensionContributions.EmployeeContributionFlatValue = empAdj.Amount;
                }

                // An employer flat value from PPER is taken only when the fund lets contributions
                // be overridden.
                if (empAdj.AddPay_type == "PPER" && empAdj.Amount != decimal.Zero && pensionFund.CanOverrideContributions)
                {
                    commonEmployee.PensionContributions.EmployerContributionFlatValue = empAdj.Amount;
                }
                // The employer line follows the fund's employer percentage flag the same way the
                // employee line does.
                if (empAdj.AddPay_type == "PENR" && empAdj.Amount != decimal.Zero && pensionFund.EmployersIsPercentage)
                {
                    commonEmployee.PensionContributions.EmployerContributionPercentageValue = empAdj.Amount;
                }
                if (empAdj.AddPay_type == "PENR" && empAdj.Amount != decimal.Zero && !pensionFund.EmployersIsPercentage)
                {
                    commonEmployee.PensionContributions.EmployerContributionFlatValue = empAdj.Amount;
                }
            }
        }
        #endregion

        #region GetEmployeeLoans
        /// <summary>
        /// Returns success with nothing to read.
        /// </summary>
        public bool GetEmployeeLoans(CommonEmployee commonEmployee)
        {
            return true;
        }
        #endregion

        #region GetEmployeeStatutoryLeaves
        /// <summary>
        /// Reads the employee's statutory leave records for the company year, each summing DUE over
        /// its paid payment rows as AmountPaid. From the 2024 tax year on, the second start date
        /// and week count are added to both the select and the group by, through the two matching
        /// format slots. Each row goes to PopulateEmployeeStatutoryLeaves.
        /// </summary>
        public bool GetEmployeeStatutoryLeaves(CommonEmployee commonEmployee)
        {
            string sql = string.Format(@"SELECT PAY_SMP_HISTORY.EMPID, 
                        PAY_SMP_HISTORY.Taxyear, 
                        PAY_SMP_HISTORY.DateEcw, 
                        PAY_SMP_HISTORY.DateQW, 
                        PAY_SMP_HISTORY.DateStart, 
                        PAY_SMP_HISTORY.ReturnDate, 
                        PAY_SMP_HISTORY.DateofBirth, 
                        PAY_SMP_HISTORY.AveragePay, 
                        PAY_SMP_HISTORY.DueDate, 
                        PAY_SMP_HISTORY.NumofWeeks, 
                        PAY_SMP_HISTORY.EndDate,
                        PAY_EMPSMP.Type, 
                        {0}
                        Sum(IIF(PAY_EMPSMP.Paid, PAY_EMPSMP.DUE, 0)) As AmountPaid
                 FROM PAY_EMPSMP INNER JOIN PAY_SMP_HISTORY ON PAY_EMPSMP.HistRefno = PAY_SMP_HISTORY.RefNo
                 WHERE PAY_SMP_HISTORY.TaxYEar = {1} AND PAY_SMP_HISTORY.EMPID = '{2}' 
                 GROUP BY PAY_SMP_HISTORY.EMPID,
                       PAY_SMP_HISTORY.Taxyear, 
                       PAY_SMP_HISTORY.DateEcw, 
                       PAY_SMP_HISTORY.DateQW, 
                       PAY_SMP_HISTORY.DateStart, 
                       PAY_SMP_HISTORY.ReturnDate, 
                       PAY_SMP_HISTORY.DateofBirth, 
                       PAY_SMP_HISTORY.AveragePay, 
                       PAY_SMP_HISTORY.DueDate, 
                       PAY_SMP_HISTORY.NumofWeeks, 
                       PAY_SMP_HISTORY.EndDate,
                       {3}
                       PAY_EMPSMP.Type", commonEmployee.Company.Year >= (int)ELanviriaTaxYear.Year2024 ? StatutoryLeaveFieldsFor2024 : string.Empty, commonEmployee.Payroll.Company.Year, EscapeSqlText(commonEmployee.EmployeeNo), commonEmployee.Company.Year >= (int)ELanviriaTaxYear.Year2024 ? StatutoryLeaveFieldsFor2024 : string.Empty);
            return PopulateItems<CommonEmployee>(commonEmployee, sql, PopulateEmployeeStatutoryLeaves);
        }

        /// <summary>
        /// The trailing comma and space let the fragment sit before the next column in both the
        /// select and the group by.
        /// </summary>
        private string StatutoryLeaveFieldsFor2024
        {
            get
            {
                return "PAY_SMP_HISTORY.DateStart2, PAY_SMP_HISTORY.NumofWeeks2, ";
            }

        }

        /// <summary>
        /// Keeps only leave starting on or after 6 April of the company year. With year 2024, leave
        /// from 6 April 2024 onward is kept and older records are skipped. Each kept record becomes
        /// a new leave numbered after the existing ones, with its average pay and amount paid as
        /// opening balance.
        /// </summary>
        private bool PopulateEmployeeStatutoryLeaves(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
        {
            if (dataReader.Read<DateTime>("DateStart") >= new System.DateTime(commonEmployee.Company.Year, 4, 6))
            {
                CommonEmployeeStatutoryLeave commonEmployeeStatutoryLeave = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
                commonEmployeeStatutoryLeave.StatutoryLeaveType = dataReader.Read<string>("Type").ToCommonStatutoryLeaveType();
                commonEmployeeStatutoryLeave.AverageEarnings = dataReader.Read<decimal>("AveragePay");
                commonEmployeeStatutoryLeave.OpeningBalance = dataReader.Read<decimal>("AmountPaid");
                commonEmployeeStatutoryLeave.PayFrequency = StatutoryPayFrequency.WeeksInPeriod;



                // The DateofBirth column holds the due date for birth-related leave and the
                // matching date for adoption. Bereavement takes its child death date from DateEcw.
                switch (commonEmployeeStatutoryLeave.StatutoryLeaveType)
                {
                    case StatutoryLeaveType.Maternity:
                    case StatutoryLeaveType.Paternity:
                    case StatutoryLeaveType.SharedParental:
                        commonEmployeeStatutoryLeave.BabyDueDate = dataReader.Read<DateTime>("DateofBirth");
                        break;
                    case StatutoryLeaveType.Adoption:
                        commonEmployeeStatutoryLeave.MatchingDate = dataReader.Read<DateTime>("DateofBirth");
                        break;
                    case StatutoryLeaveType.Bereavement:
                        commonEmployeeStatutoryLeave.ChildDeathDate = dataReader.Read<DateTime>("DateEcw");
                        break;
                    default:
                        break;
                }

                // Non-bereavement leave ends the day before ReturnDate, so a return on the 10th
                // gives an end on the 9th.
                commonEmployeeStatutoryLeave.LeaveDates.From = dataReader.Read<DateTime>("DateStart");
                //for births and adoption need to subtract a day off the end date as Lanviria uses BabyDueDate (First day on page) as End Date
                // for Maternity etc End Date is used as the first day of the next pay period so need to take a day off
                if (commonEmployeeStatutoryLeave.StatutoryLeaveType != StatutoryLeaveType.Bereavement)
                {
                    commonEmployeeStatutoryLeave.LeaveDates.To = dataReader.Read<DateTime>("ReturnDate").AddDays(-1);
                }
                else
                {
                    // Bereavement without a second date runs to the day before ReturnDate. With a
                    // second date, the first leave is one week long: from the 1st it runs to the
                    // 7th.
                    if (commonEmployeeStatutoryLeave.StatutoryLeaveType == StatutoryLeaveType.Bereavement && dataReader.Read<DateTime>("DateofBirth") == DateTime.MinValue)//If we are on Parental Bereavement then need to check if the date has been set
                        commonEmployeeStatutoryLeave.LeaveDates.To = dataReader.Read<DateTime>("ReturnDate").AddDays(-1);
                    else if (commonEmployeeStatutoryLeave.StatutoryLeaveType == StatutoryLeaveType.Bereavement)
                        commonEmployeeStatutoryLeave.LeaveDates.To = commonEmployeeStatutoryLeave.LeaveDates.From.AddDays(6);
                }

                //from 2024 Paternity and XPP need to have an extra leave.
                DateTime dateOfBirth = commonEmployeeStatutoryLeave.StatutoryLeaveType == StatutoryLeaveType.Bereavement ? dataReader.Read<DateTime>("DateofBirth") : dataReader.Read<DateTime>("DateStart2");

                // For bereavement the second period's start is in DateofBirth, and for other leave
                // in DateStart2. A minimum date means there is no second period. A set date adds
                // one only for bereavement, or, from the 2024 tax year, for paternity and
                // paternity adoption.
                if (dateOfBirth != DateTime.MinValue)
                {
                    if (commonEmployeeStatutoryLeave.StatutoryLeaveType == StatutoryLeaveType.Bereavement || (commonEmployee.Company.Year >= (int)ELanviriaTaxYear.Year2024 && (commonEmployeeStatutoryLeave.StatutoryLeaveType == StatutoryLeaveType.Paternity || commonEmployeeStatutoryLeave.StatutoryLeaveType == StatutoryLeaveType.PaternityAdoption)))
                    {
                        AddAnExtraLeave(commonEmployee, dataReader, commonEmployeeStatutoryLeave);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Adds the second period of a split leave as a new entry after the existing ones.
        /// Bereavement reuses the death date and runs from DateofBirth to the day before
        /// ReturnDate. Paternity runs from DateStart2 for seven days. A positive opening balance is
        /// split: 301.25 gives Math.Round(150.625, 2) = 150.62 (ties round to even) on the first
        /// leave and 150.63 on the second.
        /// </summary>
        private static void AddAnExtraLeave(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader, CommonEmployeeStatutoryLeave commonEmployeeStatutoryLeave)
        {
            // The type is read again from the row, and any other type leaves without adding a
            // leave.
            StatutoryLeaveType statutoryLeaveType = dataReader.Read<string>("Type").ToCommonStatutoryLeaveType();
            if (statutoryLeaveType != StatutoryLeaveType.Bereavement && statutoryLeaveType != StatutoryLeaveType.Paternity && statutoryLeaveType != StatutoryLeaveType.PaternityAdoption)
                return;

            CommonEmployeeStatutoryLeave commonEmployeeStatutoryLeaveAdditional = commonEmployee.StatutoryLeaves.Item(commonEmployee.StatutoryLeaves.Count + 1, true, true);
            commonEmployeeStatutoryLeaveAdditional.StatutoryLeaveType = statutoryLeaveType;
            commonEmployeeStatutoryLeaveAdditional.AverageEarnings = dataReader.Read<decimal>("AveragePay");

            if (commonEmployeeStatutoryLeaveAdditional.StatutoryLeaveType == StatutoryLeaveType.Bereavement)
            {
                commonEmployeeStatutoryLeaveAdditional.ChildDeathDate = dataReader.Read<DateTime>("DateEcw");
                commonEmployeeStatutoryLeaveAdditional.LeaveDates.From = dataReader.Read<DateTime>("DateofBirth");
                commonEmployeeStatutoryLeaveAdditional.LeaveDates.To = dataReader.Read<DateTime>("ReturnDate").AddDays(-1);
            }
            else
            {
                commonEmployeeStatutoryLeaveAdditional.BabyDueDate = dataReader.Read<DateTime>("DateofBirth");
                commonEmployeeStatutoryLeaveAdditional.LeaveDates.From = dataReader.Read<DateTime>("DateStart2");
                commonEmployeeStatutoryLeaveAdditional.LeaveDates.To = dataReader.Read<DateTime>("DateStart2").AddDays(6);
            }

            // With a zero balance, neither leave's opening balance changes and the new one is not
            // marked as split.
            if (commonEmployeeStatutoryLeave.OpeningBalance > decimal.Zero)
            {
                decimal newMatOpeningBalance = commonEmployeeStatutoryLeave.OpeningBalance;
                commonEmployeeStatutoryLeave.OpeningBalance = Math.Round(newMatOpeningBalance / 2, 2);
                commonEmployeeStatutoryLeaveAdditional.OpeningBalance = newMatOpeningBalance - commonEmployeeStatutoryLeave.OpeningBalance;
                commonEmployeeStatutoryLeaveAdditional.IsLeavePaySplit = true;

            }
        }
        #endregion

        #region GetEmployeeStudentLoans
        /// <summary>
        /// Sets loan plans only when the deduction flag is on. The first type always applies: 1 or
        /// less gives plan 1, then 2, postgraduate for 3, and 4. The second type fills a slot only
        /// if still empty. Types 2 and 3 give plan 2 plus postgraduate. Types 1 and 2 give plan 1
        /// only. Values above 4 are ignored.
        /// </summary>
        private bool PopulateEmployeeStudentLoans(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
        {
            int planType1 = dataReader.Read<int>("SLType");
            int planType2 = dataReader.Read<int>("SLType1");
            bool studentLoanDeducted = dataReader.Read<bool>("STUDLOANDED");
            if (studentLoanDeducted)
            {
                if (planType1 <= 1)
                {
                    commonEmployee.StudentLoan.Enabled = true;
                    commonEmployee.StudentLoan.PlanType = 1;
                }
                else if (planType1 == 2)
                {
                    commonEmployee.StudentLoan.Enabled = true;
                    commonEmployee.StudentLoan.PlanType = 2;
                }
                else if (planType1 == 3)
                {
                    commonEmployee.PostgraduateLoan.Enabled = true;
                }
                else if (planType1 == 4)
                {
                    commonEmployee.StudentLoan.Enabled = true;
                    commonEmployee.StudentLoan.PlanType = 4;
                }

                if (planType2 == 1 && !commonEmployee.StudentLoan.Enabled)
                {
                    commonEmployee.StudentLoan.Enabled = true;
                    commonEmployee.StudentLoan.PlanType = 1;
                }
                else if (planType2 == 2 && !commonEmployee.StudentLoan.Enabled)
                {
                    commonEmployee.StudentLoan.Enabled = true;
                    commonEmployee.StudentLoan.PlanType = 2;
                }
                else if (planType2 == 3 && !commonEmployee.PostgraduateLoan.Enabled)
                {
                    commonEmployee.PostgraduateLoan.Enabled = true;
                }
                else if (planType2 == 4 && !commonEmployee.StudentLoan.Enabled)
                {
                    commonEmployee.StudentLoan.Enabled = true;
                    commonEmployee.StudentLoan.PlanType = 4;
                }

            }
            return true;
        }
        #endregion

        #region GetEmployeeYearToDates
        /// <summary>
        /// Copies the year-to-date totals from the employee row and splits employee pension into
        /// net and not-net parts using the fund. It then runs a second query for per-letter NI
        /// totals. It is called from PopulateEmployee after PopulateEmployeeAEDetails, which sets
        /// the fund number the split looks up.
        /// </summary>
        private bool PopulateEmployeeYearToDates(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
        {
            commonEmployee.YearToDateValues.TaxableGross = dataReader.Read<decimal>("YTD_TAXABLEGROSS");
            commonEmployee.YearToDateValues.TaxPaid = dataReader.Read<decimal>("YTD_TAXPAID");
            commonEmployee.YearToDateValues.GrossNIable = dataReader.Read<decimal>("YTD_GROSSNIABLE");
            commonEmployee.YearToDateValues.GrossEmployeesNIPaid = dataReader.Read<decimal>("YTD_GROSSNIPAID");
            commonEmployee.YearToDateValues.GrossEmployersNIPaid = dataReader.Read<decimal>("YTD_GROSSCMPNIPAID");
            commonEmployee.YearToDateValues.SSP = dataReader.Read<decimal>("YTD_SSP");
            commonEmployee.YearToDateValues.ShPP = dataReader.Read<decimal>("YTD_ShPP");
            commonEmployee.YearToDateValues.SAP = dataReader.Read<decimal>("YTD_SAP");
            commonEmployee.YearToDateValues.SMP = dataReader.Read<decimal>("YTD_SMP");
            commonEmployee.YearToDateValues.SPP = dataReader.Read<decimal>("YTD_SPP");
            commonEmployee.YearToDateValues.SPBP = dataReader.Read<decimal>("YTD_SPBP");
            commonEmployee.YearToDateValues.NetPay = dataReader.Read<decimal>("YTD_NETPAY");
            commonEmployee.YearToDateValues.TotalTermination = dataReader.Read<decimal>("YTD_TerminationPay");
            commonEmployee.YearToDateValues.TotalSportingTestimonial = dataReader.Read<decimal>("YTD_TestimonialPay");
            commonEmployee.YearToDateValues.Class1A = dataReader.Read<decimal>("YTD_Class1A");
            commonEmployee.YearToDateValues.StudentLoan = dataReader.Read<decimal>("YTD_STUDLOANDED");
            commonEmployee.YearToDateValues.PostgraduateLoan = dataReader.Read<decimal>("YTD_POSTGRADLOANS");
            commonEmployee.YearToDateValues.EmployeesPension = dataReader.Read<decimal>("YTD_Pension");
            commonEmployee.YearToDateValues.EmployersPension = dataReader.Read<decimal>("YTD_EmployerPen");

            // PeriodSalary_YTD is a real sum only when other-year pay runs exist. Otherwise the
            // column is the literal zero, and Salary is left unset.
            if (!string.IsNullOrWhiteSpace(_payRunIDsforPreviousYearPaidPeriods))
            {
                commonEmployee.YearToDateValues.Salary = dataReader.Read<decimal>("PeriodSalary_YTD");
            }

            // A fund that is not taxable but is NIable puts all employee pension into NetPension
            // and zero into NotNetPension. Any other fund does the reverse. With no matching fund,
            // everything counts as net and NotNetPension is left alone.
            CommonPensionFund commonPensionFund = commonEmployee.Payroll.Company.PensionFunds.FirstOrDefault(fund => fund.Id == commonEmployee.PensionDetails?.PensionFundNo);
            if (commonPensionFund != null)
            {
                commonEmployee.YearToDateValues.NetPension = !commonPensionFund.Taxable && commonPensionFund.Niable ? commonEmployee.YearToDateValues.EmployeesPension : decimal.Zero;
                commonEmployee.YearToDateValues.NotNetPension = !commonPensionFund.Taxable && commonPensionFund.Niable ? decimal.Zero : commonEmployee.YearToDateValues.EmployeesPension;

            }
            else
            {
                commonEmployee.YearToDateValues.NetPension = commonEmployee.YearToDateValues.EmployeesPension;
            }


            commonEmployee.YearToDateValues.BenefitsTaxedViaPayroll = dataReader.Read<decimal>("YTDBenefitsTaxedViaPayroll");
            // Per-letter NI totals for the year, with PReports rows matched on period type, period
            // number and employee. Because the join is left, a period without a report row still
            // counts its NI amounts, and its 1A to 1C sums come back null.
            string sql = string.Format(@"SELECT PAY_EMPPAY.EMPID, 
                            PAY_EMPPAY.NI_TABLE, 
                            Sum(PAY_EMPPAY.TOT_NIABLE) AS GrossNIABLEYTD, 
                            Sum(PAY_EMPPAY.TOT_CMPNIPAID) AS ERsYTD, 
                            Sum(PAY_EMPPAY.TOT_NIDEDUCTION) AS EEsYTD, 
                            Sum(PReports.[1A]) AS SumOf1A, 
                            Sum(PReports.[1B]) AS SumOf1B, 
                            Sum(PReports.[1C]) AS SumOf1C
                    FROM PAY_EMPPAY LEFT JOIN PReports ON (PAY_EMPPAY.PERIOD_TYPE  = PReports.TaxCodeLetter) AND (PAY_EMPPAY.PERIOD_NUMBER = PReports.Period) AND (PAY_EMPPAY.EMPID = PReports.EMP_ID)
                    WHERE PAY_EMPPAY.TaxYEar = {0} AND PAY_EMPPAY.EMPID = '{1}'
                    GROUP BY PAY_EMPPAY.EMPID, PAY_EMPPAY.NI_TABLE", commonEmployee.Payroll.Company.Year, EscapeSqlText(commonEmployee.EmployeeNo));
            // The list is reset before the fill so LetterNo counts from 1 for this employee.
            commonEmployee.YearToDateValues.NILetterYTDTotals = new List<CommonNILetterYTDTotals>();
            PopulateItems<CommonEmployee>(commonEmployee, sql, PopulateEmployeeNIYTDs);
            return true;
        }

        /// <summary>
        /// One entry per NI letter row, numbered one past the list's current count. The earnings,
        /// employee and employer NI and gross NIable sums are copied as read.
        /// </summary>
        private bool PopulateEmployeeNIYTDs(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
        {
            List<CommonNILetterYTDTotals> commonNILetterYTDTotalss = commonEmployee.YearToDateValues.NILetterYTDTotals;
            CommonNILetterYTDTotals commonNILetterYTDTotals = new CommonNILetterYTDTotals
            {
                LetterNo = commonEmployee.YearToDateValues.NILetterYTDTotals.Count + 1,
                NILetter = dataReader.Read<string>("NI_TABLE"),
                NIEarnings1A = dataReader.Read<decimal>("SumOf1A"),
                NIEarnings1B = dataReader.Read<decimal>("SumOf1B"),
                NIEarnings1C = dataReader.Read<decimal>("SumOf1C"),
                NIEE = dataReader.Read<decimal>("EEsYTD"),
                NIER = dataReader.Read<decimal>("ERsYTD"),
                GrossNIable = dataReader.Read<decimal>("GrossNIABLEYTD")
            };
            commonNILetterYTDTotalss.Add(commonNILetterYTDTotals);
            return true;
        }

        #endregion

        #region GetNominalCodes
        /// <summary>
        /// Nominalcodes not available in lanviria
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <returns></returns>
        public bool GetNominalCodes(CommonCompany commonCompany)
        {
            // Returns success with nothing to read.
            return true;
        }
        #endregion

        #region GetP11Histories
        /// <summary>
        /// Reads the employee's pay records with a pay date on or after eight months before today.
        /// Run on the 15th of March, it keeps pay dates from the 15th of the previous July on. The
        /// date is written as a #yyyy-MM-dd# literal inside the SQL.
        /// </summary>
        public bool GetP11Histories(CommonEmployee commonEmployee)
        {
            string sql = "SELECT PERIOD_NUMBER, PAYDATE, TOT_NIABLEPAID, PERIOD_TYPE, TAXYEAR" +
                          " FROM PAY_EMPPAY" +
                          " WHERE PAYDATE >= #" + DateTime.Today.AddMonths(-8).ToString("yyyy-MM-dd") + "# AND EMPID = '" + EscapeSqlText(commonEmployee.EmployeeNo) + "'";

            return PopulateItems<CommonEmployee>(commonEmployee, sql, PopulateP11History);
        }

        /// <summary>
        /// Each record gets a number one past the count, in the order the query returns them. The
        /// frequency code is converted through ToPayFrequency.
        /// </summary>
        private bool PopulateP11History(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
        {
            //add this history to the end of the list
            CommonP11History commonP11History = commonEmployee.P11Histories.Item(commonEmployee.P11Histories.Count + 1, true, true);
            commonP11History.EmployeeNiableThisPeriod = dataReader.Read<decimal>("TOT_NIABLEPAID");
            commonP11History.PayFrequency = dataReader.Read<string>("PERIOD_TYPE").ToPayFrequency();
            commonP11History.PeriodNumber = dataReader.Read<int>("PERIOD_NUMBER");
            commonP11History.TaxYear = dataReader.Read<int>("TAXYEAR");
            commonP11History.PayDate = dataReader.Read<DateTime>("PAYDATE");
            return true;
        }
        #endregion

        #region GetPensionFunds


        /// <summary>
        /// Reads every fund joined to the company table with no join condition, so each fund row
        /// carries the company's provider codes. When the company table has one row, that gives one
        /// row per fund. Rows are cached and then converted to company funds.
        /// </summary>
        public bool GetPensionFunds(CommonCompany commonCompany)
        {

            string sql = @"SELECT 
                Pay_Pensions.REfNo,
                Pay_Pensions.Name, 
                Pay_Pensions.Tax, 
                Pay_Pensions.NI, 
                Pay_Pensions.Emp_Rebate, 
                Pay_Pensions.ProviderRefNo, 
                Pay_Pensions.EMP_Contrib, 
                Pay_Pensions.EPR_Contrib, 
                Pay_Pensions.EMP_Flat, 
                Pay_Pensions.EPR_Flat, 
                Pay_Pensions.EMP_Limit, 
                Pay_Pensions.EPR_Limit, 
                Pay_Pensions.PENSIONFLAT_NEW,
                Pay_Pensions.AEValid , 
                Pay_Pensions.UserCode,
                Sys_Company.NOWERCODE,
                Sys_Company.NOWPAYCODE,
                Sys_Company.PAPCode,
                Sys_Company.BCECodeText
            FROM Pay_Pensions, Sys_Company ";

            // Fresh cache per call, so funds from an earlier read are not added twice.
            _lanviriaPensionFunds = new List<LanviRia_PensionFund>();
            PopulateItems<CommonCompany>(commonCompany, sql, PopulatePensionFunds);
            ConvertToCommonPensionFunds(commonCompany);
            return true;
        }

        private List<LanviRia_PensionFund> _lanviriaPensionFunds { get; set; }
        /// <summary>
        /// The fund row constructor reads the columns itself, and the company is filled later in
        /// ConvertToCommonPensionFunds.
        /// </summary>
        private bool PopulatePensionFunds(CommonCompany commonCompany, System.Data.OleDb.OleDbDataReader dataReader)
        {
            _lanviriaPensionFunds.Add(new LanviRia_PensionFund(dataReader));
            return true;
        }
        /// <summary>
        /// Replaces the company's funds with one per cached row, with Id set to the source RefNo.
        /// That Id is what the employee's PensionFundNo is compared with. One pension type sets
        /// both percentage flags, the Individual type allows contribution overrides, and either
        /// limit flag turns on UseAELimits. Worker groups are required for one provider value.
        /// </summary>
        private bool ConvertToCommonPensionFunds(CommonCompany commonCompany)
        {
            commonCompany.PensionFunds = new CommonDataList<CommonPensionFund, CommonCompany>(commonCompany);

            foreach (var pensionFund in _lanviriaPensionFunds.ToList())
            {
                CommonPensionFund commonPensionFund = new CommonPensionFund
                {
                    Id = pensionFund.RefNo,
                    Name = pensionFund.FundName,
                    Description = pensionFund.FundName,
                    QualifyingScheme = pensionFund.IsQualifyingScheme,
                    DefaultEmployeesPercentage = pensionFund.EEs_Percent,
                    DefaultEmployersPercentage = pensionFund.ERs_Percent,
                    DefaultEmployeesValue = pensionFund.EEs_Value,
                    DefaultEmployersValue = pensionFund.ERs_Value,
                    EmployeesTaxRelief = pensionFund.EEs_Limit,
                    EmployersTaxRelief = pensionFund.ERs_Limit,
                    PensionProvider = pensionFund.PensionProvider,
                    FileTypeInclude = PensionFundFileTypeInclude.ThisFundOnly,
                    Taxable = pensionFund.Taxable,
                    Niable = pensionFund.NIable,
                    TaxReliefAtSource = pensionFund.TaxReliefAtSource,
                    UseAELimits = pensionFund.EEs_Limit || pensionFund.ERs_Limit ? true : false,
                    EmployeesIsPercentage = pensionFund.PensionType == LanviRia_PensionFund.LanviriaPensionType.Percentage,
                    EmployersIsPercentage = pensionFund.PensionType == LanviRia_PensionFund.LanviriaPensionType.Percentage,
                    CanOverrideContributions = pensionFund.PensionType == LanviRia_PensionFund.LanviriaPensionType.Individual,
                    CompanyBasedWorkerGroups = false,
                    RequiresWorkerGroups = pensionFund.ProviderRefNo == LanviRia_PensionFund.LanviRiaPensionProviders.NEST ? true : false,
                    PayMethod = PaymentMethod.Bacs
                };

                //specific settings for specific providers
                if (pensionFund.ProviderRefNo == LanviRia_PensionFund.LanviRiaPensionProviders.PeoplePension)
                {
                    // Where the provider references come from depends on the provider: the
                    // company's code fields or the fund's UserCode, placed in different reference
                    // slots for each provider.
                    commonPensionFund.FundUniqueId = pensionFund.BCECodeText;
                    commonPensionFund.PensionRef2 = pensionFund.UserCode;
                }
                if (pensionFund.ProviderRefNo == LanviRia_PensionFund.LanviRiaPensionProviders.ScottishWidows)
                {
                    commonPensionFund.PensionRef2 = pensionFund.UserCode;
                }
                if (pensionFund.ProviderRefNo == LanviRia_PensionFund.LanviRiaPensionProviders.Now)
                {
                    commonPensionFund.FundUniqueId = pensionFund.NowPayCode;
                    commonPensionFund.PensionRef1 = pensionFund.UserCode;
                    commonPensionFund.PensionRef3 = pensionFund.NowERCode;
                }
                if (pensionFund.ProviderRefNo == LanviRia_PensionFund.LanviRiaPensionProviders.Aviva)
                {
                    commonPensionFund.PensionRef1 = pensionFund.UserCode;
                }

                //add the fund to the common company
                commonCompany.PensionFunds.Add(commonPensionFund);
            }
            return true;
        }

        #endregion

        #region GetPensionGroups
        /// <summary>
        /// Pension groups are the funds of one provider, with UserCode as the group name. The
        /// provider value is compared as the quoted text of its enum number.
        /// </summary>
        public bool GetPensionGroups(CommonCompany commonCompany)
        {
            string sql = @"SELECT 
                UserCode as PayGroup, ProviderRefNo, RefNo
            FROM Pay_Pensions 
            WHERE ProviderRefNo = '" + ((int)LanviRia_PensionFund.LanviRiaPensionProviders.NEST).ToString() + "'";

            // New list per call, so group numbering starts again at 1.
            commonCompany.PensionGroups = new CommonDataList<CommonPensionGroup, CommonCompany>(commonCompany);
            PopulateItems<CommonCompany>(commonCompany, sql, PopulatePensionGroups);
            return true;
        }


        private bool PopulatePensionGroups(CommonCompany commonCompany, System.Data.OleDb.OleDbDataReader dataReader)
        {

            // A fund with a blank user code gives no group. The rest are numbered in read order
            // and point to their fund's RefNo.
            string commonPensionGroupName = dataReader.Read<string>("PayGroup");
            if (!string.IsNullOrWhiteSpace(commonPensionGroupName))
            {
                int index = commonCompany.PensionGroups.Count() + 1;
                CommonPensionGroup commonPensionGroup = commonCompany.PensionGroups.Item(index, true, true);
                commonPensionGroup.Description = commonPensionGroupName;
                commonPensionGroup.PensionFundId = dataReader.Read<int>("RefNo");
            }
            return true;
        }

        #endregion

        #region GetBankAccounts
        /// <summary>
        /// Reads the company's own bank accounts, keyed by RefNo. Each account is linked to a bank
        /// by sort code, so GetBanks has to fill the company's banks first.
        /// </summary>
        public bool GetBankAccounts(CommonCompany commonCompany)
        {
            string sql = @"SELECT
                Refno, 
                SortCode,
                AcName, 
                Account,
                RollNo
            FROM Sys_CoBANK";

            return PopulateItems<CommonCompany>(commonCompany, sql, PopulateBankAccount);
        }

        private bool PopulateBankAccount(CommonCompany commonCompany, System.Data.OleDb.OleDbDataReader dataReader)
        {
            CommonBankAccount commonBankAccount = commonCompany.BankAccounts.Item(dataReader.Read<int>("RefNo"), true, true);
            // Gives null when no bank has the account's sort code, and the account is still
            // stored.
            commonBankAccount.Bank = commonCompany.Banks.FirstOrDefault(bank => bank.SortCode == dataReader.Read<string>("SortCode"));

            commonBankAccount.AccountName = dataReader.Read<string>("AcName");
            commonBankAccount.AccountNo = dataReader.Read<string>("Account");
            commonBankAccount.Reference1 = dataReader.Read<string>("RollNo");

            return true;
        }
        #endregion

        #region GetBanks
        /// <summary>
        /// Reads the bank list keyed by RefNo. Because RefNo is among the columns, DISTINCT drops
        /// only rows that are identical in all three.
        /// </summary>
        public bool GetBanks(CommonCompany commonCompany)
        {
            string sql = @"SELECT 
                DISTINCT Bank_SortCode, 
                RefNo,
                Bank_Name 
            FROM Sys_Bank";

            return PopulateItems<CommonCompany>(commonCompany, sql, PopulateBank);
        }

        private bool PopulateBank(CommonCompany commonCompany, System.Data.OleDb.OleDbDataReader dataReader)
        {
            CommonBank commonBank = commonCompany.Banks.Item(dataReader.Read<int>("RefNo"), true, true);
            commonBank.SortCode = dataReader.Read<string>("Bank_SortCode");
            commonBank.Name = dataReader.Read<string>("Bank_Name");

            return true;
        }
        #endregion

        #region GetEmployees
        /// <summary>
        /// Reads every employee whose pay period matches this payroll's frequency, ordered by clock
        /// number, and passes each row to PopulateEmployee. Alongside the employee columns it
        /// computes Class 1A year totals, a period salary summed from BASM lines with a fixed units
        /// character, and a salary year-to-date. It then adds columns that depend on the database
        /// year.
        /// </summary>
        public bool GetEmployees(CommonPayroll commonPayroll)
        {
            string sql = @"SELECT 
                PAY_EMPLOYEE.RefNo,
                Employee_ID,
                Clock_no,
                Surname,
                Forename,
                DEPT,
                Title,
                Sex,
                Marital_Status,
                DOB,
                PassPortNo,
                Address1,
                Address2,
                Address3,
                Address4,
                PostCode,
                Country,
                Telephone,
                Email,
                Start_Date,
                Leave_Date,
                Leave_Code,
                HoursWorked,
                PAYMENTPERIOD,
                TAXCODE_PREFIX,
                TAXCODE_NO,
                TAXCODE_SUFFIX,
                TaxBASIS,
                NI_NUMBER,
                NI_CAT,
                Apprentice,
                ApprenticeEndDate,
                Director,
                DIR_START,
                DirDateCeased,
                PaymentMethod,
                BANK_Sortcode,
                BANK_ACName,
                BANK_Account,
                Bank_RollNo,
                YTD_TAXABLEGROSS,
                YTD_TAXPAID,
                YTD_GROSSNIABLE,
                YTD_GROSSNIPAID,
                YTD_GROSSCMPNIPAID,
                YTD_STUDLOANDED,
                YTD_POSTGRADLOANS,
                PREV_TAXGROSSPAY,
                PREV_TAXPAID,
                YTD_SSP,
                YTD_SPP,
                YTD_SAP,
                YTD_SMP,
                YTD_APP AS YTD_ShPP,
                YTD_SPBP,
                YTD_NETPAY,
                HOLIDAYALLOWANCE,
                NY_HOLIDAYSLEFT,
                SSP_QUALDAYMONDAY,
                SSP_QUALDAYTUESDAY,
                SSP_QUALDAYWEDNESDAY,
                SSP_QUALDAYTHURSDAY,
                SSP_QUALDAYFRIDAY,
                SSP_QUALDAYSATURDAY,
                SSP_QUALDAYSUNDAY,
                NOTES, 
                AESTATUS, 
                AEOPTOUTREFNO, 
                AEASSESMENTDATE,
                AEASSESMENTINDATE, 
                DEFERDATE, 
                AEASSESMENTOUTDATE, 
                PensionLink,
                Pension_EFFECTIVE,
                AEINOUT,
                STUDLOANDED,
                SLType,
                SLType1,
                YTD_TerminationPay,
                YTD_TestimonialPay,
                PFORENAME,
                PSURNAME,
                PNINO,
                IRRPAY,
                P46STATEMENT,
                YTD_Pension,
                YTD_EmployerPen, 
                PAY_EMPLOYEE.Seconded,
                SECONDED.InOutUK,
                SECONDED.EEACommCit,
                YTDBenefitsTaxedViaPayroll,
                SECONDED.EM6,(SELECT Sum(Tot_Class1ANICs) FROM PAY_EMPPAY WHERE EmpID = PAY_Employee.EMPLOYEE_ID) AS YTD_Class1A,
                   (Select Sum(Pay_Details.Amount) FROM Pay_Details WHERE Pay_Details.EmpID =  PAY_Employee.EMPLOYEE_ID AND Pay_Details.ADDPAY_TYPE = 'BASM' AND Pay_Details.Units ='" + (char)163 + @"') As PeriodSalary,";
            //in the year selected to migrate dont get the selected year period data
            if (!string.IsNullOrWhiteSpace(_payRunIDsforPreviousYearPaidPeriods))
            {
                // The salary year-to-date sums BASM history lines, leaving out pay runs from other
                // tax years. With no such runs recorded, it is the literal zero, which
                // PopulateEmployeeYearToDates then ignores.
                sql += "(Select Sum(Pay_history.Amount) FROM Pay_history WHERE Pay_history.EmpID = PAY_Employee.EMPLOYEE_ID AND Pay_history.ADDPAY_TYPE = 'BASM' AND Pay_history.Units = '" + (char)163 + "' AND Pay_history.PAYRUN NOT IN ( " + _payRunIDsforPreviousYearPaidPeriods + ") ) As PeriodSalary_YTD";
            }
            else
            {
                sql += "0.00 As PeriodSalary_YTD ";
            }
            // Adds the year-dependent columns. PopulateAdditonalProperties reads them under the
            // same version tests, so the two must change together.
            sql += AdditionalFields(commonPayroll.Company.DatabaseYearVersion);
            sql += @" FROM PAY_Employee LEFT JOIN SECONDED ON PAY_EMPLOYEE.EMployee_ID = Seconded.EmpID
             WHERE UCASE(PAYMENTPERIOD) = '" + commonPayroll.Frequency.ToLanviriaFrequency() + @"'";

            // Only the first payroll read also takes yearly-paid employees. With a weekly then a
            // monthly payroll, the yearly staff land in the weekly one.
            if (!_annualEmployeesDealtWith)
            {
                sql += " OR UCASE(PAYMENTPERIOD) = 'YEAR'";
                _annualEmployeesDealtWith = true;
            }
            sql += " Order By Clock_no";

            PopulateItems<CommonPayroll>(commonPayroll, sql, PopulateEmployee);
            return true;
        }
        /// <summary>
        /// Builds the extra column list, each name with a leading comma. A 2024 database gives
        /// ,Freeport_Worker,Veterans_Date,InvestmentZone_Worker, and a 2022 or 2023 one only the
        /// first two.
        /// </summary>
        private string AdditionalFields(int currentCompanyTaxYear)
        {
            StringBuilder additionalFields = new StringBuilder();

            if (currentCompanyTaxYear >= (int)ELanviriaTaxYear.Year2022)
            {
                additionalFields.Append(AdditionalFieldsFor2022Onwards());
            }
            if (currentCompanyTaxYear >= (int)ELanviriaTaxYear.Year2024)
            {
                additionalFields.Append(AdditionalFieldsFor2024Onwards());
            }

            return additionalFields.ToString();
        }

        private string AdditionalFieldsFor2022Onwards()
        {
            return $",Freeport_Worker,Veterans_Date";
        }

        private string AdditionalFieldsFor2024Onwards()
        {
            return $",InvestmentZone_Worker";
        }

        /// <summary>
        /// Fills one employee, keyed by RefNo, from a GetEmployees row. The helpers at the end
        /// depend on order. The auto-enrolment details set the fund number that the pension
        /// defaults and year-to-date split look up. Clearing the pay line cache first keeps one
        /// employee's lines from reaching the next.
        /// </summary>
        private bool PopulateEmployee(CommonPayroll commonPayroll, System.Data.OleDb.OleDbDataReader dataReader)
        {
            _lanviriaEmployeeStandardAdjustments = null;
            CommonEmployee commonEmployee = commonPayroll.Employees.Item(dataReader.Read<int>("RefNo"), true, true);
            commonEmployee.EmployeeNo = dataReader.Read<string>("EMPLOYEE_ID");
            commonEmployee.Code = dataReader.Read<string>("Clock_no");
            commonEmployee.Department = commonPayroll.Company.Departments.FirstOrDefault(dept => dept.Code == dataReader.Read<string>("DEPT"));
            // Splits the forename at the first space only: Mary Ann Jo gives forename Mary and
            // middle names Ann Jo. A single name leaves the middle names empty.
            string[] names = dataReader.Read<string>("Forename").Split(new char[] { ' ' }, 2);
            commonEmployee.Forename = names.Count() > 0 ? names[0] : "";
            commonEmployee.Middlenames = names.Count() > 1 ? names[1] : "";
            commonEmployee.Surname = dataReader.Read<string>("Surname");
            commonEmployee.Title = dataReader.Read<string>("Title");
            commonEmployee.Address.Line1 = dataReader.Read<string>("Address1");
            commonEmployee.Address.Line2 = dataReader.Read<string>("Address2");
            commonEmployee.Address.Line3 = dataReader.Read<string>("Address3");
            commonEmployee.Address.Line4 = dataReader.Read<string>("Address4");
            commonEmployee.Address.Postcode = dataReader.Read<string>("PostCode");
            commonEmployee.Address.Country = dataReader.Read<string>("Country");
            commonEmployee.BirthDate = dataReader.Read<DateTime>("DOB");
            // The source flag is inverted, so true means not male.
            commonEmployee.IsMale = !dataReader.Read<bool>("Sex");
            commonEmployee.PassportNo = dataReader.Read<string>("PassportNo")?.Trim();
            commonEmployee.Telephone = dataReader.Read<string>("Telephone");
            commonEmployee.Email = dataReader.Read<string>("Email");
            commonEmployee.MaritalStatus = dataReader.Read<string>("Marital_Status").ToMaritalStatus();
            commonEmployee.NINo = dataReader.Read<string>("NI_NUMBER");
            commonEmployee.NILetter = dataReader.Read<string>("NI_CAT");
            commonEmployee.EmploymentDates.From = dataReader.Read<DateTime>("Start_Date");
            commonEmployee.EmploymentDates.To = dataReader.Read<DateTime>("Leave_Date");
            // A leave code of DEAD, in any case, marks the employee as deceased. IRRPAY is treated
            // as irregular only when it equals 2.
            commonEmployee.Deceased = string.Equals(dataReader.Read<string>("Leave_Code"), "DEAD", StringComparison.CurrentCultureIgnoreCase);
            commonEmployee.IrregularPayment = dataReader.Read<int>("IRRPAY") == 2;
            commonEmployee.RTIPaymentnonIndividual = false;
            commonEmployee.TaxCode = Utils.FormatTaxCode(dataReader.Read<string>("TAXCODE_PREFIX"), dataReader.Read<string>("TAXCODE_NO"), dataReader.Read<string>("TAXCODE_SUFFIX"));
            commonEmployee.IsWeek1Month1 = dataReader.Read<bool>("TaxBASIS");
            commonEmployee.Apprentice = dataReader.Read<bool>("Apprentice");
            commonEmployee.ApprenticeshipDates.To = dataReader.Read<DateTime>("ApprenticeEndDate");

            // Director dates are set only for directors. The start date is also turned into a
            // directorship week by SetDirectorSince.
            if (dataReader.Read<bool>("Director"))
            {
                commonEmployee.IsDirector = true;
                commonEmployee.IsAlternativeDirector = _directorType;
                commonEmployee.DirectorStartDate = dataReader.Read<DateTime>("DIR_START");
                commonEmployee.DirectorEndDate = dataReader.Read<DateTime>("DirDateCeased");
                SetDirectorSince(commonEmployee, dataReader.Read<DateTime>("DIR_START"));
            }

            // A zero allowance makes both allowance and days left the company default. With a
            // default of 28, both become 28 and the stored days left are ignored.
            commonEmployee.EmployeeHolidaySettings = new CommonEmployeeHolidaySettings()
            {
                HolidayAllowance = dataReader.Read<decimal>("HOLIDAYALLOWANCE") == decimal.Zero ? commonEmployee.Payroll.Company.DefaultHolidayAllowance : dataReader.Read<decimal>("HOLIDAYALLOWANCE"),
                HolidayLeft = dataReader.Read<decimal>("HOLIDAYALLOWANCE") == decimal.Zero ? commonEmployee.Payroll.Company.DefaultHolidayAllowance : dataReader.Read<decimal>("NY_HOLIDAYSLEFT"),
                HolidayPeriod = commonEmployee.Payroll.Company.DefaultHolidayPeriod
            };

            commonEmployee.PeriodSalary = dataReader.Read<decimal>("PeriodSalary");
            commonEmployee.PreviousEmploymentGrossTaxable = dataReader.Read<decimal>("PREV_TAXGROSSPAY");
            commonEmployee.PreviousEmploymentTaxPaid = dataReader.Read<decimal>("PREV_TAXPAID");


            commonEmployee.PaymentMethod = dataReader.Read<string>("PaymentMethod").ToPaymentMethod();
            commonEmployee.PayAnnually = dataReader.Read<string>("PAYMENTPERIOD").EqualsString("Year", StringComparison.OrdinalIgnoreCase);
            commonEmployee.BankAccount = new CommonBankAccount()
            {
                Bank = commonPayroll.Company.Banks.FirstOrDefault(bank => bank.SortCode == dataReader.Read<string>("BANK_Sortcode")),
                AccountName = dataReader.Read<string>("BANK_ACName"), AccountNo = dataReader.Read<string>("Bank_Account"),
                BuildingSocietyRollNumber = dataReader.Read<string>("Bank_RollNo")
            };

            // The same HoursWorked code feeds both the weekly contracted hours and the normal
            // hours band through separate converters.
            commonEmployee.WeeklyContractedHours = dataReader.Read<int>("HoursWorked").ToHoursWorked();
            commonEmployee.HoursNormallyWorked = dataReader.Read<int>("HoursWorked").ToHoursNormallyWorked();
            commonEmployee.Partner.Forename = dataReader.Read<string>("PFORENAME");
            commonEmployee.Partner.Surname = dataReader.Read<string>("PSURNAME");
            commonEmployee.Partner.NINo = dataReader.Read<string>("PNINO");

            // A starter declaration is kept only for employees starting after 5 April of the
            // payroll year. A start on 6 April uses P46STATEMENT, and anyone earlier gets an empty
            // declaration.
            if (commonEmployee.EmploymentDates.From > new DateTime(commonEmployee.Payroll.Year, 4, 5))
            {
                commonEmployee.StarterDeclaration = ToCommonStarterDeclaration(dataReader.Read<int>("P46STATEMENT"));
            }
            else
            {
                commonEmployee.StarterDeclaration = string.Empty;
            }

            commonEmployee.Seconded = dataReader.Read<bool>("SECONDED");
            commonEmployee.EEACitizen = dataReader.Read<bool>("EEACommCit");
            commonEmployee.EPM6Scheme = dataReader.Read<bool>("EM6");
            commonEmployee.OverseasSecondmentStatus = dataReader.Read<int>("InOUtUk").ToOverseasSecondmentStatus();
            // Monthly is the starting basis. ConvertToCommonEmployeeRates later switches it to
            // Hourly when it finds a usable BASW line.
            commonEmployee.PayBasis = PayBasis.Monthly;
            commonEmployee.DefaultHoursWorkedInPeriodAdjusted = false;

            PopulateAdditonalProperties(commonPayroll, dataReader, commonEmployee);

            PopulateSSPWorkingPattern(commonEmployee.WorkingPattern, dataReader);
            PopulateEmployeeAEDetails(commonEmployee, dataReader);
            PopulateEmployeeStudentLoans(commonEmployee, dataReader);
            PopulateEmployeePensionContributions(commonEmployee);
            PopulateEmployeeYearToDates(commonEmployee, dataReader);
            return true;
        }

        /// <summary>
        /// Reads the year-dependent columns only for the database years that AdditionalFields
        /// selected them for.
        /// </summary>
        private static void PopulateAdditonalProperties(CommonPayroll commonPayroll, System.Data.OleDb.OleDbDataReader dataReader, CommonEmployee commonEmployee)
        {
            if (commonPayroll.Company.DatabaseYearVersion >= (int)ELanviriaTaxYear.Year2022)
            {
                PopulatePropertiesfor2022Onwards(dataReader, commonEmployee);
            }

            if (commonPayroll.Company.DatabaseYearVersion >= (int)ELanviriaTaxYear.Year2024)
            {
                PopulatePropertiesfor2024Onwards(dataReader, commonEmployee);
            }
        }

        /// <summary>
        /// A first civilian employment date later than the minimum marks the employee as a veteran,
        /// so an unset date leaves IsVeteran false.
        /// </summary>
        private static void PopulatePropertiesfor2022Onwards(System.Data.OleDb.OleDbDataReader dataReader, CommonEmployee commonEmployee)
        {
            commonEmployee.FirstCivilianEmploymentDate = dataReader.Read<DateTime>("Veterans_Date");
            commonEmployee.IsWorkingInFreeport = dataReader.Read<bool>("Freeport_Worker");

            //Lanviria doesnt have an is a veteran field but IF the first civilian employment date is not null IS a veteran
            commonEmployee.IsVeteran = commonEmployee.FirstCivilianEmploymentDate > DateTime.MinValue;

        }
        private static void PopulatePropertiesfor2024Onwards(System.Data.OleDb.OleDbDataReader dataReader, CommonEmployee commonEmployee)
        {
            commonEmployee.IsWorkingInInvestmentZone = dataReader.Read<bool>("InvestmentZone_Worker");
        }
        /// <summary>
        /// Copies the fund's default flat values, percentages and percentage flags to the employee.
        /// It does nothing when the fund number matches no company fund, so GetPensionFunds must
        /// have run. The employee's own pension lines can override these later in
        /// DealWithPensionContributions.
        /// </summary>
        private void PopulateEmployeePensionContributions(CommonEmployee commonEmployee)
        {
            CommonPensionFund commonPensionFund = commonEmployee.Payroll.Company.PensionFunds.FirstOrDefault(pf => pf.Id == commonEmployee.PensionDetails.PensionFundNo);
            if (commonPensionFund != null)
            {
                commonEmployee.PensionContributions.EmployeeContributionFlatValue = commonPensionFund.DefaultEmployeesValue;
                commonEmployee.PensionContributions.EmployeeContributionPercentageValue = commonPensionFund.DefaultEmployeesPercentage;
                commonEmployee.PensionContributions.EmployeeContributionIsPercentage = commonPensionFund.EmployeesIsPercentage;
                commonEmployee.PensionContributions.EmployerContributionFlatValue = commonPensionFund.DefaultEmployersValue;
                commonEmployee.PensionContributions.EmployerContributionPercentageValue = commonPensionFund.DefaultEmployersPercentage;
                commonEmployee.PensionContributions.EmployerContributionIsPercentage = commonPensionFund.EmployersIsPercentage;
            }
        }
        /// <summary>
        /// Stores the directorship start as the year times 1000 plus whole weeks after 5 April. For
        /// year 2024, a start on 1 June is 57 days on, which is 8 weeks, giving 2024008. A start on
        /// or before 5 April leaves it 0.
        /// </summary>
        public static void SetDirectorSince(CommonEmployee commonEmployee, DateTime directorSince)
        {
            commonEmployee.DirectorshipPeriod = 0;
            if (directorSince > new DateTime(commonEmployee.Payroll.Year, 4, 5))
            {
                TimeSpan ts = directorSince - new DateTime(commonEmployee.Payroll.Year, 4, 5);
                int directorDays = ts.Days;
                commonEmployee.DirectorshipPeriod = (commonEmployee.Payroll.Year * 1000) + (directorDays / 7);
            }

        }

        /// <summary>
        /// Maps the stored starter statement 0, 1 or 2 to A, B or C. Any other value gives an empty
        /// declaration.
        /// </summary>
        public static string ToCommonStarterDeclaration(int input)
        {
            switch (input)
            {
                case 0:
                    {
                        return "A";
                    }
                case 1:
                    {
                        return "B";
                    }
                case 2:
                    {
                        return "C";
                    }
                default:
                    {
                        return string.Empty;
                    }
            }
        }
        /// <summary>
        /// Copies the seven qualifying-day flags onto the working pattern, one day per column.
        /// </summary>
        private static void PopulateSSPWorkingPattern(CommonEmployeeWorkingPattern workingPattern, System.Data.OleDb.OleDbDataReader dataReader)
        {
            workingPattern.Monday = dataReader.Read<bool>("SSP_QUALDAYMONDAY");
            workingPattern.Tuesday = dataReader.Read<bool>("SSP_QUALDAYTUESDAY");
            workingPattern.Wednesday = dataReader.Read<bool>("SSP_QUALDAYWEDNESDAY");
            workingPattern.Thursday = dataReader.Read<bool>("SSP_QUALDAYTHURSDAY");
            workingPattern.Friday = dataReader.Read<bool>("SSP_QUALDAYFRIDAY");
            workingPattern.Saturday = dataReader.Read<bool>("SSP_QUALDAYSATURDAY");
            workingPattern.Sunday = dataReader.Read<bool>("SSP_QUALDAYSUNDAY");
        }
        #endregion

        #region GetEmployeeNotes
        /// <summary>
        /// Reads the notes of the employee whose RefNo equals the employee's Id. Non-blank text
        /// becomes one note dated at the time of the migration.
        /// </summary>
        public bool GetEmployeeNotes(CommonEmployee commonEmployee)
        {
            string sql = string.Format(@"SELECT Notes
                  FROM PAY_Employee WHERE RefNo = {0}", commonEmployee.Id);
            return PopulateItems<CommonEmployee>(commonEmployee, sql, PopulateEmployeeNotes);
        }
        private bool PopulateEmployeeNotes(CommonEmployee commonEmployee, System.Data.OleDb.OleDbDataReader dataReader)
        {
            if (!string.IsNullOrWhiteSpace(dataReader.Read<string>("Notes")))
            {
                commonEmployee.EmployeeNotes.Add(new CommonEmployeeNote
                {
                    NoteDate = DateTime.Now,
                    NoteText = dataReader.Read<string>("Notes")
                });
            }
            return true;
        }
        #endregion

        #region GetEmployeeBenefits
        public bool GetEmployeeBenefits(CommonEmployee commonEmployee)
        {
            return true;
        }
        #endregion


        #region GetEmployeeNonStatutoryLeaves
        public bool GetEmployeeNonStatutoryLeaves(CommonEmployee commonEmployee)
        {
            return true;
        }
        #endregion

        #region GetPayrolls
        /// <summary>
        /// Reads the enabled pay periods, except the yearly one, in RefNo order, each becoming one
        /// payroll. For an annual-only company it reads just the monthly period, whose payroll then
        /// collects the yearly employees through the YEAR clause in GetEmployees.
        /// </summary>
        public bool GetPayrolls(CommonCompany commonCompany)
        {
            string sql = @"SELECT 
                            [CODE], [DESC]
                        FROM Sys_Lookup
                        WHERE [TYPE] = 'PP' AND [CODE] <> 'YEAR' AND FLAG
                        ORDER BY [RefNo]";
            if (commonCompany.AnnualScheme)
            {
                sql = @"SELECT 
                            [CODE], [DESC]
                        FROM Sys_Lookup
                        WHERE [TYPE] = 'PP' AND [CODE] = 'MONT'
                        ORDER BY [RefNo]";
            }

            return PopulateItems<CommonCompany>(commonCompany, sql, PopulatePayroll);
        }
        /// <summary>
        /// Numbers payrolls from the shared counter and gives each the company's database year and
        /// a same-date payment type.
        /// </summary>
        private bool PopulatePayroll(CommonCompany commonCompany, System.Data.OleDb.OleDbDataReader dataReader)
        {
            payrollId++;
            CommonPayroll commonPayroll = commonCompany.Payrolls.Item(payrollId, true, true);
            commonPayroll.Name = dataReader.Read<string>("DESC");
            commonPayroll.Frequency = dataReader.Read<string>("CODE").ToPayFrequency();
            commonPayroll.Year = commonCompany.DatabaseYearVersion;
            commonPayroll.PaymentDateType = PaymentDateType.SameDate;
            return true;
        }
        #endregion

        #region GetPayrollPeriods
        /// <summary>
        /// Builds the payroll's periods in four steps. It generates the year's periods from the
        /// first pay date and marks the periods recorded in Sys_Payroll as paid with their real
        /// dates. It then dates the remaining periods, and lastly collects the pay run ids of every
        /// other tax year. GetEmployees and the employee pay queries need that list, so this must
        /// run before them.
        /// </summary>
        public bool GetPayrollPeriods(CommonPayroll commonPayroll)
        {

          
            string sql = @"SELECT 
                                TaxYear,
                                Period_Number,
                                Period_Type,
                                PayDate,
                                PAYRUN      
                            FROM Sys_Payroll 
                            WHERE TaxYear = " + commonPayroll.Year + @" AND Period_Type = '" + commonPayroll.Frequency.ToLanviriaFrequency() + "'";

            // Cleared before the rebuild at the end, so only this payroll's read feeds the list.
            _payRunIDsforPreviousYearPaidPeriods = "";

            //generate a list of periods for the tax year
            commonPayroll.GeneratePeriods(FirstPayDate(commonPayroll), CommonPayroll.PayDateRecurrance.Weekly, DayOfWeek.Monday, DayOfWeek.Friday);

            PopulateItems<CommonPayroll>(commonPayroll, sql, PopulatePayrollPeriod);

            //get all of the period numbers for paid pay periods regardless of what year they are for
            FillRestOfPayDates(commonPayroll);

            // Pay runs from other years build up as 101,102, and the final comma is trimmed to
            // 101,102. The length test keeps an empty list as it is, and a single 5, becomes 5.
            sql = @"SELECT  PAYRUN      
                            FROM Sys_Payroll 
                            WHERE TaxYear <> " + commonPayroll.Year;
            PopulateItems<CommonPayroll>(commonPayroll, sql, BuildPreviousYearIDs);
            if (_payRunIDsforPreviousYearPaidPeriods.Length > 1)
                _payRunIDsforPreviousYearPaidPeriods = _payRunIDsforPreviousYearPaidPeriods.Remove(_payRunIDsforPreviousYearPaidPeriods.Length - 1);
            return true;
        }

        /// <summary>
        /// Takes the earliest recorded pay date for the year and frequency. If there is none, it
        /// uses one period after 5 April. Frequency 2 adds two weeks, 4 adds four, M adds a month
        /// and anything else one week. For 2024 monthly the default is 5 May, and fortnightly it is
        /// 19 April. A read date that is not after DateTime(0) keeps the default.
        /// </summary>
        private DateTime FirstPayDate(CommonPayroll commonPayroll)
        {
            string sql = @"SELECT 
                        MIN(PayDate) as FirstPayDate
                    FROM Sys_Payroll 
                    WHERE TaxYear = " + commonPayroll.Year + @" AND Period_Type = '" + commonPayroll.Frequency.ToLanviriaFrequency() + "'";
            System.Data.OleDb.OleDbDataReader dataReader = null;

            int weekOrMonth = 1;
            bool isWeekOrFortnight = true;
            switch (commonPayroll.Frequency)
            {
                case "2":
                    {
                        weekOrMonth = 2;
                        break;
                    }
                case "4":
                    {
                        weekOrMonth = 4;
                        break;
                    }
                case "M":
                    {
                        weekOrMonth = 1;
                        isWeekOrFortnight = false;
                        break;
                    }
                default:
                    break;
            }

            DateTime payDate = new DateTime(commonPayroll.Year, 4, 5);
            payDate = isWeekOrFortnight ? payDate.AddWeeks(weekOrMonth) : payDate.AddMonths(weekOrMonth);

            if (_connection.OpenReader(ref dataReader, sql, false))
            {
                while (dataReader.Read())
                {
                    DateTime readDate = dataReader.Read<DateTime>("FirstPayDate");
                    if (readDate > new DateTime(0))
                    {
                        payDate = readDate;
                    }
                }

                dataReader.Close();
            }
            return payDate;
        }

        /// <summary>
        /// Matches the row's period number to a generated period through its unique id. The matched
        /// period gets the recorded pay date and is marked calculated and finalised. Rows with no
        /// generated match are skipped.
        /// </summary>
        private bool PopulatePayrollPeriod(CommonPayroll commonPayroll, System.Data.OleDb.OleDbDataReader dataReader)
        {
            string uID = GetUniqueIDForPayPeriod(commonPayroll, dataReader.Read<int>("Period_Number"));
            CommonPayrollPeriod commonPayrollPeriod = commonPayroll.PayrollPeriods.FirstOrDefault(payrollPeriod => payrollPeriod.UniqueId == uID);
            if (commonPayrollPeriod != null)
            {
                commonPayrollPeriod.PayDate = dataReader.Read<DateTime>("PayDate");
                commonPayrollPeriod.Calculated = true;
                commonPayrollPeriod.Finalised = true;
            }
            return true;
        }

        /// <summary>
        /// Adds one pay run id and a comma per row. GetPayrollPeriods trims the last comma.
        /// </summary>
        private bool BuildPreviousYearIDs(CommonPayroll commonPayroll, System.Data.OleDb.OleDbDataReader dataReader)
        {
            _payRunIDsforPreviousYearPaidPeriods += dataReader.Read<int>("PAYRUN") + ",";
            return true;
        }


        /// <summary>
        /// Finds the latest finalised period by pay date. Unpaid periods dated before it are marked
        /// paid too. The unpaid periods after it get dates chained from it, each taking the next
        /// date after the one before it in list order. With no finalised period, nothing changes.
        /// </summary>
        private void FillRestOfPayDates(CommonPayroll commonPayroll)
        {
            CommonPayrollPeriod lastPaidPayrollPeriod = commonPayroll.PayrollPeriods.OrderByDescending(payrollPeriod => payrollPeriod.PayDate).FirstOrDefault(payrollPeriod => payrollPeriod.Finalised);
            if (lastPaidPayrollPeriod != null)
            {
                List<CommonPayrollPeriod> unfinalisedPayrollPeriods = commonPayroll.PayrollPeriods.Where(payrollPeriod => !payrollPeriod.Finalised).ToList();
                DateTime nextPayDate = lastPaidPayrollPeriod.NextPayDate();


                if (unfinalisedPayrollPeriods != null && unfinalisedPayrollPeriods.Count > 0)
                {
                    foreach (var unpaidPeriod in unfinalisedPayrollPeriods)
                    {
                        if (unpaidPeriod.PayDate < lastPaidPayrollPeriod.PayDate)
                        {
                            unpaidPeriod.Calculated = true;
                            unpaidPeriod.Finalised = true;
                        }
                        else
                        {
                            unpaidPeriod.PayDate = nextPayDate;
                            nextPayDate = unpaidPeriod.NextPayDate();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds the id that PopulatePayrollPeriod matches against the generated periods. It joins
        /// the year plus one, the frequency code and the period scaled to weeks, as two digits.
        /// Year 2024, fortnightly code 2, period 3 gives 2025 + 2 + 06 = 202526. Monthly period 4
        /// gives 2025M04.
        /// </summary>
        private string GetUniqueIDForPayPeriod(CommonPayroll commonPayroll, int period)
        {
            int weekOrMonth = 1;
            switch (commonPayroll.Frequency)
            {
                case "2":
                    {
                        weekOrMonth = 2;
                        break;
                    }
                case "4":
                    {
                        weekOrMonth = 4;
                        break;
                    }
                default:
                    break;
            }

            return (commonPayroll.Year + 1).ToString() + commonPayroll.Frequency + (period * weekOrMonth).ToString("00");
        }
        #endregion

        #region GetCompany


        /// <summary>
        /// Closes any connection left from an earlier company and opens the company's file, which
        /// every later query uses. It then reads the one company row, with subqueries for the
        /// default auto-enrolment fund, the count of enabled pay periods and the count of enabled
        /// yearly periods.
        /// </summary>
        public bool GetCompany(CommonCompany commonCompany)
        {
            DataExtensions.CloseConnection(_connection);
            _connection = null;

            OpenConnection(ref _connection, commonCompany.FileLocation);
            return PopulateItem<CommonCompany>(commonCompany, @"SELECT TOP 1
                    Company_Name,
                    ADDRESS1,
                    ADDRESS2, 
                    ADDRESS3, 
                    ADDRESS4, 
                    POSTCODE, 
                    TAX_IN_DISTRICT, 
                    AOREF, 
                    TAX_REFERENCE,  
                    TAX_DISTRICT_CODE,  
                    DIRECTORTYPE,  
                    NIRELIEF, 
                    EMPAllowance,  
                    StateAidOption, 
                    DateSchemeCeased,
                    userid, 
                    password_Enc,  
                    CheckDPS, 
                    TelNo, 
                    Email, 
                    OpenPayslips, 
                    OpenPassword_ENC, 
                    ForeName, 
                    Surname, 
                    UTR, 
                    UTRType,
                    AEStagingDate,
                    AEReAssesDate,
                    (Select RefNo FROM PAY_Pensions WHERE [Default]) as AEFundID,
                    (SELECT count(*) FROM Sys_Lookup WHERE [TYPE] = 'PP' AND FLAG) AS PayFrequencyCount,
                    (SELECT count(*) FROM Sys_Lookup WHERE [TYPE] = 'PP' AND [CODE] = 'YEAR' AND FLAG) AS AnnualFrequencyCount
                FROM
                    Sys_Company", PopulateCompany);
        }


        /// <summary>
        /// Builds a connection from the trimmed path only when the reference is null. An existing
        /// closed connection is reopened, and one already open is left alone. Exceptions are
        /// rethrown to the caller, and otherwise it returns whether the connection ended up open.
        /// </summary>
        bool OpenConnection(ref System.Data.OleDb.OleDbConnection connection, string databasePath)
        {
            try
            {
                if (!connection.ConnectionIsOpen())
                {

                    if (connection == null)
                    {
                        var trimmedPath = databasePath.Trim();

                        connection = new System.Data.OleDb.OleDbConnection(trimmedPath.AsConnectionString());
                    }
                    connection.Open();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return connection.ConnectionIsOpen();
        }

        /// <summary>
        /// Fills the company from the company row. It also sets the director type that employees
        /// copy later. As its last step it runs the opening balance queries on the same connection.
        /// The maximum employment allowance depends on the database year, and is zero when the
        /// allowance is off.
        /// </summary>
        private bool PopulateCompany(CommonCompany commonCompany, System.Data.OleDb.OleDbDataReader dataReader)
        {
            _directorType = dataReader.Read<bool>("DIRECTORTYPE");

            commonCompany.Name = dataReader.Read<string>("Company_Name");
            commonCompany.Address.Line1 = dataReader.Read<string>("ADDRESS1");
            commonCompany.Address.Line2 = dataReader.Read<string>("ADDRESS2");
            commonCompany.Address.Line3 = dataReader.Read<string>("ADDRESS3");
            commonCompany.Address.Line4 = dataReader.Read<string>("ADDRESS4");
            commonCompany.Address.Postcode = dataReader.Read<string>("POSTCODE");
            commonCompany.TaxDistrictName = dataReader.Read<string>("TAX_IN_DISTRICT"); ;
            commonCompany.TaxAccountNo = dataReader.Read<string>("AOREF");
            commonCompany.TaxEmployerRef = dataReader.Read<string>("TAX_REFERENCE"); ;
            commonCompany.TaxDistrictNo = dataReader.Read<string>("TAX_DISTRICT_CODE"); ;
            commonCompany.SmallEmployerRelief = dataReader.Read<bool>("NIRELIEF");
            commonCompany.EmploymentAllowance = dataReader.Read<bool>("EMPAllowance");
            commonCompany.MaxEmploymentAllowance = commonCompany.EmploymentAllowance ? CommonUtils.GetEmploymentAllowance(commonCompany.DatabaseYearVersion) : decimal.Zero;
            int savedStateAid = dataReader.Read<int>("StateAidOption");
            PopulateStateAidFromMask(commonCompany.StateAid, savedStateAid);
            commonCompany.IROSInBound = dataReader.Read<bool>("CheckDPS");
            commonCompany.CeasedTradingDate = dataReader.Read<DateTime>("DateSchemeCeased").ConvertToNullable();
            commonCompany.IROSLogon.Username = dataReader.Read<string>("userid");

            //decrypt the passwords - this is so that people dint need to know the passwords can read the file directly in access
            var encryptedPassword = dataReader.Read<string>("password_Enc");
            commonCompany.IROSLogon.Password = Utils.Decrypt(encryptedPassword);

            commonCompany.ClientContact.Forename = dataReader.Read<string>("ForeName");
            commonCompany.ClientContact.Surname = dataReader.Read<string>("Surname");
            commonCompany.ClientContact.Telephone = dataReader.Read<string>("TelNo");
            commonCompany.ClientContact.Email = dataReader.Read<string>("Email");
            commonCompany.IROSContact.Forename = dataReader.Read<string>("ForeName");
            commonCompany.IROSContact.Surname = dataReader.Read<string>("Surname");
            commonCompany.IROSContact.Telephone = dataReader.Read<string>("TelNo");
            commonCompany.IROSContact.Email = dataReader.Read<string>("Email");
            // A UTR of zero sets neither reference. A non-zero one goes to exactly one of the two
            // fields, chosen by UTRType.
            long utr = dataReader.Read<long>("UTR");
            if (utr != 0)
            {
                //UTR type 0 is self assessment
                if (dataReader.Read<int>("UTRType") == 0)
                {
                    commonCompany.SAUTR = utr.ToString();
                }
                else
                {
                    commonCompany.CoTaxRef = utr.ToString();
                }
            }

            commonCompany.AutoEnrolmentSettings.StagingDate = dataReader.Read<DateTime>("AEStagingDate");
            commonCompany.AutoEnrolmentSettings.ReEnrolmentDate = dataReader.Read<DateTime>("AEReAssesDate");
            // A missing re-enrolment date is set to three years after the staging date, but only
            // when there is a staging date.
            if (commonCompany.AutoEnrolmentSettings.ReEnrolmentDate == DateTime.MinValue && commonCompany.AutoEnrolmentSettings.StagingDate != DateTime.MinValue)
            {
                commonCompany.AutoEnrolmentSettings.ReEnrolmentDate = commonCompany.AutoEnrolmentSettings.StagingDate.AddYears(3);
            }

            // The auto-enrolment fund Id is kept only when there is a staging date and a default
            // fund was found. Otherwise it is -1, which PopulateEmployeeAEDetails also falls back
            // to.
            if (commonCompany.AutoEnrolmentSettings.StagingDate != DateTime.MinValue && dataReader.Read<int>("AEFundID") > 0)
            {
                commonCompany.AutoEnrolmentSettings.PensionFund.Id = dataReader.Read<int>("AEFundID");
            }
            else
            {
                commonCompany.AutoEnrolmentSettings.PensionFund.Id = -1;
            }

            // An annual scheme is one whose only enabled pay period is the yearly one. GetPayrolls
            // then reads just the monthly period.
            commonCompany.AnnualScheme = (dataReader.Read<int>("PayFrequencyCount") == 1 && dataReader.Read<int>("AnnualFrequencyCount") == 1);
            PopulateCompanyOpeningBalances(commonCompany);
            return true;
        }
        /// <summary>
        /// Each state aid option is one bit of the stored mask. A mask of 6 sets Agriculture and
        /// FisheriesAndAquaCulture and leaves the other three false.
        /// </summary>
        void PopulateStateAidFromMask(CommonStateAid commonStateAid, int stateAidMask)
        {
            commonStateAid.NotApplicable = BitSet(stateAidMask, 1);
            commonStateAid.Agriculture = BitSet(stateAidMask, 2);
            commonStateAid.FisheriesAndAquaCulture = BitSet(stateAidMask, 4);
            commonStateAid.RoadTransport = BitSet(stateAidMask, 8);
            commonStateAid.Industial = BitSet(stateAidMask, 16);
        }

        /// <summary>
        /// True only when every bit of the given value is set in the mask. Mask 5 with bit 4 gives
        /// 4 == 4, true. With bit 2 it gives 0, false.
        /// </summary>
        bool BitSet(int mask, int bit)
        {
            return (mask & bit) == bit;
        }
        #endregion

        #region GetPayees
        /// <summary>
        /// No Payee support in LanviRia
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <returns></returns>
        public bool GetPayees(CommonCompany commonCompany)
        {
            return true;
        }
        #endregion

        #region GetPayCodeSets
        /// <summary>
        /// No Paycode sets in lanviria
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <returns></returns>
        public bool GetPayCodeSets(CommonCompany commonCompany)
        {
            return true;
        }
        #endregion

        #region GetPaySpines
        /// <summary>
        /// No pay spines in lanviria
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <returns></returns>
        public bool GetPaySpines(CommonCompany commonCompany)
        {
            return true;
        }
        /// <summary>
        /// No spinal points
        /// </summary>
        /// <param name="commonPaySpine"></param>
        /// <returns></returns>
        public bool GetSpinalPoints(CommonPaySpine commonPaySpine)
        {
            return true;
        }
        /// <summary>
        /// No pay spine grades in lanviria
        /// </summary>
        /// <param name="commonPaySpine"></param>
        /// <returns></returns>
        public bool GetPaySpineGrades(CommonPaySpine commonPaySpine)
        {
            return true;
        }
        #endregion

        #region GetOccupationalPolicies
        /// <summary>
        /// No occupational policies in lanviria
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <returns></returns>
        public bool GetOccupationalPolicies(CommonCompany commonCompany)
        {
            return true;
        }
        /// <summary>
        /// No service bands in lanviria
        /// </summary>
        /// <param name="commonOccupationalPolicy"></param>
        /// <returns></returns>
        public bool GetServiceBands(CommonOccupationalPolicy commonOccupationalPolicy)
        {
            return true;
        }
        /// <summary>
        /// No entitlement rates in lanviria
        /// </summary>
        /// <param name="commonServiceBand"></param>
        /// <returns></returns>
        public bool GetEntitlementBands(CommonServiceBand commonServiceBand)
        {
            return true;
        }
        #endregion

        #region GetCars
        /// <summary>
        /// Reads each car from the car benefit table, keyed by RefNo. GetCarAllocations matches
        /// employees to these cars later by Car_Identity.
        /// </summary>
        public bool GetCars(CommonCompany commonCompany)
        {
            string sql = @"SELECT DISTINCT
                    Car_Identity, 
                    Make, 
                    Model, 
                    DateRegistered, 
                    FuelType, 
                    Co2, 
                    ZeroEmissionMileage, 
                    ListPrice, 
                    AccessoriesFirst, 
                    EMP_ID,
                    RefNo
                FROM
                    EmployeeBenefit_Car";
            return PopulateItems<CommonCompany>(commonCompany, sql, PopulateCar);
        }

        /// <summary>
        /// Every car gets the same description and is marked as having an approved emissions value.
        /// The fuel code is mapped through ToCommonFuelType.
        /// </summary>
        private bool PopulateCar(CommonCompany commonCompany, System.Data.OleDb.OleDbDataReader dataReader)
        {
            CommonCar commonCar = commonCompany.Cars.Item(dataReader.Read<int>("RefNo"), true, true);

            commonCar.Code = dataReader.Read<string>("Car_Identity");
            commonCar.Make = dataReader.Read<string>("Make");
            commonCar.Model = dataReader.Read<string>("Model");
            commonCar.Registered = dataReader.Read<DateTime>("DateRegistered");
            commonCar.FuelType = ToCommonFuelType(dataReader.Read<string>("FuelType"));
            commonCar.CO2Emissions = dataReader.Read<int>("CO2");
            commonCar.ZeroEmissionMileage = dataReader.Read<int>("ZeroEmissionMileage");
            commonCar.Price = dataReader.Read<decimal>("ListPrice");
            commonCar.AccessoriesPrice = dataReader.Read<decimal>("AccessoriesFirst");
            commonCar.Description = "Car Benefit";
            commonCar.HasApprovedEmissionsValue = true;

            return true;
        }

        /// <summary>
        /// D maps to diesel and T to hybrid. Every other code, including null, which a switch sends
        /// to default, gives petrol.
        /// </summary>
        private static CommonCar.EFuelType ToCommonFuelType(string fuelTypedescription)
        {
            CommonCar.EFuelType commonEFuelType = CommonCar.EFuelType.Petrol;
            switch (fuelTypedescription)
            {
                case "D":
                    {
                        commonEFuelType = CommonCar.EFuelType.Diesel;
                        break;
                    }
                case "T":
                    {
                        commonEFuelType = CommonCar.EFuelType.Hybrid;
                        break;
                    }
                default:
                    break;

            }
            return commonEFuelType;
        }

        #endregion

        #region GetDepartments
        /// <summary>
        /// Departments are the DP lookup rows other than NONE, numbered in RefNo order. The
        /// lookup's Amount column becomes the accounting code. PopulateEmployee matches employees
        /// to these by code, so this must run before GetEmployees.
        /// </summary>
        public bool GetDepartments(CommonCompany commonCompany)
        {
            string sql = @"SELECT
                    RefNo,
                    Code,
                    Desc,
                    Amount
                FROM
                    [SYS_Lookup]
                WHERE
                    [Type] = 'DP' AND CODE <> 'NONE'
                ORDER BY
                    RefNo";

            return PopulateItems<CommonCompany>(commonCompany, sql, PopulateDepartment);
        }

        private bool PopulateDepartment(CommonCompany commonCompany, System.Data.OleDb.OleDbDataReader dataReader)
        {
            CommonDepartment commonDepartment = commonCompany.Departments.Item(commonCompany.Departments.Count + 1, true, true);
            commonDepartment.Code = dataReader.Read<string>("Code");
            commonDepartment.Name = dataReader.Read<string>("Desc");
            commonDepartment.AccountingCode = dataReader.Read<string>("Amount");

            return true;
        }
        #endregion

        #endregion

        #region Helpers
        /// <summary>
        /// The tax year from configuration. The opening balance queries use it rather than the
        /// company's database year.
        /// </summary>
        private int _ktTaxYear { get { return _configuration.TaxYear; } }
        /// <summary>
        /// Comma-separated PAYRUN ids from tax years other than the payroll's, built by
        /// GetPayrollPeriods. Non-empty, it keeps those runs out of the salary and pay line
        /// year-to-date sums. Empty, those sums become literal zeros.
        /// </summary>
        private string _payRunIDsforPreviousYearPaidPeriods = "";
        #endregion

        #region Service Helper Methods
        /// <summary>
        /// Logs an information entry on the audit before keeping the configuration. Nothing is
        /// opened until GetCompanies or GetCompany runs.
        /// </summary>
        public SourceService(IConfig config, IAPIAuditUpgrade commonAudit)
        {
            _commonAudit = commonAudit;
            _commonAudit.Add("Connected To LanviRia", APIAuditLevel.Information);
            _configuration = config;
        }

        /// <summary>
        /// Clears the audit, configuration and connection references and reports success.
        /// </summary>
        public bool Dispose()
        {
            _commonAudit = null;
            _configuration = null;
            _connection = null;

            return true;
        }

        /// <summary>
        /// Finds the companies listed in the configured INI file. For each entry it reads the data
        /// path, names the file pastpay plus the last two digits of the tax year plus .mdb (2024
        /// gives pastpay24.mdb), and skips entries whose file is missing. Found companies are
        /// numbered in order and summarised through their own short-lived connection.
        /// </summary>
        public bool GetCompanies(dynamic commonProduct)
        {
            string sourceCompanyConfigFilename = _configuration.CompanyConfigLocation;
            int companyCount = 0;
            int taxYear = _configuration.TaxYear;

            if (File.Exists(sourceCompanyConfigFilename))
            {
                IniFile iniFile = new IniFile(sourceCompanyConfigFilename);
                int noOfCompanies = iniFile.Read("NoCompanies", "Companies").ToInt(0);

                // NoCompanies is read with a fallback of 0, so a missing or non-numeric value
                // means no companies are read.
                for (int companyNumber = 1; companyNumber <= Convert.ToInt32(noOfCompanies); companyNumber++)
                {
                    string companyName = iniFile.Read("Company" + companyNumber.ToString(), "Companies");
                    string sectionName = companyName;
                    string databasePath = iniFile.Read("DataPath", sectionName);
                    string databaseName = "pastpay" + (taxYear - 2000) + ".mdb";

                    if (File.Exists(Path.Combine(databasePath, databaseName)))
                    {
                        companyCount++;


                        CommonCompany commonCompany = commonProduct.Companies.Item(companyCount, true);
                        commonCompany.Name = companyName;
                        commonCompany.FileLocation = Path.Combine(databasePath, databaseName);
                        commonCompany.DatabaseYearVersion = taxYear;
                        System.Data.OleDb.OleDbConnection dbConnection = null;

                        //check file and is company ceased
                        if (OpenConnection(ref dbConnection, commonCompany.FileLocation))
                        {
                            System.Data.OleDb.OleDbDataReader oleDbDataReader = null;
                            if (dbConnection.OpenReader(ref oleDbDataReader, "SELECT TOP 1 DateSchemeCeased, Company_Name FROM Sys_Company", false))
                            {
                                if (oleDbDataReader.HasRows)
                                {
                                    oleDbDataReader.Read();
                                    commonCompany.CeasedTradingDate = oleDbDataReader.Read<DateTime>("DateSchemeCeased").ConvertToNullable();
                                    commonCompany.Name = oleDbDataReader.Read<string>("Company_Name");
                                }

                                oleDbDataReader.CloseReader();
                            }

                            // Pay runs with a status other than 0 or 99 count as unfinished.
                            // Having none marks every calculated period finalised.
                            commonCompany.AllCalculatedPeriodsFinalised = dbConnection.SelectDBValue<int>("SELECT COUNT(*) as UnfinalisedPeriods FROM Sys_Payroll WHERE [Status] Not In (0,99) AND TaxYear = " + commonCompany.DatabaseYearVersion, 0) == 0;
                            commonCompany.EmployeeCount = dbConnection.SelectDBValue<int>("SELECT COUNT(*) as EmployeeCount FROM Pay_Employee", 0);
                            commonCompany.NumberOfPayrolls = GetNumberOfPayrolls(dbConnection);
                            commonCompany.NumberOfIncompletePayrollsTaxYear = GetNumberOfIncompletePayrolls(dbConnection);

                            // When the tax year is not incomplete (None), the migration targets the
                            // following year. This later drives which year-dependent columns are
                            // selected.
                            if (commonCompany.TaxYearCompletionState != TaxYearCompletionState.None)
                            {
                                ++commonCompany.DatabaseYearVersion;
                            }

                            // This per-company connection is closed here, apart from _connection,
                            // which GetCompany opens later for the migration itself.
                            dbConnection.CloseConnection();
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Counts the distinct pay period types used in the configured tax year.
        /// </summary>
        private int GetNumberOfPayrolls(System.Data.OleDb.OleDbConnection companyDbconnection)
        {
            System.Data.OleDb.OleDbDataReader oleDbDataReader = null;

            int noOfPayFrequencies = 0;

            string sql = string.Format(@"SELECT Distinct PERIOD_TYPE FROM SYS_Payroll 
                           WHERE TAXYEAR = {0} ", _configuration.TaxYear);

            if (companyDbconnection.OpenReader(ref oleDbDataReader, sql, false))
            {
                if (oleDbDataReader.HasRows)
                {
                    while (oleDbDataReader.Read())
                    {
                        noOfPayFrequencies++;

                    }

                }

                oleDbDataReader.CloseReader();
            }

            return noOfPayFrequencies;
        }

        /// <summary>
        /// Counts period types whose highest finished period (status 0 or 99) is below the number
        /// of periods in a year. A weekly payroll finished up to period 40 counts, since 40 is
        /// below 52, while a monthly payroll finished at 12 does not.
        /// </summary>
        private int GetNumberOfIncompletePayrolls(System.Data.OleDb.OleDbConnection companyDbconnection)
        {
            System.Data.OleDb.OleDbDataReader oleDbDataReader = null;

            /*  PERIOD_TYPE  
                    MONT (Monthly)  12
                    WEEK (Weekly)  52
                    FORN (Fortnightly) 26
                    LUNA (Lunar) 13
                      */
            Dictionary<string, int> periodRatesDictionary = new Dictionary<string, int>() { { "MONT", 12 }, { "WEEK", 52 }, { "FORN", 26 }, { "LUNA", 13 } };
            int noOfIncompletePayrolls = 0;
            string sql = string.Format(@"SELECT Period_Type, MAX(Period_Number) AS MaxPeriodNo FROM SYS_Payroll WHERE TAXYEAR = {0} AND [Status] In (0,99) GROUP BY Period_Type", _configuration.TaxYear);

            if (companyDbconnection.OpenReader(ref oleDbDataReader, sql, false))
            {
                if (oleDbDataReader.HasRows)
                {
                    while (oleDbDataReader.Read())
                    {
                        if (oleDbDataReader.Read<int>("MaxPeriodNo") < periodRatesDictionary[oleDbDataReader.Read<string>("Period_Type")])
                        {
                            noOfIncompletePayrolls++;
                        }
                    }
                }

                oleDbDataReader.CloseReader();
            }

            return noOfIncompletePayrolls;
        }

        /// <summary>
        /// Lanviria doesnt have employee defaults
        /// </summary>
        /// <param name="commonCompany"></param>
        /// <returns></returns>
        public bool GetEmployeeDefaults(CommonCompany commonCompany)
        {
            return true;
        }

        #region Database driven helpers

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal: O'Neil becomes
        /// O''Neil. Null stays null.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Used for single-row reads. It passes true to OpenReader and calls the callback once
        /// without stepping the reader itself, then closes the reader and reports success.
        /// </summary>
        private bool PopulateItem<T>(T commonData, string sql, Func<T, System.Data.OleDb.OleDbDataReader, bool> populateFunction)
        {
            System.Data.OleDb.OleDbDataReader oleDbDataReader = null;
            if (_connection.OpenReader(ref oleDbDataReader, sql, true))
            {

                populateFunction(commonData, oleDbDataReader);
            }
            oleDbDataReader.Close();

            return true;
        }

        /// <summary>
        /// Calls the callback once per row on the shared connection and then closes the reader. The
        /// callback's result is ignored and the method always reports success, so a query returning
        /// no rows changes nothing.
        /// </summary>
        private bool PopulateItems<T>(T commonData, string sql, Func<T, System.Data.OleDb.OleDbDataReader, bool> populateFunction)
        {
            System.Data.OleDb.OleDbDataReader oleDbDataReader = null;
            if (_connection.OpenReader(ref oleDbDataReader, sql, false))
            {
                while (oleDbDataReader.Read())
                {

                    populateFunction(commonData, oleDbDataReader);
                }
            }
            oleDbDataReader.Close();

            return true;
        }

        #endregion

        #region LanviRia Tables

        /// <summary>
        /// Sets the company's statutory recovery and compensation balances from the year's Q-type
        /// recovery rows. It adds the take-on EPS rows on top, then reads the year's CIS deductions
        /// and levy totals. Order matters, because the first callback assigns and the second adds.
        /// </summary>
        private void PopulateCompanyOpeningBalances(CommonCompany commonCompany)
        {

            string sql = string.Format(@"SELECT SUM(SMP_RECOVERED) AS SMPRec,
                               SUM(SMP_COMPENSATION) AS SMPComp,
                               SUM(SPP_RECOVERED) AS SPPRec,
                               SUM(SPP_COMPENSATION) AS SPPComp,
                               SUM(SAP_RECOVERED) AS SAPRec,
                               SUM(SAP_COMPENSATION) AS SAPComp,
                               SUM(SPBP_RECOVERED) AS SPBPRec,
                               SUM(SPBP_COMPENSATION) AS SPBPComp,
                               SUM(APP_RECOVERED) AS ShPPRec,
                               SUM(APP_COMPENSATION) AS ShPPComp,
                               SUM(EmpAllowance) as EmploymentAllowanceClaimed
                         FROM PAY_RECOVER
                         WHERE TYPE Like 'Q%' And TaxYear = {0}", _ktTaxYear);
            PopulateItems<CommonCompany>(commonCompany, sql, PopulateCompanyOpeningBalances);

            string epsSql = @"SELECT SMP AS SMPRec,
                               SMPComp,
                               OSPP AS SPPRec,
                               OSPPComp AS SPPComp,
                               OOSAP AS SAPRec,
                               OSAPComp AS SAPComp,
                               SPBP AS SPBPRec,
                               SPBPComp,
                               ASPP AS ShPPRec,
                               ASPPComp AS ShPPComp,
                               Advance As EmploymentAllowanceClaimed
                         FROM EPSHISTORY
                         WHERE TakeOn = true";
            PopulateItems<CommonCompany>(commonCompany, epsSql, PopulateCompanyTakeOnEPS);

            string procSql = string.Format("SELECT SUM(CISDeductionsSuffered) as CISDeductions, SUM(TaxCFundingRec) AS AppLevyDue FROM SYS_PAYROLL WHERE TaxYear = {0}", _ktTaxYear);
            PopulateItems<CommonCompany>(commonCompany, procSql, PopulateCompanyCISDeductions);
        }

        /// <summary>
        /// Assigns rather than adds, so these sums replace whatever the balances held before the
        /// take-on rows are added.
        /// </summary>
        private bool PopulateCompanyOpeningBalances(CommonCompany commonCompany, System.Data.OleDb.OleDbDataReader dataReader)
        {
            commonCompany.OpeningBalances.SapCompensation = dataReader.Read<decimal>("SAPComp");
            commonCompany.OpeningBalances.SapRecovered = dataReader.Read<decimal>("SAPRec");
            commonCompany.OpeningBalances.ShppCompensation = dataReader.Read<decimal>("ShPPComp");
            commonCompany.OpeningBalances.ShppRecovered = dataReader.Read<decimal>("ShPPRec");
            commonCompany.OpeningBalances.SmpCompensation = dataReader.Read<decimal>("SMPComp");
            commonCompany.OpeningBalances.SmpRecovered = dataReader.Read<decimal>("SMPRec");
            commonCompany.OpeningBalances.SpbpCompensation = dataReader.Read<decimal>("SPBPComp");
            commonCompany.OpeningBalances.SpbpRecovered = dataReader.Read<decimal>("SPBPRec");
            commonCompany.OpeningBalances.SppCompensation = dataReader.Read<decimal>("SPPComp");
            commonCompany.OpeningBalances.SppRecovered = dataReader.Read<decimal>("SPPRec");
            commonCompany.OpeningBalances.EmploymentAllowance = dataReader.Read<decimal>("EmploymentAllowanceClaimed");
            return true;
        }
        /// <summary>
        /// Adds each take-on row's amounts, so several take-on rows add up in turn.
        /// </summary>
        private bool PopulateCompanyTakeOnEPS(CommonCompany commonCompany, System.Data.OleDb.OleDbDataReader dataReader)
        {
            commonCompany.OpeningBalances.SapCompensation += dataReader.Read<decimal>("SAPComp");//the recover statements only have to the previous period, these dont, so add together
            commonCompany.OpeningBalances.SapRecovered += dataReader.Read<decimal>("SAPRec");
            commonCompany.OpeningBalances.ShppCompensation += dataReader.Read<decimal>("ShPPComp");
            commonCompany.OpeningBalances.ShppRecovered += dataReader.Read<decimal>("ShPPRec");
            commonCompany.OpeningBalances.SmpCompensation += dataReader.Read<decimal>("SMPComp");
            commonCompany.OpeningBalances.SmpRecovered += dataReader.Read<decimal>("SMPRec");
            commonCompany.OpeningBalances.SpbpCompensation += dataReader.Read<decimal>("SPBPComp");
            commonCompany.OpeningBalances.SpbpRecovered += dataReader.Read<decimal>("SPBPRec");
            commonCompany.OpeningBalances.SppCompensation += dataReader.Read<decimal>("SPPComp");
            commonCompany.OpeningBalances.SppRecovered += dataReader.Read<decimal>("SPPRec");
            commonCompany.OpeningBalances.EmploymentAllowance += dataReader.Read<decimal>("EmploymentAllowanceClaimed");
            return true;
        }

        /// <summary>
        /// Sums over every pay run of the configured tax year, setting the CIS deductions suffered
        /// and the apprenticeship levy.
        /// </summary>
        private bool PopulateCompanyCISDeductions(CommonCompany commonCompany, System.Data.OleDb.OleDbDataReader dataReader)
        {
            commonCompany.OpeningBalances.CISDeductionsSuffered = dataReader.Read<decimal>("CISDeductions");
            commonCompany.OpeningBalances.ApprenticeshipLevy = dataReader.Read<decimal>("AppLevyDue");
            return true;
        }

        #endregion

        #endregion
    }
}
