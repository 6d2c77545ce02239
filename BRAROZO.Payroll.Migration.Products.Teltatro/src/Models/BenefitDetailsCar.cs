/*
 * Builds a JSON car benefit record from a common car and its allocation, with Newtonsoft.Json
 * attributes naming each property and controlling how nulls are read and written. Populate holds
 * all of the logic. It copies the car and allocation values and derives the combined or
 * conditional ones, such as the total list price and which emissions figure applies. It then fills
 * the fuel period only when free fuel is given. Every property is nullable, and
 * NullValueHandling.Ignore drops any left null from the output, so unset fields are absent from
 * the JSON.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;
using System;
namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models {
    public class BenefitDetailsCar {
        /// <summary>
        /// Required.Default lets this property be absent or null when reading JSON.
        /// </summary>
        [JsonProperty("makeAndModel", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string MakeAndModel { get; set; }

        [JsonProperty("registration", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Registration { get; set; }

        [JsonProperty("firstRegistered", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? FirstRegistered { get; set; }

        /// <summary>
        /// Required.DisallowNull lets the property be absent when reading but rejects an explicit
        /// null, and NullValueHandling.Ignore leaves it out when writing if it is null; every
        /// DisallowNull property below uses the same pairing.
        /// </summary>
        [JsonProperty("hasApprovedEmissionsValue", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? HasApprovedEmissionsValue { get; set; }

        [JsonProperty("co2Emissions", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? Co2Emissions { get; set; }

        [JsonProperty("engineSize", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? EngineSize { get; set; }

        [JsonProperty("zeroEmissionsMileage", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? ZeroEmissionsMileage { get; set; }

        [JsonProperty("fuelType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public BenefitDetailsCarPowerType? FuelType { get; set; }

        [JsonProperty("availableFrom", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? AvailableFrom { get; set; }

        [JsonProperty("availableTo", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? AvailableTo { get; set; }

        [JsonProperty("daysUnavailable", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int? DaysUnavailable { get; set; }

        [JsonProperty("listPrice", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? ListPrice { get; set; }

        [JsonProperty("nonStandardAccessories", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? NonStandardAccessories { get; set; }

        [JsonProperty("employeeCapitalContributions", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmployeeCapitalContributions { get; set; }

        [JsonProperty("employeePrivateContributions", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? EmployeePrivateContributions { get; set; }

        [JsonProperty("freeFuel", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? FreeFuel { get; set; }

        [JsonProperty("fuelAvailableFrom", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? FuelAvailableFrom { get; set; }

        [JsonProperty("fuelAvailableTo", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter))]
        public DateTime? FuelAvailableTo { get; set; }

        [JsonProperty("freeFuelReinstated", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? FreeFuelReinstated { get; set; }

        [JsonProperty("registeredPriorTo1998", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? RegisteredPriorTo1998 { get; set; }

        [JsonProperty("rate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Rate { get; set; }

        [JsonProperty("chargeableValue", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? ChargeableValue { get; set; }

        [JsonProperty("fullYearCharge", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? FullYearCharge { get; set; }

        [JsonProperty("cashEquivalent", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? CashEquivalent { get; set; }

        [JsonProperty("cashEquivalentFuel", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? CashEquivalentFuel { get; set; }

        /// <summary>
        /// Both arguments are dereferenced without checks, so neither may be null; the result is
        /// fully set except for the fuel period fields, which the closing branch fills
        /// conditionally.
        /// </summary>
        public static BenefitDetailsCar Populate(CommonCar car, CommonCarAllocation carAllocation)
        {
            // ListPrice adds accessories to the car price, e.g. 20000 + 1500 gives 21500.
            // MakeAndModel trims the joined text, so a make of Ford with an empty model gives
            // Ford, and two nulls give an empty string. A registration on 31 Dec 1997 sets
            // RegisteredPriorTo1998, while one on 1 Jan 1998 does not. With an approved emissions
            // value the CO2 figure is kept and EngineSize is 0; without one it is the reverse.
            // ZeroEmissionsMileage is kept only for CO2 from 1 to 50, so 40 keeps it while 0 or 51
            // give 0.
            var benefitDetailsCar = new BenefitDetailsCar
            {
                AvailableFrom = carAllocation.AllocationDates.From,
                ListPrice = car.Price + car.AccessoriesPrice,
                MakeAndModel = (car.Make + " " + car.Model).Trim(),
                Registration = car.Code,
                NonStandardAccessories = carAllocation.PriceOfAccessories,
                EmployeeCapitalContributions = carAllocation.CarContribution,
                EmployeePrivateContributions = carAllocation.UsageContribution,
                RegisteredPriorTo1998 = car.Registered < new DateTime(1998,1,1),
                FirstRegistered = car.Registered,
                FuelType = car.FuelType.ToBenefitDetailsCarPowerType(),
                AvailableTo = carAllocation.AllocationDates.To.NullIfMinDate(),
                DaysUnavailable = car.DaysUnavailable,
                HasApprovedEmissionsValue = car.HasApprovedEmissionsValue,
                Co2Emissions = car.HasApprovedEmissionsValue ? car.CO2Emissions : 0,
                EngineSize = car.HasApprovedEmissionsValue ? 0 : car.EngineSize,
                ZeroEmissionsMileage = car.HasApprovedEmissionsValue && car.CO2Emissions > 0 && car.CO2Emissions <= 50 ? car.ZeroEmissionMileage : 0,
                FreeFuel = carAllocation.Fuel
            };

            // FreeFuel is a bool?, so it is compared with true. The fuel period is filled only
            // when free fuel is given and the fuel start date is not the minimum value; otherwise
            // the fuel fields stay null and are omitted from the JSON.
            if( benefitDetailsCar.FreeFuel == true && carAllocation.FuelDates.From.IsNotMinValue())
            {
                benefitDetailsCar.FuelAvailableFrom = carAllocation.FuelDates.From.NullIfMinDate();
                benefitDetailsCar.FuelAvailableTo = carAllocation.FuelDates.To.NullIfMinDate();
                // FreeFuelReinstated is copied only inside this branch, so it is absent whenever
                // the fuel period is not filled.
                benefitDetailsCar.FreeFuelReinstated = carAllocation.FreeFuelReinstated;
            }
            return benefitDetailsCar;
        }

    }
}
