namespace BRAROZO.Payroll.Migration.Products.PAYEMaster.Services.SourceService
{
    /// <summary>
    /// The attachment order types PAYEMaster stores, in the order of its codes 1 to 14.
    /// </summary>
    public enum PayeMasterAttachmentType
    {
        StudentLoan = 1,
        DeoCSA,
        CouncilTax,
        CommunityChg,
        EarningsArrestment,
        FinesFixedDednAEO,
        PriorityOrder,
        NonPriorityOrder,
        Other,
        DeoNewPEP,
        DirectEarningsDEA,
        PostgraduateLoan,
        CouncilTaxWales,
        DEAHigher
    }

    /// <summary>
    /// PAYEMaster's statutory leave codes.
    /// </summary>
    public enum PayeMasterStatutoryLeaveType
    {
        SSP,
        SMP,
        SAP,
        OSPP,
        OSPPA,
        ASPP,
        ASPPA,
        ShPP,
        SPBP,
        SNCP
    }

    /// <summary>
    /// PAYEMaster's automatic enrolment assessment of a worker.
    /// </summary>
    public enum PayeMasterAEWorkerStatus
    {
        None,
        EligibleJobHolder,
        NonEligibleJobHolder,
        EntitledWorker,
        Exclude
    }
}
