/*
 * Holds one employee's additional payment or deduction row from a Lanviria OLE DB query, mapping
 * each source column onto a typed property through the Read extension with a per-column default.
 */
using System;
using System.Data.OleDb;
using BRAROZO.Payroll.Migration.Products.Lanviria.Extensions;

namespace BRAROZO.Payroll.Migration.Products.Lanviria.LanviriaModels
{
    public class LanviRia_EmployeeStandardAdjustments
    {
        public int RefNo { get; set; }
        public string EmployeeID { get; set; }
        public string AddPay_type { get; set; }
        public decimal Quantity { get; set; }
        public string Units { get; set; }
        public decimal Amount { get; set; }
        public decimal OriginalAmount { get; set; }
        public int RecordType { get; set; }
        public decimal YearToDate { get; set; }
        public bool IsStandard { get; set; }
        public decimal HoursToDate { get; set; }
        public DateTime IssueDate { get; set; }
        public string Reference { get; set; }
        /// <summary>
        /// Computed from AddPay_type on every access, so it follows later changes to that property.
        /// </summary>
        public bool IsPension => AddPay_type.IsLanviriaPension();

        public LanviRia_EmployeeStandardAdjustments()
        {

        }

        public LanviRia_EmployeeStandardAdjustments(OleDbDataReader dbReader)
        {
            PopulateFromReader(dbReader);
        }

        public void PopulateFromReader(OleDbDataReader dataReader)
        {
            RefNo = dataReader.Read("REFNO", 0);
            EmployeeID = dataReader.Read("EMPID", (string)null);
            AddPay_type = dataReader.Read("ADDPAY_TYPE", (string)null);
            // The source "Repeat" flag is what marks an adjustment as standard.
            IsStandard = dataReader.Read("Repeat", false);
            Quantity = dataReader.Read("QUANTITY", default(decimal));
            Units = dataReader.Read("Units", (string)null);
            Amount = dataReader.Read("AMOUNT", default(decimal));
            // OriginalAmount comes from the "Deduction" column, kept apart from the "AMOUNT"
            // value.
            OriginalAmount = dataReader.Read("Deduction", default(decimal));
            RecordType = dataReader.Read("ADDPAY_RECORDTYPE", 0);
            YearToDate = dataReader.Read("YTD", default(decimal));
            IssueDate = dataReader.Read("IssueDate", default(DateTime));
            Reference = dataReader.Read("Reference", (string)null);
            // Hours to date is taken from "HTD" only when Units is HOURS in any letter case; for
            // any other unit it stays 0. Units is assigned above, so this line must stay after it.
            HoursToDate = Units.EqualsString("HOURS", StringComparison.OrdinalIgnoreCase) ? dataReader.Read("HTD", default(decimal)) : 0;
        }
    }
}
