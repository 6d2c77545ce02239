/*
 * Copies per-letter NI year-to-date figures from a dynamic employee record into the common
 * employee model. Each node found under "year_to_dates" and "ni" becomes one
 * CommonNILetterYTDTotals entry, with its earnings bands, employee and company contributions and
 * gross mapped to decimals. Any exception is written to the audit log and then rethrown.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.FlexiPay.Extensions;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Entries are appended to the existing NILetterYTDTotals list, which is not cleared first,
        /// so calling this twice for one employee duplicates the totals.
        /// </summary>
        private void PopulateNIYTDTotals(CommonEmployee commonEmployee, dynamic fpemployee)
        {
            try
            {
                //Year To Date Totals
                if (fpemployee != null)
                {
                    List<dynamic> niNodes = GetComplexNodeList(fpemployee, "year_to_dates", "ni");
                    // A null node list adds no entries and is not treated as an error.
                    if (niNodes != null)
                    {
                        foreach (var x in niNodes)
                        {
                            // LetterNo is the list count plus one, so numbering continues after
                            // existing entries: with two entries already present, the next one
                            // gets 3.
                            commonEmployee.YearToDateValues.NILetterYTDTotals.Add(new CommonNILetterYTDTotals
                            {
                                LetterNo = commonEmployee.YearToDateValues.NILetterYTDTotals.Count + 1,
                                NILetter = (string)x["letter"].Value,
                                NIEarnings1A = FlexiPayExtensions.ConvertToSafe<decimal>(x["earnings_to_lower_limit"].Value),
                                NIEarnings1B = FlexiPayExtensions.ConvertToSafe<decimal>(x["earnings_from_lower_limit_to_primary_threshold"].Value),
                                NIEarnings1C = FlexiPayExtensions.ConvertToSafe<decimal>(x["earnings_from_primary_threshold_to_upper_limit"].Value),
                                NIEE = FlexiPayExtensions.ConvertToSafe<decimal>(x["employee_paid"].Value),
                                NIER = FlexiPayExtensions.ConvertToSafe<decimal>(x["company_paid"].Value),
                                GrossNIable = FlexiPayExtensions.ConvertToSafe<decimal>(x["gross"].Value)
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this._commonAudit.Add(ex.Message + Environment.NewLine + ex.StackTrace, APIAuditLevel.Error);
                // A bare throw keeps the original stack trace, so the caller still sees the
                // failure after it has been audited.
                throw;
            }
        }
    }
}
