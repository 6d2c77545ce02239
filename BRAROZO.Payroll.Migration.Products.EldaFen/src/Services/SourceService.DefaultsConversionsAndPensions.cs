using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;

namespace BRAROZO.Payroll.Migration.Products.EldaFen.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// The field IDs an employee defaults record uses, kept as numbers separated by '*'
        /// ("%1*5*12*" gives 1, 5 and 12).
        /// </summary>
        private List<EmployeeDefaultsFieldID> FieldsInUseFromDatabase(string fieldsInUse)
        {
            return (fieldsInUse ?? string.Empty).Trim().Replace("%", "").Split(new[] { '*' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(number => (EmployeeDefaultsFieldID)int.Parse(number)).ToList();
        }

        private DefaultsEmploymentStatus? DefaultsEmploymentStatusFromBusiness(OleDbDataReader dataReader)
        {
            if (dataReader.ReadIsNull<int>(EmployeeDefaultsFieldID.Status.ToString()))
                return null;
            switch ((BusinessEmploymentStatus)dataReader.Read<int>(EmployeeDefaultsFieldID.Status.ToString()))
            {
                case BusinessEmploymentStatus.Normal: return DefaultsEmploymentStatus.Normal;
                case BusinessEmploymentStatus.Casual: return DefaultsEmploymentStatus.Casual;
                case BusinessEmploymentStatus.NICHoliday: return DefaultsEmploymentStatus.NICHoliday;
                case BusinessEmploymentStatus.Occasional: return DefaultsEmploymentStatus.Occasional;
                case BusinessEmploymentStatus.Termly: return DefaultsEmploymentStatus.Termly;
                case BusinessEmploymentStatus.Deceased: return DefaultsEmploymentStatus.Deceased;
                default: return null;
            }
        }

        private string NullablePayFrequencyFromBusiness(OleDbDataReader dataReader)
        {
            if (dataReader.ReadIsNull<string>(EmployeeDefaultsFieldID.PayPeriod.ToString()))
                return null;
            return dataReader.Read<string>(EmployeeDefaultsFieldID.PayPeriod.ToString()).ToPayFrequency();
        }

        /// <summary>
        /// Stored codes 1 to 4 are BACS, cash, cheque and credit; any other code sets no pay method.
        /// </summary>
        private PaymentMethod? NullablePaymentMethodFromBusiness(OleDbDataReader dataReader)
        {
            if (dataReader.ReadIsNull<int>(EmployeeDefaultsFieldID.PayMethod.ToString()))
                return null;
            switch (dataReader.Read<int>(EmployeeDefaultsFieldID.PayMethod.ToString()))
            {
                case 1: return PaymentMethod.Bacs;
                case 2: return PaymentMethod.Cash;
                case 3: return PaymentMethod.Cheque;
                case 4: return PaymentMethod.Credit;
                default: return null;
            }
        }

        /// <summary>
        /// The holiday period letter of the defaults: D days, H hours, M months, W weeks, X and % accruals.
        /// </summary>
        private DefaultsHolidayPeriod? NullableHolidayPeriodFromDefaults(OleDbDataReader dataReader)
        {
            if (dataReader.ReadIsNull<string>(EmployeeDefaultsFieldID.HolidayPeriod.ToString()))
                return null;
            switch (dataReader.Read<string>(EmployeeDefaultsFieldID.HolidayPeriod.ToString()).ToUpper())
            {
                case "D": return DefaultsHolidayPeriod.Days;
                case "H": return DefaultsHolidayPeriod.Hours;
                case "M": return DefaultsHolidayPeriod.Months;
                case "W": return DefaultsHolidayPeriod.Weeks;
                case "X": return DefaultsHolidayPeriod.XAccrual;
                case "%": return DefaultsHolidayPeriod.PercentAccrual;
                default: return null;
            }
        }

        private MaritalStatus? NullableMaritalStatusFromDefaults(OleDbDataReader dataReader)
        {
            if (dataReader.ReadIsNull<string>(EmployeeDefaultsFieldID.MaritalStatus.ToString()))
                return null;
            return MaritalStatusFromEmployee(dataReader.Read<string>(EmployeeDefaultsFieldID.MaritalStatus.ToString()));
        }

        /// <summary>
        /// The employee's fund, the employee's and employer's contributions to it, the AVC, their
        /// totals to date and the part of the employee's pension taken under net pay.
        /// </summary>
        private void PopulateEmployeeAEDetails(CommonEmployee commonEmployee)
        {
            PopulateEmployeePensionFund(commonEmployee);
            PopulateEmployeeAEPensionValues(commonEmployee);
            PopulateEmployerAEPensionValues(commonEmployee);
            PopulateEmployeeAEAVCValues(commonEmployee);
            commonEmployee.PensionContributions.EmployeeContributionYTD = EmployeePensionYTD(commonEmployee.Id);
            commonEmployee.PensionContributions.EmployerContributionYTD = EmployerPensionYTD(commonEmployee.Id);
            PopulateEmployeeAEPensionNetNotNet(commonEmployee);
        }

        /// <summary>
        /// The employee is a member of the fund whose employee's pension adjustment, the one that
        /// carries the fund in its Agency, the employee holds.
        /// </summary>
        private void PopulateEmployeePensionFund(CommonEmployee commonEmployee)
        {
            var pensionFund = commonEmployee.Payroll.Company.PensionFunds.FirstOrDefault(fund => fund.EmployeesAdjustmentId != 0 && _connection.HasRows(SQLForPensionValues(commonEmployee.Id, fund.EmployeesAdjustmentId)));
            commonEmployee.PensionDetails.PensionFundNo = pensionFund?.Id ?? 0;
            commonEmployee.PensionDetails.IsInAPension = pensionFund != null;
        }

        /// <summary>
        /// The employment allowance already claimed against this year's NIC.
        /// </summary>
        private void PopulateCompanyOpeningBalances(CommonCompany commonCompany, decimal balanceNAtYearEnd)
        {
            commonCompany.OpeningBalances.EmploymentAllowance = balanceNAtYearEnd;
        }
    }
}
