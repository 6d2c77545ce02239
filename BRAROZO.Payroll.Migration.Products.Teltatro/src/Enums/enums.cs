/*
 * Declares the enumerations the payroll migration uses for Ae handling, attachment orders,
 * benefits, CIS, bank payment CSV formats, calendar months, countries and employee status, plus
 * the choices of destination environment, migration step and pay code option. Most enums give each
 * member an EnumMember attribute whose Value matches the member name exactly. Serializers that
 * honour System.Runtime.Serialization attributes read and write that Value text. No member is
 * given an explicit number, so each enum counts from 0 in declaration order, and its default value
 * is its first member. Reordering or inserting members changes stored integers even though the
 * text forms stay the same.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    /// <summary>Used to drive the automatic enrolment process</summary>
    public enum AeAction
    {
        /// <summary>
        /// As the first member, NoChange is also default(AeAction), so an AeAction field that is
        /// never assigned reads as NoChange rather than as a missing value.
        /// </summary>
        [EnumMember(Value = "NoChange")]
        NoChange,
        [EnumMember(Value = "Enrol")]
        Enrol,
        [EnumMember(Value = "Exit")]
        Exit,
        [EnumMember(Value = "Inconclusive")]
        Inconclusive,
        [EnumMember(Value = "Postpone")]
        Postpone
    }


    /// <summary>
    /// Shares the member name Enrol and its text with AeAction, but the two are separate types with
    /// different numbers: AeEmployeeState.Enrol is 8 while AeAction.Enrol is 1. Converting between
    /// them by casting the integer would therefore pick the wrong member, so any conversion has to
    /// go by name.
    /// </summary>
    public enum AeEmployeeState
    {
        [EnumMember(Value = "Automatic")]
        Automatic,
        [EnumMember(Value = "OptOut")]
        OptOut,
        [EnumMember(Value = "OptIn")]
        OptIn,
        [EnumMember(Value = "VoluntaryJoiner")]
        VoluntaryJoiner,
        [EnumMember(Value = "ContractualPension")]
        ContractualPension,
        [EnumMember(Value = "CeasedMembership")]
        CeasedMembership,
        [EnumMember(Value = "Leaver")]
        Leaver,
        [EnumMember(Value = "Excluded")]
        Excluded,
        [EnumMember(Value = "Enrol")]
        Enrol
    }

    /// <summary>
    /// Represents the exemption exclusion code that applies to an employee in relation to AE
    /// </summary>
    public enum AeExclusionCode
    {
        /// <summary>
        /// NotKnown is value 0, so an AeExclusionCode that is never set reads as NotKnown.
        /// </summary>
        [EnumMember(Value = "NotKnown")]
        NotKnown,
        [EnumMember(Value = "NotAWorker")]
        NotAWorker,
        [EnumMember(Value = "NotWorkingInUk")]
        NotWorkingInUk,
        [EnumMember(Value = "NoOrdinarilyWorkingInUk")]
        NoOrdinarilyWorkingInUk,
        [EnumMember(Value = "OutsideOfAgeRange")]
        OutsideOfAgeRange,
        [EnumMember(Value = "SingleEmployee")]
        SingleEmployee,
        /// <summary>
        /// Each in-past-12-months member and its plain counterpart are distinct members with
        /// distinct text, so the two are never merged when serialized.
        /// </summary>
        [EnumMember(Value = "CeasedActiveMembershipInPast12Mo")]
        CeasedActiveMembershipInPast12Mo,
        [EnumMember(Value = "CeasedActiveMembership")]
        CeasedActiveMembership,
        [EnumMember(Value = "ReceivedWulsInPast12Mo")]
        ReceivedWulsInPast12Mo,
        [EnumMember(Value = "ReceivedWuls")]
        ReceivedWuls,
        [EnumMember(Value = "Leaving")]
        Leaving,
        [EnumMember(Value = "TaxProtection")]
        TaxProtection,
        [EnumMember(Value = "CisSubContractor")]
        CisSubContractor,
    }

    /// <summary>
    /// Four members numbered 0 to 3; Eligible is the default value.
    /// </summary>
    public enum AeStatus
    {
        [EnumMember(Value = "Eligible")]
        Eligible,
        [EnumMember(Value = "NonEligible")]
        NonEligible,
        [EnumMember(Value = "Entitled")]
        Entitled,
        [EnumMember(Value = "NoDuties")]
        NoDuties
    }

    /// <summary>
    /// Members B1 to B3 hold the values 0 to 2 and serialize as their own names.
    /// </summary>
    public enum AeStatutoryLetter
    {
        [EnumMember(Value = "B1")]
        B1,
        [EnumMember(Value = "B2")]
        B2,
        [EnumMember(Value = "B3")]
        B3
    }


    /// <summary>
    /// The annual rounding rule for an Attachment Order
    /// </summary>
    public enum AnnualRoundingRule
    {
        /// <summary>
        /// RoundOff comes first, so it is the value of an AnnualRoundingRule field that is never
        /// assigned.
        /// </summary>
        [EnumMember(Value = "RoundOff")]
        RoundOff,
        [EnumMember(Value = "Exact")]
        Exact,
        [EnumMember(Value = "RoundUp")]
        RoundUp,
        [EnumMember(Value = "RoundDown")]
        RoundDown
    }

    ///<summary>Used to drive the auto-enrolment process</summary>
    public enum AssumedPensionablePay
    {
        /// <summary>
        /// This member has the same name as its enum, so code must write it in full as
        /// AssumedPensionablePay.AssumedPensionablePay.
        /// </summary>
        [EnumMember(Value = "AssumedPensionablePay")]
        AssumedPensionablePay,
        [EnumMember(Value = "NormalPay")]
        NormalPay,
        [EnumMember(Value = "HigherOfTheTwo")]
        HigherOfTheTwo
    }

    /// <summary>
    /// Twenty order types numbered 0 to 19. The enum has no Flags attribute, so each value names
    /// exactly one type, and close variants such as Dea, DeaHigher and DeaFixed are separate
    /// members rather than combinable options.
    /// </summary>
    public enum AttachmentOrderType
    {
        [EnumMember(Value = "AeoP")]
        AeoP,
        [EnumMember(Value = "Aeo")]
        Aeo,
        [EnumMember(Value = "Csa")]
        Csa,
        [EnumMember(Value = "Csa2012")]
        Csa2012,
        [EnumMember(Value = "Deo")]
        Deo,
        [EnumMember(Value = "AeoNp")]
        AeoNp,
        [EnumMember(Value = "CcPre92")]
        CcPre92,
        [EnumMember(Value = "CcPost92")]
        CcPost92,
        [EnumMember(Value = "Ctaeo")]
        Ctaeo,
        [EnumMember(Value = "Mcaeo")]
        Mcaeo,
        [EnumMember(Value = "Ea")]
        Ea,
        [EnumMember(Value = "Cma")]
        Cma,
        [EnumMember(Value = "Cao")]
        Cao,
        [EnumMember(Value = "Isd")]
        Isd,
        [EnumMember(Value = "Ea2006")]
        Ea2006,
        [EnumMember(Value = "Caps")]
        Caps,
        [EnumMember(Value = "Dea")]
        Dea,
        [EnumMember(Value = "DeaHigher")]
        DeaHigher,
        [EnumMember(Value = "DeaFixed")]
        DeaFixed,
        [EnumMember(Value = "CtaeoWales")]
        CtaeoWales
    }

    /// <summary>
    /// Each member names one CSV format. StandardCsv is value 0, so it is what a field of this type
    /// holds when unset; the Bacs and faster-payments variants are separate members with their own
    /// text.
    /// </summary>
    public enum BankPaymentInstructionsCsvFormat
    {
        [EnumMember(Value = "StandardCsv")]
        StandardCsv,
        [EnumMember(Value = "Telleroo")]
        Telleroo,
        [EnumMember(Value = "BarclaysBacs")]
        BarclaysBacs,
        [EnumMember(Value = "SantanderBacs")]
        SantanderBacs,
        [EnumMember(Value = "Sif")]
        Sif,
        [EnumMember(Value = "Revolut")]
        Revolut,
        [EnumMember(Value = "Standard18FasterPayments")]
        Standard18FasterPayments,
        [EnumMember(Value = "Standard18Bacs")]
        Standard18Bacs,
        [EnumMember(Value = "Bankline")]
        Bankline,
        [EnumMember(Value = "BanklineBulk")]
        BanklineBulk,
        [EnumMember(Value = "StandardCsvBacs")]
        StandardCsvBacs,
        [EnumMember(Value = "LloydsMultipleStandardCsvBacs")]
        LloydsMultipleStandardCsvBacs,
        [EnumMember(Value = "LloydsV11CsvBacs")]
        LloydsV11CsvBacs,
        [EnumMember(Value = "CoOpBulkCsvBacs")]
        CoOpBulkCsvBacs,
        [EnumMember(Value = "CoOpFasterPaymentsCsv")]
        CoOpFasterPaymentsCsv
    }

    /// <summary>
    /// Two members: P11D is 0 and the default, and Paye is 1.
    /// </summary>
    public enum BenefitDeclarationType
    {
        [EnumMember(Value = "P11D")]
        P11D,
        [EnumMember(Value = "Paye")]
        Paye
    }

    /// <summary>
    /// Other is 0 and so the default, with Multiple at 1; the same first two members open the other
    /// BenefitDetails enums except BenefitDetailsPaymentType, where Multiple comes last at 6.
    /// </summary>
    public enum BenefitDetailsAssetType
    {
        [EnumMember(Value = "Other")]
        Other,
        [EnumMember(Value = "Multiple")]
        Multiple,
        [EnumMember(Value = "Property")]
        Property,
        [EnumMember(Value = "Cars")]
        Cars,
        [EnumMember(Value = "PreciousMetals")]
        PreciousMetals
    }

    /// <summary>
    /// Diesel6d is 0 and therefore the default power type.
    /// </summary>
    public enum BenefitDetailsCarPowerType
    {
        [EnumMember(Value = "Diesel6d")]
        Diesel6d,
        [EnumMember(Value = "DieselNon6d")]
        DieselNon6d,
        [EnumMember(Value = "Petrol")]
        Petrol,
        [EnumMember(Value = "Hybrid")]
        Hybrid,
        [EnumMember(Value = "Electric")]
        Electric
    }

    /// <summary>
    /// Shares Other, Multiple, EducationalAssitance and SubscriptionsAndFees with
    /// BenefitDetailsNonClass1AType, at the same positions 0, 1, 4 and 5. Positions 2 and 3 hold
    /// different members in the two enums, so casting one type's integer to the other is only
    /// correct for the shared members.
    /// </summary>
    public enum BenefitDetailsClass1AType
    {
        [EnumMember(Value = "Other")]
        Other,
        [EnumMember(Value = "Multiple")]
        Multiple,
        [EnumMember(Value = "StopLossCharges")]
        StopLossCharges,
        [EnumMember(Value = "NonQualifyingRelocationBenefit")]
        NonQualifyingRelocationBenefit,
        /// <summary>
        /// The serialized text is the attribute's Value string, so renaming the member without
        /// changing that string leaves the text form unchanged.
        /// </summary>
        [EnumMember(Value = "EducationalAssitance")]
        EducationalAssitance,
        [EnumMember(Value = "SubscriptionsAndFees")]
        SubscriptionsAndFees
    }

    /// <summary>
    /// Its value 2 is LoansWrittenOrWaived, where BenefitDetailsClass1AType has StopLossCharges;
    /// see the note on that enum before converting between the two.
    /// </summary>
    public enum BenefitDetailsNonClass1AType
    {
        [EnumMember(Value = "Other")]
        Other,
        [EnumMember(Value = "Multiple")]
        Multiple,
        [EnumMember(Value = "LoansWrittenOrWaived")]
        LoansWrittenOrWaived,
        [EnumMember(Value = "NurseryPlaces")]
        NurseryPlaces,
        [EnumMember(Value = "EducationalAssitance")]
        EducationalAssitance,
        [EnumMember(Value = "SubscriptionsAndFees")]
        SubscriptionsAndFees
    }

    /// <summary>
    /// Multiple sits last here at 6, unlike the other BenefitDetails enums where it is 1, so the
    /// same member name does not carry the same number across these types.
    /// </summary>
    public enum BenefitDetailsPaymentType
    {
        [EnumMember(Value = "Other")]
        Other,
        [EnumMember(Value = "SeasonTickets")]
        SeasonTickets,
        [EnumMember(Value = "PrivateCarExpenses")]
        PrivateCarExpenses,
        [EnumMember(Value = "PrivateEducation")]
        PrivateEducation,
        [EnumMember(Value = "AccountancyFees")]
        AccountancyFees,
        [EnumMember(Value = "DomesticBills")]
        DomesticBills,
        [EnumMember(Value = "Multiple")]
        Multiple
    }

    /// <summary>
    /// Other is 0 and the default, and HolidayAccommodation is 6.
    /// </summary>
    public enum BenefitDetailsUseOfAssetType
    {
        [EnumMember(Value = "Other")]
        Other,
        [EnumMember(Value = "Multiple")]
        Multiple,
        [EnumMember(Value = "CorporateHospitality")]
        CorporateHospitality,
        [EnumMember(Value = "Boat")]
        Boat,
        [EnumMember(Value = "Aircraft")]
        Aircraft,
        [EnumMember(Value = "TimeshareAccommodation")]
        TimeshareAccommodation,
        [EnumMember(Value = "HolidayAccommodation")]
        HolidayAccommodation
    }

    /// <summary>
    /// Twenty-one members numbered 0 to 20, from AssetsTransferred to OtherExpenses.
    /// OtherClass1AItems and OtherNonClass1AItems are 13 and 14.
    /// </summary>
    public enum BenefitType
    {
        [EnumMember(Value = "AssetsTransferred")]
        AssetsTransferred,
        [EnumMember(Value = "PaymentsOnBehalf")]
        PaymentsOnBehalf,
        [EnumMember(Value = "UnborneTax")]
        UnborneTax,
        [EnumMember(Value = "Vouchers")]
        Vouchers,
        [EnumMember(Value = "Accommodation")]
        Accommodation,
        [EnumMember(Value = "MileageAllowance")]
        MileageAllowance,
        [EnumMember(Value = "Car")]
        Car,
        [EnumMember(Value = "Vans")]
        Vans,
        [EnumMember(Value = "Loan")]
        Loan,
        [EnumMember(Value = "Medical")]
        Medical,
        [EnumMember(Value = "QualifyingRelocationExpenses")]
        QualifyingRelocationExpenses,
        [EnumMember(Value = "Services")]
        Services,
        [EnumMember(Value = "AssetsAtEmployeeDisposal")]
        AssetsAtEmployeeDisposal,
        [EnumMember(Value = "OtherClass1AItems")]
        OtherClass1AItems,
        [EnumMember(Value = "OtherNonClass1AItems")]
        OtherNonClass1AItems,
        [EnumMember(Value = "DirectorTax")]
        DirectorTax,
        [EnumMember(Value = "TravellingAndSubsistence")]
        TravellingAndSubsistence,
        [EnumMember(Value = "Entertainment")]
        Entertainment,
        [EnumMember(Value = "HomeTelephone")]
        HomeTelephone,
        [EnumMember(Value = "NonQualifyingRelocationExpenses")]
        NonQualifyingRelocationExpenses,
        [EnumMember(Value = "OtherExpenses")]
        OtherExpenses
    }

    /// <summary>
    /// SoleTrader is 0 and so the default subcontractor type.
    /// </summary>
    public enum CISSubContractorType
    {
        [EnumMember(Value = "SoleTrader")]
        SoleTrader,
        [EnumMember(Value = "Partnership")]
        Partnership,
        [EnumMember(Value = "Company")]
        Company,
        [EnumMember(Value = "Trust")]
        Trust
    }

    /// <summary>
    /// Gross is 0, so a CISTaxStatus that is never set reads as Gross rather than as either net
    /// deduction.
    /// </summary>
    public enum CISTaxStatus
    {
        [EnumMember(Value = "Gross")]
        Gross,
        [EnumMember(Value = "NetOfStandardDeduction")]
        NetOfStandardDeduction,
        [EnumMember(Value = "NetOfHigherDeduction")]
        NetOfHigherDeduction
    }

    /// <summary>
    /// Represents a month in the calendar. None can be used to signify an unset or unknown value.
    /// </summary>
    /// <example>January</example>
    public enum CalendarMonth
    {
        /// <summary>
        /// Indicates that no month ihas been selected
        /// </summary>
        [EnumMember(Value = "None")]
        None,
        /// <summary>
        /// Because None takes 0, January is 1 and December is 12. A month number therefore casts
        /// directly, for example DateTime.Month of 3 becomes CalendarMonth.March and back.
        /// </summary>
        [EnumMember(Value = "January")]
        January,
        [EnumMember(Value = "February")]
        February,
        [EnumMember(Value = "March")]
        March,
        [EnumMember(Value = "April")]
        April,
        [EnumMember(Value = "May")]
        May,
        [EnumMember(Value = "June")]
        June,
        [EnumMember(Value = "July")]
        July,
        [EnumMember(Value = "August")]
        August,
        [EnumMember(Value = "September")]
        September,
        [EnumMember(Value = "October")]
        October,
        [EnumMember(Value = "November")]
        November,
        [EnumMember(Value = "December")]
        December
    }

    /// <summary>
    /// UK Countries
    /// </summary>
    public enum Country
    {
        /// <summary>
        /// England is 0 and the default. Uk and OutsideUk are members in their own right beside the
        /// four nations, so a switch over Country has six cases to cover.
        /// </summary>
        [EnumMember(Value = "England")]
        England,

        [EnumMember(Value = "NorthernIreland")]
        NorthernIreland,

        [EnumMember(Value = "Scotland")]
        Scotland,

        [EnumMember(Value = "Wales")]
        Wales,

        [EnumMember(Value = "OutsideUk")]
        OutsideUk,

        [EnumMember(Value = "Uk")]
        Uk
    }

    /// <summary>
    /// Days is 0 and therefore the default period unit.
    /// </summary>
    public enum DeferalPeriodType
    {
        [EnumMember(Value = "Days")]
        Days,

        [EnumMember(Value = "Weeks")]
        Weeks,

        [EnumMember(Value = "Months")]
        Months,

        [EnumMember(Value = "PayPeriods")]
        PayPeriods
    }

    /// <summary>
    /// Carries no EnumMember attributes, so its text form is the bare member name; Uat is 0 and the
    /// default.
    /// </summary>
    public enum DesinationEnvironment
    {
        Uat,
        Live,
        Custom
    }

    /// <summary>
    /// Twenty steps numbered 0 to 19 in declaration order, from Employer to DefaultPayOptions, with
    /// no EnumMember attributes. Inserting a member shifts the number of every later step.
    /// </summary>
    public enum DesinationMigrationSteps
    {
        Employer,
        UserMigratedFrom,
        WorkingPatterns,
        PensionSchemes,
        AESettings,
        Departments,
        Tags,
        PayRates,
        PayCodes,
        Payees,
        DPSSettings,
        OpeningBalances,
        PaySpines,
        OccupationalPolicies,
        CostCentres,
        AnalysisCodes,
        NominalCodes,
        PaySchedulesAndEmployees,
        OptOUtEVCIfNeeded,
        DefaultPayOptions
    }

    /// <summary>
    /// Valued, not None, is value 0, so an option that is never set means Valued; None is 2.
    /// </summary>
    public enum EmployeePayCodeMigrationOption
    {
        Valued,
        All,
        None
    }

    /// <summary>
    /// Current is 0, so an EmployeeStatus that is never assigned reads as Current.
    /// </summary>
    public enum EmployeeStatus
    {
        [EnumMember(Value = "Current")]
        Current,
        [EnumMember(Value = "Former")]
        Former,
        [EnumMember(Value = "Upcoming")]
        Upcoming
    }
}
