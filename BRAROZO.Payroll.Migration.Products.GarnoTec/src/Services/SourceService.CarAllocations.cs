/*
 * Loads one employee's company-car benefit allocations for the company's current year from the
 * balances table, joined to the car table. Each returned row is passed to PopulateCarAllocation
 * through PopulateItems. That handler fills an allocation in the employee's CarAllocations, keyed
 * by EeBIK_Car_ID, and links it to the matching car already held in the company's Cars list.
 */
using System;
using System.Data.Common;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.GarnoTec.Extensions;

namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Services;

public partial class SourceService
{
    public bool GetCarAllocations(CommonEmployee commonEmployee)
    {
        // The employee id and year are interpolated directly into the query text.
        string sqlCommand =
            $@"SELECT                    
                      Registration_Number, 
                      Car_Available_From,
                      EeBIK_Car.EeBIK_Car_ID,
                      Car_Available_To,
                      Accessories,
                      Capital_Contribution,
                      Free_Fuel_Available_From,
                      Free_Fuel_Withdrawn,
                      Payment_For_Private_Use,
                      Free_Fuel_Reinstated,
                      Car_Cash_Equivalent_Payrolled_TD,
                      Free_Fuel_Cash_Equivalent_Payrolled_TD
                   FROM
                        EeBals_BIK_Car INNER JOIN EeBIK_Car ON EeBals_BIK_Car.EeBIK_Car_ID = EeBIK_Car.EeBIK_Car_ID
                   WHERE
                        EeBals_BIK_Car.EeID = {commonEmployee.Id} AND PYear = {commonEmployee.Payroll.Company.Year}";

        return PopulateItems(commonEmployee, sqlCommand, commonEmployee.Company.IsSQL, PopulateCarAllocation);
    }

    private bool PopulateCarAllocation(CommonEmployee commonEmployee, DbDataReader dataReader)
    {
        var carAllocation = commonEmployee.CarAllocations.Item(dataReader.Read("EeBIK_Car_ID", 0), true);
        carAllocation.Code = dataReader.Read<string>("Registration_Number");
        // Matches on the same EeBIK_Car_ID as the allocation key; Car stays null when the company
        // list has no car with that id. The lambda re-reads the column for every car it compares.
        carAllocation.Car = commonEmployee.Payroll.Company.Cars.FirstOrDefault(car => car.Id == dataReader.Read("EeBIK_Car_ID", 0));

        carAllocation.AllocationDates.From = dataReader.Read("Car_Available_From", DateTime.MinValue);
        carAllocation.AllocationDates.To = dataReader.Read("Car_Available_To", DateTime.MinValue);

        carAllocation.FuelDates.From = dataReader.Read("Free_Fuel_Available_From", DateTime.MinValue);
        carAllocation.FuelDates.To = dataReader.Read("Free_Fuel_Withdrawn", DateTime.MinValue);
        // Fuel is true whenever a free-fuel start date exists, even if Free_Fuel_Withdrawn is also
        // set.
        carAllocation.Fuel = !dataReader.ReadIsNull<DateTime>("Free_Fuel_Available_From");

        carAllocation.CarContribution = dataReader.Read("Capital_Contribution", 0m);
        carAllocation.UsageContribution = dataReader.Read("Payment_For_Private_Use", 0m);
        carAllocation.FreeFuelReinstated = dataReader.Read("Free_Fuel_Reinstated", false);
        // Paid combines the car and free-fuel cash equivalents payrolled to date; for example,
        // 1200 and 300 give 1500, and a null column counts as 0.
        carAllocation.Paid = dataReader.Read("Car_Cash_Equivalent_Payrolled_TD", 0m) + dataReader.Read("Free_Fuel_Cash_Equivalent_Payrolled_TD", 0m);
        return true;
    }
}
