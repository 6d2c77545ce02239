/*
 * Holds an employee's year-to-date totals, which the existing comment places at the company start
 * date, plus per-NI-letter totals in a list that starts empty. The public constructor passes the
 * employee to the base, and Employee reads it back from the parent chain. The two
 * current-employment figures subtract the employee's previous-employment amounts, so they need the
 * parent employee attached.
 */
using System;
using System.Collections.Generic;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using Newtonsoft.Json;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    public class CommonEmployeeYearToDateValues : CommonData, IDisposable
    {
        public List<CommonNILetterYTDTotals> NILetterYTDTotals { get; set; } = new List<CommonNILetterYTDTotals>();

        /// <summary>
        /// The parameterless constructor is private, so code outside the class must supply the
        /// employee.
        /// </summary>
        private CommonEmployeeYearToDateValues()
        {
        }

        public CommonEmployeeYearToDateValues(CommonEmployee employee) : base(employee)
        {
        }

        [JsonIgnore]
        public CommonEmployee Employee => this.GetParent<CommonEmployee>();
        //These are meant to be YTD's at company start date. NOT on the 1st of the TY like on iSolv
        public decimal PostgraduateLoan { get; set; }
        public decimal StudentLoan { get; set; }
        public decimal TaxableGross { get; set; }

        /// <summary>
        /// Example: a taxable gross of 30000 with 12000 of previous-employment taxable pay gives
        /// 18000 for this employment.
        /// </summary>
        public decimal CurrentEmploymentTaxableGross => TaxableGross - Employee.PreviousEmploymentGrossTaxable;

        public decimal TaxPaid { get; set; }

        /// <summary>
        /// The same subtraction for tax: 6000 paid with 2400 from the previous employment gives
        /// 3600.
        /// </summary>
        public decimal CurrentEmploymentTaxPaid => TaxPaid - Employee.PreviousEmploymentTaxPaid;

        public decimal GrossNIable { get; set; }
        public decimal GrossEmployeesNIPaid { get; set; }
        public decimal GrossEmployersNIPaid { get; set; }
        public decimal SSP { get; set; }
        public decimal ShPP { get; set; }
        public decimal SAP { get; set; }
        public decimal SMP { get; set; }
        public decimal SPP { get; set; }
        public decimal SPBP { get; set; }
        public decimal SNCP { get; set; }
        public decimal NetPay { get; set; }
        public decimal TotalTermination { get; set; }
        public decimal TotalSportingTestimonial { get; set; }
        public decimal Class1A { get; set; }
        public decimal Salary { get; set; }
        public decimal EmployeesPension { get; set; }
        public decimal EmployersPension { get; set; }
        public decimal NetPension { get; set; }
        public decimal NotNetPension { get; set; }

        public decimal BenefitsTaxedViaPayroll { get; set; }
    }
    
    /// <summary>
    /// One NI letter's year-to-date earnings bands, employee and employer NI and NIable gross.
    /// AsDirector stays null when it is not known.
    /// </summary>
    public class CommonNILetterYTDTotals
    {
        public int LetterNo { get; set; }
        public string NILetter { get; set; }
        public decimal NIEarnings1A { get; set; }
        public decimal NIEarnings1B { get; set; }
        public decimal NIEarnings1C { get; set; }
        public decimal NIEE { get; set; }
        public decimal NIER { get; set; }
        public decimal GrossNIable { get; set; }
        public bool? AsDirector { get; set; }
    }
}
