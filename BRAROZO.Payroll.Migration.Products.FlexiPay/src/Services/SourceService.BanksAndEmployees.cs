/*
 * Fills a payroll with employees: it finds the pay group whose code matches the payroll code, then
 * populates one item per employee code that group lists, reading from the source API directory.
 */
#region Using Directives

using System.Linq;
using System.Xml.Serialization;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.CommonAPI;

#endregion


namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services {
    public partial class SourceService {
        #region Public methods
        public bool GetBanks(CommonCompany commonCompany) {
            return true;
        }

        public bool GetEmployees(CommonPayroll commonPayroll) {
            // If several pay groups share the code, only the first is used.
            FlexiPayPayGroup flexiPayPayGroup = _flexiPayPayGroups.FirstOrDefault(pg => pg.PayGroupCode == commonPayroll.Code);

            // With no matching pay group, nothing is populated and true is still returned.
            if (flexiPayPayGroup != null)
                foreach (string employeeCode in flexiPayPayGroup.EmployeesCodesFromThisCompany)
                    PopulateItem(commonPayroll, _configuration.SourceApiDirectory, employeeCode , PopulateEmployee);


            return true;
        }
        #endregion
    }
}
