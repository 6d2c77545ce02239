/*
 * Reads employee template rows from the Earnie source database and turns a lone template into the
 * company's employee defaults, and also builds the company opening-balance query.
 * GetEmployeeDefaults hands its query and PopulateEmployeeDefaults to PopulateItems.
 * PopulateEmployeeDefaults checks how many templates the table holds, and only when there is
 * exactly one does it create a defaults item. It then reads the FieldsUsed list into the shared
 * fieldsInUse field and copies only those fields through PopulateSpecificDefaultField. Helper
 * converters map stored codes to common enums, and unknown or null codes map to null. The
 * opening-balance query sums twelve period columns per payment type and adds further columns for
 * database year 2025 onward.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Earnie.Extensions;
namespace BRAROZO.Payroll.Migration.Products.Earnie.Services {
	public partial class SourceService {
		/// <summary>
		/// Returns true whatever PopulateItems does with the rows, so callers cannot tell from the
		/// result whether a default was added.
		/// </summary>
		public bool GetEmployeeDefaults(CommonCompany commonCompany) {
			// Every column name read through dataReader later must appear in this select list,
			// including TemplateNo, TemplateName and FieldsUsed; asking an OleDbDataReader for a
			// column it does not have throws IndexOutOfRangeException.
			var sqlText =
				@"SELECT AccessLevel,
                            CostCentre,
                            DepartmentNo,
                            Director,
                            Extra1,
                            Extra10,
                            Extra11,
                            Extra12,
                            Extra13,
                            Extra14,
                            Extra15,
                            Extra16,
                            Extra17,
                            Extra18,
                            Extra19,
                            Extra2,
                            Extra20,
                            Extra21,
                            Extra22,
                            Extra23,
                            Extra24,
                            Extra25,
                            Extra3,
                            Extra4,
                            Extra5,
                            Extra6,
                            Extra7,
                            Extra8,
                            Extra9,
                            FieldsUsed,
                            HolidayAverageHoursPerWeek,
                            HolidayAvgWeeklyEarnings,
                            HolidayContractDaysPerWeek,
                            HolidayContractHoursPerWeek,
                            HolidayContractTaken,
                            HolidayContractType,
                            HolidayDiaryValue,
                            HolidayEnhancedEntitlement,
                            HolidayEnhancedRate,
                            HolidayEnhancedRemaining,
                            HolidayEnhancedTaken,
                            HolidayEntitlement,
                            HolidayLeft,
                            HolidayOffsetBasic,
                            HolidayPeriod,
                            HolidayRate,
                            JobTitle,
                            Male,
                            NextPayPeriod,
                            NICode,
                            PayMethod,
                            PayPeriod,
                            PRSIClass,
                            RoundingActive,
                            Salary,
                            SalaryYTD,
                            SCONNo,
                            Status,
                            TaxCode,
                            TemplateName,
                            TemplateNo,
                            Title,
                            Week1
                        FROM EmployeeTemplates";
			PopulateItems<CommonCompany>(commonCompany, sqlText, PopulateEmployeeDefaults);
			return true;
		}
		bool PopulateEmployeeDefaults(CommonCompany commonCompany, OleDbDataReader dataReader) {
			// The count is taken over the whole EmployeeTemplates table rather than the current
			// row, so with exactly one template the row being read is that template; a count of
			// zero adds nothing and leaves the flag untouched.
			var recordCount = GetRecordCount("EmployeeTemplates");
			if (recordCount == 1) {
				// The item comes from the collection's Item method keyed by TemplateNo, is filled
				// in below, and is only added to EmployeeDefaults once every listed field has been
				// copied.
				var newDefault = commonCompany.EmployeeDefaults.Item(dataReader.Read<int>("TemplateNo"), true, true);
				// The template name becomes the code after RemoveUnwantedCharacters with an empty
				// replacement.
				newDefault.Code = dataReader.Read<string>("TemplateName").RemoveUnwantedCharacters("");
				PopulateSingleDefault(commonCompany, newDefault, dataReader);
				commonCompany.EmployeeDefaults.Add(newDefault);
			} else if (recordCount > 1) {
				// no need to push all templates as we're no longer deleting defaults. Just ignore the quantity being greater than 1
				commonCompany.HasMultipleEmployeeDefaults = true;
			}
			// Always reports success, including when the table holds no templates.
			return true;
		}
		void PopulateSingleDefault(CommonCompany company, CommonEmployeeDefaults singleDefault,
			OleDbDataReader dataReader) {
			// Overwrites the class-level fieldsInUse on each call, so it reflects the last
			// template read.
			fieldsInUse = FieldsInUseFromDatabase(dataReader.Read<string>("FieldsUsed"));
			// Only fields named in FieldsUsed are copied, in the order they are listed; every
			// other property keeps whatever value the new item already had.
			foreach (EmployeeDefaultsFieldID fieldId in fieldsInUse) {
				PopulateSpecificDefaultField(company, fieldId, singleDefault, dataReader);
			}
		}
		void PopulateSpecificDefaultField(CommonCompany company, EmployeeDefaultsFieldID fieldId, CommonEmployeeDefaults singleDefault,
			OleDbDataReader dataReader) {
			// Cases that only break are recognised but not copied, and an ID parsed from
			// FieldsUsed that matches no case falls through the switch with no effect.
			switch (fieldId) {
				case EmployeeDefaultsFieldID.AccessLevel:
					break;
				case EmployeeDefaultsFieldID.AccountGroups:
					break;
				case EmployeeDefaultsFieldID.Title:
					// A DBNull in Title, TaxCode or JobTitle, or in the bool and decimal columns
					// below, leaves the property null.
					singleDefault.Title = dataReader["Title"] as string;
					break;
				case EmployeeDefaultsFieldID.NextPayPeriod:
					break;
				case EmployeeDefaultsFieldID.DepartmentNo:
					// Needs company.Departments filled before this runs, or the lookup finds
					// nothing.
					singleDefault.Department = DepartmentFromDefault(company, dataReader);
					break;
				case EmployeeDefaultsFieldID.Male:
					// The nullable cast unboxes only a boxed bool; any other stored type throws
					// InvalidCastException.
					singleDefault.Male = dataReader["Male"] is DBNull ? null : (bool?) dataReader["Male"];
					break;
				case EmployeeDefaultsFieldID.ContractualTaken:
					break;
				case EmployeeDefaultsFieldID.EnhancedRateEntitlement:
					break;
				case EmployeeDefaultsFieldID.EnhancedRateTaken:
					break;
				case EmployeeDefaultsFieldID.EnhancedRateRemaining:
					break;
				case EmployeeDefaultsFieldID.EnhancedHolidayRate:
					break;
				case EmployeeDefaultsFieldID.Status:
					singleDefault.EmploymentStatus = DefaultsEmploymentStatusFromEarnie(dataReader);
					break;
				case EmployeeDefaultsFieldID.TaxCode:
					singleDefault.TaxCode = dataReader["TaxCode"] as string;
					break;
				case EmployeeDefaultsFieldID.Week1:
					singleDefault.Week1 = dataReader["Week1"] is DBNull ? null : (bool?) dataReader["Week1"];
					break;
				case EmployeeDefaultsFieldID.NICode:
					// A null NI letter leaves both NIRate and ErsNINotPayable at their existing
					// values.
					if (dataReader["NICode"] is DBNull)
						break;
					// A letter that CommonUtils marks as having no employer NI is swapped for
					// CommonUtils.DefaultNILetter, and the flag on the next line records that
					// swap; any other letter is kept as-is and the flag is false.
					singleDefault.NIRate = CommonUtils.IsNoERsNISufferedLetter((string)dataReader["NICode"]) ? CommonUtils.DefaultNILetter : (string)dataReader["NICode"];
					singleDefault.ErsNINotPayable = CommonUtils.IsNoERsNISufferedLetter((string)dataReader["NICode"]);
					break;
				case EmployeeDefaultsFieldID.ContractedHoursPerWeek:
					break;
				case EmployeeDefaultsFieldID.ContractedDaysPerWeek:
					break;
				case EmployeeDefaultsFieldID.AverageHoursPerWeek:
					break;
				case EmployeeDefaultsFieldID.ContractType:
					break;
				case EmployeeDefaultsFieldID.AverageWeeklyEarnings:
					break;
				case EmployeeDefaultsFieldID.OffsetBasicFromHolidayPay:
					break;
				case EmployeeDefaultsFieldID.OneDiaryDayRepresents:
					break;
				case EmployeeDefaultsFieldID.Director:
					singleDefault.Director = dataReader["Director"] is DBNull ? null : (bool?) dataReader["Director"];
					break;
				case EmployeeDefaultsFieldID.PayPeriod:
					singleDefault.PayFrequency = NullablePayFrequencyFromEarnie(dataReader);
					break;
				case EmployeeDefaultsFieldID.SCONNumber:
					break;
				case EmployeeDefaultsFieldID.PayMethod:
					singleDefault.PayMethod = NullablePaymentMethodFromEarnie(dataReader);
					break;
				case EmployeeDefaultsFieldID.RoundingActive:
					singleDefault.RoundingActive = dataReader["RoundingActive"] is DBNull ? null : (bool?) dataReader["RoundingActive"];
					break;
				case EmployeeDefaultsFieldID.Salary:
					// Unboxing to decimal? needs the provider to return a decimal; a double or
					// other numeric type throws InvalidCastException.
					singleDefault.Salary = dataReader["Salary"] is DBNull ? null : (decimal?) dataReader["Salary"];
					break;
				case EmployeeDefaultsFieldID.HolidayPeriod:
					singleDefault.HolidayPeriod = NullableHolidayPeriodFromDefaults(dataReader);
					break;
				case EmployeeDefaultsFieldID.HolidayRate:
					singleDefault.HolidayRate = dataReader["HolidayRate"] is DBNull ? null : (decimal?) dataReader["HolidayRate"];
					break;
				case EmployeeDefaultsFieldID.HolidayEntitlement:
					singleDefault.HolidayEntitlement = dataReader["HolidayEntitlement"] is DBNull ? null : (decimal?) dataReader["HolidayEntitlement"];
					break;
				case EmployeeDefaultsFieldID.HolidayLeft:
					singleDefault.HolidayLeft = dataReader["HolidayLeft"] is DBNull ? null : (decimal?) dataReader["HolidayLeft"];
					break;
				case EmployeeDefaultsFieldID.JobTitle:
					singleDefault.JobTitle = dataReader["JobTitle"] as string;
					break;
				case EmployeeDefaultsFieldID.None:
					break;
			}
		}
		CommonDepartment DepartmentFromDefault(CommonCompany company, OleDbDataReader dataReader) {
			// DBNull and zero both mean no department. Otherwise the first department with a
			// matching Id is returned, or null if none matches: DepartmentNo 3 against departments
			// with Ids 1 and 2 yields null.
			if (dataReader.ReadIsNull<int>(EmployeeDefaultsFieldID.DepartmentNo.ToString()))
				return null;
			var departmentId = dataReader.Read<int>(EmployeeDefaultsFieldID.DepartmentNo.ToString());
			return departmentId == 0
				? null
				: company.Departments.FirstOrDefault(x => x.Id == departmentId);
		}
		DefaultsHolidayPeriod? NullableHolidayPeriodFromDefaults(OleDbDataReader dataReader) {
			if (dataReader.ReadIsNull<string>(EmployeeDefaultsFieldID.HolidayPeriod.ToString()))
				return null;
			// Upper-casing lets "d" map like "D". Any other text, including a code with
			// surrounding spaces, yields null.
			switch (dataReader.Read<string>(EmployeeDefaultsFieldID.HolidayPeriod.ToString()).ToUpper()) {
				case "D":
					return DefaultsHolidayPeriod.Days;
				case "H":
					return DefaultsHolidayPeriod.Hours;
				case "M":
					return DefaultsHolidayPeriod.Months;
				case "W":
					return DefaultsHolidayPeriod.Weeks;
				case "X":
					return DefaultsHolidayPeriod.XAccrual;
				case "%":
					return DefaultsHolidayPeriod.PercentAccrual;
				default:
					return null;
			}
		}
		List<EmployeeDefaultsFieldID> FieldsInUseFromDatabase(string fieldsInUse) {
			// The text is trimmed, every "%" is removed, it is split on "*", empty pieces are
			// dropped and each piece is parsed. " 3*7*%12* " becomes "3*7*12*", then IDs 3, 7 and
			// 12. A non-numeric piece makes int.Parse throw FormatException, and numbers with no
			// enum member are cast anyway.
			return fieldsInUse.Trim().Replace("%", "").Split("*".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)
				.Select(number => (EmployeeDefaultsFieldID) int.Parse(number)).ToList();
		}
		DefaultsEmploymentStatus? DefaultsEmploymentStatusFromEarnie(OleDbDataReader dataReader) {
			if (dataReader.ReadIsNull<int>(EmployeeDefaultsFieldID.Status.ToString())) {
				return null;
			}
			// Six statuses have a counterpart; any other stored number, cast to
			// BusinessEmploymentStatus, maps to null.
			switch ((BusinessEmploymentStatus) dataReader.Read<int>(EmployeeDefaultsFieldID.Status.ToString())) {
				case BusinessEmploymentStatus.Normal:
					return DefaultsEmploymentStatus.Normal;
				case BusinessEmploymentStatus.Casual:
					return DefaultsEmploymentStatus.Casual;
				case BusinessEmploymentStatus.NICHoliday:
					return DefaultsEmploymentStatus.NICHoliday;
				case BusinessEmploymentStatus.Occasional:
					return DefaultsEmploymentStatus.Occasional;
				case BusinessEmploymentStatus.Termly:
					return DefaultsEmploymentStatus.Termly;
				case BusinessEmploymentStatus.Deceased:
					return DefaultsEmploymentStatus.Deceased;
				default:
					return null;
			}
		}
		string NullablePayFrequencyFromEarnie(OleDbDataReader dataReader) {
			if (dataReader.ReadIsNull<string>(EmployeeDefaultsFieldID.PayPeriod.ToString()))
				return null;
			// Conversion of the non-null code is left entirely to the ToPayFrequency extension.
			return dataReader.Read<string>(EmployeeDefaultsFieldID.PayPeriod.ToString()).ToPayFrequency();
		}
		PaymentMethod? NullablePaymentMethodFromEarnie(OleDbDataReader dataReader) {
			if (dataReader.ReadIsNull<int>(EmployeeDefaultsFieldID.PayMethod.ToString())) {
				return null;
			}
			// Stored codes 1 to 4 map to Bacs, Cash, Cheque and Credit; zero or any other number
			// gives null.
			switch (dataReader.Read<int>(EmployeeDefaultsFieldID.PayMethod.ToString())) {
				case 1:
					return PaymentMethod.Bacs;
				case 2:
					return PaymentMethod.Cash;
				case 3:
					return PaymentMethod.Cheque;
				case 4:
					return PaymentMethod.Credit;
				default:
					return null;
			}
		}
		/// <summary>
		/// Each output column adds twelve period columns, e.g. SMPTot is SMPTotal1 through
		/// SMPTotal12. In Access SQL a single NULL among the twelve makes the whole sum NULL, so
		/// one empty period blanks that total.
		/// </summary>
		void PopulateCompanyOpeningBalances(CommonCompany commonCompany) {
			var sqlText =
				@"SELECT 
                         SMPTotal1 + SMPTotal2 + SMPTotal3 + SMPTotal4 + SMPTotal5 + SMPTotal6 + SMPTotal7 + SMPTotal8 + SMPTotal9 + SMPTotal10 + SMPTotal11 + SMPTotal12 As SMPTot,
                         SMPReclaimed1 + SMPReclaimed2 + SMPReclaimed3 + SMPReclaimed4 + SMPReclaimed5 + SMPReclaimed6 + SMPReclaimed7 + SMPReclaimed8 + SMPReclaimed9 + SMPReclaimed10 + SMPReclaimed11 + SMPReclaimed12 As SMPRec,
                         SAPTotal1 + SAPTotal2 + SAPTotal3 + SAPTotal4 + SAPTotal5 + SAPTotal6 + SAPTotal7 + SAPTotal8 + SAPTotal9 + SAPTotal10 + SAPTotal11 + SAPTotal12 As SAPTot,
                         SAPReclaimed1 + SAPReclaimed2 + SAPReclaimed3 + SAPReclaimed4 + SAPReclaimed5 + SAPReclaimed6 + SAPReclaimed7 + SAPReclaimed8 + SAPReclaimed9 + SAPReclaimed10 + SAPReclaimed11 + SAPReclaimed12 As SAPRec,
                         SPPTotal1 + SPPTotal2 + SPPTotal3 + SPPTotal4 + SPPTotal5 + SPPTotal6 + SPPTotal7 + SPPTotal8 + SPPTotal9 + SPPTotal10 + SPPTotal11 + SPPTotal12 As SPPTot,
                         SPPReclaimed1 + SPPReclaimed2 + SPPReclaimed3 + SPPReclaimed4 + SPPReclaimed5 + SPPReclaimed6 + SPPReclaimed7 + SPPReclaimed8 + SPPReclaimed9 + SPPReclaimed10 + SPPReclaimed11 + SPPReclaimed12 As SPPRec,
                         ASPPTotal1 + ASPPTotal2 + ASPPTotal3 + ASPPTotal4 + ASPPTotal5 + ASPPTotal6 + ASPPTotal7 + ASPPTotal8 + ASPPTotal9 + ASPPTotal10 + ASPPTotal11 + ASPPTotal12 As ShPPTot,
                         ASPPReclaimed1 + ASPPReclaimed2 + ASPPReclaimed3 + ASPPReclaimed4 + ASPPReclaimed5 + ASPPReclaimed6 + ASPPReclaimed7 + ASPPReclaimed8 + ASPPReclaimed9 + ASPPReclaimed10 + ASPPReclaimed11 + ASPPReclaimed12 As ShPPRec,
                         SPBPTotal1 + SPBPTotal2 + SPBPTotal3 + SPBPTotal4 + SPBPTotal5 + SPBPTotal6 + SPBPTotal7 + SPBPTotal8 + SPBPTotal9 + SPBPTotal10 + SPBPTotal11 + SPBPTotal12 As SPBPTot,
                         SPBPReclaimed1 + SPBPReclaimed2 + SPBPReclaimed3 + SPBPReclaimed4 + SPBPReclaimed5 + SPBPReclaimed6 + SPBPReclaimed7 + SPBPReclaimed8 + SPBPReclaimed9 + SPBPReclaimed10 + SPBPReclaimed11 + SPBPReclaimed12 As SPBPRec";
			// For database year 2025 or later the SNCP totals are appended; the leading comma
			// continues the select list, so this must be added before the FROM clause.
			if (commonCompany.DatabaseYearVersion >= 2025) {
				sqlText += @", SNCPTotal1 + SNCPTotal2 + SNCPTotal3 + SNCPTotal4 + SNCPTotal5 + SNCPTotal6 + SNCPTotal7 + SNCPTotal8 + SNCPTotal9 + SNCPTotal10 + SNCPTotal11 + SNCPTotal12 As SNCPTot,
                           SNCPReclaimed1 + SNCPReclaimed2 + SNCPReclaimed3 + SNCPReclaimed4 + SNCPReclaimed5 + SNCPReclaimed6 + SNCPReclaimed7 + SNCPReclaimed8 + SNCPReclaimed9 + SNCPReclaimed10 + SNCPReclaimed11 + SNCPReclaimed12 As SNCPRec";
			}

			// The leading space keeps FROM apart from the last alias.
			sqlText += @" FROM CompanySSPSMP";

			// The method name here resolves to the reader-taking overload that PopulateItems can
			// call, not to this one-argument method.
			PopulateItems<CommonCompany>(commonCompany, sqlText, PopulateCompanyOpeningBalances);
		}
	}
}
