/*
 * Turns small integer codes from the source data into hour counts and common API enum values.
 * ToHoursWorked and ToHoursNormallyWorked share codes 1 to 4, so one code gives a matching pair:
 * code 2 gives 23 hours and MoreThan16. Codes outside the listed cases get a default instead of an
 * error.
 */
using BRAROZO.Payroll.Migration.CommonAPI;

namespace BRAROZO.Payroll.Migration.Products.Lanviria.Extensions
{
    public static class IntegerExtensions

    {
        /// <summary>
        /// Codes 1 to 4 give 15, 23, 29 and 30 hours; 0, negative or larger codes give 0.
        /// </summary>
        public static decimal ToHoursWorked(this int input)
        {
            switch (input)
            {
                case 1:
                    return 15m;
                case 2:
                    return 23;
                case 3:
                    return 29;
                case 4:
                    return 30;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Any code other than 1 to 4, including 0, maps to NotRegular.
        /// </summary>
        public static HoursNormallyWorked ToHoursNormallyWorked(this int input)
        {
            switch (input)
            {
                case 1:
                    return HoursNormallyWorked.LessThan16;

                case 2:
                    return HoursNormallyWorked.MoreThan16;
                case 3:
                    return HoursNormallyWorked.MoreThan24;
                case 4:
                    return HoursNormallyWorked.MoreThan30;
                default:
                    return HoursNormallyWorked.NotRegular;
            }
        }

        /// <summary>
        /// Code 0 is the only one that gives LessThan183Days; unknown codes are treated like 1.
        /// </summary>
        public static OverseasSecondmentStatus ToOverseasSecondmentStatus(this int input)
        {
            switch (input)
            {
                case 1:
                    return OverseasSecondmentStatus.MoreThan183Days;
                case 0:
                    return OverseasSecondmentStatus.LessThan183Days;
                case 2:
                    return OverseasSecondmentStatus.BothInAndOutOfUK;
                default:
                    return OverseasSecondmentStatus.MoreThan183Days;
            }
        }
    }
}
