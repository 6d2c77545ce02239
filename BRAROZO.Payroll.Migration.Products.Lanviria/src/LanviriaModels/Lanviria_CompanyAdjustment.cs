/*
 * Models a company-level payroll adjustment definition read from Lanviria and derives the flags
 * and numeric codes the migration needs from its code, payment, tax and NI settings. Most derived
 * values are recomputed on each access, and the pension prefixes PENE, PPEE, PENR and PPER steer
 * System, ReportGroup, SubClassification and AdjustmentCategory. The prefix checks use StartsWith,
 * which is case-sensitive and throws on a null AdjustmentCode, so these properties need a
 * populated code.
 */
using System.Data.OleDb;
using BRAROZO.Payroll.Migration.Products.Lanviria.Extensions;

namespace BRAROZO.Payroll.Migration.Products.Lanviria.LanviriaModels
{
    public class Lanviria_CompanyAdjustment
    {
        private int _system;

        public int ID { get; set; }
        public int RecordType { get; set; }
        public string AdjustmentCode { get; set; }
        public string Description { get; set; }
        public bool Payment { get; set; }
        public bool Tax { get; set; }
        public bool Niable { get; set; }
        public bool Pensionable { get; set; }
        public bool Prp { get; set; }
        public string Units { get; set; }

        public int System
        {
            get
            {
                // PENE and PPEE codes report System 0 whatever value is stored, which keeps them
                // clear of the System == 2 exclusion in IsPayment and IsDeduction.
                if (AdjustmentCode.StartsWith("PENE") || AdjustmentCode.StartsWith("PPEE"))
                {
                    return 0;
                }
                return _system;
            }
            set { _system = value; }
        }

        public bool Global { get; set; }
        public decimal DefaultRate { get; set; }
        public decimal DefaultQuantity { get; set; }
        public int ExtraType { get; set; }
        public string NomCred { get; set; }
        public string NomDebt { get; set; }
        public string CcCredit { get; set; }
        public string CcDebit { get; set; }
        public bool Deptsplit { get; set; }
        public string BaseElement { get; set; }
        public decimal BaseFactor { get; set; }
        public bool Benefit { get; set; }
        public bool Qual { get; set; }
        public bool TaxRelief { get; set; }
        public bool SubtractBasicTax { get; set; }

        /// <summary>
        /// PENE and PPEE prefixes give 1, PENR and PPER give 2, and any other code gives 0; for
        /// example "PPER01" returns 2.
        /// </summary>
        public int ReportGroup
        {
            get
            {
                if (AdjustmentCode.StartsWith("PENE") || AdjustmentCode.StartsWith("PPEE"))
                {
                    return 1;
                }
                if (AdjustmentCode.StartsWith("PENR") || AdjustmentCode.StartsWith("PPER"))
                {
                    return 2;
                }
                return 0;
            }
        }
        public int CalculationBasis => IsPension ? 6 : 0;
        /// <summary>
        /// Both pension-only values are 0 for every non-pension code.
        /// </summary>
        public int Classification => IsPension ? 2 : 0;

        /// <summary>
        /// Only percentage pensions (PENE or PENR prefix) with TaxRelief set return 7.
        /// </summary>
        public int RangeSetting
        {
            get
            {
                if (IsPercentagePension && TaxRelief)
                {
                    return 7;
                }
                return 0;
            }
        }

        /// <summary>
        /// Pension codes are classified by their Tax, Niable and TaxRelief combination; for example
        /// Tax true, Niable false and TaxRelief true gives 6. Non-pension codes fall through to
        /// fixed values for TERM and SPOR, then ExtraType 10001, then the deduction or payment
        /// default.
        /// </summary>
        public int SubClassification
        {
            get
            {
                if (IsPension)
                {
                    if (Tax && Niable && TaxRelief) return 7;
                    if (Tax && !Niable && TaxRelief) return 6;
                    if (!Tax && !Niable && TaxRelief) return 8;
                    if (Tax && Niable && !TaxRelief) return 5;
                    if (Tax && !Niable && !TaxRelief) return 1;
                    if (!Tax && !Niable && !TaxRelief) return 0;
                    // Combinations not listed above, such as not taxable but NI-able, fall back to
                    // 1.
                    return 1;
                }

                if (AdjustmentCode.EqualsString("TERM", global::System.StringComparison.OrdinalIgnoreCase)) return 10;
                if (AdjustmentCode.EqualsString("SPOR", global::System.StringComparison.OrdinalIgnoreCase)) return 13;
                if (ExtraType == 10001) return 4;
                return IsDeduction ? 1 : 0;
            }
        }

        public override string ToString()
        {
            return Description;
        }

