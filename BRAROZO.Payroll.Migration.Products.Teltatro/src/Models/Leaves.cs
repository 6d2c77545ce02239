using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using System;
using System.Collections.Generic;


namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
	/// <summary>
	/// Only accepted entries end up in the list. Entries added through a List&lt;Leave&gt;
	/// reference bypass this new Add and are not tracked.
	/// </summary>
	public class Leaves : List<Leave>
	{
		private List<DateTime> _leaveDates { get; set;  }
		private Employee _destinationEmployee { get; set;  }
		private IAPIAuditUpgrade _audit { get; set;  }
		private IAPIAuditCompany _auditCompany { get; set;  }

		public new void Add(Leave leave)
		{
			//Holiday and unauthorised leave entries skip the minimum date check, but still need both dates.
			if (!leave.From.HasValue || !leave.To.HasValue
				|| (leave.Type != LeaveType.Holiday && leave.Type != LeaveType.Unauthorised
				&& (leave.From == DateTime.MinValue || leave.To == DateTime.MinValue)))
			{
				// Such an entry is audited and dropped rather than thrown, so the migration
				// carries on without it.
				_audit.Add(_auditCompany, $"Employee [{_destinationEmployee.EmploymentDetails.PayrollCode}] {leave.Type.ToString()} leave has an invalid Start or End date.", APIAuditLevel.Warning, HelpCentreCategory.Leave);
				return;
			}

			// By checking here that the leave does not overlap on a previous date, then we can discard it after we pass in the leave.
			if (!leave.OverlapsPreviousDates(_leaveDates))
			{
				base.Add(leave);

				// Every calendar day from From to To inclusive is recorded, using dates only. For
				// example, 3rd to 5th adds three dates, and a To earlier than From adds none.
				for (DateTime loopDate = leave.From.Value.Date; loopDate.Date <= leave.To.Value.Date; loopDate = loopDate.AddDays(1))
				{
					_leaveDates.Add(loopDate);
				}
			}
			else
			{
				_audit.Add(_auditCompany, $"Employee [{_destinationEmployee.EmploymentDetails.PayrollCode}] {leave.Type.ToString()} leave starting {leave.From.Value.ToString("dd/MM/yyyy")} ignored as this overlaps a previous leave entry. Please check this employee's leave dates are correct.", APIAuditLevel.Warning, HelpCentreCategory.Leave);
				return;
			}
		}

		public Leaves(Employee destinationEmployee, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany) : base()
		{
			// This starts empty, so the first valid entry can never count as an overlap.
			_leaveDates = new List<DateTime>();
			_destinationEmployee = destinationEmployee;
			_audit = audit;
			_auditCompany = auditCompany;
		}
	}
}
