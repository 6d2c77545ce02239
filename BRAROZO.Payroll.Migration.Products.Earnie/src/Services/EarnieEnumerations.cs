/*
 * Names the numeric codes Earnie stores in its company databases, so that reads can cast a stored
 * integer straight to a member. Members without an explicit value count up from 0 in declaration
 * order, so inserting or reordering members changes which stored code each name reads.
 */
namespace BRAROZO.Payroll.Migration.Products.Earnie.Services
{
    /// <summary>
    /// The codes Earnie keeps in its company databases, by the numbers it stores.
    /// </summary>
    public enum AdjustmentType
    {
        /// <summary>
        /// These are stored as 0, 1 and 2, in this order.
        /// </summary>
        Payment,
        Deduction,
        DeductionPlusInterest
    }

    public enum AdjustmentCalculationBasis
    {
        /// <summary>
        /// OnActualValue is 0 and PensionableEarningsPension is 10; each member's code is its
        /// position.
        /// </summary>
        OnActualValue,
        PercentageHierarchical,
        PercentageOfSpecified,
        DisplayOnlyRatePerUnit,
        BasedOnPreviousDisplayedRate,
        SSPContra,
        ValueTimesPeriodsPaid,
        ValueTimesSpecifiedRate,
        Programmable,
        PercentageAutoEnrolment,
        PensionableEarningsPension
    }

    /// <summary>
    /// Earnie's adjustment categories; employer pensions are the display-only items (4) and the
    /// teachers' employer pension (28).
    /// </summary>
    public enum AdjustmentCategory
    {
        /// <summary>
        /// Positions are the codes: ApplyBeforeTaxAndNICalc is 0, TeachersPension 22,
        /// TeachersPensionER 28 and SportingTestimonial 35.
        /// </summary>
        ApplyBeforeTaxAndNICalc,
        ApplyAfterTaxAndNICalc,
        ApplyBeforeTaxCalcOnly,
        ApplyBeforeNICalcOnly,
        DisplayOnly,
        LinkedToPreviousItem,
        NetToGross,
        NetToGrossSingle,
        PayAdvance,
        TaxablePaymentInKind,
        NIablePaymentInKind,
        BothPaymentInKind,
        SickDayDeduction,
        AoEFine,
        CommunityChargeAOEEnglandWales,
        CommunityChargeAOEEnglandWales1998,
        CommunityChargeAOEEnglandWales2007,
        CommunityChargeAOEScotland,
        CouncilTaxWales,
        DirectEarningsAttachment,
        DirectEarningsAttachmentValue,
        DirectEarningsAttachmentHighRate,
        TeachersPension,
        LGPSEnglandWales,
        LGPSScotland,
        FlexiblePensionRightsTaxable,
        FlexiblePensionRightsNonTaxable,
        PensionDeathBenefitTaxable,
        TeachersPensionER,
        PensionDeathBenefitNonTaxable,
        IllHealthTaxable,
        IllHealthNonTaxable,
        StudentLoanRefund,
        PostGraduateStudentLoanRefund,
        Termination,
        SportingTestimonial
    }

    public enum AdjustmentRangeSetting
    {
        None
    }

    public enum AdjustmentCleardown
    {
        ClearAnnually
    }

    public enum E32_BenefitType
    {
        OtherExpenses,
        PrivateMedical
    }

    public enum EarnieStatutoryLeaveTypes
    {
        /// <summary>
        /// Codes 5 and 6 have no member, so a stored 5 or 6 still casts to this type but matches no
        /// name.
        /// </summary>
        None = 0,
        Maternity = 1,
        Adoption = 2,
        Paternity = 3,
        Paternity_Adoption = 4,
        SharedParental = 7
    }

    public enum PostponementType
    {
        /// <summary>
        /// None is 0 and Days is 1, counting up to NextPlusTwo at 6.
        /// </summary>
        None,
        Days,
        Weeks,
        Months,
        NextPeriod,
        NextPlusOne,
        NextPlusTwo
    }

    public enum BusinessEmploymentStatus
    {
        /// <summary>
        /// EldaFen's DefaultsEmploymentStatusFromBusiness casts the Status column to this type, so
        /// Normal to Deceased are codes 0 to 5.
        /// </summary>
        Normal,
        Casual,
        Occasional,
        Termly,
        NICHoliday,
        Deceased
    }

    /// <summary>
    /// The fields of an employee defaults record; each name is also the column that holds it.
    /// </summary>
    public enum EmployeeDefaultsFieldID
    {
        /// <summary>
        /// EldaFen's FieldsInUseFromDatabase casts each number of a '*'-separated list to this
        /// type, and the defaults readers pass a member's name as the column to read. Renaming a
        /// member therefore changes the column that is read.
        /// </summary>
        None = 0,
        Title = 1,
        DepartmentNo = 2,
        Male = 3,
        Status = 4,
        TaxCode = 5,
        Week1 = 6,
        NICode = 7,
        Director = 8,
        PayPeriod = 9,
        PayMethod = 10,
        RoundingActive = 11,
        AccessLevel = 12,
        Salary = 13,
        AccountGroups = 14,
        NextPayPeriod = 15,
        HolidayPeriod = 16,
        HolidayRate = 17,
        HolidayEntitlement = 18,
        HolidayLeft = 19,
        SCONNumber = 20,
        JobTitle = 21,
        ContractType = 22,
        ContractedHoursPerWeek = 23,
        ContractedDaysPerWeek = 24,
        AverageHoursPerWeek = 25,
        AverageWeeklyEarnings = 26,
        OneDiaryDayRepresents = 27,
        ContractualTaken = 28,
        EnhancedHolidayRate = 29,
        EnhancedRateEntitlement = 30,
        EnhancedRateTaken = 31,
        EnhancedRateRemaining = 32,
        OffsetBasicFromHolidayPay = 33
    }
}
