/*
 * A company car with the make, price, fuel, emissions and availability details a benefit in kind
 * needs; its company comes from the parent link and is not written to JSON.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using Newtonsoft.Json;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    [Serializable]
    public class CommonCar : CommonData
    {
        [JsonIgnore]
        public CommonCompany Company => this.GetParent<CommonCompany>();

        public string Make { get; set; }
        public string Model { get; set; }
        /// <summary>
        /// A plain DateTime, so an unset registration date is DateTime.MinValue.
        /// </summary>
        public DateTime Registered { get; set; }
        public decimal Price { get; set; }
        public decimal AccessoriesPrice { get; set; }
        public EFuelType FuelType { get; set; }
        public bool HasApprovedEmissionsValue { get; set; }
        public int CO2Emissions { get; set; }
        public int EngineSize { get; set; }
        public int ZeroEmissionMileage { get; set; }
        public int DaysUnavailable { get; set; }

        /// <summary>
        /// Unknown is the first member, so a car whose fuel type is never set reads as Unknown.
        /// </summary>
        public enum EFuelType
        {
            Unknown,
            Petrol,
            Diesel,
            Diesel6D,
            Electric,
            Hybrid,
            Gas,
            InternalCombustion
        }
    }
}
