/*
 * Reads company-level pay settings from the source payroll database into a CommonCompany: holiday
 * defaults, IROS sender details with a decrypted password, company rates, factors and adjustment
 * definitions, and the fields of the default employee template. Each loader builds a SQL query and
 * passes it to PopulateItem or PopulateItems with a per-row callback that maps reader columns onto
 * common objects. Rates, factors and adjustments all take their codes from the shared
 * adjustmentCodes list. Each new code is made unique against the codes already added, so the order
 * in which these loaders run decides which code gets a numeric suffix. The IROS loader stores
 * _masterKey in a field before its row callback uses it to decrypt, and the employee-defaults
 * loader relies on _defaultsFound to tell whether any template row arrived.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using dralavia.sme.common;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.Products.EarnieIQ.Extensions;

namespace BRAROZO.Payroll.Migration.Products.EarnieIQ.Services
{
	public partial class SourceService
	{
		#region Company Pay Data
		/// <summary>
		/// The override flag is set before the query runs, so it stays true even when no settings
		/// row comes back. Each MAX(CASE ...) column picks one setting code's value out of the many
		/// CompanySettings rows, which collapses them into a single result row; a holiday type code
		/// not listed in the inner CASE yields NULL.
		/// </summary>
		private bool PopulateHolidaySetup(CommonCompany commonCompany)
		{
			commonCompany.EmployeesCanOverrideHolidaySetup = true;
			var queryText =
				 @"SELECT     								
	                MAX(CASE WHEN SettingCode = 56 THEN Value END) AS HolidayAllowance,	
	                MAX(CASE WHEN SettingCode = 122 THEN CAST(Value AS INT) END) AS EnhancedHolidayEnabled,							
	                MAX(CASE WHEN SettingCode = 57 THEN 
		                (CASE
			                WHEN Value = 1 THEN 'Hours'
			                WHEN Value = 2 THEN 'Days'
			                WHEN Value = 3 THEN 'Weeks' 
			                WHEN Value IN (4,8) THEN 'AccrualMoney'
			                WHEN Value IN (5,9) THEN 'AccrualHours'
			                WHEN Value IN (6,10) THEN 'AccrualDays'
			                WHEN Value IN(7,11) THEN 'AccrualWeeks'
		                END)
	                END) AS HolidayType
                FROM CompanySettings";
			return PopulateItem(commonCompany, queryText, PopulateHolidaySetup);
		}

        /// <summary>
        /// HolidayType arrives as a period name such as 'Weeks' or 'AccrualDays' and is converted
        /// by ToCommonHolidayPeriodType; the two-argument Read calls pass 0.0 and false as
        /// fallbacks for the allowance and the enhanced-holiday flag.
        /// </summary>
        private bool PopulateHolidaySetup(CommonCompany commonCompany, SqlDataReader dataReader)
		{
			commonCompany.DefaultHolidayPeriod = dataReader.Read<string>("HolidayType").ToCommonHolidayPeriodType();
			commonCompany.DefaultHolidayAllowance = dataReader.Read("HolidayAllowance", 0.0M);
			commonCompany.IsUsingEnhancedHoliday = dataReader.Read("EnhancedHolidayEnabled", false);
			return true;
		}

		private bool PopulateIROSFields(CommonCompany commonCompany)
		{
			// Setting 106 is read as an int, and any nonzero value makes isIROSInbound true. When
			// it is true, the query filters on CompanyID 0 and emits IROSInbound 1; otherwise it
			// uses the company's own Id and 0. For example, Id 42 with setting 0 gives WHERE
			// CompanyID = 42 and IROSInbound 0.
			var isIROSInbound = Convert.ToBoolean(DataExtensions.SelectDBValue<int>(ref _connection, "SELECT Value FROM CompanySettings WHERE SettingCode = 106", 0));
			// The key is kept in a field rather than a local because IROSLogonFromCompany reads it
			// during the row callback, so this lookup must happen before PopulateItem runs.
			_masterKey = DataExtensions.SelectDBValue<string>(ref _connection, "SELECT Value FROM eIQSystem..GlobalSettings WHERE Code = 17", null);
			// String.Format writes the two integers straight into the SQL text: {0} becomes the
			// CompanyID filter and {1} becomes a literal column value that the callback reads back
			// as IROSInbound.
			var queryText = String.Format(
@"SELECT
                    ID,
	                Surname,
	                Forename,
	                Email,
	                Telephone,
	                UserID,
	                [Password],
	                PwdIV,
	                Sender,
	                {1} AS IROSInbound
                FROM eIQSystem..IROSSenderDetails
                WHERE CompanyID = {0}", isIROSInbound ? 0 : commonCompany.Id, isIROSInbound ? 1 : 0);
			return PopulateItem(commonCompany, queryText, PopulateIROSFields);
		}

		/// <summary>
		/// The contact, the logon and the inbound flag all come from the same sender row, so they
		/// always describe one sender record.
		/// </summary>
		private  bool PopulateIROSFields(CommonCompany commonCompany, SqlDataReader dataReader)
		{
			commonCompany.IROSContact = IROSContactFromCompany(dataReader);
			commonCompany.IROSLogon = IROSLogonFromCompany(dataReader);
			commonCompany.IROSInBound = dataReader.Read<bool>("IROSInbound");
			commonCompany.IROSSender = dataReader.Read<string>("Sender");
			return true;
		}

		private CommonContact IROSContactFromCompany(SqlDataReader dataReader)
		{
			return new CommonContact
			{
				Forename = dataReader.Read<string>("Forename"),
				Surname = dataReader.Read<string>("Surname"),
				Email = dataReader.Read<string>("Email"),
				Telephone = dataReader.Read<string>("Telephone")
			};
		}

		/// <summary>
		/// DecryptByVersion receives PwdIV (with 0 as fallback), the master key loaded in
		/// PopulateIROSFields, the row's ID read as a string, and the stored password text.
		/// </summary>
		private CommonLogon IROSLogonFromCompany(SqlDataReader dataReader)
		{
			return new CommonLogon
			{
				Username = dataReader.Read<string>("UserID"),
				Password = EncryptionProvider.DecryptByVersion(
					dataReader.Read("PwdIV", 0),
					_masterKey,
					dataReader.Read<string>("ID"),
					dataReader.Read<string>("Password"))
			};
		}

		/// <summary>
		/// Returns true without reading or changing anything, so the migration carries on with no
		/// pay code sets added; the methods below that only return true behave the same way.
		/// </summary>
		public bool GetPayCodeSets(CommonCompany commonCompany)
		{
			//Nothing needed
			return true;
		}
		public bool GetPaySpines(CommonCompany commonCompany)
		{
			return true;
		}

		public bool GetSpinalPoints(CommonPaySpine commonPaySpine)
		{
			//Not in eIQ all held as string
			return true;
		}

		public bool GetPaySpineGrades(CommonPaySpine commonPaySpine)
		{
			//There are no grades or the data has already been gathered from Points
			return true;
		}
		public bool GetOccupationalPolicies(CommonCompany commonCompany)
		{
			//Not in eIQ
			return true;
		}

		public bool GetServiceBands(CommonOccupationalPolicy commonOccupationalPolicy)
		{
			//Not in eIQ
			return true;
		}

		public bool GetEntitlementBands(CommonServiceBand commonServiceBand)
		{
			//Not Applicable
			return true;
		}

		public bool GetRates(CommonCompany commonCompany)
		{
			// IsUnsupportedType is computed in SQL and is 1 when any of FormulaID, NMWWarnings or
			// MultiplyByPeriods is nonzero; for example, FormulaID 0 with NMWWarnings 1 gives 1.
			var queryText =
				 @"SELECT
                            ID, Description, Amount, IsPensionable, IsQualifying
                            , (CASE WHEN FormulaID <> 0 OR NMWWarnings <> 0 OR MultiplyByPeriods <> 0 THEN 1 ELSE 0 END) AS IsUnsupportedType
                            FROM CompanyRates";
			// The result of PopulateItems is not checked, so this method reports true whatever
			// happens to the rows.
			PopulateItems(commonCompany, queryText, PopulateCompanyRates);
			return true;
		}

		public bool GetFactors(CommonCompany commonCompany)
		{
			// Factors with an empty description, an ID of 1 or lower, or a zero value are filtered
			// out before any codes are generated.
			var queryText =
				 @"SELECT ID, Description, Value
                            FROM Factors
                            WHERE Description <> '' AND ID > 1 AND Value <> 0";
			PopulateItems(commonCompany, queryText, PopulateCompanyFactors);
			return true;
		}

		public bool GetAdjustments(CommonCompany commonCompany)
		{
			// RangeSetting is reduced to a 0/1 HasRangeSetting flag in SQL, so only its presence
			// reaches the mapper.
			var queryText =
				 @"SELECT
                            ID, Code, Description, IsPayment, Type, How, Category, DefaultValue, IsBenefitInKind, IsCarBenefit, IsPension, ErsNISaving
                            , (CASE WHEN RangeSetting <> 0 THEN 1 ELSE 0 END) AS HasRangeSetting
                            , ClearDown, IsPensionable, IsQualifying, IsIgnoredForAOE, PensionFundID, IsPension
                            FROM AdjustmentDefinitions";
			PopulateItems(commonCompany, queryText, PopulateCompanyAdjustment);
			return true;
		}

		private bool PopulateCompanyAdjustment(CommonCompany commonCompany, SqlDataReader dataReader)
		{
			// The adjustment is looked up by its source ID; every other property below is taken
			// from this single row.
			var commonAdjustment = commonCompany.CompanyAdjustments.Item(dataReader.Read<int>("ID"), true, true);
			var eIqAdjustmentType = (AdjustmentType)dataReader.Read<int>("Type");
			var eIqCalculationBasisType = (AdjustmentCalculationBasis)dataReader.Read<int>("How");
			var eIqCategory = (AdjustmentCategory)dataReader.Read<int>("Category");
			// The code is derived from the description rather than the Code column and is added to
			// adjustmentCodes at once, so a later adjustment, rate or factor with the same
			// description gets a numbered variant.
			commonAdjustment.Code = CreateAdjustmentCode(dataReader.Read<string>("Description"));
			adjustmentCodes.Add(commonAdjustment.Code);
			commonAdjustment.Name = dataReader.Read<string>("Description");
			commonAdjustment.Description = dataReader.Read<string>("Description");
			// IsDeduction must be set here, because the display-item flags further down depend on
			// it.
			commonAdjustment.IsDeduction = !dataReader.Read<bool>("IsPayment");
			commonAdjustment.StandardValue = dataReader.Read("DefaultValue", 0.0M);
			commonAdjustment.CalculationMethod = eIqCalculationBasisType.ToCommonCalculationMethod();
			commonAdjustment.Qualifying = dataReader.Read<bool>("IsQualifying");
			commonAdjustment.Pensionable = dataReader.Read<bool>("IsPensionable");
			// An adjustment counts as attachable unless the source marks it as ignored for
			// attachment orders.
			commonAdjustment.IsAttachable = !dataReader.Read<bool>("IsIgnoredForAOE");
			commonAdjustment.IsFlexiDdPension = eIqCategory == AdjustmentCategory.FlexPenNonTaxable ||
													 eIqCategory == AdjustmentCategory.FlexPenTaxable;
			commonAdjustment.IsFlexiDdDeathBenefit = eIqCategory == AdjustmentCategory.DeathBenNonTaxable ||
														  eIqCategory == AdjustmentCategory.DeathBenTaxable;
			commonAdjustment.IsSeriousIllHealth = eIqCategory == AdjustmentCategory.IllHealthNonTaxable ||
													   eIqCategory == AdjustmentCategory.IllHealthTaxable;
			commonAdjustment.IsAPension = dataReader.Read<bool>("IsPension");
			commonAdjustment.Agency = dataReader.Read<int>("PensionFundID");
			// A pension adjustment counts as the employee's pension unless its category is
			// DisplayOnly.
			commonAdjustment.IsEmployeesPension = commonAdjustment.IsAPension && eIqCategory != AdjustmentCategory.DisplayOnly;
			commonAdjustment.IsAVCPension = false;
			// Both the Percentage and PercentAutoEnrol types count as percentage-based, so an
			// auto-enrolment pension sets both this flag and IsAEBandedPensionType.
			commonAdjustment.IsPercentagePension = commonAdjustment.IsAPension && IsPercentageBasis(eIqAdjustmentType);
			commonAdjustment.IsAEBandedPensionType = commonAdjustment.IsAPension && eIqAdjustmentType == AdjustmentType.PercentAutoEnrol;
			commonAdjustment.IsERsNISaving = dataReader.Read<bool>("ErsNISaving");
			commonAdjustment.IsTermination = eIqCategory == AdjustmentCategory.Termination;
			commonAdjustment.IsSportingTestimonial = eIqCategory == AdjustmentCategory.SportingTestimonials;
			commonAdjustment.BenefitInKind = dataReader.Read<bool>("IsBenefitInKind");
			commonAdjustment.CarBenefit = dataReader.Read<bool>("IsCarBenefit");
			commonAdjustment.IsAnAEO = eIqCategory.IsAEODeduction();
			commonAdjustment.IsAPension = dataReader.Read<bool>("IsPension");
			commonAdjustment.IsNotional = eIqCategory == AdjustmentCategory.NotionalAfterTaxBeforeNI ||
											   eIqCategory == AdjustmentCategory.NotionalAfterNIBeforeTax;
			commonAdjustment.IsLinkedToAnotherAdjustment = eIqCategory == AdjustmentCategory.Linked;
			commonAdjustment.IsStudentLoanRefund = eIqCategory == AdjustmentCategory.StudentLoanRefund;
			commonAdjustment.IsPostgraduateStudentLoanRefund = eIqCategory == AdjustmentCategory.PostgradLoanRefund;
			commonAdjustment.IsLoan = eIqCategory == AdjustmentCategory.PayAdvance || eIqCategory == AdjustmentCategory.LoanRepayment;
			commonAdjustment.IsSSPContra = eIqCalculationBasisType == AdjustmentCalculationBasis.SSPContra;
			// DisplayOnly adjustments are split by direction: a payment sets IsDisplayItemPayment
			// and a deduction sets IsDisplayItemDeduction, never both.
			commonAdjustment.IsDisplayItemPayment = eIqCategory == AdjustmentCategory.DisplayOnly && !commonAdjustment.IsDeduction;
			commonAdjustment.IsDisplayItemDeduction = eIqCategory == AdjustmentCategory.DisplayOnly && commonAdjustment.IsDeduction;
			commonAdjustment.HasRangeSetting = dataReader.Read<bool>("HasRangeSetting");
			// A ForeignTax category is marked unsupported regardless of its type; any other
			// category is unsupported only when IsSupportedAdjustmentType rejects the type.
			commonAdjustment.IsUnsupportedType = eIqCategory == AdjustmentCategory.ForeignTax ||
													  !eIqAdjustmentType.IsSupportedAdjustmentType();
			commonAdjustment.IsNetToGross = eIqCategory == AdjustmentCategory.NetToGross ||
													  eIqCategory == AdjustmentCategory.NetToGrossSinglePay;
			// ClearDown is cast to AdjustmentCleardown, and the flag is raised when that value is
			// not a supported cleardown setting.
			commonAdjustment.HasUnsupportedCleardownSetting = !((AdjustmentCleardown)dataReader.Read<int>("ClearDown")).IsSupportedCleardownSetting();
			// The warning step runs last because it reads IsNetToGross, which is assigned just
			// above.
			AssignTaxNIRule(commonAdjustment, eIqCategory);
			GenerateAdjustmentWarnings(commonCompany, commonAdjustment);
			return true;
		}

		private bool IsPercentageBasis(AdjustmentType eIqAdjustmentType)
		{
			return eIqAdjustmentType == AdjustmentType.Percentage ||
					 eIqAdjustmentType == AdjustmentType.PercentAutoEnrol;
		}

		/// <summary>
		/// Maps the category to the tax and NI flags. Before-tax-and-NI and both net-to-gross
		/// categories are taxable and NIable. After-NI-before-tax and the taxable flexi,
		/// death-benefit and ill-health categories are taxable only. AfterTaxBeforeNI is NIable
		/// only. The long list is neither. Any category not named here, such as the two notional
		/// ones, falls to the default and ends up both taxable and NIable.
		/// </summary>
		private void AssignTaxNIRule(CommonAdjustment commonAdjustment, AdjustmentCategory eIqCategory)
		{
			switch (eIqCategory)
			{
				case AdjustmentCategory.BeforeTaxNI:
				case AdjustmentCategory.NetToGross:
				case AdjustmentCategory.NetToGrossSinglePay:
					commonAdjustment.IsTaxable = true;
					commonAdjustment.IsNiable = true;
					break;

				case AdjustmentCategory.AfterNIBeforeTax:
				case AdjustmentCategory.FlexPenTaxable:
				case AdjustmentCategory.DeathBenTaxable:
				case AdjustmentCategory.IllHealthTaxable:
					commonAdjustment.IsTaxable = true;
					commonAdjustment.IsNiable = false;
					break;

				case AdjustmentCategory.AfterTaxBeforeNI:
					commonAdjustment.IsTaxable = false;
					commonAdjustment.IsNiable = true;
					break;

				case AdjustmentCategory.AfterTaxNI:
				case AdjustmentCategory.CommunityChargePost92:
				case AdjustmentCategory.CouncilTaxEnglandWales:
				case AdjustmentCategory.EarningsArrestmentOrderScotland:
				case AdjustmentCategory.DisplayOnly:
				case AdjustmentCategory.Linked:
				case AdjustmentCategory.PayAdvance:
				case AdjustmentCategory.Fine:
				case AdjustmentCategory.DirectEarningsAttachment:
				case AdjustmentCategory.DEAValue:
				case AdjustmentCategory.DEAHighRate:
				case AdjustmentCategory.FlexPenNonTaxable:
				case AdjustmentCategory.DeathBenNonTaxable:
				case AdjustmentCategory.StudentLoanRefund:
				case AdjustmentCategory.Termination:
				case AdjustmentCategory.IllHealthNonTaxable:
				case AdjustmentCategory.PostgradLoanRefund:
				case AdjustmentCategory.SportingTestimonials:
				case AdjustmentCategory.CouncilTaxWales:
					commonAdjustment.IsTaxable = false;
					commonAdjustment.IsNiable = false;
					break;

				default:
					commonAdjustment.IsTaxable = true;
					commonAdjustment.IsNiable = true;
					break;
			}
		}

		/// <summary>
		/// Strips parentheses, cuts the result to 20 characters, then searches for a free variant.
		/// attempt starts at 1 and is incremented before the first check, so the first suffix tried
		/// is 2; for example, "Overtime" becomes "Overtime2", then "Overtime3" if that is also
		/// taken.
		/// </summary>
		private string CreateAdjustmentCode(string code)
		{
			var maxLength = 20;
			var attempt = 1;
			var uniqueCode = code.RemoveUnwantedCharacters("()");

			if (uniqueCode.Length > maxLength)
			{
				uniqueCode = uniqueCode.Substring(0, maxLength);
			}

			return FindUniqueCode(uniqueCode, uniqueCode, ref attempt, maxLength);
		}

		/// <summary>
		/// Each recursive call increments the shared attempt through ref and builds the next
		/// candidate from origCode, not from the previous candidate, so suffixes replace one
		/// another instead of piling up.
		/// </summary>
		private string FindUniqueCode(string origCode, string code, ref int attempt, int maxLength)
		{
			attempt++;

			if (AlreadyExists(adjustmentCodes, code))
			{
				return FindUniqueCode(origCode, BuildNewCodeFromAttempt(origCode, attempt, maxLength), ref attempt, maxLength);
			}

			return code;
		}

		private string BuildNewCodeFromAttempt(string origCode, int attempt, int maxLength)
		{
			// When appending the number would exceed maxLength, as many trailing characters are
			// dropped as the number has digits. For example, a 20-character code with attempt 2
			// keeps 19 characters plus "2", and with attempt 10 it keeps 18 characters plus "10".
			if (String.Format("{0}{1}", origCode, attempt).Length > maxLength)
			{
				return origCode.Substring(0, origCode.Length - attempt.ToString().Length) + attempt.ToString();
			}
			return origCode + attempt.ToString();
		}

		/// <summary>
		/// List.Contains uses ordinary string equality, which is case-sensitive, so "Bonus" and
		/// "BONUS" count as different codes.
		/// </summary>
		private bool AlreadyExists(List<String> codes, string code)
		{
			return codes.Contains(code);
		}

		/// <summary>
		/// The code is added to adjustmentCodes before the warning is raised, and the unsupported
		/// flag read from the SQL column is what GenerateRateWarnings tests.
		/// </summary>
		private bool PopulateCompanyRates(CommonCompany commonCompany, SqlDataReader dataReader)
		{
			//Rates and Adjustments share the same codes (Exclude ID and name)
			var commonRate = commonCompany.CompanyRates.Item(dataReader.Read<int>("ID"), true, true);
			commonRate.Description = dataReader.Read<string>("Description");
			commonRate.Name = dataReader.Read<string>("Description");
			commonRate.Code = CreateAdjustmentCode(dataReader.Read<string>("Description"));
			commonRate.IsQualifying = dataReader.Read<bool>("IsQualifying");
			commonRate.IsPensionable = dataReader.Read<bool>("IsPensionable");
			commonRate.DefaultValue = dataReader.Read("Amount", 0.0M);
			commonRate.IsUnsupportedType = dataReader.Read<bool>("IsUnsupportedType");
			adjustmentCodes.Add(commonRate.Code);
			GenerateRateWarnings(commonCompany, commonRate);
			return true;
		}

		private bool PopulateCompanyFactors(CommonCompany commonCompany, SqlDataReader dataReader)
		{
			// A factor gets a code from the same shared pool, and its Value becomes the
			// Multiplier, with 0.0 as fallback.
			var commonFactor = commonCompany.CompanyFactors.Item(dataReader.Read<int>("ID"), true, true);
			commonFactor.Description = dataReader.Read<string>("Description");
			commonFactor.Name = dataReader.Read<string>("Description");
			commonFactor.Code = CreateAdjustmentCode(dataReader.Read<string>("Description"));
			commonFactor.Multiplier = dataReader.Read("Value", 0.0M);
			adjustmentCodes.Add(commonFactor.Code);
			return true;
		}

		/// <summary>
		/// Adds one warning per net-to-gross adjustment; the text carries a [NextGenName]
		/// placeholder that ReplaceProductNames processes before the message is stored.
		/// </summary>
		private void GenerateAdjustmentWarnings(CommonCompany commonCompany, CommonAdjustment commonAdjustment)
		{
			if (commonAdjustment.IsNetToGross)
			{
				commonCompany.WarningsToAdd.Add(new CommonMessage
				{
					Message = ("Pay Code [" + commonAdjustment.Description + "] is a Net to Gross adjustment and some exclusion settings may not be available in [NextGenName]. Please check any employees using this Pay Code are paid correctly.").ReplaceProductNames(),
					Level = APIAuditLevel.Warning
				});
			}
		}
		private void GenerateRateWarnings(CommonCompany commonCompany, CommonRate commonRate)
		{
			if (commonRate.IsUnsupportedType)
			{
				commonCompany.WarningsToAdd.Add(new CommonMessage
				{
					Message = ("Pay Code [" + commonRate.Description + "] has a setting that is not supported in [NextGenName]. Please check any employees using this Pay Code are paid correctly.").ReplaceProductNames(),
					Level = APIAuditLevel.Warning
				});
			}
		}

		#endregion

		#region EmployeeData

		/// <summary>
		/// Produces a parenthesised, comma-separated list in the fixed order given,
		/// "(23,20,21,4,...)", ready to drop into an SQL IN clause.
		/// </summary>
		private string AttachmentOrderCategories()
		{
			return "(" + String.Join(",", new[] { 23, 20, 21, 4, 5, 34, 18, 6, 7, 8, 17, 19 }) + ")";
		}

		public bool GetEmployeeDefaults(CommonCompany commonCompany)
		{
			// The query first resolves the system company ID by matching CompanyDetails.Code to
			// CompanyNumber, then reads the default template ID from setting 79. If that ID is 0
			// and the company has exactly one template, that template is used instead; with none
			// or several, the ID stays 0. The final SELECT returns one row per field of the chosen
			// template.
			var queryText =
				 @" DECLARE @SystemCompanyID INT 
                            SELECT @SystemCompanyID = CompanyDefinitions.ID FROM CompanyDetails LEFT JOIN eIQSystem..CompanyDefinitions ON CompanyDetails.Code = CompanyDefinitions.CompanyNumber

                            DECLARE @DefaultTemplateID INT
                            SELECT @DefaultTemplateID = Value FROM companysettings WHERE settingcode = 79

                            IF @DefaultTemplateID = 0
                            BEGIN
								DECLARE @CompanyTemplateCount INT;
								SET @CompanyTemplateCount = (SELECT COUNT(ID) FROM eIQSystem..TemplateDefinitions WHERE TemplateDefinitions.CompanyID = @SystemCompanyID)
	                            IF @CompanyTemplateCount = 1 SELECT TOP 1 @DefaultTemplateID = ID FROM eIQSystem..TemplateDefinitions WHERE CompanyID = @SystemCompanyID
                            END

                            SELECT TemplateDefinitions.ID AS TemplateID, TemplateDefinitions.Name AS TemplateName, CompanyDefinitions.ID AS CompanyID
                            , TemplateFields.FieldName, TemplateFields.FieldValue
                            FROM CompanyDetails
                            LEFT JOIN eIQSystem..CompanyDefinitions AS CompanyDefinitions ON CompanyDetails.Code = CompanyDefinitions.CompanyNumber
                            LEFT JOIN eIQSystem..TemplateDefinitions ON TemplateDefinitions.CompanyID = CompanyDefinitions.ID
                            LEFT JOIN eIQSystem..TemplateFields ON TemplateFields.TemplateID = TemplateDefinitions.ID
                            WHERE TemplateID = @DefaultTemplateID";
			PopulateItems(commonCompany, queryText, PopulateEmployeeDefaults);
			// _defaultsFound is set by PopulateEmployeeDefaults as soon as any template row
			// arrives, so the warning is added only when the query produced no rows.
			if (!_defaultsFound)
			{
				commonCompany.WarningsToAdd.Add(new CommonMessage
				{
					Message = ("Source company has no default employee template (system templates are not supported in [NextGenName]). The default pay options have not been changed.").ReplaceProductNames(),
					Level = APIAuditLevel.Warning
				});
			}
			return true;
		}

		private bool PopulateEmployeeDefaults(CommonCompany commonCompany, SqlDataReader dataReader)
		{
			_defaultsFound = true;
			// All rows share the same TemplateID, so each one fills a single field on the same
			// defaults object.
			var commonDefaults = commonCompany.EmployeeDefaults.Item(dataReader.Read<int>("TemplateID"), true, true);
			PopulateSingleDefault(commonCompany, commonDefaults, dataReader);
			return true;
		}

		private void PopulateSingleDefault(CommonCompany company, CommonEmployeeDefaults commonDefaults, SqlDataReader dataReader)
		{
			// Field names must match exactly; any other name is ignored. For "Tax Basis", only the
			// value "1" sets Week1, and any other value clears it.
			switch (dataReader.Read<string>("FieldName"))
			{
				case "Pay Period":
					commonDefaults.PayFrequency = dataReader.Read<string>("FieldValue");
					break;
				case "TaxCode":
					commonDefaults.TaxCode = dataReader.Read<string>("FieldValue");
					break;
				case "Tax Basis":
					commonDefaults.Week1 = dataReader.Read<string>("FieldValue") == "1";
					break;
				case "NI Rate":
					commonDefaults.NIRate = dataReader.Read<string>("FieldValue");
					break;
				case "Pay Method":
					commonDefaults.PayMethod = dataReader.Read<string>("FieldValue").ToPaymentMethod();
					break;
				default:
					break;
			}
		}
		#endregion
	}
}
