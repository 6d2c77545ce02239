/*
 * CSV output formats for pension data, each serialized as its EnumMember string, which equals the
 * member name in every case here.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum PensionCsvFormat
    {
        /// <summary>
        /// Papdis is value 0 and the default; the 23 formats take 0 to 22 in declaration order.
        /// </summary>
        [EnumMember(Value = "Papdis")] Papdis,
        /// <summary>
        /// The same name appears in ExternalDataProviderId, where it is value 6 rather than 1, so
        /// casting between the two enums would pick a different member; map them through their
        /// strings.
        /// </summary>
        [EnumMember(Value = "Nest")] Nest,
        [EnumMember(Value = "NowPensions")] NowPensions,
        [EnumMember(Value = "TeachersPensionMdc")] TeachersPensionMdc,
        [EnumMember(Value = "TeachersPensionMcr")] TeachersPensionMcr,
        [EnumMember(Value = "ScottishWidowsAssistMe")] ScottishWidowsAssistMe,
        [EnumMember(Value = "Aviva")] Aviva,
        /// <summary>
        /// Enrolment variants are separate members rather than flags, so a format and its enrolment
        /// form each need their own value.
        /// </summary>
        [EnumMember(Value = "AvivaEnrolment")] AvivaEnrolment,
        [EnumMember(Value = "ScottishWidowsWorkplace")] ScottishWidowsWorkplace,
        [EnumMember(Value = "Aegon")] Aegon,
        [EnumMember(Value = "ScottishWidowsWorkplaceEnrolment")] ScottishWidowsWorkplaceEnrolment,
        [EnumMember(Value = "AegonEnrolment")] AegonEnrolment,
        [EnumMember(Value = "StandardLifeWorkplaceHub")] StandardLifeWorkplaceHub,
        [EnumMember(Value = "PeoplesPension")] PeoplesPension,
        [EnumMember(Value = "StandardLifeWorkplaceHubEnrolment")] StandardLifeWorkplaceHubEnrolment,
        [EnumMember(Value = "PrudentialAvc")] PrudentialAvc,
        [EnumMember(Value = "LgpsCivicaUpm")] LgpsCivicaUpm,
        [EnumMember(Value = "LgpsIConnect")] LgpsIConnect,
        [EnumMember(Value = "StandardLifeGpz")] StandardLifeGpz,
        [EnumMember(Value = "StandardLifeGpzEnrolment")] StandardLifeGpzEnrolment,
        [EnumMember(Value = "Aptis")] Aptis,
        [EnumMember(Value = "AptisEnrolment")] AptisEnrolment,
        [EnumMember(Value = "NestEnrolment")] NestEnrolment
    }
}
