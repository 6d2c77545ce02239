/*
 * Carries an employee's CIS subcontractor details as plain properties, with no base type or
 * behaviour. The nullable flags, VAT rate and verified date can hold null for a value that is not
 * known, which stays distinct from false, zero or a default date.
 */
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    public class CommonEmployeeCISDetails
    {
        public bool IsSubcontrator { get; set; }
        public string SubcontractorType { get; set; }
        public string Utr { get; set; }
        public string TradingName { get; set; }
        public string CompanyUtr { get; set; }
        public bool? VatRegistered { get; set; }
        public string VatNumber { get; set; }
        public decimal? VatRate { get; set; }
        public string Number { get; set; }
        public string CompanyNumber { get; set; }
        public CISTaxStatus TaxStatus { get; set; }
        public bool? ManuallyEntered { get; set; }
        public DateTime? VerifiedDate { get; set; }
    }
}
