/*
 * Reads pay groups, employees and company data from the source payroll API and moves them into the
 * common payroll model. LoadEmployeesForPayGroups only adds employee codes to groups already held
 * in _flexiPayPayGroups, so those groups must be loaded before it runs. GetPayrollPeriods finds
 * the pay group whose group_ref matches the payroll's code and passes it to PopulatePayrollPeriod,
 * which appends one new period. GetCompany clears the shared _adjustmentCodes list before filling
 * the company through PopulateItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    /// ////////////////////////////////////////////////////
    ///  Clase de Servicio de FlexiPay con la información del sistema a migrar
    /// ////////////////////////////////////////////////////
    public partial class SourceService
    {
        void LoadEmployeesForPayGroups(CommonCompany commonCompany, Client client)
        {
            // Employees are requested for this company's Id only.
            var employeesJO = client.GetResponse("directories/" + _configuration.SourceApiDirectory + "/employees?company_number=" + commonCompany.Id);
            var employeesArray = employeesJO.Content.JConvert<List<dynamic>>();

            foreach (var employee in employeesArray)
            {
                // FirstOrDefault gives each employee to the first group with a matching code;
                // employees whose pay_group matches no loaded group are skipped.
                var payGroup = _flexiPayPayGroups.FirstOrDefault(pg => pg.PayGroupCode == employee["pay_group"].ToString());

                if (payGroup != null)
                {
                    payGroup.EmployeesCodesFromThisCompany.Add(employee["payroll_ref"].ToString());
                }
            }
        }

        public bool GetPayrollPeriods(CommonPayroll commonPayroll)
        {
            //Busca el grupo de pago con el código
            var payGroupsArray = Client.Instance(_configuration.Token).GetResponse("directories/" + _configuration.SourceApiDirectory + "/pay_groups");
            var payGroup = payGroupsArray.Content.JConvert<List<dynamic>>().Find(x => x["group_ref"].ToString() == commonPayroll.Code);
            PopulatePayrollPeriod(commonPayroll, payGroup);
            // The result is true whenever the method returns normally.
            return true;
        }

        bool PopulatePayrollPeriod(CommonPayroll commonPayroll, dynamic payGroup)
        {
            // The index is one past the current count, so each call targets a new period after the
            // existing ones (with 3 periods it asks for item 4); nothing is set if the call gives
            // null.
            var commonPayrollPeriod = commonPayroll.PayrollPeriods.Item(commonPayroll.PayrollPeriods.Count + 1, true, true);
            if (commonPayrollPeriod != null)
            {
                // A null JSON value becomes a null DateTime?, which sends the period to the
                // fallback branch.
                var payDate = (DateTime?)payGroup["actual_pay_date"].Value;

                if (payDate.HasValue && DateInYaxYear(payDate, commonPayroll.Year))
                {
                    commonPayrollPeriod.PayDate = (DateTime)payDate;
                    // The period starts on the group's start_pay_period and ends the day before the
                    // next one, so both end dates are one period of the payroll's frequency later. The
                    // cast throws if it is null.
                    commonPayrollPeriod.PeriodDates.From = (DateTime)payGroup["start_pay_period"].Value;
                    commonPayrollPeriod.PeriodDates.To = commonPayrollPeriod.PeriodDates.From.AddPeriod(commonPayroll.Frequency).PreviousDay();
                    commonPayrollPeriod.TaxDates.To = commonPayrollPeriod.PeriodDates.To;
                }
                else
                {
                    // A missing pay date or one outside the tax year falls back to 5 May of the
                    // payroll year for the pay date and both end dates, leaving PeriodDates.From
                    // unset.
                    commonPayrollPeriod.PayDate = new DateTime(commonPayroll.Year, 5, 5);
                    commonPayrollPeriod.PeriodDates.To = new DateTime(commonPayroll.Year, 5, 5);
                    commonPayrollPeriod.TaxDates.To = new DateTime(commonPayroll.Year, 5, 5);
                }
                // This is set in both branches.
                commonPayrollPeriod.Finalised = false;
            }

            return true;
        }

        bool DateInYaxYear(DateTime? payDate, int taxYearStart)
        {
            // Both bounds are inclusive, and a null payDate makes both lifted comparisons false,
            // so it returns false.
            return (payDate >= taxYearStart.TaxYearStartDate()) && (payDate <= taxYearStart.TaxYearEndDate());
        }

        public bool GetCompany(CommonCompany commonCompany)
        {
            // Replacing the list before populating starts each company with no adjustment codes
            // from an earlier call.
            _adjustmentCodes = new List<string>();
            return PopulateItem<CommonCompany>(commonCompany, _configuration.SourceApiDirectory, PopulateCompany);
        }
    }
}
