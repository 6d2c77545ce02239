/*
 * Loads pension scheme data from the source database into a CommonCompany. GetPensionFunds reads
 * agency rows into pension funds and then reads the auto-enrolment settings, while
 * GetPensionGroups reads group rows into PensionGroups. Each query is handed to PopulateItems
 * along with a Populate method that fills the company from the reader it receives. Each fund is
 * built from its administrator contact, provider details, bank account, the company's pension
 * adjustments and provider-specific output-file references, with helpers mapping integer FileType
 * codes to provider enums. Funds must be loaded before the auto-enrolment settings, which look up
 * their fund by id. The company's adjustments must already be present for the contribution
 * defaults to be found.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.EldaFen.Extensions;
using System;
using System.Data.OleDb;
using System.Linq;

namespace BRAROZO.Payroll.Migration.Products.EldaFen.Services
{
    /// <summary>
    /// This class handle the Source Service operations.
    /// </summary>
    public partial class SourceService
    {
        #region Pension Funds

        /// <summary>
        /// Runs two queries in a fixed order, agency rows first, so the funds exist when the
        /// auto-enrolment pass looks up its fund by id. It returns true whatever PopulateItems did.
        /// </summary>
        public bool GetPensionFunds(CommonCompany commonCompany)
        {
            // Only agencies with AgencyType 0 are kept. CompanyAgencies and AutoEnrolment are
            // listed together without a join condition, so each returned row carries an agency's
            // columns alongside the AutoEnrolment contact columns that
            // PopulateAdministratorContact reads.
            string query = $@"SELECT 
                CompanyAgencies.AgencyId,
                CompanyAgencies.AgencyType,
                CompanyAgencies.Name,
                CompanyAgencies.Address1,
                CompanyAgencies.Address2,
                CompanyAgencies.Address3,
                CompanyAgencies.Address4,
                CompanyAgencies.PostCode,
                CompanyAgencies.Contact,
                CompanyAgencies.TelNo,
                CompanyAgencies.SchemeRef,
                CompanyAgencies.MinContribution,
                CompanyAgencies.BankName,
                CompanyAgencies.BankAddress1,
                CompanyAgencies.BankAddress2,
                CompanyAgencies.BankAddress3,
                CompanyAgencies.BankAddress4,
                CompanyAgencies.BankPostCode,
                CompanyAgencies.BankSortCode,
                CompanyAgencies.BankAccountNo,
                CompanyAgencies.BankAccountName,
                CompanyAgencies.BankIncludeInBACS,
                CompanyAgencies.BankRef1,
                CompanyAgencies.BankRef2,
                CompanyAgencies.FileType,
                CompanyAgencies.FileOutputInclude,
                CompanyAgencies.UniqueID,
                CompanyAgencies.SCON,
                CompanyAgencies.Email,
                CompanyAgencies.Website,
                CompanyAgencies.EmployeePortal,
                CompanyAgencies.PensionScheme,
                CompanyAgencies.QualifyingScheme,
                CompanyAgencies.RollupSalarySacrifice,
                CompanyAgencies.IgnoreEmployeeUnderPayment,
                CompanyAgencies.OptOutPeriod,
                CompanyAgencies.EmployerRef,
                CompanyAgencies.Ref1,
                CompanyAgencies.Ref2,
                CompanyAgencies.Ref3,
                CompanyAgencies.Username,
                CompanyAgencies.Password,
                CompanyAgencies.ISLPenCommsCustomProviderName,
                CompanyAgencies.MinPaidByEmployer,
                AutoEnrolment.ContactName,
                AutoEnrolment.ContactAddress1,
                AutoEnrolment.ContactAddress2,
                AutoEnrolment.ContactAddress3,
                AutoEnrolment.ContactAddress4,
                AutoEnrolment.ContactPostCode,
                AutoEnrolment.ContactTelephone,
                AutoEnrolment.ContactEmail,
                AutoEnrolment.DeferralPeriod,
                AutoEnrolment.DeferralPEriodLength,
                AutoEnrolment.DeferralPeriodEJ,
                AutoEnrolment.DeferralPEriodLengthEJ,
                AutoEnrolment.LinkToOpenEnrol
            FROM CompanyAgencies, AutoEnrolment 
            WHERE AgencyType = 0";

            // PopulatePensionFunds is the callback that turns the reader's current record into a
            // fund in commonCompany.PensionFunds.
            PopulateItems(commonCompany, query, PopulatePensionFunds);

            // The query variable is reused for the second pass, and AutoEnrolment is read with no
            // filter.
            query = $@"SELECT 
                        AEConfigStepsComplete,
                        AEThresholds,
                        AutoEnrolmentId,
                        ContactAddress1,
                        ContactAddress2,
                        ContactAddress3,
                        ContactAddress4,
                        ContactCountry,
                        ContactEmail,
                        ContactName,
                        ContactPostCode,
                        ContactSignatory,
                        ContactTelephone,
                        DeferralPeriod,
                        DeferralPeriodEJ,
                        DeferralPeriodLength,
                        DeferralPeriodLengthEJ,
                        EmployerReferenceNo,
                        LinkToOpenEnrol,
                        OEWarningPeriod,
                        OEWarningPeriodLength,
                        PensionFund,
                        PrevReEnrolDate,
                        ProviderSelectedInAEConfig,
                        ReEnrolDate,
                        StagingDate,
                        WithholdInitPensionContribs
                   FROM AutoEnrolment";

            // This must follow the fund pass, because PopulatePensionAutoEnrolmentSettings
            // resolves its PensionFund column against the funds just created.
            PopulateItems(commonCompany, query, PopulatePensionAutoEnrolmentSettings);

            return true;
        }

        /// <summary>
        /// Builds a new settings object and assigns it to the company. If AutoEnrolment yields more
        /// than one record, the settings from the last record handled replace the earlier ones.
        /// </summary>
        private bool PopulatePensionAutoEnrolmentSettings(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            var commonAutoEnrolmentSettings = new CommonAutoEnrolmentSettings();

            // default(DateTime), which is DateTime.MinValue, is passed as the fallback value, so a
            // date is never null here.
            commonAutoEnrolmentSettings.StagingDate = dataReader.Read("StagingDate", new DateTime());
            commonAutoEnrolmentSettings.ReEnrolmentDate = dataReader.Read("ReEnrolDate", new DateTime());
            commonAutoEnrolmentSettings.PreviousReEnrolmentDate = dataReader.Read("PrevReEnrolDate", new DateTime());
            // The stored integer is cast straight to DeferralPeriod with no range check, and the
            // fallback 0 becomes the enum's zero value.
            commonAutoEnrolmentSettings.DeferralPeriodEligibleJobholder = (DeferralPeriod)dataReader.Read("DeferralPeriodEJ", 0);
            commonAutoEnrolmentSettings.DeferralPeriodEligibleJobholderLength = dataReader.Read("DeferralPeriodLengthEJ", 0);
            commonAutoEnrolmentSettings.DeferralPeriodNewStarterLength = dataReader.Read("DeferralPeriodLength", 0);
            commonAutoEnrolmentSettings.DeferralPeriodNewStarter = (DeferralPeriod)dataReader.Read("DeferralPeriod", 0);
            // Compares the PensionFund column against each fund id, re-reading the column for
            // every fund compared. With no match, PensionFund stays null; this includes an agency
            // that was skipped for a blank name.
            commonAutoEnrolmentSettings.PensionFund = commonCompany.PensionFunds.FirstOrDefault(pf => pf.Id == dataReader.Read("PensionFund", 0));
            // Copied from the matched fund. With no fund, the null-conditional yields null and the
            // setting falls back to false.
            commonAutoEnrolmentSettings.IncludeNonPensionedEmployeesInSubmission = commonAutoEnrolmentSettings.PensionFund?.IncludeNonPensionedEmployeesInSubmission ?? false;

            commonCompany.AutoEnrolmentSettings = commonAutoEnrolmentSettings;

            return true;
        }

        /// <summary>
        /// Fills one pension fund from the current agency record and the company's related data. It
        /// returns true in every case, including skipped rows.
        /// </summary>
        private bool PopulatePensionFunds(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            // Agencies whose Name is null, empty or whitespace are skipped without creating a
            // fund, so they never appear in PensionFunds.
            if (string.IsNullOrWhiteSpace(dataReader.Read<string>("Name")))
                return true;

            // The fund is fetched from PensionFunds by AgencyId, with 0 used when the column gives
            // no value.
            var commonPensionFund = commonCompany.PensionFunds.Item(dataReader.Read("AgencyId", 0), true, true);

            commonPensionFund.Name = dataReader.Read<string>("Name");
            // The source has no separate description, so Name fills both fields.
            commonPensionFund.Description = dataReader.Read<string>("Name");
            commonPensionFund.QualifyingScheme = dataReader.Read("QualifyingScheme", false);
            // These two flags are fixed values and are not read from the source.
            commonPensionFund.DisableAeLetters = false;
            commonPensionFund.CompanyBasedWorkerGroups = true;
            // The FileOutputInclude integer is cast to FileTypeInclude and then passed through
            // FileTypeIncludeFromBusiness before it is stored.
            commonPensionFund.FileTypeInclude = FileTypeIncludeFromBusiness((FileTypeInclude)dataReader.Read("FileOutputInclude", 0));

            PopulateAdministratorContact(dataReader, commonPensionFund);
            PopulateProviderDetails(dataReader, commonPensionFund);
            PopulateBankAccount(dataReader, commonPensionFund);
            // Reads the company's adjustments rather than the reader, so CompanyAdjustments must
            // already be loaded for the contribution defaults to be found.
            PopulateDetailsFromEesandErsPayments(commonCompany, commonPensionFund);

            // FileType is mapped again here and kept as the IPB enum. PopulateOutputFileFields
            // must tell apart providers that ToCommonPensionProvider merges, such as the two
            // Standard Life variants.
            var provider = ToIPBPensionProvider(dataReader.Read<int>("FileType", 0));
            PopulateOutputFileFields(provider, commonPensionFund, dataReader);

            return true;
        }

        /// <summary>
        /// Builds the fund's bank account from the agency's bank columns and derives the pay method
        /// from that account.
        /// </summary>
        private void PopulateBankAccount(OleDbDataReader dataReader, CommonPensionFund commonPensionFund)
        {
            // Reference1 takes BankRef1, or BankRef2 when BankRef1 is blank, while BankRef2 also
            // goes to BuildingSocietyRollNumber. For example, a blank BankRef1 and a BankRef2 of
            // "R9" put "R9" in both fields.
            commonPensionFund.BankAccount = new CommonBankAccount
            {
                Bank = new CommonBank
                {
                    Name = dataReader.Read<string>("BankName"),
                    SortCode = dataReader.Read<string>("BankSortCode"),
                },
                AccountNo = dataReader.Read<string>("BankAccountNo"),
                AccountName = dataReader.Read<string>("BankAccountName"),
                Reference1 = string.IsNullOrWhiteSpace(dataReader.Read<string>("BankRef1")) ? dataReader.Read<string>("BankRef2") : dataReader.Read<string>("BankRef1"),
                BuildingSocietyRollNumber = dataReader.Read<string>("BankRef2"),
            };

            // Credit is chosen only when the account reports Populated; otherwise the method is
            // Unknown.
            commonPensionFund.PayMethod = commonPensionFund.BankAccount.Populated ? PaymentMethod.Credit : PaymentMethod.Unknown;
        }

        /// <summary>
        /// Sets the opt-out window, provider, web links and provider contact from the agency
        /// columns. For NEST it also fetches a payment source with a separate query.
        /// </summary>
        private void PopulateProviderDetails(OleDbDataReader dataReader, CommonPensionFund commonPensionFund)
        {
            // The window is always treated as months, so OptOutPeriod is a month count, with 0
            // when the column gives no value.
            commonPensionFund.OptOutWindowIsMonths = true;
            commonPensionFund.OptOutPeriod = dataReader.Read("OptOutPeriod", 0);
            // Mapping takes two steps, FileType integer to IPBPensionProvider and then to the
            // common enum. For example, FileType 11 becomes ISLPencoms and then NotSet, and any
            // unlisted code becomes None and then NotSet.
            commonPensionFund.PensionProvider = ToCommonPensionProvider(ToIPBPensionProvider(dataReader.Read<int>("FileType", 0)));
            commonPensionFund.Website = dataReader.Read<string>("Website");
            commonPensionFund.EmployeePortal = dataReader.Read<string>("EmployeePortal");
            // ProviderContact and its Address are written to directly, so they must already exist
            // on the fund or a NullReferenceException is thrown.
            commonPensionFund.ProviderContact.Address.Line1 = dataReader.Read<string>("Address1");
            commonPensionFund.ProviderContact.Address.Line2 = dataReader.Read<string>("Address2");
            commonPensionFund.ProviderContact.Address.Line3 = dataReader.Read<string>("Address3");
            commonPensionFund.ProviderContact.Address.Line4 = dataReader.Read<string>("Address4");
            commonPensionFund.ProviderContact.Address.Postcode = dataReader.Read<string>("PostCode");
            commonPensionFund.ProviderContact.Telephone = dataReader.Read<string>("TelNo");

            // The check uses the mapped enum, so only funds with FileType 1 get a PaymentSource.
            if (commonPensionFund.PensionProvider == PensionProvider.Nest)
            {
                // Runs a standalone query through the shared _connection field rather than the
                // current reader, taking a Description from NESTSources.
                commonPensionFund.PaymentSource = DataExtensions.SelectDBValue<string>(ref _connection, "SELECT TOP 1 Description FROM NESTSources", null);
            }
        }

        /// <summary>
        /// Copies the AutoEnrolment contact columns carried on the agency row into
        /// AdministratorContact. Like its Address, that contact must already exist on the fund.
        /// </summary>
        private void PopulateAdministratorContact(OleDbDataReader dataReader, CommonPensionFund commonPensionFund)
        {
            commonPensionFund.AdministratorContact.Name = dataReader.Read<string>("ContactName");
            commonPensionFund.AdministratorContact.Address.Line1 = dataReader.Read<string>("ContactAddress1");
            commonPensionFund.AdministratorContact.Address.Line2 = dataReader.Read<string>("ContactAddress2");
            commonPensionFund.AdministratorContact.Address.Line3 = dataReader.Read<string>("ContactAddress3");
            commonPensionFund.AdministratorContact.Address.Line4 = dataReader.Read<string>("ContactAddress4");
            commonPensionFund.AdministratorContact.Address.Postcode = dataReader.Read<string>("ContactPostcode");
            commonPensionFund.AdministratorContact.Telephone = dataReader.Read<string>("ContactTelephone");
            commonPensionFund.AdministratorContact.Email = dataReader.Read<string>("ContactEmail");
        }

        /// <summary>
        /// Derives contribution defaults and adjustment ids from the company's pension adjustments
        /// whose Agency equals this fund's Id. Each search orders by Id and takes the first match,
        /// so the lowest Id wins; for example, employee pension adjustments 12 and 7 on the same
        /// agency give 7.
        /// </summary>
        private void PopulateDetailsFromEesandErsPayments(CommonCompany commonCompany, CommonPensionFund commonPensionFund)
        {
            var eePension = commonCompany.CompanyAdjustments
                .OrderBy(adj => adj.Id)
                .FirstOrDefault(adj => adj.IsAPension
                    && adj.IsEmployeesPension
                    && adj.Agency == commonPensionFund.Id
                    && !adj.IsAVCPension);

            // With no employee adjustment, the contribution defaults to a percentage of 0 and the
            // id to 0. StandardValue fills both the value and the percentage, whichever kind the
            // adjustment is.
            commonPensionFund.EmployeesIsPercentage = eePension?.IsPercentagePension ?? true;
            commonPensionFund.DefaultEmployeesValue = eePension?.StandardValue ?? decimal.Zero;
            commonPensionFund.DefaultEmployeesPercentage = eePension?.StandardValue ?? decimal.Zero;
            commonPensionFund.EmployeesAdjustmentId = eePension?.Id ?? 0;

            // Employer NI saving adjustments are excluded here and found by the separate search
            // below, so they never become the employer contribution.
            var erPension = commonCompany.CompanyAdjustments
                .OrderBy(adj => adj.Id)
                .FirstOrDefault(adj => adj.IsAPension
                    && !adj.IsEmployeesPension
                    && adj.Agency == commonPensionFund.Id
                    && !adj.IsERsNISaving
                    && !adj.IsAVCPension);

            commonPensionFund.EmployersIsPercentage = erPension?.IsPercentagePension ?? true;
            commonPensionFund.DefaultEmployersValue = erPension?.StandardValue ?? decimal.Zero;
            commonPensionFund.DefaultEmployersPercentage = erPension?.StandardValue ?? decimal.Zero;
            commonPensionFund.EmployersAdjustmentId = erPension?.Id ?? 0;

            // AVCs are looked for only among employee pension adjustments, and only their id is
            // kept.
            var eePensionAVC = commonCompany.CompanyAdjustments
                .OrderBy(adj => adj.Id)
                .FirstOrDefault(adj => adj.IsAPension
                    && adj.IsEmployeesPension
                    && adj.Agency == commonPensionFund.Id
                    && adj.IsAVCPension);

            commonPensionFund.AVCAdjustmentId = eePensionAVC?.Id ?? 0;

            // Tax and NI treatment come from the employee adjustment when there is one, otherwise
            // from the employer one. With neither, the fund is taxable and NIable, without AE
            // banded limits or relief at source.
            var pensionTypeDetails = eePension ?? erPension;

            commonPensionFund.Taxable = pensionTypeDetails?.IsTaxable ?? true;
            commonPensionFund.Niable = pensionTypeDetails?.IsNiable ?? true;
            commonPensionFund.UseAELimits = pensionTypeDetails?.IsAEBandedPensionType ?? false;
            commonPensionFund.TaxReliefAtSource = pensionTypeDetails?.SubtractBasicRateTax ?? false;

            var nisAdjustment = commonCompany.CompanyAdjustments
                .OrderBy(adj => adj.Id)
                .FirstOrDefault(adj => adj.IsAPension
                    && !adj.IsEmployeesPension
                    && adj.Agency == commonPensionFund.Id
                    && adj.IsERsNISaving
                    && !adj.IsAVCPension);

            // An id of 0 means no saving adjustment was found, and it also drives the two fields
            // below. Any non-zero id switches the saving on at 100 percent; otherwise it is off at
            // zero.
            commonPensionFund.EmployersNISavingAdjustmentId = nisAdjustment?.Id ?? 0;
            commonPensionFund.EmployersNISavingApplies = commonPensionFund.EmployersNISavingAdjustmentId != 0;
            commonPensionFund.PercentageOfEmployersNISavingApplied = commonPensionFund.EmployersNISavingApplies ? 100 : decimal.Zero;
        }

        #endregion

        #region Pension Groups

        /// <summary>
        /// Reads every NestGroups row into a fresh PensionGroups list and always returns true.
        /// </summary>
        public bool GetPensionGroups(CommonCompany commonCompany)
        {
            string query = $@"SELECT 
                DESCRIPTION, GroupID
            FROM NestGroups";

            // Replaces any existing list, so groups loaded earlier are discarded and only rows
            // from this query remain.
            commonCompany.PensionGroups = new CommonDataList<CommonPensionGroup, CommonCompany>(commonCompany);
            PopulateItems(commonCompany, query, PopulatePensionGroups);

            return true;
        }

        private bool PopulatePensionGroups(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            // Groups are keyed by GroupID, or 0 when missing. Rows are not filtered, so a blank
            // DESCRIPTION still creates a group.
            var commonPensionGroup = commonCompany.PensionGroups.Item(dataReader.Read<int>("GroupID", 0), true, true);

            commonPensionGroup.Description = dataReader.Read<string>("DESCRIPTION");

            return true;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// converts the provider value in the IPB system to a Common value
        /// </summary>
        /// <param name="provider">Brarozo representation of the provider</param>
        /// <returns>Common Provider</returns>
        private CommonAPI.PensionProvider ToCommonPensionProvider(IPBPensionProvider provider)
        {
            switch (provider)
            {
                case IPBPensionProvider.None:
                    return CommonAPI.PensionProvider.NotSet;
                case IPBPensionProvider.NEST:
                    return CommonAPI.PensionProvider.Nest;
                case IPBPensionProvider.Aegon:
                    return CommonAPI.PensionProvider.Aegon;
                case IPBPensionProvider.Aviva:
                    return CommonAPI.PensionProvider.Aviva;
                case IPBPensionProvider.FriendsLife:
                    return CommonAPI.PensionProvider.FriendsLife;
                case IPBPensionProvider.NowPensions:
                    return CommonAPI.PensionProvider.Now;
                case IPBPensionProvider.PeoplesPension:
                    return CommonAPI.PensionProvider.PeoplePension;
                case IPBPensionProvider.ScottishWidows:
                    return CommonAPI.PensionProvider.ScottishWidows;
                case IPBPensionProvider.StandardLifeG2G:
                    return CommonAPI.PensionProvider.StandardLife;
                case IPBPensionProvider.RoyalLondon:
                    return CommonAPI.PensionProvider.RoyalLondon;
                // ISLPencoms has no common counterpart here and is reported as NotSet, the same as
                // None.
                case IPBPensionProvider.ISLPencoms:
                    return CommonAPI.PensionProvider.NotSet;
                // Both Standard Life variants map to the same common value, so the distinction
                // between them survives only in the IPB enum.
                case IPBPensionProvider.StandardLifeWPH:
                    return CommonAPI.PensionProvider.StandardLife;
                default:
                    return CommonAPI.PensionProvider.NotSet;
            }
        }

        /// <summary>
        /// converts an integer default output file type from IPB into an IPBPensionProvider
        /// </summary>
        /// <param name="outputFile">brarozo provider integer</param>
        /// <returns>provider enum</returns>
        private IPBPensionProvider ToIPBPensionProvider(int outputFile)
        {
            // Codes 1 to 12 are mapped except 4. Code 4, zero, negatives and anything above 12
            // fall through to None.
            switch (outputFile)
            {
                case 1: return IPBPensionProvider.NEST;
                case 2: return IPBPensionProvider.Aegon;
                case 3: return IPBPensionProvider.Aviva;
                case 5: return IPBPensionProvider.FriendsLife;
                case 6: return IPBPensionProvider.NowPensions;
                case 7: return IPBPensionProvider.PeoplesPension;
                case 8: return IPBPensionProvider.ScottishWidows;
                case 9: return IPBPensionProvider.StandardLifeG2G;
                case 10: return IPBPensionProvider.RoyalLondon;
                case 11: return IPBPensionProvider.ISLPencoms;
                case 12: return IPBPensionProvider.StandardLifeWPH;
                default: return IPBPensionProvider.None;
            }
        }

        /// <summary>
        /// Copies provider-specific reference columns into the fund's PAPDIS and account fields,
        /// and the columns used differ per provider.
        /// </summary>
        private void PopulateOutputFileFields(IPBPensionProvider provider, CommonPensionFund commonPensionFund, OleDbDataReader dataReader)
        {
            // Providers with no case here, namely Aegon, ISLPencoms, StandardLifeWPH and None,
            // leave these fields untouched.
            switch (provider)
            {
                // NEST and Standard Life G2G only set the worker-groups requirement and read no
                // references.
                case IPBPensionProvider.NEST:
                case IPBPensionProvider.StandardLifeG2G:
                    commonPensionFund.RequiresWorkerGroups = true;
                    break;
                case IPBPensionProvider.Aviva:
                case IPBPensionProvider.FriendsLife:
                case IPBPensionProvider.RoyalLondon:
                    commonPensionFund.PapdisProviderId = dataReader.Read<string>("Ref1");
                    break;
                // For Now Pensions, UniqueId becomes the account number, and Ref1 and Ref3 become
                // the provider and employer ids.
                case IPBPensionProvider.NowPensions:
                    commonPensionFund.AccountNo = dataReader.Read<string>("UniqueId");
                    commonPensionFund.PapdisProviderId = dataReader.Read<string>("Ref1");
                    commonPensionFund.PapdisEmployerId = dataReader.Read<string>("Ref3");
                    break;
                // Here UniqueId, not Ref1, supplies the provider id.
                case IPBPensionProvider.PeoplesPension:
                    commonPensionFund.PapdisProviderId = dataReader.Read<string>("UniqueId");
                    commonPensionFund.PapdisEmployerId = dataReader.Read<string>("Ref2");
                    break;
                case IPBPensionProvider.ScottishWidows:
                    commonPensionFund.PapdisProviderId = dataReader.Read<string>("Ref2");
                    commonPensionFund.PapdisEmployerId = dataReader.Read<string>("Ref3");
                    break;
            }
        }
        #endregion
    }
}
