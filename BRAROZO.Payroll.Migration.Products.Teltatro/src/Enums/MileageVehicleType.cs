/*
 * Vehicle kinds for mileage; Car is value 0 and so the default.
 */
using System.Runtime.Serialization;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Enums
{
    public enum MileageVehicleType
    {
        [EnumMember(Value = "Car")] Car,
        [EnumMember(Value = "Motorcycle")] Motorcycle,
        [EnumMember(Value = "Cycle")] Cycle
    }
}
