/*
 * Builds an employee's year-to-date figures in two stages. The first stage takes starting values
 * from the employee reader and from side tables: NI letter totals, Class 1A, undergraduate and
 * postgraduate loans, and statutory pay. OverwriteFromPayments then replaces them with running
 * totals from the payment row with the highest Counter in the employee's payroll year. Row queries
 * are built with string.Format and passed to PopulateItem with a callback that copies columns into
 * the shared CommonEmployeeYearToDateValues. Single values go through DataExtensions.SelectDBValue
 * on the shared _connection with zero as the default argument.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;

using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using System.Xml.Serialization;

using BRAROZO.Payroll.Migration.Products.EldaFen.Extensions;

namespace BRAROZO.Payroll.Migration.Products.EldaFen.Services
{
    public partial class SourceService
    {
        #region YTD

        #region YTD - Employee NI Letter records YTD

        /// <summary>
        /// Populates the NI Letter data.
        /// </summary>
        /// <param name="employeeYTD">The employee YTD.</param>
        /// <param name="employeeReader">The employee reader.</param>
        private void PopulateEmployeeNIYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader employeeReader)
        {
            // A new list replaces any earlier one, so after this call the employee holds exactly
            // one NI letter record, numbered 1.
            employeeYTD.NILetterYTDTotals = new List<CommonNILetterYTDTotals>();
            // GrossNIable is reduced by the previous-employment gross taxable. For example, an
            // initial gross NIable of 20000 with 5000 from previous employment stores 15000.
            var employeeNIYTD = new CommonNILetterYTDTotals
            {
                LetterNo = 1,
                NILetter = employeeReader.Read<string>("CurrentNIRate", string.Empty).Trim(),
                
                NIEarnings1A = employeeReader.Read<decimal>("InitialNIEarnings1aYTD"),
                NIEarnings1B = employeeReader.Read<decimal>("InitialNIEarnings1bYTD"),
                NIEarnings1C = employeeReader.Read<decimal>("InitialNIEarnings1cYTD"),
                GrossNIable  = employeeReader.Read<decimal>("InitialGrossNIableYTD") - employeeYTD.Employee.PreviousEmploymentGrossTaxable,
                NIEE         = employeeReader.Read<decimal>("InitialEmployeeNIYTD"),
                NIER         = employeeReader.Read<decimal>("InitialEmployerNIYTD"),
            };

            // The Class 1A lookup below runs only after the letter record is in place. It writes
            // to employeeYTD.Class1A and does not touch this list.
            employeeYTD.NILetterYTDTotals.Add(employeeNIYTD);

            PopulateClass1ANIYTD(employeeYTD);

            // YTD - Employee
            employeeYTD.GrossEmployeesNIPaid = employeeReader.Read<decimal>("InitialEmployeeNIYTD");
            // These top-level totals repeat the employee NI, employer NI and adjusted gross NIable
            // held in the letter record, so the two places carry the same numbers.
            employeeYTD.GrossEmployersNIPaid = employeeReader.Read<decimal>("InitialEmployerNIYTD");
            employeeYTD.GrossNIable = employeeReader.Read<decimal>("InitialGrossNIableYTD") - employeeYTD.Employee.PreviousEmploymentGrossTaxable;
        }

        /// <summary>
        /// Populates the employee Class 1A NI.
        /// </summary>
        /// <param name="employeeYTD">The employee YTD.</param>
        private void PopulateClass1ANIYTD(CommonEmployeeYearToDateValues employeeYTD)
        {
            // The query is asked for the Class1A payment deduction value type of this employee,
            // and the callback reads its Value column.
            var selectSql = PaymentDeductionValuesSQL(employeeYTD.Employee.Id, PaymentDeductionValueType.Class1A);
            PopulateItem(employeeYTD, selectSql, PopulateClass1aNIYTD);
        }

        private bool PopulateClass1aNIYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader class1AReader)
        {
            // Callback for PopulateItem. It copies the row's Value column into Class1A and returns
            // true.
            employeeYTD.Class1A = class1AReader.Read<decimal>("Value");

            return true;
        }

        #endregion YTD - Employee NI Letter records YTD

        #region YTD - Student Loans/Post Graduate YTD balance

        /// <summary>
        /// Populates the employee student loans YTD.
        /// </summary>
        /// <param name="employeeYTD">The employee YTD.</param>
        private void PopulateEmployeeStudentLoansYTD(CommonEmployeeYearToDateValues employeeYTD)
        {
            // Student loan
            string selectSql = StudentLoanInitialYTDSQL(employeeYTD.Employee.Id, StudentLoanType.Undergraduate);
            // The undergraduate and postgraduate lookups are independent queries. Each callback
            // writes its own field, so neither result overwrites the other.
            PopulateItem(employeeYTD, selectSql, PopulateEmployeeUndergraduateLoanYTD);

            // PostGraduate
            selectSql = StudentLoanInitialYTDSQL(employeeYTD.Employee.Id, StudentLoanType.Postgraduate);
            PopulateItem(employeeYTD, selectSql, PopulateEmployeePostgraduateLoanYTD);
        }

        private string StudentLoanInitialYTDSQL(int employeeId, StudentLoanType loanType)
        {
            // The employee id and the enum's integer value are written straight into the SQL text.
            // The Type column is therefore compared with the numeric value of StudentLoanType.
            return string.Format ( @"SELECT Initial 
                               FROM StudentLoans
                               WHERE EmployeeNo = {0} AND 
                                     Type       = {1}",
                          employeeId, 
                          (int)loanType);
        }

        /// <summary>
        /// Sets StudentLoan from the Initial column of the undergraduate row.
        /// </summary>
        private bool PopulateEmployeeUndergraduateLoanYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader studentReader)
        {
            employeeYTD.StudentLoan = studentReader.Read<decimal>("Initial");

            return true;
        }

        /// <summary>
        /// Sets PostgraduateLoan from the Initial column of the postgraduate row.
        /// </summary>
        private bool PopulateEmployeePostgraduateLoanYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader studentReader)
        {
            employeeYTD.PostgraduateLoan = studentReader.Read<decimal>("Initial");

            return true;
        }
        #endregion YTD - Student Loans/Post Graduate YTD balance


        #region YTD - Statutory Pay YTD

        /// <summary>
        /// Populates the employee statutory pay YTD.
        /// </summary>
        /// <param name="employeeYTD">The employee YTD.</param>
        /// <param name="employeeReader">The employee reader.</param>
        private void PopulateEmployeeStatutoryPayYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader employeeReader)
        {
            // YTD - Employee
            employeeYTD.SMP = employeeReader.Read<decimal>("InitialSMPYTD");
            // SMP, SPP, SAP and ShPP come from the employee reader. SPBP and SNCP come from a
            // separate query on EmployeeStatPaymentsDetails.
            employeeYTD.SPP = employeeReader.Read<decimal>("InitialSPPYTD");
            employeeYTD.SAP = employeeReader.Read<decimal>("InitialSAPYTD");
            employeeYTD.ShPP = employeeReader.Read<decimal>("InitialShPPYTD");
            employeeYTD.SPBP = GetYTDFromEmployeeStatPaymentsDetails(employeeYTD, "SPBPInitialYTD");
            // SNCP is read only when DatabaseYearVersion is above 2024. A value of 2025 reads
            // SNCPInitialYTD, while 2024 leaves SNCP as it was.
            if (employeeYTD.Employee.Company.DatabaseYearVersion > 2024)
            {
                employeeYTD.SNCP = GetYTDFromEmployeeStatPaymentsDetails(employeeYTD, "SNCPInitialYTD");
            }
        }

        private decimal GetYTDFromEmployeeStatPaymentsDetails(CommonEmployeeYearToDateValues employeeYTD, string fieldName)
        {
            // fieldName is inserted as the column name. The query has no TOP or ORDER BY, so it
            // relies on SelectDBValue to reduce the result to one value.
            string sql = string.Format("SELECT {0} FROM EmployeeStatPaymentsDetails WHERE EmployeeNo = {1}",
                                fieldName,
                                employeeYTD.Employee.Id);

            return DataExtensions.SelectDBValue(ref _connection, sql, default(decimal));
        }

        private void OverwriteFromPayments(CommonEmployeeYearToDateValues employeeYTD)
        {
            // The backslash is integer division in the SQL dialect, so only the thousands part of
            // PayrunPeriodNo is compared with the payroll year. For example, 2024012 \ 1000 gives
            // 2024. TOP 1 with Counter DESC picks the row with the highest Counter.
            string sql = string.Format(@"SELECT TOP 1 {0}
                                FROM EmployeePayments
                                WHERE EmployeeNo            = {1} AND
                                      PayrunPeriodNo \ 1000 = {2}
                                ORDER BY Counter DESC ",
                              EmployeePaymentsDefaultFields(),
                              employeeYTD.Employee.Id,
                              employeeYTD.Employee.Payroll.Year);

            // Calls the reader overload of the same name, which applies all the overwrites to the
            // single selected payment row.
            PopulateItem(employeeYTD, sql, OverwriteFromPayments);
        }

        private bool OverwriteFromPayments(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader paymentReader)
        {
            // Statutory pay, loans, NI and tax are overwritten in turn. The loan step ignores
            // paymentReader and runs its own queries against StudentLoanPayments.
            OverwriteFromPaymentsStatutoryPayYTD(employeeYTD, paymentReader);
            OverwriteFromPaymentsStudentLoansYTD(employeeYTD);
            OverwriteFromPaymentsNIYTD(employeeYTD, paymentReader);
            OverwriteFromPaymentsTaxYTD(employeeYTD, paymentReader);

            return true;
        }

        /// <summary>
        /// Taxable gross and tax paid are set only here, from the payment row's GrossTaxableYTD and
        /// TaxPaidYTD.
        /// </summary>
        private void OverwriteFromPaymentsTaxYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader paymentReader)
        {
            // YTD - Tax Tables
            employeeYTD.TaxableGross = paymentReader.Read<decimal>("GrossTaxableYTD");
            employeeYTD.TaxPaid = paymentReader.Read<decimal>("TaxPaidYTD");
        }

        private void OverwriteFromPaymentsNIYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader paymentReader)
        {
            // This mirrors PopulateEmployeeNIYTD and again leaves one record, numbered 1. It reads
            // NICode instead of CurrentNIRate and uses the YTD columns without the Initial prefix.
            employeeYTD.NILetterYTDTotals = new List<CommonNILetterYTDTotals>();
            var employeeNIYTD = new CommonNILetterYTDTotals
            {
                LetterNo = 1,
                NILetter = paymentReader.Read<string>("NICode", string.Empty).Trim(),
                                
                NIEarnings1A = paymentReader.Read<decimal>("NIEarnings1aYTD"),
                NIEarnings1B = paymentReader.Read<decimal>("NIEarnings1bYTD"),
                NIEarnings1C = paymentReader.Read<decimal>("NIEarnings1cYTD"),
                GrossNIable = paymentReader.Read<decimal>("GrossNIableYTD") - employeeYTD.Employee.PreviousEmploymentGrossTaxable,
                NIEE = paymentReader.Read<decimal>("EmployeeNIYTD"),
                NIER = paymentReader.Read<decimal>("EmployerNIYTD"),
            };

            employeeYTD.NILetterYTDTotals.Add(employeeNIYTD);

            // YTD - Employee
            employeeYTD.GrossEmployeesNIPaid = paymentReader.Read<decimal>("EmployeeNIYTD");
            // As in the first stage, the top-level NI totals and the adjusted gross NIable are set
            // from the same columns as the letter record.
            employeeYTD.GrossEmployersNIPaid = paymentReader.Read<decimal>("EmployerNIYTD");
            employeeYTD.GrossNIable = paymentReader.Read<decimal>("GrossNIableYTD") - employeeYTD.Employee.PreviousEmploymentGrossTaxable;
        }

        private void OverwriteFromPaymentsStatutoryPayYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader paymentReader)
        {
            // YTD - Employee
            employeeYTD.SMP = paymentReader.Read<decimal>("SMPYTD");
            employeeYTD.SPP = paymentReader.Read<decimal>("SPPYTD");
            employeeYTD.SAP = paymentReader.Read<decimal>("SAPYTD");
            employeeYTD.ShPP = paymentReader.Read<decimal>("ShPPYTD");
            // SPBP, and SNCP when DatabaseYearVersion is above 2024, come from
            // EmployeeStatPaymentsValues for the payroll year and not from paymentReader.
            employeeYTD.SPBP = GetYTDFromEmployeeStatPaymentsValues(employeeYTD, "SPBPYTD");
            if (employeeYTD.Employee.Company.DatabaseYearVersion > 2024)
            {
                employeeYTD.SNCP = GetYTDFromEmployeeStatPaymentsValues(employeeYTD, "SNCPYTD");
            }
        }

        private decimal GetYTDFromEmployeeStatPaymentsValues(CommonEmployeeYearToDateValues employeeYTD, string fieldName)
        {
            // The join matches employee, period number and WeeklyPay, tying each statutory value
            // to its payment row. The year filter uses the same integer division by 1000, and TOP
            // 1 with Counter DESC picks the highest-Counter row.
            string sql = string.Format(@"SELECT TOP 1 {0} 
                                FROM EmployeeStatPaymentsValues ESPV INNER JOIN
                                     EmployeePayments EP ON 
                                       ESPV.EmployeeNo = EP.EmployeeNo  AND ESPV.PayrunPeriodNo = EP.PayrunPeriodNo AND ESPV.WeeklyPay = EP.WeeklyPay
                                WHERE ESPV.EmployeeNo = {1} AND ESPV.PayrunPeriodNo \ 1000 = {2}
                                ORDER BY Counter DESC ",
                                fieldName,
                                employeeYTD.Employee.Id,
                                employeeYTD.Employee.Payroll.Year);

            return DataExtensions.SelectDBValue(ref _connection, sql, default(decimal));
        }

        private void OverwriteFromPaymentsStudentLoansYTD(CommonEmployeeYearToDateValues employeeYTD)
        {
            // Each loan type has its own query, and each callback writes only its own field.
            string sql = StudentLoanPaymentYTDSQL(employeeYTD, StudentLoanType.Undergraduate);
            PopulateItem(employeeYTD, sql, OverwriteFromPaymentsUndergraduateLoanYTD);

            sql = StudentLoanPaymentYTDSQL(employeeYTD, StudentLoanType.Postgraduate);
            PopulateItem(employeeYTD, sql, OverwriteFromPaymentsPostgraduateLoanYTD);
        }

        private string StudentLoanPaymentYTDSQL(CommonEmployeeYearToDateValues employeeYTD, StudentLoanType loanType)
        {
            // StudentLoanPayments names its period column PayrollPeriodNumber. It is joined to
            // EmployeePayments.PayrunPeriodNo together with employee and WeeklyPay, then filtered
            // by type and by period number \ 1000 equal to the payroll year.
            return string.Format( @"SELECT TOP 1 YTD
                          FROM StudentLoanPayments SLP INNER JOIN 
                               EmployeePayments    EP ON SLP.EmployeeNo          = EP.EmployeeNo     AND
                                                         SLP.PayrollPeriodNumber = EP.PayrunPeriodNo AND
                                                         SLP.WeeklyPay           = EP.WeeklyPay 
                          WHERE SLP.EmployeeNo                 = {0} AND 
                                SLP.Type                       = {1} AND
                                SLP.PayrollPeriodNumber \ 1000 = {2}
                          ORDER BY Counter DESC ",
                                employeeYTD.Employee.Id,
                                (int)loanType,
                                employeeYTD.Employee.Payroll.Year);
        }

        private bool OverwriteFromPaymentsUndergraduateLoanYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader studentReader)
        {
            // Replaces the initial undergraduate balance with the YTD column of the
            // highest-Counter loan payment row.
            employeeYTD.StudentLoan = studentReader.Read<decimal>("YTD");

            return true;
        }

        private bool OverwriteFromPaymentsPostgraduateLoanYTD(CommonEmployeeYearToDateValues employeeYTD, OleDbDataReader studentReader)
        {
            // Replaces the initial postgraduate balance with the YTD column of the highest-Counter
            // loan payment row.
            employeeYTD.PostgraduateLoan = studentReader.Read<decimal>("YTD");

            return true;
        }
        #endregion YTD - Statutory Pay YTD

        #endregion YTD
    }
}