        public bool IsPension => AdjustmentCode.IsLanviriaPension();
        public bool IsPercentagePension => IsPension && (AdjustmentCode.StartsWith("PENE") || AdjustmentCode.StartsWith("PENR"));
        /// <summary>
        /// Only RecordType 1 or 2 with HOURS units, in any case, counts as a rate.
        /// </summary>
        public bool IsRate => (RecordType == 1 || RecordType == 2) && Units.EqualsString("HOURS", global::System.StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Only RecordType 1 rows with one of the six listed codes, matched case-insensitively,
        /// count as statutory payments.
        /// </summary>
        public bool IsStatPayment => RecordType == 1 && (
                                         AdjustmentCode.EqualsString("SPBP", global::System.StringComparison.OrdinalIgnoreCase) ||
                                         AdjustmentCode.EqualsString("SAPA", global::System.StringComparison.OrdinalIgnoreCase) ||
                                         AdjustmentCode.EqualsString("SPPA", global::System.StringComparison.OrdinalIgnoreCase) ||
                                         AdjustmentCode.EqualsString("SAPP", global::System.StringComparison.OrdinalIgnoreCase) ||
                                         AdjustmentCode.EqualsString("SMPP", global::System.StringComparison.OrdinalIgnoreCase) ||
                                         AdjustmentCode.EqualsString("SSPD", global::System.StringComparison.OrdinalIgnoreCase)
                                     );

        public bool IsSalary => AdjustmentCode.EqualsString("BASM", global::System.StringComparison.OrdinalIgnoreCase);
        public bool IsTermination => AdjustmentCode.EqualsString("TERM", global::System.StringComparison.OrdinalIgnoreCase) || AdjustmentCode.EqualsString("TERMINATION", global::System.StringComparison.OrdinalIgnoreCase);
        public bool IsAccruedHolidayPay => AdjustmentCode.EqualsString("HOCA", global::System.StringComparison.OrdinalIgnoreCase);
        public bool IsSportingTestimonial => AdjustmentCode.EqualsString("SPOR", global::System.StringComparison.OrdinalIgnoreCase);
        bool IsSystemAdjustment => System != 2;

        /// <summary>
        /// BASM never counts as a payment here, so salary gets AdjustmentType 1 even when Payment
        /// is true.
        /// </summary>
        public bool IsPayment => System != 2 && Payment && !IsSalary;
        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this reads as (System != 2 and not a payment) or a
        /// pension; a pension code therefore counts as a deduction even when Payment is set.
        /// </summary>
        public bool IsDeduction => System != 2 && !Payment || IsPension;
        public int AdjustmentType => IsPayment ? 0 : 1;

        /// <summary>
        /// Benefit takes precedence, then the PENR and PPER codes, then the Tax and NI combination;
        /// for example Benefit false, code "BONU", Tax true and Niable false gives 1.
        /// </summary>
        public int AdjustmentCategory
        {
            get
            {
                if (Benefit) return 13;
                if (AdjustmentCode.StartsWith("PENR") || AdjustmentCode.StartsWith("PPER")) return 4;
                if (Tax && Niable) return 0;
                if (Tax && !Niable) return 1;
                if (!Tax && Niable) return 2;
                if (!Tax && !Niable) return 3;
                return 0;
            }
        }

        public Lanviria_CompanyAdjustment()
        {
        }

        public Lanviria_CompanyAdjustment(OleDbDataReader dataReader)
        {
            PopulateFromReader(dataReader);
        }

        private void PopulateFromReader(OleDbDataReader dataReader)
        {
            ID = dataReader.Read("RefNo", 0);
            RecordType = dataReader.Read("RecordType", 0);
            AdjustmentCode = dataReader.Read("Code", (string)null);
            Description = dataReader.Read("Description", (string)null);
            // AddSub is inverted: a true flag gives Payment false, and the false default gives
            // Payment true.
            Payment = !dataReader.Read("AddSub", false);
            Tax = dataReader.Read("Tax", false);
            Niable = dataReader.Read("NI", false);
            Pensionable = dataReader.Read("Pensions", false);
            Prp = dataReader.Read("PRP", false);
            Units = dataReader.Read("UNITS", (string)null);
            // This goes through the System setter, so the stored value is kept even for the
            // pension codes whose getter returns 0.
            System = dataReader.Read("SYSTEM", 0);
            Global = dataReader.Read("GLOBAL", false);
            DefaultRate = dataReader.Read("DEFAULTRATE", default(decimal));
            DefaultQuantity = dataReader.Read("DEFAULTQUANTITY", default(decimal));
            ExtraType = dataReader.Read("EXTRATYPE", 0);
            NomCred = dataReader.Read("NOMCRED", (string)null);
            NomDebt = dataReader.Read("NOMDEBT", (string)null);
            CcCredit = dataReader.Read("CC_CREDIT", (string)null);
            CcDebit = dataReader.Read("CC_DEBIT", (string)null);
            Deptsplit = dataReader.Read("DEPTSPLIT", false);
            BaseElement = dataReader.Read("BASE_ELEMENT", (string)null);
            BaseFactor = dataReader.Read("BASE_FACTOR", default(decimal));
            Benefit = dataReader.Read("Benefit", false);
            Qual = dataReader.Read("QUAL", false);
        }
    }
}
