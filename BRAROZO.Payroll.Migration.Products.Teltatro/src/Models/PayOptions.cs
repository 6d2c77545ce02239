/*
 * Holds one employee's or one employer's pay settings, mapped from the common migration model into
 * a shape that is serialized to JSON. The employee overload of Populate fills the headline pay
 * fields, switches to hourly figures when the basis is hourly, and then appends regular pay lines,
 * adjustments before rates, by matching each source code against the employer's pay codes. The
 * company overload builds employer-wide defaults from the first employee-defaults entry and the
 * company's payrolls. Equals compares only the fields set on the calling instance, so a sparse
 * instance can be checked against a full one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
using Newtonsoft.Json;
using CommonApi = BRAROZO.Payroll.Migration.CommonAPI;

namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
	// ReSharper disable once InconsistentNaming
	public class PayOptions : BaseModel, IEquatable<PayOptions>
	{
		/// <summary>
		/// With NullValueHandling.Ignore, unset nullable properties are left out of the serialized
		/// JSON. Required.Default lets a key be absent or null on read, while the DisallowNull
		/// properties below may be absent but reject an explicit JSON null.
		/// </summary>
		[JsonProperty("period", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		[JsonConverter(typeof(TolerantEnumConverter))]
		public PayPeriods? Period { get; set; }
		[JsonProperty("ordinal", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public int? Ordinal { get; set; }
		[JsonProperty("payAmount", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public decimal? PayAmount { get; set; }
		[JsonProperty("basis", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		[JsonConverter(typeof(TolerantEnumConverter))]
		public PayBasis? Basis { get; set; }
		[JsonProperty("nationalMinimumWage", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public bool? NationalMinimumWage { get; set; }
		[JsonProperty("payAmountMultiplier", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public decimal? PayAmountMultiplier { get; set; }
		[JsonProperty("baseHourlyRate", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public decimal? BaseHourlyRate { get; set; }
		[JsonProperty("autoAdjustForLeave", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public bool? AutoAdjustForLeave { get; set; }
		[JsonProperty("method", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		[JsonConverter(typeof(TolerantEnumConverter))]
		public PayMethod? Method { get; set; }
		[JsonProperty("payCode", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		public string PayCode { get; set; }
		[JsonProperty("withholdTaxRefundIfPayIsZero", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public bool? WithholdTaxRefundIfPayIsZero { get; set; }
		[JsonProperty("mileageVehicleType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		[JsonConverter(typeof(TolerantEnumConverter))]
		public MileageVehicleType? MileageVehicleType { get; set; }
		[JsonProperty("mapsMiles", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		public int? MapsMiles { get; set; }
		[JsonProperty("taxAndNi", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public TaxAndNi TaxAndNi { get; set; }
		[JsonProperty("fpsFields", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
		public FpsFields FpsFields { get; set; }

		/// <summary>
		/// Stays null when no pay line is added, so the key is then left out of the output
		/// entirely.
		/// </summary>
		[JsonProperty("regularPayLines", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		public ICollection<PayLine> RegularPayLines { get; set; }

		[JsonProperty("tags", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		public ICollection<string> Tags { get; set; }

		// ReSharper disable once InconsistentNaming
		public bool Equals(PayOptions options)
		{
			// A null other instance is never equal.
			if (options == null)
				return false;
			// Each field check below is skipped when this instance's value is null, so unset
			// fields act as wildcards: with Period null and the other Weekly, this check passes.
			// Ordinal, RegularPayLines and Tags are not compared at all.
			if (Period.HasValue && !Period.Equals(options.Period))
				return false;
			if (PayAmount.HasValue && !PayAmount.Equals(options.PayAmount))
				return false;
			if (Basis.HasValue && !Basis.Equals(options.Basis))
				return false;
			if (NationalMinimumWage.HasValue && !NationalMinimumWage.Equals(options.NationalMinimumWage))
				return false;
			if (PayAmountMultiplier.HasValue && !PayAmountMultiplier.Equals(options.PayAmountMultiplier))
				return false;
			if (BaseHourlyRate.HasValue && !BaseHourlyRate.Equals(options.BaseHourlyRate))
				return false;
			if (AutoAdjustForLeave.HasValue && !AutoAdjustForLeave.Equals(options.AutoAdjustForLeave))
				return false;
			if (Method.HasValue && !Method.Equals(options.Method))
				return false;
			// PayCode uses ordinal string comparison, so "basic" and "BASIC" differ.
			if (PayCode != null && PayCode != options.PayCode)
				return false;
			if (WithholdTaxRefundIfPayIsZero.HasValue && !WithholdTaxRefundIfPayIsZero.Equals(options.WithholdTaxRefundIfPayIsZero))
				return false;
			if (MileageVehicleType.HasValue && !MileageVehicleType.Equals(options.MileageVehicleType))
				return false;
			if (MapsMiles.HasValue && !MapsMiles.Equals(options.MapsMiles))
				return false;
			if (TaxAndNi != null && !TaxAndNi.Equals(options.TaxAndNi))
				return false;
			if (FpsFields != null && !FpsFields.Equals(options.FpsFields))
				return false;
			return true;
		}

		public static PayOptions Populate(CommonEmployee commonEmployee, List<PayCode> employerPayComponents, CommonApi.Audit.IAPIAuditUpgrade audit, CommonApi.Audit.IAPIAuditCompany auditCompany, EmployeePayCodeMigrationOption employeePayCodeMigrationOption)
		{
			// PayAmount starts as the period salary and is overwritten below for hourly employees.
			var payOptions = new PayOptions
			{
				PayAmount = commonEmployee.PeriodSalary,
				Period = commonEmployee.Payroll.Frequency.ToPayPeriod(),
				Basis = commonEmployee.PayBasis.ToPayBasis(),
				Method = commonEmployee.PaymentMethod.ToPayMethod(),
				TaxAndNi = TaxAndNi.Populate(commonEmployee),
				FpsFields = FpsFields.Populate(commonEmployee),
				WithholdTaxRefundIfPayIsZero = commonEmployee.WithholdTaxRefundIfPayIsZero,
				AutoAdjustForLeave = commonEmployee.AutoAdjustForLeave,
				Ordinal = commonEmployee.Payroll.OccurenceOfFrequency,
			};

			// For hourly pay the amount becomes a rate times a quantity: a 12.50 hourly amount
			// with 160 default hours gives PayAmount 12.50 and PayAmountMultiplier 160, charged
			// under the default hours pay code.
			if (payOptions.Basis == PayBasis.Hourly)
			{
				payOptions.PayAmount = commonEmployee.DefaultHourlyAmount;
				payOptions.PayAmountMultiplier = commonEmployee.DefaultHoursWorkedInPeriod;
				payOptions.PayCode = commonEmployee.DefaultHoursPayCode;
			}

			// Adjustments are appended before rates, which fixes their order in RegularPayLines.
			AddEmployeeAdjustments(payOptions, commonEmployee, employerPayComponents, employeePayCodeMigrationOption);
			AddEmployeeRates(payOptions, commonEmployee, employerPayComponents, employeePayCodeMigrationOption);

				// These audit entries only report to the caller; they do not change any value
				// already set on payOptions.
				if (commonEmployee.DefaultHoursWorkedInPeriodAdjusted)
					audit.Add(auditCompany, "Employee [" + commonEmployee.Code + "] hours worked per period has been adjusted from hours per week. Please check this employee's pay is correct.", CommonApi.APIAuditLevel.Warning, CommonApi.HelpCentreCategory.PayOptions);

				// The recorded message states that the pay method was changed to Credit, while the
				// value set above comes from ToPayMethod.
				if (commonEmployee.PaymentMethod == BRAROZO.Payroll.Migration.CommonAPI.PaymentMethod.FasterPayments)
					audit.Add(auditCompany, "Employee [" + commonEmployee.Code + "] currently has their Pay Method set as Faster Payments. This is not currently supported in [NextGenName] and has been changed to the default of Credit.".ReplaceProductNames(), CommonApi.APIAuditLevel.Error);

			return payOptions;
		}

		static void AddEmployeeRates(PayOptions payOptions, CommonEmployee commonEmployee, List<PayCode> employerPayComponents, EmployeePayCodeMigrationOption employeePayCodeMigrationOption)
		{
			// Only rates passing ShouldBeMigrated for the chosen option are considered.
			foreach (var commonEmployeeRate in commonEmployee.EmployeeRates.Where(commonEmployeeRate => commonEmployeeRate.ShouldBeMigrated(employeePayCodeMigrationOption)))
			{
				// Matching uses the first employer pay code whose SourceRef equals the rate code;
				// a rate with no match is skipped with no audit entry.
				var payCode = employerPayComponents.FirstOrDefault(payCd => payCd.SourceRef == commonEmployeeRate.Code);
				if (payCode == null) continue;

				// The list is created lazily, so an employee with no matched rates or adjustments
				// keeps a null RegularPayLines.
				if (payOptions.RegularPayLines == null) payOptions.RegularPayLines = new List<PayLine>();

				payOptions.RegularPayLines.Add(PayLine.Populate(commonEmployeeRate, payCode));
			}
		}

		static void AddEmployeeAdjustments(PayOptions payOptions, CommonEmployee commonEmployee, List<PayCode> employerPayComponents, EmployeePayCodeMigrationOption employeePayCodeMigrationOption)
		{
			foreach (var commonEmployeeAdjustment in commonEmployee.EmployeeAdjustments.Where(adj => adj.ShouldBeMigrated(employeePayCodeMigrationOption)))
			{
				// An adjustment with a matching employer pay code takes that code; otherwise it
				// falls back to a fixed code only for termination or accrued holiday pay, and any
				// other unmatched adjustment is dropped.
				var payCode = employerPayComponents.FirstOrDefault(payCd => payCd.SourceRef == commonEmployeeAdjustment.Code);
				if (payCode != null)
				{
					if (payOptions.RegularPayLines == null) payOptions.RegularPayLines = new List<PayLine>();
					payOptions.RegularPayLines.Add(PayLine.Populate(commonEmployeeAdjustment, payCode));
				}
				else if (commonEmployeeAdjustment.Adjustment.IsTermination)
				{
					if (payOptions.RegularPayLines == null) payOptions.RegularPayLines = new List<PayLine>();
					payOptions.RegularPayLines.Add(new PayLine { Code = "TERMINATION", Value = commonEmployeeAdjustment.Value, Description = "Termination Payment" });
				}
				else if (commonEmployeeAdjustment.Adjustment.IsAccruedHolidayPay)
				{
					if (payOptions.RegularPayLines == null) payOptions.RegularPayLines = new List<PayLine>();
					payOptions.RegularPayLines.Add(new PayLine { Code = "AHPAY", Value = commonEmployeeAdjustment.Value, Description = "Accrued Holiday Pay" });
				}
			}
		}

		/// <summary>
		/// Builds employer-level defaults; Basis is always Monthly here, whatever the employee
		/// defaults hold.
		/// </summary>
		public static PayOptions Populate(CommonCompany commonCompany, CommonApi.Audit.IAPIAuditUpgrade audit, CommonApi.Audit.IAPIAuditCompany auditCompany)
		{
			// Every per-company default below reads only the first EmployeeDefaults entry; when
			// that list is null or empty, WithholdTaxRefundIfPayIsZero stays null.
			var pay = new PayOptions
			{
				Basis = PayBasis.Monthly,
				Period = DefaultEmployerPayFrequency(commonCompany),
				TaxAndNi = TaxAndNi.Populate(commonCompany),
				FpsFields = FpsFields.Populate(commonCompany),
				Method = DefaultEmployerPayMethod(commonCompany),
				WithholdTaxRefundIfPayIsZero = commonCompany.EmployeeDefaults?.FirstOrDefault()?.WithholdTaxRefundIfPayIsZero
			};

			// Warnings are taken from the first defaults entry only, and only when at least one
			// entry exists.
			if (commonCompany.EmployeeDefaults != null && commonCompany.EmployeeDefaults.Any())
				Utils.AddMessagesAndWarnings(commonCompany.EmployeeDefaults?.First()?.WarningsToAdd, audit, auditCompany);

			return pay;
		}

		public static PayMethod? DefaultEmployerPayMethod(CommonCompany commonCompany)
		{
			var paymentMethod = commonCompany.EmployeeDefaults?.FirstOrDefault()?.PayMethod;

			return PayMethodFromCommon(paymentMethod);
		}

		/// <summary>
		/// A missing source method defaults to Credit; any other value goes through ToPayMethod.
		/// </summary>
		public static PayMethod? PayMethodFromCommon(CommonApi.PaymentMethod? paymentMethod)
		{
			return paymentMethod == null ? PayMethod.Credit : paymentMethod.Value.ToPayMethod();
		}

		/// <summary>
		/// Precedence: an explicit default frequency on the first defaults entry wins; otherwise
		/// the first frequency found among the payrolls, checked in the order Monthly, Weekly,
		/// Fortnightly, FourWeekly. With weekly and four-weekly payrolls the result is Weekly.
		/// </summary>
		public static PayPeriods DefaultEmployerPayFrequency(CommonCompany commonCompany)
		{
            var frequencyStr = commonCompany.EmployeeDefaults?.FirstOrDefault()?.PayFrequency;

			// An empty or null frequency string falls through to the payroll scan instead of being
			// converted.
			if (!string.IsNullOrEmpty(frequencyStr)) return commonCompany.EmployeeDefaults.FirstOrDefault().PayFrequency.ToPayPeriod();

			if(commonCompany.Payrolls.Any(payroll => payroll.Frequency.ToPayPeriod() == PayPeriods.Monthly))
				return PayPeriods.Monthly;

			if (commonCompany.Payrolls.Any(payroll => payroll.Frequency.ToPayPeriod() == PayPeriods.Weekly))
				return PayPeriods.Weekly;

			if(commonCompany.Payrolls.Any(payroll => payroll.Frequency.ToPayPeriod() == PayPeriods.Fortnightly))
				return PayPeriods.Fortnightly;

			if(commonCompany.Payrolls.Any(payroll => payroll.Frequency.ToPayPeriod() == PayPeriods.FourWeekly))
				return PayPeriods.FourWeekly;

			// Reached when no payroll maps to one of the four listed periods, including when there
			// are no payrolls.
			return PayPeriods.Monthly;

		}
	}
}
