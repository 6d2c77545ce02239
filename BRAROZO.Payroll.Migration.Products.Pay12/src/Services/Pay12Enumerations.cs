namespace BRAROZO.Payroll.Migration.Products.Pay12.Services
{
    /// <summary>
    /// The frequencies a fixed pay element's PaymentFreq names.
    /// </summary>
    public enum PaymentFrequency
    {
        Period,
        Week,
        Month,
        Year
    }

    /// <summary>
    /// The sequence numbers of the attachment-of-earnings pay elements, one for each element code
    /// the attachments are read from. Nothing in these files gives the product's own numbers, so
    /// these follow its pattern of four-digit sequences in a block of their own.
    /// </summary>
    public enum AttachmentOfEarnings
    {
        AOE = 7801,
        AEO = 7802,
        AOENP = 7803,
        DOE = 7804,
        CMA = 7805,
        EA = 7806,
        DEA = 7807,
        HDEA = 7808,
        CTPRE98 = 7809,
        CTPRE07 = 7810,
        CTPOST07 = 7811,
        CTWALES = 7812
    }
}
