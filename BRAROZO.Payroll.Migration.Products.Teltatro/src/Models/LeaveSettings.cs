/*
 * Converts a migrated company's or employee's holiday setup into the leave settings object that is
 * serialised to JSON for the target payroll, adding an audit entry wherever a value cannot carry
 * over unchanged. The company overload builds the default block, which always uses Days as its
 * holiday type. The employee overload starts from "use the company default" flags and clears them
 * only when the company lets employees override and the employee's values differ. It also switches
 * to accrual fields when the employee accrues holiday. Both overloads turn a month allowance into
 * days by multiplying by 5.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// Every property is nullable, and a null property is not written out. A settings object
    /// therefore carries only the fields that one of the Populate overloads chose to set.
    /// </summary>
    public class LeaveSettings : BaseModel, IEquatable<LeaveSettings>
    {
        /// <summary>
        /// With Required.DisallowNull, an explicit null for this key in incoming JSON makes
        /// deserialisation throw, while a missing key is accepted. NullValueHandling.Ignore leaves
        /// the key out on output when the value is null. Most of the properties below use the same
        /// pair.
        /// </summary>
        [JsonProperty("useDefaultHolidayType", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? UseDefaultHolidayType { get; set; }

        [JsonProperty("useDefaultAllowanceResetDate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? UseDefaultAllowanceResetDate { get; set; }

        [JsonProperty("useDefaultAllowance", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? UseDefaultAllowance { get; set; }

        [JsonProperty("useDefaultAccruePaymentInLieu", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? UseDefaultAccruePaymentInLieu { get; set; }

        [JsonProperty("useDefaultAccruePaymentInLieuRate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? UseDefaultAccruePaymentInLieuRate { get; set; }

        [JsonProperty("useDefaultAccruePaymentInLieuAllGrossPay", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? UseDefaultAccruePaymentInLieuAllGrossPay { get; set; }

        [JsonProperty("useDefaultAccruePaymentInLieuPayAutomatically", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? UseDefaultAccruePaymentInLieuPayAutomatically { get; set; }

        [JsonProperty("useDefaultAccrueHoursPerDay", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? UseDefaultAccrueHoursPerDay { get; set; }

        [JsonProperty("allowanceResetDate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(DateFormatConverter))]
        public DateTime? AllowanceResetDate { get; set; }

        [JsonProperty("allowance", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Allowance { get; set; }

        /// <summary>
        /// Unlike its neighbours, this property has no DisallowNull, so an explicit null in
        /// incoming JSON is accepted and leaves the property null.
        /// </summary>
        [JsonProperty("adjustment", NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Adjustment { get; set; }

        [JsonProperty("allowanceUsed", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AllowanceUsed { get; set; }

        [JsonProperty("allowanceUsedPreviousPeriod", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AllowanceUsedPreviousPeriod { get; set; }

        [JsonProperty("allowanceRemaining", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AllowanceRemaining { get; set; }

        /// <summary>
        /// Should be one value from the HolidayType enum in the form of a string e.g. "Days"
        /// </summary>
        [JsonProperty("holidayType", NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(TolerantEnumConverter))]
        public HolidayType? HolidayType { get; set; }

        [JsonProperty("accrueSetAmount", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? AccrueSetAmount { get; set; }

        [JsonProperty("accrueHoursPerDay", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AccrueHoursPerDay { get; set; }

        [JsonProperty("showAllowanceOnPayslip", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? ShowAllowanceOnPayslip { get; set; }

        [JsonProperty("showAhpOnPayslip", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? ShowAhpOnPayslip { get; set; }

        [JsonProperty("accruePaymentInLieuRate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AccruePaymentInLieuRate { get; set; }

        [JsonProperty("accruePaymentInLieuAllGrossPay", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? AccruePaymentInLieuAllGrossPay { get; set; }

        [JsonProperty("accruePaymentInLieuPayAutomatically", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public bool? AccruePaymentInLieuPayAutomatically { get; set; }

        [JsonProperty("accruedPaymentLiability", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AccruedPaymentLiability { get; set; }

        [JsonProperty("accruedPaymentAdjustment", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AccruedPaymentAdjustment { get; set; }

        [JsonProperty("accruedPaymentPaid", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AccruedPaymentPaid { get; set; }

        [JsonProperty("accruedPaymentBalance", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public decimal? AccruedPaymentBalance { get; set; }

        /// <summary>
        /// The comparison is one-sided. A field that is null on this instance is skipped, so it
        /// matches anything in the other object. For example, an instance with only Allowance = 25
        /// equals any settings whose Allowance is 25, whatever their other fields hold, yet the
        /// reverse call may return false. An instance with every field null equals any non-null
        /// settings.
        /// </summary>
        public bool Equals(LeaveSettings settings)
        {
            // A null argument is the only case rejected outright. Each later clause passes when
            // this side has no value, or when both sides hold the same value, and both sides null
            // never reaches the compare.
            return settings != null &&
                   (!UseDefaultHolidayType.HasValue || EqualityComparer<bool?>.Default.Equals(UseDefaultHolidayType, settings.UseDefaultHolidayType)) &&
                   (!UseDefaultAllowanceResetDate.HasValue || EqualityComparer<bool?>.Default.Equals(UseDefaultAllowanceResetDate, settings.UseDefaultAllowanceResetDate)) &&
                   (!UseDefaultAllowance.HasValue || EqualityComparer<bool?>.Default.Equals(UseDefaultAllowance, settings.UseDefaultAllowance)) &&
                   (!UseDefaultAccruePaymentInLieu.HasValue || EqualityComparer<bool?>.Default.Equals(UseDefaultAccruePaymentInLieu, settings.UseDefaultAccruePaymentInLieu)) &&
                   (!UseDefaultAccruePaymentInLieuRate.HasValue || EqualityComparer<bool?>.Default.Equals(UseDefaultAccruePaymentInLieuRate, settings.UseDefaultAccruePaymentInLieuRate)) &&
                   (!UseDefaultAccruePaymentInLieuAllGrossPay.HasValue || EqualityComparer<bool?>.Default.Equals(UseDefaultAccruePaymentInLieuAllGrossPay, settings.UseDefaultAccruePaymentInLieuAllGrossPay)) &&
                   (!UseDefaultAccruePaymentInLieuPayAutomatically.HasValue || EqualityComparer<bool?>.Default.Equals(UseDefaultAccruePaymentInLieuPayAutomatically, settings.UseDefaultAccruePaymentInLieuPayAutomatically)) &&
                   (!UseDefaultAccrueHoursPerDay.HasValue || EqualityComparer<bool?>.Default.Equals(UseDefaultAccrueHoursPerDay, settings.UseDefaultAccrueHoursPerDay)) &&
                   (!AllowanceResetDate.HasValue || EqualityComparer<DateTime?>.Default.Equals(AllowanceResetDate, settings.AllowanceResetDate)) &&
                   (!Allowance.HasValue || EqualityComparer<decimal?>.Default.Equals(Allowance, settings.Allowance)) &&
                   (!Adjustment.HasValue || EqualityComparer<decimal?>.Default.Equals(Adjustment, settings.Adjustment)) &&
                   (!AllowanceUsed.HasValue || EqualityComparer<decimal?>.Default.Equals(AllowanceUsed, settings.AllowanceUsed)) &&
                   (!AllowanceUsedPreviousPeriod.HasValue || EqualityComparer<decimal?>.Default.Equals(AllowanceUsedPreviousPeriod, settings.AllowanceUsedPreviousPeriod)) &&
                   (!AllowanceRemaining.HasValue || EqualityComparer<decimal?>.Default.Equals(AllowanceRemaining, settings.AllowanceRemaining)) &&
                   (!HolidayType.HasValue || HolidayType == settings.HolidayType) &&
                   (!AccrueSetAmount.HasValue || AccrueSetAmount == settings.AccrueSetAmount) &&
                   (!AccrueHoursPerDay.HasValue || AccrueHoursPerDay == settings.AccrueHoursPerDay) &&
                   (!ShowAllowanceOnPayslip.HasValue || ShowAllowanceOnPayslip == settings.ShowAllowanceOnPayslip) &&
                   (!ShowAhpOnPayslip.HasValue || ShowAhpOnPayslip == settings.ShowAhpOnPayslip) &&
                   (!AccruePaymentInLieuRate.HasValue || AccruePaymentInLieuRate == settings.AccruePaymentInLieuRate) &&
                   (!AccruePaymentInLieuAllGrossPay.HasValue || AccruePaymentInLieuAllGrossPay == settings.AccruePaymentInLieuAllGrossPay) &&
                   (!AccruePaymentInLieuPayAutomatically.HasValue || AccruePaymentInLieuPayAutomatically == settings.AccruePaymentInLieuPayAutomatically) &&
                   (!AccruedPaymentLiability.HasValue || AccruedPaymentLiability == settings.AccruedPaymentLiability) &&
                   (!AccruedPaymentAdjustment.HasValue || AccruedPaymentAdjustment == settings.AccruedPaymentAdjustment) &&
                   (!AccruedPaymentPaid.HasValue || AccruedPaymentPaid == settings.AccruedPaymentPaid) &&
                   (!AccruedPaymentBalance.HasValue || AccruedPaymentBalance == settings.AccruedPaymentBalance);
        }

	    /// <summary>
	    /// Builds the company-wide defaults. The audit receives one entry when the default period
	    /// is not Days and another when the reset date is today or earlier. commonCompany is
	    /// dereferenced without a null check.
	    /// </summary>
	    public static LeaveSettings Populate(CommonCompany commonCompany, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
	    {
		    LeaveSettings settings = new LeaveSettings();
		    // When the company has no reset date, the 6th of April of the year after
		    // DatabaseYearVersion is used. A DatabaseYearVersion of N gives the 6th of April of N
		    // + 1.
		    settings.AllowanceResetDate = commonCompany.AllowanceResetDate ?? new DateTime(commonCompany.DatabaseYearVersion + 1, 4, 6);
		    // Days keep their count, Months are multiplied by 5, and any other period gives zero
		    // (see GetHolidayAllowance).
		    settings.Allowance = GetHolidayAllowance(commonCompany.DefaultHolidayPeriod, commonCompany.DefaultHolidayAllowance);
		    // The type is fixed to Days whatever the source period was, which is why the allowance
		    // above is converted to a day count.
		    settings.HolidayType = Enums.HolidayType.Days;
		    settings.ShowAllowanceOnPayslip = commonCompany.ShowAllowanceOnPayslip;
		    if (commonCompany.DefaultHolidayPeriod != HolidayPeriodType.Days)
		    {
				// Accrual periods get the "works differently" wording and other non-Days periods
				// such as Weeks get "is not supported". The second phrase says "suit" only for
				// Months, matching GetHolidayAllowance, which scales Months and zeroes every other
				// non-Days period.
				string appendMessage = IsAccrualHolidayPeriod(commonCompany.DefaultHolidayPeriod) ? "works differently" : "is not supported";
				string appendMessage2 = commonCompany.DefaultHolidayPeriod == HolidayPeriodType.Months ? "suit." : "zero.";
				audit.Add(auditCompany, $"Holiday Type of {commonCompany.DefaultHolidayPeriod} {appendMessage} in [NextGenName], using default of Days instead. Your Default Holiday Allowance has been adjusted to {appendMessage2}".ReplaceProductNames());
		    }

		    // Compares dates only, so a reset date of today also counts as past. Only an audit
		    // entry is added here; the settings value keeps the date set above.
		    if (settings.AllowanceResetDate.Value.Date <= DateTime.Today.Date)
		    {
				audit.Add(auditCompany, "Default Holiday Allowance Reset Date was in the past, which is not supported in [NextGenName] and has been changed. Please see upgrade guide for more information.".ReplaceProductNames());
		    }

			return settings;
	    }

		/// <summary>
		/// Builds one employee's settings. It reads the company defaults through
		/// commonEmployee.Payroll.Company and the employee's own values through
		/// EmployeeHolidaySettings, then adds audit entries for options that do not carry over.
		/// </summary>
		public static LeaveSettings Populate(CommonEmployee commonEmployee, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
	    {
		    HolidayPeriodType defaultHolidayPeriod = commonEmployee.Payroll.Company.DefaultHolidayPeriod;
		    // Same month scaling as GetHolidayAllowance, but Weeks and accrual periods keep their
		    // raw value here instead of becoming zero.
		    decimal defaultAllowance = defaultHolidayPeriod == HolidayPeriodType.Months ? commonEmployee.Payroll.Company.DefaultHolidayAllowance * 5 : commonEmployee.Payroll.Company.DefaultHolidayAllowance;
		    // A zero divisor is replaced by 1, so the divisions below cannot throw
		    // DivideByZeroException.
		    decimal hoursPerDay = commonEmployee.EmployeeHolidaySettings.HolidayDaysRepresentedByDiaryEntry == decimal.Zero ? decimal.One : commonEmployee.EmployeeHolidaySettings.HolidayDaysRepresentedByDiaryEntry;
		    // The employee allowance in days, with a month allowance scaled by 5 as the company's is.
		    decimal employeeAllowance = Math.Round(commonEmployee.EmployeeHolidaySettings.HolidayAllowance / hoursPerDay, 0, MidpointRounding.AwayFromZero) * (commonEmployee.EmployeeHolidaySettings.HolidayPeriod == HolidayPeriodType.Months ? 5 : 1);
		    DateTime? defaultAllowanceDate = commonEmployee.Payroll.Company.DefaultAllowanceResetDate;

			// SET DEFAULT VALUES
			// default to company settings
			LeaveSettings settings = new LeaveSettings
		    {
			    UseDefaultAllowance = true,
			    UseDefaultHolidayType = true,
			    UseDefaultAllowanceResetDate = true,
		    };

			// When overrides are not allowed, all three flags stay true, so the employee's own
			// allowance and reset date are never copied below.
			if (commonEmployee.Payroll.Company.EmployeesCanOverrideHolidaySetup)
		    {
				// Both the converted amount and the period must match. An equal number under a
				// different period still makes the employee use their own allowance.
				settings.UseDefaultAllowance  = defaultAllowance == employeeAllowance && defaultHolidayPeriod == commonEmployee.EmployeeHolidaySettings.HolidayPeriod;
			    // A company without a default reset date always yields false, so the employee's
			    // own date is used. Otherwise the flag is true only when both dates are equal,
			    // time of day included.
			    settings.UseDefaultAllowanceResetDate = defaultAllowanceDate.HasValue && defaultAllowanceDate.HasValue ? defaultAllowanceDate == commonEmployee.EmployeeHolidaySettings.AllowanceResetDate : false;
		    }

			// For the four accrual periods, the employee's own holiday type replaces the company
			// default, and the payment-in-lieu fields are filled.
			if (IsAccrualHolidayPeriod(commonEmployee.EmployeeHolidaySettings.HolidayPeriod))
		    {
			    settings.UseDefaultHolidayType = false;
			    settings.HolidayType = commonEmployee.EmployeeHolidaySettings.HolidayPeriod.ToAccrualHolidayType();
			    settings.AccruedPaymentAdjustment = commonEmployee.EmployeeHolidaySettings.AccruedPaymentAdjustment;
				settings.AccruePaymentInLieuAllGrossPay = false;
			    // Rates above 999.99 are clamped to 999.99 and audited, so 1200 becomes 999.99;
			    // lower values, including negatives, pass through unchanged.
			    if (commonEmployee.EmployeeHolidaySettings.AccruePaymentInLieuRate > 999.99m)
			    {
					settings.AccruePaymentInLieuRate = 999.99m;
				    audit.Add(auditCompany, ("Employee [" + commonEmployee.Code + "] has a holiday accrual rate larger than the maximum allowed in [NextGenName]. The accrual rate has been changed to the maximum allowed value of 999.99%.").ReplaceProductNames());
				}
			    else
			    {
					settings.AccruePaymentInLieuRate = commonEmployee.EmployeeHolidaySettings.AccruePaymentInLieuRate;
				}

				// For AccrualDays, the accrued payment adjustment also seeds Adjustment. The
				// remaining-holiday step below may then add to it rather than replace it.
				if (commonEmployee.EmployeeHolidaySettings.HolidayPeriod == HolidayPeriodType.AccrualDays)
			    {
				    settings.Adjustment = commonEmployee.EmployeeHolidaySettings.AccruedPaymentAdjustment;
			    }

			    audit.Add(auditCompany, ("Employee [" + commonEmployee.Code + "] is using holiday accrual which works differently in [NextGenName]. Please check accrual calculations on your next payroll run.").ReplaceProductNames());
			}


		    // This flag and the next are never null at this point, so GetValueOrDefault only
		    // guards the nullable type. Either field is left null, and thus not serialised, while
		    // its default flag is true.
		    if (!settings.UseDefaultAllowanceResetDate.GetValueOrDefault())
		    {
			    settings.AllowanceResetDate = commonEmployee.EmployeeHolidaySettings.AllowanceResetDate;
		    }

		    if (!settings.UseDefaultAllowance.GetValueOrDefault())
		    {
				settings.Allowance = employeeAllowance;
		    }

		    // The difference is taken only when the employee has no holiday-type non-statutory
		    // leave. It is in the same units as the allowance, divided by the per-entry value but
		    // never multiplied by 5. For example, 15 left of 20 with a divisor of 1 adds -5.
		    if (commonEmployee.EmployeeHolidaySettings.AdjustHolidayRemaining)
		    {
				if (!commonEmployee.EmployeeNonStatutoryLeaves.Where(x => x.NonStatutoryLeaveType == NonStatutoryType.Holiday).Any())
			    { 
					settings.Adjustment = settings.Adjustment.GetValueOrDefault() + Math.Round((commonEmployee.EmployeeHolidaySettings.HolidayLeft - commonEmployee.EmployeeHolidaySettings.HolidayAllowance) / hoursPerDay, 0, MidpointRounding.AwayFromZero);
				}
			}

		    // Only an audit entry results; the enhanced rate is not copied into the settings.
		    if (commonEmployee.Payroll.Company.IsUsingEnhancedHoliday && commonEmployee.EmployeeHolidaySettings.HolidayEnhancedRate != decimal.Zero)
		    {
			    audit.Add(auditCompany, ("Employee [" + commonEmployee.Code + "] has Enhanced Holiday Rate within their record, this option is not available in [NextGenName]. Please check any employees using this Holiday Type are paid correctly.").ReplaceProductNames());
			}

		    // Accrual periods are excluded because their rate is carried over as
		    // AccruePaymentInLieuRate above.
		    if (!IsAccrualHolidayPeriod(commonEmployee.EmployeeHolidaySettings.HolidayPeriod) && commonEmployee.EmployeeHolidaySettings.HolidayContractualRate != decimal.Zero)
		    {
			    audit.Add(auditCompany, ("Employee [" + commonEmployee.Code + "] has a Holiday Rate within their record, this option is not available in [NextGenName]. Please check any employees with Holiday absences are paid correctly.").ReplaceProductNames());
		    }

		    // Raised only when the employee's period differs from the company default, and then
		    // only for Months or Weeks. A differing accrual period is reported by the accrual
		    // message above instead.
		    if (commonEmployee.EmployeeHolidaySettings.HolidayPeriod != commonEmployee.Payroll.Company.DefaultHolidayPeriod)
		    {
			    if (commonEmployee.EmployeeHolidaySettings.HolidayPeriod == HolidayPeriodType.Months || commonEmployee.EmployeeHolidaySettings.HolidayPeriod == HolidayPeriodType.Weeks)
			    {
					audit.Add(auditCompany, $"Employee [{commonEmployee.Code}] has Holiday Type of {commonEmployee.EmployeeHolidaySettings.HolidayPeriod} which is not supported in [NextGenName]. The Holiday Type has been changed to Days and the values have been adjusted to suit.".ReplaceProductNames());
			    }
		    }

		    return settings;
	    }

	    /// <summary>
	    /// Returns a nullable value but never returns null. The result is 0 for Weeks, for every
	    /// accrual period, and for any other value that is neither Days nor Months.
	    /// </summary>
	    private static decimal? GetHolidayAllowance(HolidayPeriodType holidayPeriodType, decimal defaultHolidayAllowance)
	    {
		    switch (holidayPeriodType)
		    {
			    case HolidayPeriodType.Days:
				    return defaultHolidayAllowance;
			    case HolidayPeriodType.Months:
				    return defaultHolidayAllowance * 5;
			    default:
				    return decimal.Zero;
		    }
	    }
		/// <summary>
		/// The parameter has the same name as its enum type; C# resolves
		/// HolidayPeriodType.AccrualDays and the others to the enum members, which are compared
		/// against the argument. Only these four values count as accrual.
		/// </summary>
		private static bool IsAccrualHolidayPeriod(HolidayPeriodType HolidayPeriodType)
		{
			return HolidayPeriodType == HolidayPeriodType.AccrualDays
					|| HolidayPeriodType == HolidayPeriodType.AccrualHours
					|| HolidayPeriodType == HolidayPeriodType.AccrualWeeks
					|| HolidayPeriodType == HolidayPeriodType.AccrualAmount;
		}
	}
}
