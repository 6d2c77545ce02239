/*
 * Copies a source vehicle record into a newly added company car, but only when its vehicle type is
 * "car" (case-insensitive). It maps registration, make, fuel, emissions, engine size, prices and
 * electric range.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.FlexiPay.Extensions;
using System;
using System.Net.Http;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    public partial class SourceService
    {
        private bool PopulateCar(CommonCompany commonCompany, dynamic fpCar)
        {
            // Records of any other type add nothing, yet the method still returns true.
            if (fpCar["vehicle_type"].ToString().Equals("car", StringComparison.CurrentCultureIgnoreCase))
            {
                CommonCar car = commonCompany.Cars.Item(commonCompany.Cars.Count + 1, true, true);
                car.Code = fpCar["reg_number"].ToString();
                car.Make = fpCar["make_model"].ToString();
                car.Registered = fpCar["first_registered"].Value;
                car.FuelType = ToCommonFuelType(fpCar["fuel_type"].ToString());
                // A negative CO2 value means no approved figure. For example, -1 stores CO2 as 0
                // and takes EngineSize from engine_size instead.
                car.HasApprovedEmissionsValue = fpCar["co2_emissions"].Value >= 0;
                car.CO2Emissions = car.HasApprovedEmissionsValue ? FlexiPayExtensions.ConvertToSafe<int>(fpCar["co2_emissions"].Value) : 0;
                car.EngineSize = !car.HasApprovedEmissionsValue ? FlexiPayExtensions.ConvertToSafe<int>(fpCar["engine_size"].Value) : 0;
                car.Price = fpCar["list_price"].Value;
                car.AccessoriesPrice = fpCar["accessory_value"].Value;
                car.Description = fpCar["make_model"].ToString();

                // A negative electric range is stored as 0.
                car.ZeroEmissionMileage = fpCar["electric_range"].Value >= 0 ? FlexiPayExtensions.ConvertToSafe<int>(fpCar["electric_range"].Value) : 0;
            }
            return true;
        }
    }
}
