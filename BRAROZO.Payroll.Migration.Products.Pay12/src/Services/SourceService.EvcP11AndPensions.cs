/*
 * Reads company EVC opt-in settings, recent P11 pay history, pension funds with their pay
 * elements, auto-enrolment settings and pension groups from the source database, and copies them
 * into the common migration model. Each Get method builds an SQL string and passes it to
 * PopulateItem or PopulateItems with a callback that fills the model from the current reader row.
 * GetPensionFunds must load funds before the auto-enrolment settings, because the settings look up
 * their default fund among the funds already added. PopulatePensionFunds also overwrites the
 * shared PensionUniqueID field on every row.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Pay12.Extensions;
using System;
using System.Data.OleDb;
using System.Linq;
using JetBrains.Annotations;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;

namespace BRAROZO.Payroll.Migration.Products.Pay12.Services
{
	public partial class SourceService
	{
		/// <summary>
		/// Any exception from the query or the mapping is swallowed, so a source without these
		/// columns leaves the existing EVCSettings untouched.
		/// </summary>
		private void PopulateCompanyEvcSettings([NotNull]CommonCompany commonCompany)
		{
			try
			{
				
				// There is no WHERE clause, so every CompanySupplement row is read into the one
				// EVCSettings object passed to PopulateItem.
				const string q = @"SELECT CompanyUID, EVCOptIn, EVCOptInLastChanged
                                FROM CompanySupplement";

				PopulateItem(commonCompany.EVCSettings, q, (evcSettings, dataReader) =>
					PopulateCompanyEvcDetails(evcSettings, dataReader));
			}
			catch (Exception)
			{
			}
		}

		private bool PopulateCompanyEvcDetails([NotNull]CommonCompanyEVCSettings commonEvcSettings,
			[NotNull]OleDbDataReader dataReader)
		{
			
			// Errors are swallowed here and true is still returned, so a failure partway leaves
			// the fields assigned before it in place.
			try
			{
				commonEvcSettings.EvcId = dataReader.Read<string>("CompanyUID");
				commonEvcSettings.OptIn = dataReader.Read<bool>("EVCOptIn", true);
				// A blank EVCOptInLastChanged becomes null rather than a placeholder date;
				// otherwise the column is read a second time and converted to a nullable value.
				commonEvcSettings.LastOptInStatusChanged = !Extensions.Extensions.IsBlank(dataReader.Read<DateTime>("EVCOptInLastChanged"))
					? dataReader.Read<DateTime>("EVCOptInLastChanged").ConvertToNullable()
					: (DateTime?)null;
			}
			catch (Exception)
			{
			}

			return true;
		}

		public bool GetNominalCodes(CommonCompany commonCompany)
		{
			return true;
		}

		public bool GetP11Histories(CommonEmployee commonEmployee)
		{
			// Sums NIablePay per tax year, frequency, period and pay date for one employee,
			// keeping only completed P11Tax periods. Placeholder {0} sits inside # delimiters as
			// an Access date literal, and {1} is the employee Id.
			string q = @"SELECT P11Dated.PAYEYear, P11Dated.Frequency, P11Dated.Period, P11Tax.PayDate, Sum(P11Dated.NIablePay) AS GrossNIableTP
                           FROM P11Dated INNER JOIN P11Tax ON (P11Dated.EmployeeID = P11Tax.EmployeeID) AND 
                                                    (P11Dated.PAYEYear = P11Tax.PAYEYear) AND (P11Dated.Frequency = P11Tax.Frequency) AND (P11Dated.Period = P11Tax.Period)
                           WHERE (P11Tax.Complete)<>0 AND P11Tax.PayDate >= #{0}# AND P11Dated.EmployeeID = {1}
                           GROUP BY P11Dated.PAYEYear, P11Dated.Frequency, P11Dated.Period, P11Tax.PayDate";

			// The cutoff is eight calendar months before today, so a run on the 15th of a month
			// includes pay dates from the 15th eight months earlier onward. The yyyy-MM-dd format
			// suits the # date literal.
			string p11HistoryDate = System.DateTime.Today.AddMonths(-8).ToString("yyyy-MM-dd");
			string formattedP11HistoryQuery = string.Format(q, p11HistoryDate, commonEmployee.Id);

			// The employee is the target, so each returned row adds one history to that employee.
			return PopulateItems(commonEmployee, formattedP11HistoryQuery, PopulateP11History);
		}

		private bool PopulateP11History(CommonEmployee commonEmployee, OleDbDataReader dataReader)
		{
			// Requesting the entry keyed one past the current count means each row produces a new
			// history instead of overwriting an earlier one.
			CommonP11History commonP11History = commonEmployee.P11Histories.Item(commonEmployee.P11Histories.Count + 1, true, true);
			commonP11History.EmployeeNiableThisPeriod = dataReader.Read<decimal>("GrossNIableTP");
			commonP11History.PayFrequency = dataReader.Read<string>("Frequency").ToFrequency();
			commonP11History.PeriodNumber = dataReader.Read<int>("Period");
			commonP11History.TaxYear = dataReader.Read<int>("PAYEYear");
			commonP11History.PayDate = dataReader.Read<DateTime>("PayDate");

			return true;
		}

		public bool GetPensionFunds([NotNull]CommonCompany commonCompany)
		{
			// Company is cross-joined with the fund and pay-element join, so every row repeats the
			// company contact and postponement columns. A fund linked to two pay elements yields
			// two rows and so two funds. The row whose code is the literal PENSIONFUND is
			// excluded.
			const string pensionQ = @"SELECT 
                PF.PensionFund,
                PF.Description,
                PF.Address1,
                PF.Address2,
                PF.Address3,
                PF.Address4,
                PF.Postcode,
                PF.Phone,
                PF.Contact,
                PF.EMail,
                PF.Website,
                PF.Portal,
                PF.UniqueId,
                PE.ElementCode,
                PE.AESchemeQualifies,
                PE.AEProvider,
                PE.PensionOutputFile1,
                PE.PensionOutputFile2,
                PE.BeforeTax,
                PE.BeforeNI,
                PE.NetBased,
                PE.StandardRate,
                PE.ERRate,
                PE.PensionBandType,
                PE.AEProviderInclude,
                C.ContactName,
                C.ContactAddress1,
                C.ContactAddress2,
                C.ContactAddress3,
                C.ContactAddress4,
                C.ContactPostcode,
                C.ContactCountry,
                C.ContactPhone,
                C.ContactEmail,
                C.EligibleJobholderPostponementType,
                C.EligibleJobholderPostponementLength,
                C.AutoEnrolmentID
            FROM Company AS C, 
                 PensionFund AS PF INNER JOIN PayElement AS PE ON PF.PensionFund = PE.AEPensionFund
            WHERE PF.PensionFund <> 'PENSIONFUND'";

			// The result is ignored. This call must stay before the settings query, which looks up
			// its default fund by code in PensionFunds.
			PopulateItems(commonCompany, pensionQ, PopulatePensionFunds);

			const string pensionQsettings = @"SELECT 
                        AEConfigDefaultPension,
                        AEConfigDefaultPensionFund,
                        StagingDate,
                        ReEnrolmentDate,
                        PrevReEnrolmentDate,
                        PostponementType,
                        PostponementLength,
                        EligibleJobholderPostponementType,
                        EligibleJobholderPostponementLength
                   FROM Company";

			PopulateItems(commonCompany, pensionQsettings, PopulatePensionAutoEnrolmentSettings);
			return true;
		}

		/// <summary>
		/// Each Company row builds a fresh settings object and replaces the previous one, so the
		/// last row read is the one kept.
		/// </summary>
		private bool PopulatePensionAutoEnrolmentSettings(CommonCompany commonCompany, OleDbDataReader dataReader)
		{
			// Blank staging and re-enrolment dates become DateTime.MinValue. PensionFund is the
			// first loaded fund whose Code equals AEConfigDefaultPensionFund, or null if none
			// matches.
			var AESettings = new CommonAutoEnrolmentSettings()
			{
				StagingDate = !Extensions.Extensions.IsBlank(dataReader.Read<DateTime>("StagingDate"))
					? Extensions.DataExtensions.Read<DateTime>(dataReader, "StagingDate")
					: DateTime.MinValue,
				ReEnrolmentDate = !Extensions.Extensions.IsBlank(dataReader.Read<DateTime>("ReEnrolmentDate"))
					? Extensions.DataExtensions.Read<DateTime>(dataReader, "ReEnrolmentDate")
					: DateTime.MinValue,
				PreviousReEnrolmentDate = !Extensions.Extensions.IsBlank(dataReader.Read<DateTime>("PrevReEnrolmentDate"))
					? Extensions.DataExtensions.Read<DateTime>(dataReader, "PrevReEnrolmentDate")
					: DateTime.MinValue,
				DeferralPeriodNewStarter = Extensions.Extensions.ToDeferralPeriod(dataReader.Read<string>("PostponementType")),
				DeferralPeriodNewStarterLength = dataReader.Read<int>("PostponementLength"),
				DeferralPeriodEligibleJobholder = Extensions.Extensions.ToDeferralPeriod(dataReader.Read<string>("EligibleJobholderPostponementType")),
				DeferralPeriodEligibleJobholderLength = dataReader.Read<int>("EligibleJobholderPostponementLength"),
				PensionFund = commonCompany.PensionFunds.FirstOrDefault(pf => pf.Code == dataReader.Read<string>("AEConfigDefaultPensionFund"))
			};
			// If no default fund matched, non-pensioned employees are excluded from submissions.
			AESettings.IncludeNonPensionedEmployeesInSubmission = AESettings.PensionFund?.IncludeNonPensionedEmployeesInSubmission ?? false;
			commonCompany.AutoEnrolmentSettings = AESettings;
			return true;
		}

		/// <summary>
		/// Order matters here. PopulatePensionDetailsFromPayElementTable sets PensionProvider,
		/// which the Name line uses and which PopulatePensionProvider checks to decide the Nest
		/// payment source.
		/// </summary>
		private bool PopulatePensionFunds(CommonCompany commonCompany, OleDbDataReader dataReader)
		{
			CommonPensionFund commonPensionFund = commonCompany.PensionFunds.Item(commonCompany.PensionFunds.Count + 1, true, true);
			commonPensionFund.Code = dataReader.Read<string>("PensionFund");
			commonPensionFund.Description = dataReader.Read<string>("Description");
			//This needs to be set to False to prevent letters from unexpectedly generating
			commonPensionFund.DisableAeLetters = false;
			commonPensionFund.CompanyBasedWorkerGroups = true;
			// This is a field shared by the whole service, so after the loop it holds only the
			// UniqueId of the last fund row.
			PensionUniqueID = dataReader.Read<string>("UniqueId");

			PopulatePensionDetailsFromPayElementTable(commonPensionFund, dataReader);
			commonPensionFund.Name = string.Concat(dataReader.Read<string>("Description"), "-", commonPensionFund.PensionProvider);
			PopulatePensionProvider(dataReader, commonPensionFund);
			PopulateAdministrator(dataReader, commonPensionFund);
			return true;
		}

		private bool PopulatePensionDetailsFromPayElementTable(CommonPensionFund commonPensionFund, OleDbDataReader dataReader)
		{
			commonPensionFund.QualifyingScheme = dataReader.Read<bool>("AESchemeQualifies");
			// The raw AEProvider text is mapped to an enum here, and the same raw text is also
			// passed to PopulateOutputFileFields.
			commonPensionFund.PensionProvider = GetOutputFileCSVFormat(dataReader.Read<string>("AEProvider"));
			commonPensionFund.FileTypeInclude = FileTypeInclude(dataReader.Read<string>("AEProviderInclude"));
			PopulateOutputFileFields(dataReader.Read<string>("AEProvider"), commonPensionFund, dataReader);
			PopulatePensionRule(commonPensionFund, dataReader);
			PopulateEesAndErsCont(commonPensionFund, dataReader);

			return true;
		}

		private void PopulatePensionRule(CommonPensionFund commonPensionFund, OleDbDataReader dataReader)
		{
			bool beforeTax = dataReader.Read<bool>("BeforeTax");
			bool beforeNI = dataReader.Read<bool>("BeforeNI");
			bool netBasis = dataReader.Read<bool>("NetBased");

			// Before tax and before NI, not net-based: neither taxable nor NI-able. Before tax
			// only: NI-able but not taxable. Every other combination, including net-based schemes
			// and before NI without before tax, is treated as both taxable and NI-able.
			if (beforeTax && beforeNI && !netBasis)
			{
				commonPensionFund.Taxable = false;
				commonPensionFund.Niable = false;
			}
			else if (beforeTax && !beforeNI && !netBasis)
			{
				commonPensionFund.Taxable = false;
				commonPensionFund.Niable = true;
			}
			else
			{
				commonPensionFund.Taxable = true;
				commonPensionFund.Niable = true;
			}
		}

		private void PopulatePensionProvider(OleDbDataReader dataReader, CommonPensionFund commonPensionFund)
		{
			// The unit flag and the period both come from the company's eligible-jobholder
			// postponement columns, so every fund gets the same opt-out window.
			commonPensionFund.OptOutWindowIsMonths
				= Extensions.Extensions.ToNewStarterDeferralType(dataReader.Read<string>("EligibleJobholderPostponementType"));
			// The period is expressed in days or months. For example, 3 weeks becomes 21, while 3
			// months stays 3.
			commonPensionFund.OptOutPeriod
				= GetOptoutPeriod(
					Extensions.Extensions.ToDeferralPeriod(dataReader.Read<string>("EligibleJobholderPostponementType")),
					dataReader.Read<int>("EligibleJobholderPostponementLength"));
			commonPensionFund.ProviderContact.Address.Line1 = dataReader.Read<string>("Address1");
			commonPensionFund.ProviderContact.Address.Line2 = dataReader.Read<string>("Address2");
			commonPensionFund.ProviderContact.Address.Line3 = dataReader.Read<string>("Address3");
			commonPensionFund.ProviderContact.Address.Line4 = dataReader.Read<string>("Address4");
			commonPensionFund.ProviderContact.Address.Postcode = dataReader.Read<string>("Postcode");
			commonPensionFund.ProviderContact.Telephone = dataReader.Read<string>("Phone");

			commonPensionFund.Website = dataReader.Read<string>("Website");
			commonPensionFund.EmployeePortal = dataReader.Read<string>("Portal");

			if (commonPensionFund.PensionProvider == PensionProvider.Nest)
			{
				// Only Nest funds take a payment source, read from the payroll defaults.
				commonPensionFund.PaymentSource = GetDefaultAEDefaultFromPayroll("AEPaymentSource");
			}
		}

		/// <summary>
		/// Administrator details come from the Company columns repeated on every row, so all funds
		/// share the same administrator contact.
		/// </summary>
		private static void PopulateAdministrator(OleDbDataReader dataReader, CommonPensionFund commonPensionFund)
		{
			commonPensionFund.AdministratorContact.Name = dataReader.Read<string>("ContactName");
			commonPensionFund.AdministratorContact.Address.Line1 = dataReader.Read<string>("ContactAddress1");
			commonPensionFund.AdministratorContact.Address.Line2 = dataReader.Read<string>("ContactAddress2");
			commonPensionFund.AdministratorContact.Address.Line3 = dataReader.Read<string>("ContactAddress3");
			commonPensionFund.AdministratorContact.Address.Line4 = dataReader.Read<string>("ContactAddress4");
			commonPensionFund.AdministratorContact.Address.Postcode = dataReader.Read<string>("ContactPostcode");
			commonPensionFund.AdministratorContact.Address.Country = dataReader.Read<string>("ContactCountry");
			commonPensionFund.AdministratorContact.Telephone = dataReader.Read<string>("ContactPhone");
			commonPensionFund.AdministratorContact.Email = dataReader.Read<string>("ContactEmail");
		}

		private static void PopulateEesAndErsCont(CommonPensionFund commonPensionFund, OleDbDataReader dataReader)
		{
			// StandardRate and ERRate hold fractions, which are scaled to percentages. For
			// example, 0.05 becomes 5.
			commonPensionFund.EmployeesIsPercentage = true; //record is a type of percentag (val / 100) * 100
			commonPensionFund.DefaultEmployeesPercentage = dataReader.Read<decimal>("StandardRate") * 100;
			commonPensionFund.EmployersIsPercentage = true; //this is always a type of percentage (val / 100) * 100
			commonPensionFund.DefaultEmployersPercentage = dataReader.Read<decimal>("ERRate") * 100;

			// This is an exact, case-sensitive string comparison. Any other band type turns AE
			// limits off.
			commonPensionFund.UseAELimits
					//At the moment this value is a String and not a number result.
				= dataReader.Read<string>("PensionBandType") == "QualifyingEarnings";

			// True only for net-based schemes with neither pre-tax nor pre-NI deduction. That
			// combination falls into the taxable and NI-able branch of PopulatePensionRule.
			commonPensionFund.TaxReliefAtSource
				= !dataReader.Read<bool>("BeforeTax")
				  && !dataReader.Read<bool>("BeforeNI")
				  && dataReader.Read<bool>("NetBased");

			commonPensionFund.PensionAdjustmentCode = dataReader.Read<string>("ElementCode");
		}

		public bool GetPensionGroups(CommonCompany commonCompany)
		{
			// Distinct non-empty AEGroup values become groups. The list is replaced first, so
			// repeated calls do not accumulate duplicates.
			const string q = @"SELECT DISTINCT AEGroup FROM Payroll WHERE AEGroup <> ''";
			commonCompany.PensionGroups = new CommonDataList<CommonPensionGroup, CommonCompany>(commonCompany);

			PopulateItems(commonCompany, q, PopulatePensionGroups);
			return true;
		}

		private bool PopulatePensionGroups(CommonCompany commonCompany, OleDbDataReader dataReader)
		{
			CommonPensionGroup commonPensionGroup = commonCompany.PensionGroups.Item(commonCompany.PensionGroups.Count + 1, true, true);
			commonPensionGroup.Description = dataReader.Read<string>("AEGroup");
			return true;
		}

		private PensionProvider GetOutputFileCSVFormat(string outputFile)
		{
			// Spaces are removed and the text is upper-cased before matching. For example, "Now
			// 1.3" becomes NOW1.3 and maps to Now, and "Peoples Pension V8.1" maps to
			// PeoplePension. Any unrecognised name falls back to Papdis.
			switch (outputFile.Replace(" ", string.Empty).ToUpper())
			{
				case "NOW":
				case "NOW1.3":
					return PensionProvider.Now;
				case "NEST":
					return PensionProvider.Nest;
				case "PEOPLESPENSION":
				case "PEOPLESPENSIONV8.1":
					return PensionProvider.PeoplePension;
				case "SCOTTISHWIDOWS":
				case "SCOTTISHWIDOWSONLINE":
				case "SCOTTISHWIDOWSV3":
					return PensionProvider.ScottishWidows;
				case "STANDARDLIFE":
				case "STANDARDLIFEG2G":
					return PensionProvider.StandardLife;
				case "AVIVA":
					return PensionProvider.Aviva;
				case "FRIENDSLIFE":
					return PensionProvider.FriendsLife;
				default:
					return PensionProvider.Papdis;
			}
		}

		/// <summary>
		/// Weeks are converted to days, days and months pass through unchanged, and any other
		/// deferral type gives 0. OptOutWindowIsMonths records which unit the result is in.
		/// </summary>
		private int GetOptoutPeriod(DeferralPeriod postponementPeriod, int period)
		{
			switch (postponementPeriod)
			{
				case DeferralPeriod.Weeks:
					return period * 7;
				case DeferralPeriod.Days:
				case DeferralPeriod.Months:
					return period;
				default:
					return 0;
			}
		}
	}
}
