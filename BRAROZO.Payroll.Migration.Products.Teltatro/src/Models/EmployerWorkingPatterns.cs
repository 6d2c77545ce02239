/*
 * Collects an employer's distinct working patterns, built from every employee across every payroll
 * of a company, and answers lookups by pattern or by Id. Add skips any pattern for which
 * PatternAlreadyExists reports true, so Populate drops repeats while filling the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
	public class EmployerWorkingPatterns : List<WorkingPattern>, IEquatable<WorkingPatterns>
	{
		public bool PatternAlreadyExists(WorkingPattern workingPattern)
		{
			return this.ItemAlreadyExists(workingPattern);
		}

		public bool IsANewWorkingPattern(WorkingPattern workingPattern)
		{
			return !PatternAlreadyExists(workingPattern);
		}

		/// <summary>
		/// Hides List.Add rather than overriding it, so duplicates are skipped only when the call
		/// goes through an EmployerWorkingPatterns reference; a call through List or IList adds
		/// unconditionally.
		/// </summary>
		public new void Add(WorkingPattern workingPattern)
		{
			if (IsANewWorkingPattern(workingPattern))
			{
				base.Add(workingPattern);
			}
		}

		public bool Equals(WorkingPatterns other)
		{
			if (this == null)
			{
				return true;
			}

			if (other == null)
			{
				return false;
			}

			if (this.Count() != other.Count)
			{
				return false;
			}


			foreach (WorkingPattern thisWorkingPattern in this)
			{
				// Pairs items by Id, so order does not matter; an Id missing from other passes
				// null to Equals.
				if (!thisWorkingPattern.Equals(other.FirstOrDefault(workingPattern => workingPattern.Id == thisWorkingPattern.Id)))
				{
					return false;
				}
			}

			return true;
		}

		public Guid? IdOfWorkingPattern(WorkingPattern workingPattern)
		{
			return this.IdOfItem(workingPattern);
		}

		public WorkingPattern WorkingPatternById(Guid? id)
		{
			// A null Id returns null without scanning the list.
			if (id == null)
			{
				return null;
			}

			return this.FirstOrDefault(pattern => pattern.Id == id);
		}

		public WorkingPattern GetEquivalentWorkingPattern(WorkingPattern workingPattern)
		{
			return this.GetEquivalentItem(workingPattern);
		}

		public static EmployerWorkingPatterns Populate(CommonCompany commonCompany, Employer parent)
		{
			EmployerWorkingPatterns employerWorkingPatterns = new EmployerWorkingPatterns();

			foreach (CommonPayroll commonPayroll in commonCompany.Payrolls)
			{
				foreach (CommonEmployee commonEmployee in commonPayroll.Employees)
				{
					employerWorkingPatterns.Add(WorkingPattern.Populate(commonEmployee.WorkingPattern, parent));
				}
			}

			return employerWorkingPatterns;
		}
	}
}
