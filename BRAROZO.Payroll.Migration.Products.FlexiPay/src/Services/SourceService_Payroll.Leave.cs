/*
 * Converts one source leave record into statutory leave on a common employee. The type string is
 * mapped to a statutory leave type. Neonatal care is not converted and adds a company warning
 * instead. Shared parental leave is populated twice, once per part, and every other type is
 * populated once from "end".
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.FlexiPay.Extensions;
using System;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Returns true even when neonatal care leave is skipped.
        /// </summary>
        private bool PopulateEmployeeStatutoryLeaves(CommonEmployee commonEmployee, dynamic leave)
        {
            var statType = ((string)leave["type"].Value).ToCommonStatutoryLeaveType();

            if (statType == StatutoryLeaveType.NeonatalCare)
            {
                //Neonatal Care
                commonEmployee.Company.WarningsToAdd.Add(new CommonMessage()
                {
                    Message = $"Employee [{commonEmployee.Code}] Neonatal Care leave could not be upgraded. Please create the leave manually.",
                    Level = APIAuditLevel.Warning
                });

            }
            else if (statType == StatutoryLeaveType.SharedParental)
            {
                //Part 1
                this.PopulateSingleEmployeeStatutoryLeave(
                    commonEmployee,
                    leave,
                    (DateTime?)leave["end_1"].Value,
                    "_1"
                );

                //Part 2
                this.PopulateSingleEmployeeStatutoryLeave(
                    commonEmployee,
                    leave,
                    (DateTime?)leave["end_2"].Value,
                    "_2"
                );
            }
            else
            {
                // Passes no suffix, unlike the shared parental parts, which pass "_1" and "_2".
                this.PopulateSingleEmployeeStatutoryLeave(
                    commonEmployee,
                    leave,
                    (DateTime?)leave["end"].Value
                );
            }

            return true;
        }

        /// <summary>
        /// Keeps leave with no end date, or ending today or later; an end date of yesterday is
        /// excluded.
        /// </summary>
        private bool IncludeStatustoryLeave(DateTime? toDate) =>
            toDate is null ? true : toDate >= DateTime.Now.Date;
    }
}
