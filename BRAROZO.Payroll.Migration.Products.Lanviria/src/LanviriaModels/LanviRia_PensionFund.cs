/*
 * Reads one pension fund row from an OLE DB reader into typed properties, then maps the stored
 * provider number onto the common PensionProvider value and a file output option. The constructor
 * fills every property through PopulateFromReader, where PensionType decides whether the
 * percentage or the flat contribution fields are read. CreateAdjustmentBasics turns the fund's
 * settings into a company adjustment for either the employee or the employer side.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.Products.Lanviria.Extensions;
using System.Data.OleDb;

namespace BRAROZO.Payroll.Migration.Products.Lanviria.LanviriaModels
{
    public class LanviRia_PensionFund
    {
        public int RefNo { get; set; }
        public string FundName { get; set; }
        public bool Taxable { get; set; }
        public bool NIable { get; set; }
        /// <summary>
        /// EE, ER, RR or PEN
        /// </summary>
        public string SchemeType { get; set; }
        public decimal EEs_Percent { get; set; }
        public decimal ERs_Percent { get; set; }
        public decimal EEs_Value { get; set; }
        public decimal ERs_Value { get; set; }
        public bool EEs_Limit { get; set; }
        public bool ERs_Limit { get; set; }
        public bool TaxReliefAtSource { get; set; }
        public bool IsQualifyingScheme { get; set; }
        /// <summary>
        /// Cast from the stored integer, so a number outside the enum reaches the default branches
        /// of both mapping properties below.
        /// </summary>
        public LanviRiaPensionProviders ProviderRefNo { get; set; }
        public LanviriaPensionType PensionType { get; set; }
        public string UserCode { get; set; }
        public string NowERCode { get; set; }
        public string NowPayCode { get; set; }
        public string PAPCode { get; set; }
        public string BCECodeText { get; set; }
        /// <summary>
        /// LegalAndGeneral and any unrecognised value map to NotSet, while both AvivaAME and Aviva
        /// map to the single Aviva provider.
        /// </summary>
        public PensionProvider PensionProvider
        {
            get
            {
                switch (ProviderRefNo)
                {
                    case LanviRiaPensionProviders.NotSet:
                        return PensionProvider.NotSet;
                    case LanviRiaPensionProviders.AEGON:
                        return PensionProvider.Aegon;
                    case LanviRiaPensionProviders.LegalAndGeneral:
                        return PensionProvider.NotSet;
                    case LanviRiaPensionProviders.NEST:
                        return PensionProvider.Nest;
                    case LanviRiaPensionProviders.Now:
                        return PensionProvider.Now;
                    case LanviRiaPensionProviders.PeoplePension:
                        return PensionProvider.PeoplePension;
                    case LanviRiaPensionProviders.ScottishLife:
                        return PensionProvider.ScottishLife;
                    case LanviRiaPensionProviders.ScottishWidows:
                        return PensionProvider.ScottishWidows;
                    case LanviRiaPensionProviders.StandardLife:
                        return PensionProvider.StandardLife;
                    case LanviRiaPensionProviders.AvivaAME:
                        return PensionProvider.Aviva;
                    case LanviRiaPensionProviders.Aviva:
                        return PensionProvider.Aviva;
                    default: return PensionProvider.NotSet;
                }
            }
        }
        /// <summary>
        /// NotSet, AEGON, LegalAndGeneral, AvivaAME and any value outside the enum all give -1.
        /// </summary>
        public int FileOutputOption
        {
            get
            {
                switch (ProviderRefNo)
                {
                    case LanviRiaPensionProviders.NotSet:
                        return -1;
                    case LanviRiaPensionProviders.AEGON:
                        return -1;
                    case LanviRiaPensionProviders.LegalAndGeneral:
                        return -1;
                    case LanviRiaPensionProviders.NEST:
                        return 2; // Nest XLS (amounts) -> IUK: 2 - Amounts
                    case LanviRiaPensionProviders.Now:
                        return 3; // Now XML -> Category
                    case LanviRiaPensionProviders.PeoplePension:
                        return 2; // Nest XLS (People's Pension only) -> IUK: 2 - Amounts
                    case LanviRiaPensionProviders.ScottishLife:
                        return 3; // ScottishLife Categories -> IUK 3 - Category
                    case LanviRiaPensionProviders.ScottishWidows:
                        return 3;  // ScottishWidows Categories -> IUK 3 - Category
                    case LanviRiaPensionProviders.StandardLife:
                        return 3;
                    case LanviRiaPensionProviders.AvivaAME:
                        return -1;
                    case LanviRiaPensionProviders.Aviva:
                        return 2; // IUK 2 - Amounts
                    default: return -1;
                }
            }
        }

        /// <summary>
        /// Chooses which side of the fund an adjustment describes, which changes its code prefix
        /// and description.
        /// </summary>
        private enum PensionEEsOrERs
        {
            Employees,
            Employers
        }

        /// <summary>
        /// The prefix is PENE or PPEE for employees and PENR or PPER for employers, with the first
        /// of each pair used only for Percentage funds, and RefNo is appended; for example, RefNo 3
        /// on the employer side of a Global fund gives "PPER3". DefaultRate takes percent for
        /// Percentage funds and value otherwise. TaxRelief comes from the caller, but
        /// SubtractBasicTax always comes from the fund's TaxReliefAtSource.
        /// </summary>
        private Lanviria_CompanyAdjustment CreateAdjustmentBasics(PensionEEsOrERs pensionEEsOrERs, decimal percent, decimal value, bool taxRelief, LanviriaPensionType pensionType)
        {
            var basicAdjustment = new Lanviria_CompanyAdjustment
            {
                AdjustmentCode = (pensionEEsOrERs == PensionEEsOrERs.Employees ? pensionType == LanviriaPensionType.Percentage ? "PENE" : "PPEE" : pensionType == LanviriaPensionType.Percentage ? "PENR" : "PPER") + RefNo,
                Description = (pensionEEsOrERs == PensionEEsOrERs.Employees ? "EEs" : "ERs") + " " + FundName,
                Tax = Taxable,
                Niable = NIable,
                TaxRelief = taxRelief,
                DefaultRate = pensionType == LanviriaPensionType.Percentage ? percent : value,
                SubtractBasicTax = TaxReliefAtSource,
            };
            return basicAdjustment;
        }

        /// <summary>
        /// Builds the fund from the row the reader is currently positioned on.
        /// </summary>
        public LanviRia_PensionFund(OleDbDataReader dataReader)
        {
            PopulateFromReader(dataReader);
        }
        /// <summary>
        /// Each Read call passes a column name and a default of the wanted type, which fixes the
        /// property's type.
        /// </summary>
        private void PopulateFromReader(OleDbDataReader dataReader)
        {
            // RefNo becomes the suffix of every adjustment code built by CreateAdjustmentBasics.
            RefNo = dataReader.Read("RefNo", 0);
            // Must be read before the contribution fields, because each of them branches on
            // PensionType.
            PensionType = (LanviriaPensionType)dataReader.Read("PENSIONFLAT_NEW", 0);
            FundName = dataReader.Read("Name", default(string));
            UserCode = dataReader.Read("UserCode", default(string));
            Taxable = dataReader.Read("TAX", false);
            NIable = dataReader.Read("NI", false);

            // The stored contribution is multiplied by 100, so a stored 0.05 becomes 5. Individual
            // and Global funds keep both percentages at zero.
            EEs_Percent = PensionType == LanviriaPensionType.Percentage ? dataReader.Read("EMP_Contrib", default(decimal)) * 100 : decimal.Zero;
            ERs_Percent = PensionType == LanviriaPensionType.Percentage ? dataReader.Read("EPR_Contrib", default(decimal)) * 100 : decimal.Zero;

            // Flat amounts are taken unscaled, and only for non-Percentage funds, so exactly one
            // of the percent or value pairs can be non-zero.
            EEs_Value = PensionType != LanviriaPensionType.Percentage ? dataReader.Read("EMP_Flat", default(decimal)) : decimal.Zero;
            ERs_Value = PensionType != LanviriaPensionType.Percentage ? dataReader.Read("EPR_Flat", default(decimal)) : decimal.Zero;

            EEs_Limit = dataReader.Read("EMP_Limit", false);
            ERs_Limit = dataReader.Read("EPR_Limit", false);

            // Feeds SubtractBasicTax on every adjustment built from this fund.
            TaxReliefAtSource = dataReader.Read("Emp_Rebate", false);
            IsQualifyingScheme = dataReader.Read("AEValid", false);

            // Read as a plain integer and cast, relying on the enum order below.
            ProviderRefNo = (LanviRiaPensionProviders)dataReader.Read("ProviderRefNo", 0);
            NowERCode = dataReader.Read("NowERCode", default(string));
            NowPayCode = dataReader.Read("NowPayCode", default(string));
            PAPCode = dataReader.Read("PAPCode", default(string));
            BCECodeText = dataReader.Read("BCECodeText", default(string));
        }

        /// <summary>
        /// Members take implicit values from 0 upwards, so a stored 3 is NEST and a stored 10 is
        /// Aviva.
        /// </summary>
        public enum LanviRiaPensionProviders
        {
            NotSet,
            AEGON,
            LegalAndGeneral,
            NEST,
            Now,
            PeoplePension,
            ScottishLife,
            ScottishWidows,
            StandardLife,
            AvivaAME,
            Aviva
        }
        /// <summary>
        /// Only Percentage (0) is tested anywhere in this class, so Individual and Global behave
        /// alike and read the flat columns.
        /// </summary>
        public enum LanviriaPensionType
        {
            Individual = -2,
            Global = -1,
            Percentage = 0
        }
    }
}
