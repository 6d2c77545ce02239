/*
 * Rules for choosing a payment date, each serialized as its EnumMember string.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum PaymentDateType
    {
        /// <summary>
        /// SameDate is 0 and so the default rule.
        /// </summary>
        [EnumMember(Value = "SameDate")] SameDate,
        [EnumMember(Value = "LastDay")] LastDay,
        [EnumMember(Value = "LastWeekday")] LastWeekday,
        /// <summary>
        /// The Xxx is part of both the member and its string, so a serialized value must contain it
        /// literally, as in LastXxxday.
        /// </summary>
        [EnumMember(Value = "LastXxxday")] LastXxxday,
        [EnumMember(Value = "SameDateWorkingDay")] SameDateWorkingDay,
        [EnumMember(Value = "SecondXxxday")] SecondXxxday,
        [EnumMember(Value = "ThirdXxxday")] ThirdXxxday,
        [EnumMember(Value = "FourthXxxday")] FourthXxxday,
        [EnumMember(Value = "SecondToLastXxxday")] SecondToLastXxxday,
        [EnumMember(Value = "ThirdToLastXxxday")] ThirdToLastXxxday
    }
}
