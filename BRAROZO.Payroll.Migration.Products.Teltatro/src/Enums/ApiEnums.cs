using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    /// <summary>
    /// A tax year by the year it starts in, as "Year2024".
    /// </summary>
    public enum TaxYear
    {
        [EnumMember(Value = "Year2017")] Year2017,
        [EnumMember(Value = "Year2018")] Year2018,
        [EnumMember(Value = "Year2019")] Year2019,
        [EnumMember(Value = "Year2020")] Year2020,
        [EnumMember(Value = "Year2021")] Year2021,
        [EnumMember(Value = "Year2022")] Year2022,
        [EnumMember(Value = "Year2023")] Year2023,
        [EnumMember(Value = "Year2024")] Year2024,
        [EnumMember(Value = "Year2025")] Year2025,
        [EnumMember(Value = "Year2026")] Year2026
    }

    public enum StudentLoan
    {
        [EnumMember(Value = "None")] None,
        [EnumMember(Value = "PlanOne")] PlanOne,
        [EnumMember(Value = "PlanTwo")] PlanTwo,
        [EnumMember(Value = "PlanFour")] PlanFour
    }

    /// <summary>
    /// In the order of the common StatutoryPayFrequency, which is converted by number.
    /// </summary>
    public enum StatPayFrequency
    {
        [EnumMember(Value = "DaysInPeriod")] DaysInPeriod,
        [EnumMember(Value = "WeeksInPeriod")] WeeksInPeriod
    }

    public enum StarterDeclaration
    {
        [EnumMember(Value = "Unknown")] Unknown,
        [EnumMember(Value = "A")] A,
        [EnumMember(Value = "B")] B,
        [EnumMember(Value = "C")] C
    }

    public enum RtiSenderType
    {
        [EnumMember(Value = "Employer")] Employer,
        [EnumMember(Value = "Agent")] Agent,
        [EnumMember(Value = "Bureau")] Bureau,
        [EnumMember(Value = "Other")] Other
    }

    public enum PensionRule
    {
        [EnumMember(Value = "ReliefAtSource")] ReliefAtSource,
        [EnumMember(Value = "SalarySacrifice")] SalarySacrifice,
        [EnumMember(Value = "NetPayArrangement")] NetPayArrangement
    }

    public enum PensionReportingTypestring
    {
        [EnumMember(Value = "AlreadyReported")] AlreadyReported
    }

    public enum AeUKWorker
    {
        [EnumMember(Value = "UK")] UK,
        [EnumMember(Value = "NonUk")] NonUk
    }

    /// <summary>
    /// In the order of the common TeachersPensionEmploymentType, which is converted by number.
    /// </summary>
    public enum TeachersPensionEmploymentType
    {
        [EnumMember(Value = "FullTime")] FullTime,
        [EnumMember(Value = "PartTimeRegular")] PartTimeRegular,
        [EnumMember(Value = "IrregularPartTime")] IrregularPartTime
    }

    /// <summary>
    /// This tool never sets a pro-rata rule or a bank holiday collection: the properties stay null.
    /// </summary>
    public enum ProRataRule
    {
    }

    public enum BankHolidayCollection
    {
    }
}
