/*
 * Enumerations that name the integer codes the source database stores for adjustment classes,
 * pension and payment kinds, statutory leave, P11D categories, value types and student loan plans,
 * so each member's numeric value must match the stored number.
 */
namespace BRAROZO.Payroll.Migration.Products.EldaFen.Services
{
    /// <summary>
    /// The codes EldaFen keeps beside those it shares with Earnie, by the numbers it stores.
    /// </summary>
    /// <summary>
    /// Plain payments and deductions are 0 and pensions 2, as the queries on CompanyAdjustments read them.
    /// </summary>
    public enum AdjustmentClassification
    {
        None = 0,
        AttachmentOfEarningsOrder = 1,
        Pension = 2
    }

    public enum AdjustmentPensionType
    {
        /// <summary>
        /// Members take implicit values from 0 in order, so NetPayArrangement is 1 and
        /// EmployersNICSaving is 7; reordering or inserting shifts every later code.
        /// </summary>
        None,
        NetPayArrangement,
        PersonalPension,
        AutoEnrolTaxReflief,
        AutoEnrolNoTaxRelief,
        AVC,
        FSAVC,
        EmployersNICSaving
    }

    public enum AdjustmentPaymentType
    {
        /// <summary>
        /// Implicit values run from 0, giving Loan 2 and DisplayItemDeduction 12.
        /// </summary>
        None,
        NetToGross,
        Loan,
        SickPayContra,
        Termination,
        SportingTestimonial,
        StudentLoanRefund,
        PostGraduateStudentLoanRefund,
        FlexiDifferencePension,
        FlexiDifferenceDeathBenefit,
        SeriousIllHealthComm,
        DisplayItemPayment,
        DisplayItemDeduction
    }

    /// <summary>
    /// The sub-classification of an adjustment that is a loan repayment.
    /// </summary>
    public enum CommonAdjustmentSubType
    {
        /// <summary>
        /// Takes its number from AdjustmentPaymentType.Loan, so it is 2 and changes if that enum is
        /// reordered.
        /// </summary>
        Loan = AdjustmentPaymentType.Loan
    }

    public enum AdjustmentReportGroup
    {
        None,
        PenEmployee,
        PenEmployer
    }

    public enum BusinessStatutoryLeaveTypes
    {
        None = 0,
        Maternity = 1,
        Adoption = 2,
        Paternity = 3,
        Paternity_Adoption = 4,
        /// <summary>
        /// Values 5 and 6 are skipped, so casting either stored number gives an unnamed value.
        /// </summary>
        NoneOrSharedParental = 7
    }

    public enum IPB_P11dCategory
    {
        /// <summary>
        /// Implicit numbering runs from None 0 and Unspecified 1 to Unused 35.
        /// </summary>
        None,
        Unspecified,
        AssetsTransferredToYou,
        PaymentMadeForYou,
        Vouchers,
        CreditCards,
        LivingAccommodation,
        MileageAllowance,
        CarBenefit,
        FuelBenefit,
        CompanyVan,
        VanFuelBenefit,
        InterestFreeLoan,
        LowInterestLoan,
        PrivateMedicalDentalInsurance,
        QualifyingRelocationExpenses,
        NonQualifyingRelocationExpense,
        ServicesProvided,
        AssetsProvidedForPrivateUse,
        ShareOptions,
        TravelAndSubsistence,
        Entertainment,
        GeneralExpensesAllowanceForBusinessTravel,
        HomeTelephoneRental,
        HomeTelephoneCharges,
        ChauffeursWages,
        SubscriptionsAndFees,
        EducationalAssistance,
        NurseryPlace,
        GiftsInKind,
        IncomeTaxPaidDirectorsOnly,
        LivingExpense,
        BalancingCharges,
        OtherBenefits,
        OtherExpenses,
        Unused
    }

    public enum PaymentDeductionValueType
    {
        None,
        Class1A,
        Termination,
        SportingTestimonial
    }

    public enum StudentLoanType
    {
        /// <summary>
        /// No member is 0, so default(StudentLoanType) is an unnamed value.
        /// </summary>
        Undergraduate = 1,
        Postgraduate = 2
    }
}
