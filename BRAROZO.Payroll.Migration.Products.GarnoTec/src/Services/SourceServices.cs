/*
 * Reads employer and employee settings and year-to-date figures from the source payroll database
 * into the common payroll model. CheckIsAddToGross decides a per-leave-type flag from two tables
 * held in fields: the employee's row in _eeSwitches first, then the first row of
 * _erAbsence_Method_Default. The Populate methods are row callbacks that take a DbDataReader
 * positioned on a row and write into an employee, company or EVC settings object, and each returns
 * true. Several of them add with += or append a new entry, so feeding the same row twice counts it
 * twice. The EVC lookups build a query, hand it and a callback to PopulateItem, and ignore any
 * exception.
 */
namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Services
{
    using BRAROZO.Payroll.Migration.CommonAPI.Base;
    using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
    using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
    using BRAROZO.Payroll.Migration.Products.GarnoTec.Extensions;
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using System.Linq;

    /// <summary>
    /// Representation of the services used by the source database.
    /// </summary>
    public partial class SourceService
    {
        /// <summary>
        /// Only a stored value of exactly 1 yields true; for example, DefaultSMP = 0 or 2 on
        /// employee 42's switch row returns false for SMP. The default argument of 1 is passed
        /// whenever a column is read.
        /// </summary>
        public bool CheckIsAddToGross(IPPStatutoryLeaveType leaveTypeIPP, int eeID)
        {
            // When several switch rows share an EeID, only the first is used; with no match the
            // result is null and the employer defaults are consulted instead.
            var rsEeSwitches = _eeSwitches.AsEnumerable()
                .Where(p => p.Field<int>("EeID") == eeID)
                .FirstOrDefault();

            // Every case follows the same two-tier pattern, but the column names differ between
            // the tables, for example DefaultSPPA against SPP_A. A leave type with no case here
            // falls through to return true.
            switch (leaveTypeIPP)
            {
                case IPPStatutoryLeaveType.SAP:
                    if (rsEeSwitches != null)
                    {
                        return rsEeSwitches["DefaultSAP"].ReadDBValue<int>(defaultValue: 1) == 1;
                    }
                    // The employer default is reached only when the employee has no switch row, so
                    // an employee row holding 0 overrides an employer value of 1.
                    if (_erAbsence_Method_Default != null && _erAbsence_Method_Default.Rows.Count > 0)
                    {
                        return _erAbsence_Method_Default.Rows[0]["SAP"].ReadDBValue<int>(1) == 1;
                    }
                    break;

                case IPPStatutoryLeaveType.SMP:
                    if (rsEeSwitches != null)
                    {
                        return rsEeSwitches["DefaultSMP"].ReadDBValue<int>(defaultValue: 1) == 1;
                    }
                    if (_erAbsence_Method_Default != null && _erAbsence_Method_Default.Rows.Count > 0)
                    {
                        return _erAbsence_Method_Default.Rows[0]["SMP"].ReadDBValue<int>(1) == 1;
                    }
                    break;

                case IPPStatutoryLeaveType.OSPPA:
                    if (rsEeSwitches != null)
                    {
                        return rsEeSwitches["DefaultSPPA"].ReadDBValue<int>(1) == 1;
                    }
                    if (_erAbsence_Method_Default != null && _erAbsence_Method_Default.Rows.Count > 0)
                    {
                        return _erAbsence_Method_Default.Rows[0]["SPP_A"].ReadDBValue<int>(1) == 1;
                    }
                    break;

                case IPPStatutoryLeaveType.OSPPB:
                    if (rsEeSwitches != null)
                    {
                        return rsEeSwitches["DefaultSPPB"].ReadDBValue<int>(1) == 1;
                    }
                    if (_erAbsence_Method_Default != null && _erAbsence_Method_Default.Rows.Count > 0)
                    {
                        return _erAbsence_Method_Default.Rows[0]["SPP_B"].ReadDBValue<int>(1) == 1;
                    }
                    break;

                case IPPStatutoryLeaveType.SSP:
                    if (rsEeSwitches != null)
                    {
                        return rsEeSwitches["DefaultSSP"].ReadDBValue<int>(1) == 1;
                    }
                    if (_erAbsence_Method_Default != null && _erAbsence_Method_Default.Rows.Count > 0)
                    {
                        return _erAbsence_Method_Default.Rows[0]["SSP"].ReadDBValue<int>(1) == 1;
                    }
                    break;

                case IPPStatutoryLeaveType.ShPPA:
                    if (rsEeSwitches != null)
                    {
                        return rsEeSwitches["Default_SHPP_A"].ReadDBValue<int>(defaultValue: 1) == 1;
                    }
                    if (_erAbsence_Method_Default != null && _erAbsence_Method_Default.Rows.Count > 0)
                    {
                        return _erAbsence_Method_Default.Rows[0]["SHPP_A"].ReadDBValue<int>(defaultValue: 1) == 1;
                    }
                    break;

                case IPPStatutoryLeaveType.ShPPB:
                    if (rsEeSwitches != null)
                    {
                        return rsEeSwitches["Default_SHPP_B"].ReadDBValue<int>(defaultValue: 1) == 1;
                    }
                    if (_erAbsence_Method_Default != null && _erAbsence_Method_Default.Rows.Count > 0)
                    {
                        return _erAbsence_Method_Default.Rows[0]["SHPP_B"].ReadDBValue<int>(defaultValue: 1) == 1;
                    }
                    break;

                case IPPStatutoryLeaveType.SPBP:
                    if (rsEeSwitches != null)
                    {
                        return rsEeSwitches["Default_SPBP"].ReadDBValue<int>(defaultValue: 1) == 1;
                    }
                    if (_erAbsence_Method_Default != null && _erAbsence_Method_Default.Rows.Count > 0)
                    {
                        return _erAbsence_Method_Default.Rows[0]["SPBP"].ReadDBValue<int>(defaultValue: 1) == 1;
                    }
                    break;

                case IPPStatutoryLeaveType.SNCP:
                    if (rsEeSwitches != null)
                    {
                        return rsEeSwitches["Default_SNCP"].ReadDBValue<int>(defaultValue: 1) == 1;
                    }
                    if (_erAbsence_Method_Default != null && _erAbsence_Method_Default.Rows.Count > 0)
                    {
                        return _erAbsence_Method_Default.Rows[0]["SNCP"].ReadDBValue<int>(defaultValue: 1) == 1;
                    }
                    break;
            }

            // Reached for unlisted leave types, or when there is neither an employee row nor any
            // employer default row, so the flag defaults to adding to gross.
            return true;
        }

        #region Private Database Methods

        #region Populate Methods

        /// <summary>
        /// TaxableGross and TaxPaid include the previous employment figures, so those must already
        /// be set on commonEmployee before this runs. For example, PayTDThisEmt 10000 plus previous
        /// gross 5000 gives 15000. NetPay is not combined with previous employment.
        /// </summary>
        private bool PopulateEmployeeYearToDates(CommonEmployee commonEmployee, DbDataReader dataReader)
        {
            commonEmployee.YearToDateValues.TaxableGross = dataReader.Read<decimal>("PayTDThisEmt") + commonEmployee.PreviousEmploymentGrossTaxable;
            commonEmployee.YearToDateValues.TaxPaid = dataReader.Read<decimal>("TaxTDThisEmt") + commonEmployee.PreviousEmploymentTaxPaid;
            commonEmployee.YearToDateValues.NetPay = dataReader.Read<decimal>("NetPayTD");
            // Both the add and offset totals of the A and B parts are summed, for example 100 + 50
            // + 20 + 10 = 180.
            commonEmployee.YearToDateValues.ShPP = (dataReader.Read<decimal>("Add_SHPP_A_YTD") + dataReader.Read<decimal>("Add_SHPP_B_YTD")) + (dataReader.Read<decimal>("Offset_SHPP_A_YTD") + dataReader.Read<decimal>("Offset_SHPP_B_YTD"));
            commonEmployee.YearToDateValues.SAP = dataReader.Read<decimal>("AddSAPYTD") + dataReader.Read<decimal>("OffsetSAPYTD");
            commonEmployee.YearToDateValues.SMP = dataReader.Read<decimal>("AddSMPYTD") + dataReader.Read<decimal>("OffsetSMPYTD");
            commonEmployee.YearToDateValues.SPP = (dataReader.Read<decimal>("AddSPPAYTD") + dataReader.Read<decimal>("AddSPPBYTD")) + (dataReader.Read<decimal>("OffsetSPPAYTD") + dataReader.Read<decimal>("OffsetSPPBYTD"));
            commonEmployee.YearToDateValues.SPBP = dataReader.Read<decimal>("Add_SPBP_YTD") + dataReader.Read<decimal>("Offset_SPBP_YTD");
            commonEmployee.YearToDateValues.SNCP = dataReader.Read<decimal>("Add_SNCP_YTD") + dataReader.Read<decimal>("Offset_SNCP_YTD");
            // Pre-NI pension is taken out of pre-tax pension, for example 1200 - 300 = 900.
            commonEmployee.YearToDateValues.NetPension = dataReader.Read<decimal>("PenPreTaxEeYTD") - dataReader.Read<decimal>("Pen_Pre_NI_Ee_YTD");
            commonEmployee.YearToDateValues.NotNetPension = dataReader.Read<decimal>("PenPostTaxEeYTD");

            return true;
        }

        /// <summary>
        /// Rows whose EeID does not resolve to an employee are skipped and still return true.
        /// </summary>
        private static bool PopulateEmployeeNILetterTotals(CommonPayroll commonPayroll, DbDataReader dataReader)
        {
            var commonEmployee = commonPayroll.Employees.Item(dataReader.Read<int>("EeID"), false, true);
            if (commonEmployee != null)
            {
                var nilTotal = commonEmployee.YearToDateValues.NILetterYTDTotals;
                // LetterNo follows the order in which rows arrive: the first row for an employee
                // gets 1, the next 2. Any non-blank Directors_NIC value marks the totals as
                // director.
                nilTotal.Add(new CommonNILetterYTDTotals
                {
                    LetterNo = commonEmployee.YearToDateValues.NILetterYTDTotals.Count + 1,
                    NILetter = dataReader.Read<string>("NILetter"),
                    NIEarnings1A = dataReader.Read<decimal>("AtLELYTD"),
                    NIEarnings1B = dataReader.Read<decimal>("LELToPTYTD"),
                    NIEarnings1C = dataReader.Read<decimal>("PTToUELYTD"),
                    NIEE = dataReader.Read<decimal>("TotalEmployeesNICYTD"),
                    NIER = dataReader.Read<decimal>("TotalEmployersNICYTD"),
                    GrossNIable = dataReader.Read<decimal>("GrossEarningsNICsYTD"),
                    AsDirector = !dataReader.Read<string>("Directors_NIC").IsBlank()
                });
            }

            return true;
        }

        /// <summary>
        /// PlanType 3 goes to PostgraduateLoan and every other plan type goes to StudentLoan.
        /// Amounts accumulate across rows, so two rows of 40 and 60 give 100.
        /// </summary>
        private static bool PopulateEmployeeStudentLoanDeductionYearToDates(CommonPayroll commonPayroll, DbDataReader dataReader)
        {
            var commonEmployee = commonPayroll.Employees.Item(dataReader.Read<int>("EeID"), false, true);
            if (commonEmployee != null)
            {
                if (dataReader.Read<int>("PlanType") == 3)
                {
                    commonEmployee.YearToDateValues.PostgraduateLoan += dataReader.Read<decimal>("Deducted");
                }
                else
                {
                    commonEmployee.YearToDateValues.StudentLoan += dataReader.Read<decimal>("Deducted");
                }
            }

            return true;
        }

        /// <summary>
        /// These values are assigned rather than added, so if an employee has several rows, the
        /// last one read wins.
        /// </summary>
        private static bool PopulateEmployeeClass1AYearToDates(CommonPayroll commonPayroll, DbDataReader dataReader)
        {
            var commonEmployee = commonPayroll.Employees.Item(dataReader.Read<int>("EeID"), false, true);
            if (commonEmployee != null)
            {
                commonEmployee.YearToDateValues.TotalTermination = dataReader.Read<decimal>("TotalClass1AEarnings");
                commonEmployee.YearToDateValues.Class1A = dataReader.Read<decimal>("TotalClass1ANICs");
            }

            return true;
        }

        /// <summary>
        /// The three totals accumulate into one figure across all rows for the employee, for
        /// example 300 + 50 + 25 = 375.
        /// </summary>
        private static bool PopulateEmployeeBenefitsYearToDates(CommonPayroll commonPayroll, DbDataReader dataReader)
        {
            var commonEmployee = commonPayroll.Employees.Item(dataReader.Read<int>("EeID"), false, true);
            if (commonEmployee != null)
            {
                commonEmployee.YearToDateValues.BenefitsTaxedViaPayroll += dataReader.Read<decimal>("CarCashTotal");
                commonEmployee.YearToDateValues.BenefitsTaxedViaPayroll += dataReader.Read<decimal>("FreeFuelTotal");
                commonEmployee.YearToDateValues.BenefitsTaxedViaPayroll += dataReader.Read<decimal>("BIKTaxablePaymentTotal");
            }

            return true;
        }

        /// <summary>
        /// The employee Id is formatted straight into the SQL text, and TOP 1 limits the read to a
        /// single row. Any exception is discarded, so EVCSettings keeps whatever it held before.
        /// </summary>
        private void PopulateEmployeeEvcSettings(CommonEmployee commonEmployee)
        {
            try
            {
                string query = string.Format(@"SELECT TOP 1 [EVC_Ee_Details].[EVC_EmployeeID],
                    [EVC_Ee_Details].[Right_To_Restrict],
                    [EVC_Ee_Details].[Last_Succesful_Delete_Date]
                   FROM [EVC_Ee_Details] WHERE [EVC_Ee_Details].[EeID] = {0} ", commonEmployee.Id);
                var result = PopulateItem(commonEmployee.EVCSettings, query, commonEmployee.Company.IsSQL, PopulateEmployeeEvcDetail);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The fields are read in order, so a failure partway through leaves the earlier fields set
        /// and the later ones untouched.
        /// </summary>
        private bool PopulateEmployeeEvcDetail(CommonEmployeeEVCSettings commonEvcSettings, DbDataReader dataReader)
        {
            try
            {
                commonEvcSettings.EvcId = dataReader.Read<string>("EVC_EmployeeID");
                commonEvcSettings.RightToRestrict = dataReader.Read<bool>("Right_To_Restrict");
                commonEvcSettings.RightToDeleteLastActioned = dataReader.Read<DateTime>("Last_Succesful_Delete_Date").ConvertToNullable();
                // RightToDelete is true only when restriction is set and ConvertToNullable yields
                // a value for the last delete date.
                commonEvcSettings.RightToDelete = commonEvcSettings.RightToRestrict && commonEvcSettings.RightToDeleteLastActioned.HasValue;

                return true;
            }
            catch (Exception)
            {
                // Returning true even on failure means a bad EVC row does not report failure to
                // the caller.
                return true;
            }
        }

        /// <summary>
        /// There is no WHERE clause, so the first row of EVC_Details is taken as the company's
        /// settings.
        /// </summary>
        private void GetCompanyEvcDetails(CommonCompany commonCompany)
        {
            try
            {
                string query = @"SELECT TOP 1 [EVC_Details].[EVC_EmployerID],
                    [EVC_Details].[EVC_Status],
                    [EVC_Details].[EVC_LastChanged]
                   FROM [EVC_Details]";

                var result = PopulateItem(commonCompany.EVCSettings, query, commonCompany.IsSQL, PopulateCompanyEvcDetails);
            }
            catch (Exception)
            {
            }
        }

        private bool PopulateCompanyEvcDetails(CommonCompanyEVCSettings commonEvcSettings, DbDataReader dataReader)
        {
            try
            {
                commonEvcSettings.EvcId = dataReader.Read<string>("EVC_EmployerID");
                // The stored status is compared with the OptedIn enum's hash code, which for an
                // enum is its underlying value. Because OptedIn's code is also the default
                // argument, a status the reader falls back on counts as opted in.
                commonEvcSettings.OptIn = dataReader.Read<int>("EVC_Status", IPPEVCStatus.OptedIn.GetHashCode()) == IPPEVCStatus.OptedIn.GetHashCode();
                commonEvcSettings.LastOptInStatusChanged = dataReader.Read<DateTime>("EVC_LastChanged").ConvertToNullable();

                return true;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Returns true without reading anything, so nominal codes stay as they were.
        /// </summary>
        public bool GetNominalCodes(CommonCompany commonCompany)
        {
            return true;
        }

        /// <summary>
        /// Returns true without querying, and PopulateP11History is not invoked from this method.
        /// </summary>
        public bool GetP11Histories(CommonEmployee commonEmployee)
        {
            return true;
        }

        private bool PopulateP11History(CommonEmployee commonEmployee, DbDataReader dataReader)
        {
            // Each row appends a new history keyed Count + 1, so keys run 1, 2, 3 in row order.
            var commonP11History = commonEmployee.P11Histories.Item(commonEmployee.P11Histories.Count + 1, true, true);
            {
                commonP11History.EmployeeNiableThisPeriod = dataReader.Read<decimal>("GrossNIableTP");
                commonP11History.PayFrequency = dataReader.Read<string>("PayFrequency");
                commonP11History.PeriodNumber = dataReader.Read<int>("PayPeriod");
                // The stored PayYear is reduced by one, for example PayYear 25 becomes TaxYear 24.
                commonP11History.TaxYear = dataReader.Read<int>("PayYear") - 1;
                commonP11History.PayDate = dataReader.Read<DateTime>("PayDate");
            };

            return true;
        }
        #endregion
        #endregion
    }
}
