using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
	public class EmploymentDetails : IEquatable<EmploymentDetails>
	{
		/// <summary>
		/// If true then this employee is a CIS Sub Contractor and so there should also be a value in Cis.
		/// </summary>
		[JsonProperty(PropertyName = "cisSubContractor", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public bool CisSubContractor { get; set; }

		/// <summary>
		/// The Payroll Code that the employee is identified by by HMRC.
		/// </summary>
		[JsonProperty(PropertyName = "payrollCode", Required = Required.Always)]
		[Required]
		[StringLength(20, MinimumLength = 1)]
		public string PayrollCode { get; set; }

		/// <summary>
		/// An optional field that denotes the name of the role that this employee has.
		/// </summary>
		[JsonProperty(PropertyName = "jobTitle", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		[StringLength(120)]
		public string JobTitle { get; set; }

		/// <summary>
		/// An optional field denoting the postcode of their workplace. This will be used for FPS reporting purposes only.
		/// </summary>
		[JsonProperty(PropertyName = "workplacePostcode", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		[StringLength(10)]
		public string WorkplacePostcode { get; set; }

		/// <summary>
		/// If true then the employees net pay will all be automatically set to zero and so all deductions that are not Tax or NI will be forced to zero as well.
		/// It is recommended that employees on hold are removed from the pay run totally so this should be the exception and not the rule.
		/// </summary>
		[JsonProperty(PropertyName = "onHold", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public bool OnHold { get; set; }

		/// <summary>
		/// If true then this employee is on furlough and will have a furlough % applied to their gross pay figure to calculate their Total Gross Pay (see Teltatro knowledgebase for more information).
		/// </summary>
		[JsonProperty(PropertyName = "onFurlough", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public bool OnFurlough { get; set; }

		/// <summary>
		/// The first date that they employee went on furlough
		/// </summary>
		[JsonProperty(PropertyName = "furloughStart", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		[JsonConverter(typeof(DateFormatConverter))]
		public DateTime? FurloughStart { get; set; }

		/// <summary>
		/// The last date that they employee was on furlough - this may be blank
		/// </summary>
		[JsonProperty(PropertyName = "furloughEnd", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		[JsonConverter(typeof(DateFormatConverter))]
		public DateTime? FurloughEnd { get; set; }

		/// <summary>
		/// Used to work out the calculation basis for enhanced furlough - this is the basis on how to work out what the 80% basis is going to be for the employee. 
		/// </summary>
		[JsonProperty(PropertyName = "furloughCalculationBasis", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		[JsonConverter(typeof(TolerantEnumConverter))]
		public FurloughCalculationBasis? FurloughCalculationBasis { get; set; }

		[JsonProperty(PropertyName = "furloughCalculationBasisAmount", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public decimal? FurloughCalculationBasisAmount { get; set; }

		/// <summary>
		/// If true then the employee is partially on furlough.
		/// </summary>
		[JsonProperty(PropertyName = "partialFurlough", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public bool? PartialFurlough { get; set; }

		/// <summary>
		/// How many hours the employee normally works in the furlough period - this will be used in the calculation for partial furlough claims. You will need to check the Contract Pattern have an AddOrDeduct of false to prevent them getting extra pay when they work more than these hours.
		/// </summary>
		[JsonProperty(PropertyName = "furloughHoursNormallyWorked", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public decimal? FurloughHoursNormallyWorked { get; set; }

		/// <summary>
		/// How many hours the employee worked in the furlough period - this will be used in the calculation for partial furlough claims. You will need to add a separate Contract Pattern for each period that they come off or go onto furlough as well as the normal Working Pattern for their salary amount.
		/// </summary>
		[JsonProperty(PropertyName = "furloughHoursOnFurlough", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public decimal? FurloughHoursOnFurlough { get; set; }

		/// <summary>
		/// If true then an employee will be treated as an apprentice for the purposes of the apprentice hours calculations.
		/// </summary>
		[JsonProperty(PropertyName = "isApprentice", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public bool IsApprentice { get; set; }

		/// <summary>
		/// The default Working Pattern that the employee will use if an alternative hasn't been applied to them for a particular pay run.
		/// </summary>
		[JsonProperty(PropertyName = "workingPattern", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		public Guid? WorkingPattern { get; set; }

		/// <summary>
		/// Allows you to specify the payroll Code to use when looking for the corresponding prior year figures. This is useful if an employee has only recently changed their code and has moved to a new company.
		/// </summary>
		[JsonProperty(PropertyName = "forcePreviousPayrollCode", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		[StringLength(20)]
		public string ForcePreviousPayrollCode { get; set; }

		/// <summary>
		/// This object contains all of the information about how and when this employee started.
		/// </summary>
		[JsonProperty(PropertyName = "starterDetails", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public StarterDetails StarterDetails { get; set; }

		/// <summary>
		/// An object that contains additional informatin needed for Company Directors in Common Law
		/// </summary>
		[JsonProperty(PropertyName = "directorshipDetails", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public DirectorshipDetails DirectorshipDetails { get; set; }

		/// <summary>
		/// An object that contains all of the information about when this employee left.
		/// </summary>
		[JsonProperty(PropertyName = "leaverDetails", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public LeaverDetails LeaverDetails { get; set; }

		/// <summary>
		/// An object that contains additional information for CIS employees. This should be left empty for non CIS employees.
		/// </summary>
		[JsonProperty(PropertyName = "cis", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public CisDetails Cis { get; set; }

		/// <summary>
		/// If populated then this is the Department that the employee will be linked to.
		/// </summary>
		[JsonProperty(PropertyName = "department", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public Department Department { get; set; }

		/// <summary>
		/// If true then this employee earned money while working in a Freeport related tax site.
		/// </summary>
		[JsonProperty(PropertyName = "isWorkingInFreeport", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public bool IsWorkingInFreeport { get; set; }

		/// <summary>
		/// If true then this employee earned money while working in a Investment Zone related tax site.
		/// </summary>
		[JsonProperty(PropertyName = "isWorkingInInvestmentZone", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public bool IsWorkingInInvestmentZone { get; set; }

		/// <summary>
		/// A structure to hold veteran information if this employee is a veteran
		/// </summary>
		[JsonProperty(PropertyName = "veteranDetails", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public VeteranDetails VeteranDetails { get; set; }

		[JsonProperty(PropertyName = "posts", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		public ICollection<Item> Posts { get; set; }

		/// <summary>
		/// Only the first seven values and IsApprentice and ForcePreviousPayrollCode are always
		/// compared. WorkplacePostcode is not compared at all.
		/// </summary>
		public bool Equals(EmploymentDetails other)
		{
			if (other == null)
			{
				return false;
			}

			if (this.CisSubContractor == other.CisSubContractor
			    && this.PayrollCode == other.PayrollCode
			    && this.JobTitle == other.JobTitle
			    && this.OnHold == other.OnHold
			    && this.OnFurlough == other.OnFurlough
			    && this.IsWorkingInFreeport == other.IsWorkingInFreeport
			    && this.IsWorkingInInvestmentZone == other.IsWorkingInInvestmentZone)
			{
				// For each optional value, a null on this side matches anything on the other side,
				// so a.Equals(b) can be true while b.Equals(a) is false.
				if (this.FurloughStart == null || this.FurloughStart.Equals(other.FurloughStart))
				{
					if (this.FurloughEnd == null || this.FurloughEnd.Equals(other.FurloughEnd))
					{
						if (this.FurloughCalculationBasis == null || this.FurloughCalculationBasis.Equals(other.FurloughCalculationBasis))
						{
							if (this.FurloughCalculationBasisAmount == null || this.FurloughCalculationBasisAmount.Equals(other.FurloughCalculationBasisAmount))
							{
								if (this.PartialFurlough == null || this.PartialFurlough.Equals(other.PartialFurlough))
								{
									if (this.FurloughHoursNormallyWorked == null || this.FurloughHoursNormallyWorked.Equals(other.FurloughHoursNormallyWorked))
									{
										if ((this.FurloughHoursOnFurlough == null || this.FurloughHoursOnFurlough.Equals(other.FurloughHoursOnFurlough)) && this.IsApprentice == other.IsApprentice)
										{
											if ((this.WorkingPattern == null || this.WorkingPattern.Equals(other.WorkingPattern))
											    && this.ForcePreviousPayrollCode == other.ForcePreviousPayrollCode)
											{
												if (this.StarterDetails == null || this.StarterDetails.Equals(other.StarterDetails))
												{
													if (this.DirectorshipDetails == null || this.DirectorshipDetails.Equals(other.DirectorshipDetails))
													{
														if (this.LeaverDetails == null || this.LeaverDetails.Equals(other.LeaverDetails))
														{
															if (this.Cis == null || this.Cis.Equals(other.Cis))
															{
																if (this.Department == null || this.Department.Equals(other.Department))
																{
																	// Posts is compared with the collection's own
																	// Equals, so for most collection types two separate
																	// collections with the same items do not match.
																	if (this.Posts == null || this.Posts.Equals(other.Posts))
																	{
																		if (this.VeteranDetails == null || this.VeteranDetails.Equals(other.VeteranDetails))
																		{
																			return true;
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Builds the employment details for one employee. Pattern Ids come from workingPatterns,
		/// so that list must already hold the employer's patterns, as built by
		/// EmployerWorkingPatterns.Populate.
		/// </summary>
		public static EmploymentDetails Populate(CommonEmployee commonEmployee, EmployerWorkingPatterns workingPatterns, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
		{
			EmploymentDetails employmentDetails = new EmploymentDetails()
			{
				PayrollCode = commonEmployee.Code,
				IsApprentice = commonEmployee.Apprentice,
				IsWorkingInFreeport = commonEmployee.IsWorkingInFreeport,
				IsWorkingInInvestmentZone = commonEmployee.IsWorkingInInvestmentZone,
				StarterDetails = StarterDetails.Populate(commonEmployee, audit, auditCompany),
				VeteranDetails = VeteranDetails.Populate(commonEmployee),
				WorkingPattern = workingPatterns.IdOfWorkingPattern(Models.WorkingPattern.Populate(commonEmployee.WorkingPattern, null)),
				OnHold = commonEmployee.OnHold,
				JobTitle = commonEmployee.JobTitle,
				CisSubContractor = commonEmployee.CISDetails.IsSubcontrator,
				WorkplacePostcode = string.IsNullOrWhiteSpace(commonEmployee.WorkplacePostcode) ? commonEmployee.Company.WorkplacePostcode : commonEmployee.WorkplacePostcode
			};

			// DirectorshipDetails is set only for directors. For everyone else it stays null and
			// is left out of the JSON.
			if (commonEmployee.IsDirector)
			{
				employmentDetails.DirectorshipDetails = DirectorshipDetails.Populate(commonEmployee);

				// The director check runs only when the company's tax year state is
				// CurrentTaxYearTherefore.
				if (commonEmployee.Company.TaxYearCompletionState == TaxYearCompletionState.None)
				{
					// An employee with no NI letter year-to-date totals gets no warning, even if
					// they are a director.
					if (commonEmployee.YearToDateValues.NILetterYTDTotals.Any())
					{
						// The warning is raised when the year-to-date totals exist but none of
						// them is marked as paid as a director. An employee with one director
						// total and others not marked gets no warning.
						if (!commonEmployee.YearToDateValues.NILetterYTDTotals.Where(niytd => niytd.AsDirector == true).Any())
						{
							// The warning goes to the upgrade audit under the Directors help
							// category. It is only a warning and does not stop the employee being
							// migrated.
							audit.Add(auditCompany, $"Employee [{commonEmployee.Code}] has been paid as a director and you will need to check that their NI Details are configured correctly. Please see the Upgrade Guide for further information. ", APIAuditLevel.Warning, HelpCentreCategory.General);
						}
					}
				}
			}

			// LeaverDetails stays null for anyone who is not a leaver, so it is left out of the
			// JSON.
			if (commonEmployee.IsALeaver)
			{
				employmentDetails.LeaverDetails = LeaverDetails.Populate(commonEmployee);
			}

			// Cis is filled only when CisSubContractor is true, which keeps the rule that non CIS
			// employees have no Cis value.
			if (employmentDetails.CisSubContractor)
			{
				employmentDetails.Cis = CisDetails.Populate(commonEmployee.CISDetails);
			}

			return employmentDetails;
		}
	}
}
