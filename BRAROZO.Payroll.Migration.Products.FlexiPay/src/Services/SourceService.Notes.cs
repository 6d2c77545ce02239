/*
 * Copies a FlexiPay employee's general memos into the common employee's note list. It finds the
 * employee in the pay-group data, reads the "memos" list, keeps open memos or those due after the
 * tax-year cutoff, and builds each note from heading, due date and body.
 */
using System;
using System.Collections.Generic;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    public partial class SourceService
    {

        #region FlexiPay

        #region FlexiPay Employee conversion methods

        #region NOTES
        /// <summary>
        /// Returns true in every case, including when the employee or memo list is not found; notes
        /// are appended, so any already present are kept.
        /// </summary>
        public bool GetEmployeeNotes(CommonEmployee commonEmployee)
        {
            dynamic employeeData = _flexiPayPayGroups.FindEmployee(commonEmployee.SourceProductPayGroup, commonEmployee.Code);
            if (employeeData != null)
            {
                List<dynamic> notes = GetComplexNodeList(employeeData, "memos");
                if (notes != null)
                {
                    foreach (var note in notes)
                    {
                        // A missing due date becomes DateTime.MinValue, which fails the cutoff
                        // test below and suppresses the "Date due" line.
                        DateTime noteDate = (DateTime?)note["due_date"].Value ?? DateTime.MinValue;
                        var noteType = note["type"].ToString().ToLower();
                        var nd = noteDate;
                        // With TaxYear Y the cutoff is 6 April of Y: a completed memo due 1 May Y
                        // is kept, one due 1 March Y or exactly on the cutoff is dropped, and an
                        // uncompleted memo is kept whatever its date.
                        if (noteType == "gen" && ((bool?)note["completed"].Value != true || nd > new DateTime(_configuration.TaxYear, 4, 6)))
                        {
                            var employeeNote = string.Empty;

                            // Heading and due-date lines end with a newline only when present, so
                            // absent parts leave no blank lines.
                            employeeNote += ((string)note["heading"].Value).Length > 0 ? (string)note["heading"].Value + Environment.NewLine : string.Empty;
                            employeeNote += noteDate > DateTime.MinValue ? "Date due " + noteDate.ToString("dd/MM/yyyy") + Environment.NewLine : string.Empty;
                            employeeNote += ((string)note["text"].Value).Length > 0 ? (string)note["text"].Value : string.Empty;
                            // NoteDate records the conversion time, not the memo's due date, which
                            // survives only in the text.
                            commonEmployee.EmployeeNotes.Add(new CommonEmployeeNote()
                            {
                                NoteDate = DateTime.Now,
                                NoteText = employeeNote
                            });
                        }
                    }
                }
            }
            return true;
        }
        #endregion

        #endregion

        #endregion

    }
}
