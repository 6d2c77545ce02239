/*
 * Declares the enumerations shared across the migration API. The audit interfaces hold
 * UpgradeStatus, APIAuditLevel and HelpCentreCategory values, and IProgressForm takes
 * ProgressIncrement. The rest are payroll values for pay, leave, pensions, benefits, attachment
 * orders and payment files. Most enums number their members implicitly from 0 in declared order,
 * so the first member is the default and inserting or moving a member renumbers every later one. A
 * few pin explicit numbers, some with gaps or a negative value, so a stored number keeps its
 * member. Attributes attach text: Description for display, EnumMember for serialized names and
 * HelpCentreLink for a help address.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;

namespace BRAROZO.Payroll.Migration.CommonAPI
{
    /// <summary>
    /// The step size handed to IProgressForm.UpdateProgress; small is 0 and so is the default,
    /// medium 1 and large 2, and how far each size moves the display is left to the form that
    /// implements it.
    /// </summary>
    public enum ProgressIncrement
    {
        small,
        medium,
        large,
    }

    public enum ProgressTask
    {
        ProgressStep,
        ProgressLoadEmployeeStep,
        ProgressUpgradeEmployeeStep,
        CompanyLoaded,
        EmployeesLoaded,
        CompanyUpgraded,
        EmployeesUpgraded,
        CompanyComplete,
        CompanyReset,
        UpgradeComplete
    }

    /// <summary>
    /// Numbers are explicit and skip 2, 4 and 5, so a new provider needs an unused number. NotSet
    /// is -1, which makes default(PensionProvider) the 0 member, Papdis: a field never assigned
    /// reads as Papdis, not NotSet.
    /// </summary>
    public enum PensionProvider
    {
        NotSet = -1,
        Papdis = 0,
        Nest = 1,
        Aviva = 3,
        Now = 6,
        PeoplePension = 7,
        ScottishWidows = 8,
        StandardLife = 9,
        ScottishLife = 10,
        FriendsLife = 11,
        RoyalLondon = 12,
        Aegon = 13,
        TeachersPensionMcr = 14,
        TeachersPensionMdc = 15,
        LgpsCivicaUpm = 16,
        LgpsIConnect = 17
    }

    /// <summary>
    /// Numbers are fixed as written and Debug (3) and Information (4) sit above Error (2), so a
    /// numeric filter such as level &gt;= APIAuditLevel.Warning keeps Error, Debug and Information
    /// and drops only Verbose.
    /// </summary>
    public enum APIAuditLevel
    {
        [Description("Verbose")]
        Verbose = 0,
        [Description("Warning")]
        Warning = 1,
        [Description("Error")]
        Error = 2,
        [Description("Debug")]
        Debug = 3,
        [Description("Information")]
        Information = 4
    }

    /// <summary>
    /// Numbered from 1, so default(HelpCentreCategory) is 0, which names no member;
    /// IAPIAuditUpgradeLog holds the category as a nullable HelpCentreLinkId. Each page address
    /// lives only in the member's HelpCentreLink attribute, so it is read by reflection on the
    /// member, not from its number.
    /// </summary>
    public enum HelpCentreCategory
    {
        [HelpCentreLink("https://help.example/upgradetool-ae")]
        AE = 1,
        [HelpCentreLink("https://help.example/upgradetool-aeo")]
        AEO = 2,
        [HelpCentreLink("https://help.example/upgradetool-schedule")]
        PaySchedule = 3,
        [HelpCentreLink("https://help.example/upgradetool-benefit")]
        Benefits = 4,
        [HelpCentreLink("https://help.example/upgradetool-dept")]
        Department = 5,
        [HelpCentreLink("https://help.example/upgradetool-leave")]
        Leave = 6,
        [HelpCentreLink("https://help.example/upgradetool-opening")]
        OpeningBalances = 7,
        [HelpCentreLink("https://help.example/upgradetool-paycode")]
        PayCode = 8,
        [HelpCentreLink("https://help.example/upgradetool-payoptions")]
        PayOptions = 9,
        [HelpCentreLink("https://help.example/upgradetool-pensions")]
        Pensions = 10,
        [HelpCentreLink("https://help.example/upgradetool-pensionpayroll")]
        PensionPayroll = 11,
        [HelpCentreLink("https://help.example/upgradetool-pensionprovider")]
        PensionProvider = 12,
        [HelpCentreLink("https://help.example/upgradetool-personal")]
        PersonalDetails = 13,
        [HelpCentreLink("https://help.example/upgradetool-starter")]
        StarterDetails = 14,
        [HelpCentreLink("https://help.example/upgradetool-tag")]
        Tag = 15,
        [HelpCentreLink("https://docs.example/payroll/upgrades/customer-update.htm")]
        General = 16
    }

    /// <summary>
    /// The type of IAPIAuditCompany.Status, numbered 0 for Pending to 6 for Skipped. Descriptions
    /// differ from member names for InProgress and CompleteWithWarnings, so Enum.Parse on those two
    /// description strings fails; map display text back through the attribute.
    /// </summary>
    public enum UpgradeStatus
    {
        [Description("Pending")]
        Pending = 0,
        [Description("In Progress")]
        InProgress = 1,
        [Description("Successful")]
        Successful = 2,
        [Description("Completed with Warnings")]
        CompleteWithWarnings = 3,
        [Description("Failed")]
        Failed = 4,
        [Description("Cancelled")]
        Cancelled = 5,
        [Description("Skipped")]
        Skipped = 6
    }

    public enum PayBasis
    {
        Hourly,
        Daily,
        Monthly
    }

    public enum IncrementRule
    {
        Manual,
        Annual,
        April,
        April6m
    }

    public enum RunMode
    {
        Dev,
        Test,
        Support,
        Production
    }
    public enum PaymentMethod
    {
        Unknown,
        Cash,
        Credit,
        Cheque,
        Bacs,
        FasterPayments,
        GovernmentTokenVoucher
    }

    /// <summary>
    /// Shares member names with DefaultsHolidayPeriod but not numbers: Days is 0 here and 1 there,
    /// Hours 3 here and 0 there. (DefaultsHolidayPeriod)(int)HolidayPeriodType.Days yields
    /// DefaultsHolidayPeriod.Hours, so convert between the two by name.
    /// </summary>
    public enum HolidayPeriodType
    {
        Days,
        Weeks,
        Months,
        Hours,
        AccrualDays,
        AccrualAmount,
        AccrualHours,
        AccrualWeeks,
        Year
    }

    /// <summary>
    /// PercentAccrual (4) and XAccrual (5) have no namesake in HolidayPeriodType, whose accrual
    /// members AccrualDays to AccrualWeeks are 4 to 7.
    /// </summary>
    public enum DefaultsHolidayPeriod
    {
        Hours,
        Days,
        Weeks,
        Months,
        PercentAccrual,
        XAccrual
    }

    /// <summary>
    /// Numbered 0 to 12 in declared order, Company first and Other last; each Description gives
    /// display text, spaced for multiword names such as RatesAndAdjustments.
    /// </summary>
    public enum SourceDataMigrationSteps
    {
        [Description("Company")]
        Company,
        [Description("Departments")]
        Departments,
        [Description("Banks")]
        Banks,
        [Description("Cars")]
        Cars,
        [Description("Rates and Adjustments")]
        RatesAndAdjustments,
        [Description("Pension Details")]
        PensionDetails,
        [Description("Occupational Policies")]
        OccupationalPolicies,
        [Description("Cost Centres")]
        CostCentres,
        [Description("Analysis Codes")]
        AnalysisCodes,
        [Description("Nominal Codes")]
        NominalCodes,
        [Description("Pay Spines")]
        PaySpines,
        [Description("Employee Details")]
        EmployeeDetails,
        [Description("Other")]
        Other
    }

    public enum SourceDataLocationType
    {
        DataFileStorage,
        ApiDirectoryStorage
    }

    /// <summary>
    /// Fifteen formats numbered 0 to 14 by position; StandardCsv is 0, so an unset format reads as
    /// StandardCsv. Inserting a format anywhere but the end shifts the number of every format after
    /// it.
    /// </summary>
    public enum BankPaymentInstructionsCsvFormat
    {
        StandardCsv,
        Telleroo,
        BarclaysBacs,
        SantanderBacs,
        Sif,
        Revolut,
        Standard18FasterPayments,
        Standard18Bacs,
        Bankline,
        BanklineBulk,
        StandardCsvBacs,
        LloydsMultipleStandardCsvBacs,
        LloydsV11CsvBacs,
        CoOpBulkCsvBacs,
        CoOpFasterPaymentsCsv
    }

    /// <summary>
    /// MoreThan183Days is 0, so an unset status reads as MoreThan183Days rather than NotAvailable,
    /// which is 3.
    /// </summary>
    public enum OverseasSecondmentStatus
    {
        MoreThan183Days,
        LessThan183Days,
        BothInAndOutOfUK,
        NotAvailable
    }

    public enum TeachersPensionEmploymentType
    {
        FullTime,
        PartTimeRegular,
        IrregularPartTime,
        IrregularPartTime_In
    }

    public enum BenefitDeclarationType
    {
        P11D,
        Paye
    }

    /// <summary>
    /// Twenty-one categories numbered 0 to 20 in declared order; Car is 6 and Vans 7.
    /// </summary>
    public enum P11dCategory
    {
        AssetsTransferred,
        PaymentsOnBehalf,
        UnborneTax,
        Vouchers,
        Accommodation,
        MileageAllowance,
        Car,
        Vans,
        Loan,
        Medical,
        QualifyingRelocationExpenses,
        Services,
        AssetsAtEmployeeDisposal,
        OtherClass1AItems,
        OtherNonClass1AItems,
        DirectorTax,
        TravellingAndSubsistence,
        Entertainment,
        HomeTelephone,
        NonQualifyingRelocationExpenses,
        OtherExpenses
    }

    /// <summary>
    /// Other is 0 and Multiple 1 here, as in the non-Class 1A, use-of-asset and asset detail enums.
    /// BenefitDetailsPaymentType puts Multiple last at 6, so a number cast from 1 lands there on
    /// SeasonTickets; map between these types by name.
    /// </summary>
    public enum BenefitDetailsClass1AType
    {
        Other,
        Multiple,
        StopLossCharges,
        NonQualifyingRelocationBenefit,
        EducationalAssitance,
        SubscriptionsAndFees
    }

    public enum BenefitDetailsNonClass1AType
    {
        Other,
        Multiple,
        LoansWrittenOrWaived,
        NurseryPlaces,
        EducationalAssitance,
        SubscriptionsAndFees
    }

    public enum BenefitDetailsUseOfAssetType
    {
        Other,
        Multiple,
        CorporateHospitality,
        Boat,
        Aircraft,
        TimeshareAccommodation,
        HolidayAccommodation
    }

    public enum BenefitDetailsAssetType
    {
        Other,
        Multiple,
        Property,
        Cars,
        PreciousMetals
    }

    public enum BenefitDetailsPaymentType
    {
        Other,
        SeasonTickets,
        PrivateCarExpenses,
        PrivateEducation,
        AccountancyFees,
        DomesticBills,
        Multiple
    }




    public enum AEWorkerStatus
    {
        NotSet,
        Exclude,
        EligibleJobHolder,
        NonEligibleJobHolder,
        EntitledWorker
    }

    public enum AeExclusionCode
    {
        NotKnown,
        NotAWorker,
        NotWorkingInUk,
        NoOrdinarilyWorkingInUk,
        OutsideOfAgeRange,
        SingleEmployee,
        CeasedActiveMembershipInPast12Mo,
        CeasedActiveMembership,
        ReceivedWulsInPast12Mo,
        ReceivedWuls,
        Leaving,
        TaxProtection,
        CisSubContractor
    }

    public enum HoursNormallyWorked
    {
        LessThan16,
        MoreThan16,
        MoreThan24,
        MoreThan30,
        NotRegular
    }

    public enum AnnualRoundingRule
    {
        RoundOff,
        Exact,
        RoundUp,
        RoundDown
    }

    public enum CISTaxStatus
    {
        Gross,
        NetOfStandardDeduction,
        NetOfHigherDeduction
    }

    /// <summary>
    /// Thirteen methods numbered 0 to 12 by position; OnActualValue is the default and
    /// PensionableEarningsPension is 12.
    /// </summary>
    public enum CalculationMethod
    {
        OnActualValue,
        PercentageHierarchical,
        PercentageOfSpecified,
        DisplayOnlyRatePerUnit,
        BasedOnPreviousDisplayedRate,
        SSPContra,
        ValueTimesPeriodsPaid,
        ValueTimesSpecifiedRate,
        Programmable,
        MultipleOfDailyRate,
        MultipleOfHourlyRate,
        PercentageAutoEnrolment,
        PensionableEarningsPension
    }

    /// <summary>
    /// Unauthorised is 0 and Holiday 1, the reverse of NonStatutoryType, so a cast by number
    /// between the two swaps them; NeonatalCare, last, is 10.
    /// </summary>
    public enum StatutoryLeaveType
    {
        Unauthorised,
        Holiday,
        Sick,
        Maternity,
        Paternity,
        Adoption,
        SharedParental,
        Bereavement,
        PaternityAdoption,
        SharedParentalAdoption,
        NeonatalCare
    }

    /// <summary>
    /// Eighty-six funds with explicit numbers 0 to 85 in declared order. A new fund takes the next
    /// free number, 86, wherever its name is placed, since renumbering existing funds would change
    /// what every stored number after it maps to.
    /// </summary>
    public enum LgpsFund
    {
        Avon = 0,
        BarkingAndDagenham = 1,
        Barnet = 2,
        Bedfordshire = 3,
        Berkshire = 4,
        Bexley = 5,
        Brent = 6,
        Bromley = 7,
        Buckinghamshire = 8,
        Cambridgeshire = 9,
        Camden = 10,
        Cardiff = 11,
        Cheshire = 12,
        CityOfWestminster = 13,
        Clwyd = 14,
        Cornwall = 15,
        Croydon = 16,
        Cumbria = 17,
        Derbyshire = 18,
        Devon = 19,
        Dorset = 20,
        Durham = 21,
        Dyfed = 22,
        Ealing = 23,
        EastRiding = 24,
        EastSussex = 25,
        Enfield = 26,
        Essex = 27,
        Gloucestershire = 28,
        GreaterGwent = 29,
        GreaterManchester = 30,
        Greenwich = 31,
        Gwynedd = 32,
        Hackney = 33,
        HammersmithAndFulham = 34,
        Hampshire = 35,
        Haringey = 36,
        Harrow = 37,
        Havering = 38,
        Hertfordshire = 39,
        Hillingdon = 40,
        Hounslow = 41,
        IsleOfWight = 42,
        Islington = 43,
        KensingtonAndChelsea = 44,
        Kent = 45,
        KingstonUponThames = 46,
        Lambeth = 47,
        Lancashire = 48,
        Leicestershire = 49,
        Lewisham = 50,
        Lincolnshire = 51,
        LondonPensionsFundAuthority = 52,
        Merseyside = 53,
        Merton = 54,
        Newham = 55,
        Norfolk = 56,
        NorthYorkshire = 57,
        Northamptonshire = 58,
        Northumberland = 59,
        Nottinghamshire = 60,
        Oxfordshire = 61,
        Powys = 62,
        Redbridge = 63,
        RhonddaCynonTaf = 64,
        Shropshire = 65,
        Somerset = 66,
        SouthYorkshire = 67,
        Southwark = 68,
        Staffordshire = 69,
        Suffolk = 70,
        Surrey = 71,
        Sutton = 72,
        Swansea = 73,
        Teesside = 74,
        TowerHamlets = 75,
        TyneAndWear = 76,
        WalthamForest = 77,
        Wandsworth = 78,
        Warwickshire = 79,
        WestMidlandsPassengerTransport = 80,
        WestMidlands = 81,
        WestSussex = 82,
        WestYorkshire = 83,
        Wiltshire = 84,
        Worcestershire = 85
    }

    public enum LgpsPayCategory
    {
        LgpsFinalPayPre2014
    }

    public enum McrPayCategory
    {
        McrPensionablePay,
        McrOvertime,
        McrAdditionalPensionablePayments
    }

    /// <summary>
    /// Unknown is last at 5, so an unset status reads as Single (0) rather than Unknown.
    /// </summary>
    public enum MaritalStatus
    {
        Single,
        Married,
        Divorced,
        Widowed,
        CivilPartnership,
        Unknown
    }

    public enum OccupationalPolicySicknessYear
    {
        NotApplicable,
        Rolling,
        Fixed
    }

    public enum OccupationalPolicyEntitlement
    {
        Days,
        Weeks
    }

    public enum OccupationalPolicyPayCalculatedOn
    {
        NotApplicable,
        PercentageOfAnnualSalary,
        PercentageOfAverageWeeklyEarnings,
        PercentageOfPayCodeSet,
        Custom
    }

    public enum OccupationalPolicyType
    {
        Sickness,
        Maternity
    }

    public enum DefaultsEmploymentStatus
    {
        Normal,
        Casual,
        NICHoliday,
        Occasional,
        Termly,
        Deceased
    }

    /// <summary>
    /// Only Holiday and Unauthorised also appear in StatutoryLeaveType, and with swapped numbers:
    /// Holiday is 0 here and 1 there.
    /// </summary>
    public enum NonStatutoryType
    {
        Holiday,
        Unauthorised,
        Authorised,
        Compassion
    }

    public enum AssumedPensionablePay
    {
        AssumedPensionablePay,
        NormalPay,
        HigherOfTheTwo
    }

    /// <summary>
    /// None is 0 and the default. Days, Weeks and Months are 1 to 3, the StartofNextPayPeriod
    /// members 4 to 6, and OneMonth to FiveMonths 7 to 11, so Months (3) and OneMonth (7) are
    /// distinct values.
    /// </summary>
    public enum DeferralPeriod
    {
        None,
        Days,
        Weeks,
        Months,
        StartofNextPayPeriod,
        StartofNextPayPeriodPlusOne,
        StartofNextPayPeriodPlusTwo,
        OneMonth,
        TwoMonths,
        ThreeMonths,
        FourMonths,
        FiveMonths
    }

    /// <summary>
    /// AeoP is 0 and the default. For the first twenty members, through CtaeoWales, each EnumMember
    /// Value equals the member name. A serializer that reads EnumMember therefore writes the same
    /// text as the name, and renaming such a member while keeping its Value keeps the written text.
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
        CtaeoWales,
        /// <summary>
        /// From Diplomatic (20) on, members carry no EnumMember, so serialization that reads it has
        /// only the member name to go by, and renaming one changes its written text.
        /// </summary>
        Diplomatic,
        NHSPensionScheme,
        Bankruptcy,
        Data,
        ThirdParty,
        InformalDebtAgreement,
        ECStudentLoan,
        Maintenance,
        Maintenance2,
        Bailiff,
        HomeOfficeDebt,
        TradeUnionFees,
        Insolvency,
        AccessToWork,
        AttachmentStudentLoanCustomerContribution,
        CourtFee,
        CourtFeeNonMolestation,
        CourtFeeArrearsOfMaintenance,
        IRD,
        GarnisheeOrder,
        GarnisheeOrderTwo,
        PPSchedule,
        InlandRevenueGeneric,
        CSA60PEP,
        CSA2007,
        CSA2007NoOffsetPercentOfAboveMPIfOAwFive,
        CSA2007NoOffsetPercentOfAboveMPIfOAatFourteen,
        CSAPolicy2003PayToCredit,
        CSAPolicy2003PayToNTS,
        CSAPolicy2003StandardRate,
        StudentLoanPlan1,
        StudentLoanPlan2
    }

    /// <summary>
    /// FixedAmount is 0, so an unset method reads as FixedAmount, not None, which is 4.
    /// </summary>
    public enum AttachmentPaymentMethod
    {
        FixedAmount,
        Percentage,
        Standard,
        SpreadEqually,
        None,
        Contingency,
        Bacs,
        DirectDebit,
        Cheque,
        Cash
    }

    public enum StatutoryPayFrequency
    {
        DaysInPeriod,
        WeeksInPeriod
    }

    public enum PaymentDateType
    {
        /// <summary>
        /// The first ten members share one line but still take 0 to 9 in order, SameDate 0 through
        /// ThirdToLastXxxday 9, so Middle is 10 and Preceding 13.
        /// </summary>
        SameDate, LastDay, LastWeekday, LastXxxday, SameDateWorkingDay, SecondXxxday, ThirdXxxday, FourthXxxday, SecondToLastXxxday, ThirdToLastXxxday,
        Middle,
        Start,
        Following,
        Preceding
    }

    public enum TaxYearCompletionState
    {
        None,
        All,
        Some
    }

    public enum AuthenticateResponse
    {
        Authenticated,
        Unauthenticated,
        Unreachable
    }

    public enum AuthenticationMethod
    {
        UsernameAndPassword,
        UsernameOnly,
        PasswordOnly,
        AdminPassword,
        AdminUsernameAndPassword,
        ProductAndCompanyPassword,
        BearerToken,
        CompanyPasswordOnly,
        UsernameProductCompanyAndSQLPassword
    }

    /// <summary>
    /// How a pay code's value is multiplied. The numbers of None and Hours match the destination's own
    /// multiplier types, which are converted by number.
    /// </summary>
    public enum PayCodeMultiplierType
    {
        None = 0,
        Hours = 1,
        /// <summary>
        /// No member is 2, so (PayCodeMultiplierType)2 holds an unnamed value and Enum.IsDefined
        /// returns false for it.
        /// </summary>
        Cash = 3,
        Rate = 4,
        Time = 5,
        Units = 6,
        ATWorkingDayMultiplier = 7
    }

    /// <summary>
    /// A student loan plan by the number the common model keeps in CommonEmployeeStudentLoan.PlanType.
    /// </summary>
    public enum StudentLoanPlan
    {
        None = 0,
        Plan1 = 1,
        Plan2 = 2,
        /// <summary>
        /// Nothing is numbered 3, so a PlanType of 3 casts to an unnamed value; PlanScot is 4.
        /// </summary>
        PlanScot = 4
    }

    /// <summary>
    /// A month of the calendar; None is an unset month.
    /// </summary>
    public enum CalendarMonth
    {
        /// <summary>
        /// None takes 0, so January is 1 through December 12, the same numbering as DateTime.Month:
        /// (CalendarMonth)4 is April.
        /// </summary>
        None,
        January,
        February,
        March,
        April,
        May,
        June,
        July,
        August,
        September,
        October,
        November,
        December
    }
}
