/*
 * Turns one source benefit record into a new benefit on a common employee. PopulateEmployeeBenefit
 * adds the entry, copies its description, zeroes its value and stamps the tax year from the
 * employee's payroll. It passes the template's P11D section text and Class 1A flag to
 * ConvertToP11DCategory to pick the category.
 */
using System;
using FP = BRAROZO.Payroll.Migration.Products.FlexiPay;
using CMN = BRAROZO.Payroll.Migration.CommonAPI;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    public partial class SourceService
    {
        private Boolean PopulateEmployeeBenefit(CMN.Payroll.CommonEmployee commonEmployee, dynamic item)
        {
            // Requests the entry at position Count + 1, one past the existing benefits, and fills
            // it in below.
            var newBenefit = commonEmployee.Benefits.Item(commonEmployee.Benefits.Count + 1, true, true);
            newBenefit.Description = (string)item["description"].Value;
            // No amount is taken from the source record, so every migrated benefit starts at zero.
            newBenefit.Value = Decimal.Zero;

            string p11dSection = (string)item["benefit_template"]["p11d_section"].Value;
            bool class1A = (bool)item["benefit_template"]["class_1a_ni"].Value;

            newBenefit.P11dCategory = ConvertToP11DCategory(p11dSection, class1A);
            // The parent is cast to CommonPayroll; a parent of another type throws
            // InvalidCastException here.
            newBenefit.TaxYear = ((CMN.Payroll.CommonPayroll)commonEmployee.Parent).Year;

            return true;
        }

        private CMN.P11dCategory ConvertToP11DCategory(string value, bool class1A)
        {
            // Matching ignores case, so "Cars_And_Fuel" still yields Car; a null section throws
            // before any case is tried.
            switch (value.ToLower())
            {
                case "assets_transferred":
                    return CMN.P11dCategory.AssetsTransferred;
                case "payments_made_on_behalf_of_employee":
                    return CMN.P11dCategory.PaymentsOnBehalf;
                case "vouchers_and_credit_cards":
                    return CMN.P11dCategory.Vouchers;
                case "living_accomodation":
                    return CMN.P11dCategory.Accommodation;
                case "milage_allowance_and_passenger_payments":
                    return CMN.P11dCategory.MileageAllowance;
                case "cars_and_fuel":
                    return CMN.P11dCategory.Car;
                case "vans_and_fuel":
                    return CMN.P11dCategory.Vans;
                case "interest_free_and_low_interest_loans":
                    return CMN.P11dCategory.Loan;
                case "private_medical":
                    return CMN.P11dCategory.Medical;
                case "qualifying_relocation_expenses":
                    return CMN.P11dCategory.QualifyingRelocationExpenses;
                case "services_supplied":
                    return CMN.P11dCategory.Services;
                case "assets_placed_at_employees_disposal":
                    return CMN.P11dCategory.AssetsAtEmployeeDisposal;
                // Only this section looks at the Class 1A flag: true gives OtherClass1AItems,
                // false gives OtherNonClass1AItems.
                case "other_items":
                    if (class1A == true)
                        return CMN.P11dCategory.OtherClass1AItems;
                    else
                        return CMN.P11dCategory.OtherNonClass1AItems;
                case "expense_payments_made_on_behalf_of_employee":
                    return CMN.P11dCategory.OtherExpenses;
                case "not_entered_on_p11d":
                    return CMN.P11dCategory.OtherExpenses;
            }
            // Any unrecognised section text also falls back to OtherExpenses.
            return CMN.P11dCategory.OtherExpenses;
        }
    }
}
