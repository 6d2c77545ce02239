namespace BRAROZO.Payroll.Migration.Products.Earnie.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// The attachment orders Earnie keeps by category number.
        /// </summary>
        public enum AttachmentOrderType
        {
            Other,
            CouncilTaxEW,
            CouncilTaxEW1998,
            CouncilTaxEW2007,
            CouncilTaxScotland,
            CouncilTaxWales,
            Fine,
            DEA,
            DEAHigh,
            DEAFixed
        }
    }
}
