/*
 * Loads a company's pension schemes, their provider and employer settings, and the bank account
 * details from the payroll data store into CommonCompany. GetPensionFunds opens a connection held
 * in shared fields, loads statutory earnings limits from a separate tax database, then runs three
 * queries in a fixed order, with PopulateItems handing each row to a callback. Policy rows create
 * the funds. Feed field rows then add provider identifiers to qualifying funds, and a single
 * master-settings row is copied onto every fund. The bank lookups made while funds are being
 * filled use the shared connection and reader fields, which GetPensionFunds closes when it
 * finishes.
 */
#region Imports

using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Products.GarnoTec.Extensions;
using BRAROZO.Payroll.Migration.Products.GarnoTec.IPPModels;
using Microsoft.VisualBasic;
using System.Data.Common;
using System.IO;
using System.Windows.Forms;

#endregion
namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Services
{
    public partial class SourceService
    {

        #region Pensions

        /// <summary>
        /// Returns true only if the connection opens, the earnings rates load and all three queries
        /// succeed. Any exception is swallowed, so a failure and a connection that would not open
        /// both end in false.
        /// </summary>
        public bool GetPensionFunds(CommonCompany commonCompany)
        {
            try
            {
                // Clearing the shared fields first means the finally block closes only what this
                // call opens, and it starts OpenConnection from a null ref.
                this._t2dataDBConnection = null;
                this._t2dataDBReader = null;

                string databaseName = string.Empty;
                string loginName = string.Empty;
                string loginPassword = string.Empty;
                string serverName = string.Empty;
                string portNumber = string.Empty;

                if (_isSQLT2Data)
                {
                    databaseName = this._t2s.DatabaseName;
                    loginName = this._t2s.LoginName;
                    loginPassword = this._t2s.LoginPassword;
                    serverName = this._t2s.ServerName;
                    portNumber = this._t2s.PortNumber;
                }
                else
                {
                    // Without the SQL store, the configured company location is the database name,
                    // and the credential, server and port values stay empty.
                    databaseName = this._configuration.CompanyConfigLocation;
                }

                // The connection must stay open while the callbacks run, because
                // PopulatePensionBankAccount queries through _t2dataDBConnection for each fund.
                if (this.OpenConnection(ref this._t2dataDBConnection, databaseName, this._isSQLT2Data, loginName, loginPassword, serverName, portNumber, false))
                {
                    // The rates must load before policy rows are read, since SetPensionLimits
                    // builds custom thresholds from the LEL, UEL and qualifying-earnings fields
                    // set here.
                    bool isOperationSuccessful = this.GetQualifyingEarningRates(commonCompany.Year);

                    #region Pension Funds PensionPolicies

                    // The LEFT JOIN keeps policies that have no scheme feed. A policy with several
                    // feed rows yields several rows, and each one is passed to
                    // PopulatePensionFunds under the same PolicyId.
                    string commandText = @"SELECT [PensionPolicies].[PolicyId],
                           [PensionPolicies].[SchemeName],
                           [PensionPolicies].[NetPayScheme],
                           [PensionPolicies].[SchemeType],
                           [PensionPolicies].[IsQualifying_Pension],
                           [PensionPolicies].[NetOfBasicRate],
                           [PensionPolicies].[PercentCalculatedOn],
                           [PensionPolicies].[AccountReference],
                           [PensionPolicies].[AccountName],
                           [PensionPolicies].[AccountNumber],
                           [PensionPolicies].[BankCode],
                           [PensionPolicies].[Add1],
                           [PensionPolicies].[Add2],
                           [PensionPolicies].[Add3],
                           [PensionPolicies].[Add4],
                           [PensionPolicies].[ProviderPhoneNo],
                           [PensionPolicies].[IsTeachers_Pension],
                           [PensionPolicies].[IsLGPS_Pension],
                           [PensionPolicies].[Add_ErNISaving],
                           [PensionPolicies].[Default_ErNISaving],
                           [PensionPolicies].[LessXTimesLEL],
                           [PensionPolicies].[DefaultVariableEePension],
                           [PensionPolicies].[DefaultVariableErPension],
                           [PensionAEM_Scheme_Feed].[FeedID]
                           FROM [PensionPolicies]
                           LEFT JOIN [PensionAEM_Scheme_Feed] ON [PensionPolicies].[PolicyId] = [PensionAEM_Scheme_Feed].[PensionSchemeID]";

                    // Each later step runs only while every earlier step has succeeded, so one
                    // failure skips the remaining queries.
                    if (isOperationSuccessful)
                    {
                        isOperationSuccessful = this.PopulateItems(commonCompany, commandText, commonCompany.IsSQL, this.PopulatePensionFunds);
                    }

                    #endregion

                    #region Output File Fields PensionAEM_xDet

                    // For each scheme and feed pair, only rows from the highest RunID are kept,
                    // and only the listed FieldID values are returned. PopulateOutputFileFields
                    // maps these IDs to fund properties.
                    commandText = @"SELECT [PensionAEM_xDet].[PensionProviderID],
                           [PensionAEM_xDet].[FeedVersionID],
                           [PensionAEM_xDet].[ValueText],
                           [PensionAEM_xDet].[ValueNumber],
                           [PensionAEM_xDet].[FieldID]
                           FROM [PensionAEM_xDet]
                           LEFT JOIN [PensionAEM_Scheme_Feed] ON [PensionAEM_xDet].[PensionProviderID] = [PensionAEM_Scheme_Feed].[PensionSchemeID]
                           WHERE [PensionAEM_xDet].[RunID] IN (SELECT MAX(RunID) FROM PensionAEM_xDet WHERE [PensionAEM_Scheme_Feed].[FeedID] = [PensionAEM_xDet].[FeedVersionID]
                           AND [PensionAEM_Scheme_Feed].[PensionSchemeID] = [PensionAEM_xDet].[PensionProviderID] ) 
                           AND [PensionAEM_Scheme_Feed].[FeedID] = [PensionAEM_xDet].[FeedVersionID]
                           AND [PensionAEM_Scheme_Feed].[PensionSchemeID] = [PensionAEM_xDet].[PensionProviderID]
                           AND ([PensionAEM_xDet].[FieldID] = 41
                           OR [PensionAEM_xDet].[FieldID] = 42
                           OR [PensionAEM_xDet].[FieldID] = 383
                           OR [PensionAEM_xDet].[FieldID] = 391
                           OR [PensionAEM_xDet].[FieldID] = 384
                           OR [PensionAEM_xDet].[FieldID] = 385
                           OR [PensionAEM_xDet].[FieldID] = 667)";

                    if (isOperationSuccessful)
                    {
                        // This has to follow the policy query, because the callback updates only
                        // funds that already exist and are marked as qualifying.
                        isOperationSuccessful = this.PopulateItems(commonCompany, commandText, commonCompany.IsSQL, this.PopulateOutputFileFields);
                    }

                    #endregion

                    #region AEM Master Settings

                    // TOP 1 returns at most one settings row, and its values are applied to every
                    // fund loaded above.
                    commandText = @"SELECT TOP 1 [AEM_Template_Master_Settings].[DisableNotices],
                           [AEM_Template_Master_Settings].[OptOut_Contact_Name],
                           [AEM_Template_Master_Settings].[OptOut_Email_Address],
                           [AEM_Template_Master_Settings].[OptOut_Telephone],
                           [AEM_Template_Master_Settings].[OptOut_Postal_Address1],
                           [AEM_Template_Master_Settings].[OptOut_Postal_Address2],
                           [AEM_Template_Master_Settings].[OptOut_Postal_Address3],
                           [AEM_Template_Master_Settings].[OptOut_Post_Address_PostCode]
                           FROM [AEM_Template_Master_Settings]";

                    if (isOperationSuccessful)
                    {
                        isOperationSuccessful = this.PopulateItems(commonCompany, commandText, commonCompany.IsSQL, this.PopulatePensionFundsAEMMasterSettings);
                    }

                    #endregion

                    return isOperationSuccessful;
                }
            }
            catch
            {
                // do nothing
            }
            finally
            {
                // _t2dataDBReader may have been left open by the last bank lookup in
                // PopulatePensionBankAccount, so it is closed here before the connection.
                if (_t2dataDBReader != null)
                {
                    _t2dataDBReader.CloseReader();
                }
                if (_t2dataDBConnection != null)
                {
                    _t2dataDBConnection.CloseConnection();
                }
            }

            // Reached when the connection fails to open or an exception was caught.
            return false;
        }

        /// <summary>
        /// Row callback for the policy query. It maps one PensionPolicies row, plus its joined
        /// FeedID, onto the fund keyed by PolicyId.
        /// </summary>
        private bool PopulatePensionFunds(CommonCompany commonCompany, DbDataReader dataReader)
        {
            CommonPensionFund commonPensionFund = commonCompany.PensionFunds.Item(dataReader.Read("PolicyId", 0), true, true);
            commonPensionFund.Id = dataReader.Read("PolicyId", 0);
            commonPensionFund.Name = dataReader.Read("SchemeName", (string)null);
            // Name and Description are both taken from SchemeName.
            commonPensionFund.Description = dataReader.Read("SchemeName", (string)null);
            commonPensionFund.QualifyingScheme = dataReader.Read("IsQualifying_Pension", false);
            commonPensionFund.TaxReliefAtSource = dataReader.Read("NetOfBasicRate", false);
            commonPensionFund.ProviderContact.Address.Line1 = dataReader.Read("Add1", (string)null);
            commonPensionFund.ProviderContact.Address.Line2 = dataReader.Read("Add2", (string)null);
            commonPensionFund.ProviderContact.Address.Line3 = dataReader.Read("Add3", (string)null);
            commonPensionFund.ProviderContact.Address.Line4 = dataReader.Read("Add4", (string)null);
            commonPensionFund.ProviderContact.Telephone = dataReader.Read("ProviderPhoneNo", (string)null);
            // Set on every fund; GetPensionGroups supplies exactly one group per policy.
            commonPensionFund.RequiresWorkerGroups = true;
            commonPensionFund.EmployersNISavingApplies = dataReader.Read("Add_ErNISaving", false);
            // The NI saving percentage is read only when Add_ErNISaving is set. Otherwise it is
            // forced to zero whatever Default_ErNISaving holds.
            commonPensionFund.PercentageOfEmployersNISavingApplied = !commonPensionFund.EmployersNISavingApplies ? 0.0M : dataReader.Read("Default_ErNISaving", 0.0M);
            commonPensionFund.EmployeesIsPercentage = true;
            commonPensionFund.EmployersIsPercentage = true;
            commonPensionFund.DefaultEmployeesPercentage = dataReader.Read("DefaultVariableEePension", 0M);
            commonPensionFund.DefaultEmployersPercentage = dataReader.Read("DefaultVariableErPension", 0M);
            // The opt-out window is fixed at one month for every fund and is not read from the
            // row.
            commonPensionFund.OptOutWindowIsMonths = true;
            commonPensionFund.OptOutPeriod = 1;
            // Chooses between the auto-enrolment limits and custom thresholds. It relies on the
            // earnings fields loaded by GetQualifyingEarningRates.
            this.SetPensionLimits(dataReader, commonPensionFund);
            commonPensionFund.PensionProvider = this.GetOutputFileCSVFormat((IPPFeedType)dataReader.Read("FeedID", 0));
            this.PopulatePensionBankAccount(commonPensionFund, dataReader);
            // SchemeType and NetPayScheme together decide the fund's tax and NI treatment.
            IPPPensionType pensionType = (IPPPensionType)dataReader.Read("SchemeType", 0);
            this.PopulatePensionTaxandNIRule(pensionType, dataReader.Read("NetPayScheme", false), commonPensionFund);
            return true;
        }

        /// <summary>
        /// Builds the fund's bank account from the policy row, then fills in the bank's name and
        /// branch from tblContacts when a sort code is present.
        /// </summary>
        private void PopulatePensionBankAccount(CommonPensionFund commonPensionFund, DbDataReader dataReader)
        {
            commonPensionFund.BankAccount = new CommonBankAccount
            {
                Bank = new CommonBank { SortCode = dataReader.Read("BankCode", (string)null) },
                AccountNo = dataReader.Read("AccountNumber", (string)null),
                AccountName = dataReader.Read("AccountName", (string)null),
                Reference1 = dataReader.Read("AccountReference", (string)null),
            };

            // With no sort code, no lookup is made and the bank name and branch are left unset.
            if (commonPensionFund.BankAccount.Bank.SortCode != null)
            {
                // The contact row is matched on FirstName equal to the sort code. SecondName
                // supplies the bank name and City the branch name.
                string commandText = $"SELECT SecondName, City FROM tblContacts WHERE FirstName = {Utils.GetSqlStringForStringDataType(commonPensionFund.BankAccount.Bank.SortCode)}";
                // This reuses the shared connection and reader fields rather than the reader
                // passed to the callback, so it needs GetPensionFunds to have opened
                // _t2dataDBConnection.
                if (this._t2dataDBConnection.OpenReader(ref _t2dataDBReader, commandText, this._isSQLT2Data, true))
                {
                    commonPensionFund.BankAccount.Bank.Name = this._t2dataDBReader.Read("SecondName", (string)null);
                    commonPensionFund.BankAccount.Bank.BranchName = this._t2dataDBReader.Read("City", (string)null);
                }
            }
        }

        /// <summary>
        /// Callback for the single master-settings row. It copies the notice flag and the opt-out
        /// contact details onto every fund already in the collection.
        /// </summary>
        private bool PopulatePensionFundsAEMMasterSettings(CommonCompany commonCompany, DbDataReader dataReader)
        {
            // Only funds created by the policy query are affected, which is why this query runs
            // last.
            foreach (CommonPensionFund commonPensionFund in commonCompany.PensionFunds)
            {
                commonPensionFund.DisableAeLetters = dataReader.Read("DisableNotices", false);
                commonPensionFund.AdministratorContact.Name = dataReader.Read("OptOut_Contact_Name", (string)null);
                commonPensionFund.AdministratorContact.Address.Line1 = dataReader.Read("OptOut_Postal_Address1", (string)null);
                commonPensionFund.AdministratorContact.Address.Line2 = dataReader.Read("OptOut_Postal_Address2", (string)null);
                commonPensionFund.AdministratorContact.Address.Line3 = dataReader.Read("OptOut_Postal_Address3", (string)null);
                commonPensionFund.AdministratorContact.Address.Postcode = dataReader.Read("OptOut_Post_Address_PostCode", (string)null);
                commonPensionFund.AdministratorContact.Telephone = dataReader.Read("OptOut_Telephone", (string)null);
                commonPensionFund.AdministratorContact.Email = dataReader.Read("OptOut_Email_Address", (string)null);
            }

            return true;
        }

        /// <summary>
        /// Creates one pension group per policy. The result of PopulateItems is not checked, so
        /// this always returns true.
        /// </summary>
        public bool GetPensionGroups(CommonCompany commonCompany)
        {
            string commandText = @"SELECT [PensionPolicies].[PolicyId],
                           [PensionPolicies].[SchemeName]
                           FROM [PensionPolicies]";

            this.PopulateItems(commonCompany, commandText, commonCompany.IsSQL, this.PopulatePensionGroups);
            return true;
        }

        private bool PopulatePensionGroups(CommonCompany commonCompany, DbDataReader dataReader)
        {
            // Group and fund share the PolicyId key. Every fund therefore gets a single group
            // named "Default Group" that points back to it.
            CommonPensionGroup commonPensionGroup = commonCompany.PensionGroups.Item(dataReader.Read("PolicyId", 0), true, true);
            commonPensionGroup.PensionFundId = dataReader.Read("PolicyId", 0);
            commonPensionGroup.Name = "Default Group";
            commonPensionGroup.Description = "Default Group";
            return true;
        }

        /// <summary>
        /// Sets the tax and NI flags. Salary sacrifice is checked first, so it wins over the
        /// net-pay flag. For example, SACRIFICE gives Taxable=false and Niable=false, a non-net-pay
        /// scheme gives true and true, and a net-pay scheme gives false and true.
        /// </summary>
        private void PopulatePensionTaxandNIRule(IPPPensionType pensionType, bool netPayScheme, CommonPensionFund commonPensionFund)
        {
            if (pensionType == IPPPensionType.SACRIFICE)
            {
                commonPensionFund.Taxable = false;
                commonPensionFund.Niable = false;
                return;
            }

            if (!netPayScheme)
            {
                commonPensionFund.Taxable = true;
                commonPensionFund.Niable = true;
                return;
            }

            commonPensionFund.Taxable = false;
            commonPensionFund.Niable = true;
        }

        /// <summary>
        /// Turns a deferral length into a count. Weeks are multiplied by seven, so 4 weeks gives
        /// 28. Days and months are returned unchanged, and any other unit gives 0.
        /// </summary>
        private int GetOptoutPeriod(DeferralPeriod postponementPeriod, int period)
        {
            switch (postponementPeriod)
            {
                default:
                    return 0;
                case DeferralPeriod.Weeks:
                    return period * 7;
                case DeferralPeriod.Days:
                case DeferralPeriod.Months:
                    return period;
            }
        }

        /// <summary>
        /// Maps the feed type to a pension provider. Several feed variants collapse onto one
        /// provider, for example both Aegon tiers map to Aegon.
        /// </summary>
        private PensionProvider GetOutputFileCSVFormat(IPPFeedType outputFile)
        {
            switch (outputFile)
            {
                case IPPFeedType.ThePeoplesPension:
                    return PensionProvider.PeoplePension;
                case IPPFeedType.ScottishWidowsAssistMe:
                    return PensionProvider.ScottishWidows;
                case IPPFeedType.AegonTiers1And2:
                case IPPFeedType.AegonTiers3And5:
                    return PensionProvider.Aegon;
                case IPPFeedType.StandardLifeG2G:
                    return PensionProvider.StandardLife;
                case IPPFeedType.Now:
                    return PensionProvider.Now;
                case IPPFeedType.NEST:
                case IPPFeedType.NESTDirectFeed:
                    return PensionProvider.Nest;
                case IPPFeedType.PAPDISVersion1:
                case IPPFeedType.PAPDISVersion2:
                    return PensionProvider.Papdis;
                // Feed types not listed here fall back to the value -1 cast to PensionProvider.
                default:
                    return (PensionProvider)(-1);
            }
        }

        /// <summary>
        /// Callback for the feed-field query. It updates only a fund that exists and is qualifying;
        /// the lookup passes false and is checked for null.
        /// </summary>
        private bool PopulateOutputFileFields(CommonCompany commonCompany, DbDataReader dataReader)
        {
            CommonPensionFund commonPensionFund = commonCompany.PensionFunds.Item(dataReader.Read("PensionProviderID", 0), false, true);
            if (commonPensionFund != null && commonPensionFund.QualifyingScheme)
            {
                int num = dataReader.Read("FieldID", 0);
                // FieldIDs 42 and 391 take the provider id straight from ValueText. 667 maps
                // ValueNumber to a three-letter code, and the rest fill the employer id, unique id
                // or second reference.
                if (num != 42 && num != 391)
                {
                    if (num == 667)
                    {
                        // Any ValueNumber that is not one of the five listed values becomes "NST".
                        // Because 42, 391 and 667 all write PapdisProviderId, the last such row
                        // read for a fund decides it.
                        switch ((PensionSyncProviderID)dataReader.Read("ValueNumber", 0))
                        {
                            case PensionSyncProviderID.LGS:
                                commonPensionFund.PapdisProviderId = "LGS";
                                break;
                            case PensionSyncProviderID.TPP:
                                commonPensionFund.PapdisProviderId = "TPP";
                                break;
                            case PensionSyncProviderID.SMP:
                                commonPensionFund.PapdisProviderId = "SMP";
                                break;
                            case PensionSyncProviderID.NOW:
                                commonPensionFund.PapdisProviderId = "NOW";
                                break;
                            case PensionSyncProviderID.AVC:
                                commonPensionFund.PapdisProviderId = "AVC";
                                break;
                            default:
                                commonPensionFund.PapdisProviderId = "NST";
                                break;
                        }
                    }
                    else if (num == 41 || num == 383)
                        commonPensionFund.PapdisEmployerId = dataReader.Read("ValueText", (string)null);
                    else if (num == 384)
                        commonPensionFund.FundUniqueId = dataReader.Read("ValueText", (string)null);
                    else if (num == 385)
                        commonPensionFund.PensionRef2 = dataReader.Read("ValueText", (string)null);
                }
                else
                    commonPensionFund.PapdisProviderId = dataReader.Read("ValueText", (string)null);
            }
            // Always returns true, and rows for unknown or non-qualifying funds are skipped.
            return true;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the AE limits apply when PercentCalculatedOn is 6
        /// or 7 with LessXTimesLEL zero, or when PercentCalculatedOn is outside 1 to 7. Custom
        /// thresholds are left for 1 to 5, or for 6 and 7 with a non-zero multiplier.
        /// </summary>
        private void SetPensionLimits(DbDataReader dataReader, CommonPensionFund commonPensionFund)
        {
            if ((dataReader.Read("PercentCalculatedOn", 0) == 6 || dataReader.Read("PercentCalculatedOn", 0) == 7) && dataReader.Read("LessXTimesLEL", 0) == 0 || (dataReader.Read("PercentCalculatedOn", 0) <= 0 || dataReader.Read("PercentCalculatedOn", 0) > 7))
            {
                commonPensionFund.UseAELimits = true;
            }
            else
            {
                commonPensionFund.UseAELimits = false;
                commonPensionFund.CustomLowerThreshold = this.PensionLowerLimit(dataReader);
                commonPensionFund.CustomUpperThreshold = this.PensionUpperLimit(dataReader);
            }
        }

        /// <summary>
        /// For bases 1 to 5 the lower limit is the annual LEL times the multiplier, so an LEL of
        /// 6000 times 2 gives 12000, and a zero multiplier gives 0. Otherwise, which means 6 or 7
        /// here, it is the qualifying-earnings lower band plus that product: 6200 + 6000×1 = 12200.
        /// </summary>
        private decimal PensionLowerLimit(DbDataReader dataReader)
        {
            if (dataReader.Read("PercentCalculatedOn", 0) >= 1 && dataReader.Read("PercentCalculatedOn", 0) <= 5)
                return dataReader.Read("LessXTimesLEL", 0M) != 0.0M ? this._annualLowerEarningsLimit * dataReader.Read("LessXTimesLEL", 0M) : 0.0M;
            return this._annualQualifyingEarningsLower + this._annualLowerEarningsLimit * dataReader.Read("LessXTimesLEL", 0M);
        }

        /// <summary>
        /// Base 1 caps at the annual UEL, and bases 6 and 7 at the qualifying-earnings upper band.
        /// Every other base returns 0.
        /// </summary>
        private decimal PensionUpperLimit(DbDataReader dataReader)
        {
            if (dataReader.Read("PercentCalculatedOn", 0) == 1)
                return this._annualUEL;
            return dataReader.Read("PercentCalculatedOn", 0) == 6 || dataReader.Read("PercentCalculatedOn", 0) == 7 ? this._annualQualifyingEarningsUpper : 0.0M;
        }

        /// <summary>
        /// Fills the four annual earnings fields for the given tax year from the Tax&amp;ni
        /// database, using its own connection. It returns false only on an exception. If the
        /// connection does not open, it still returns true and the fields keep their earlier
        /// values.
        /// </summary>
        private bool GetQualifyingEarningRates(int taxYear)
        {
            DbConnection dbDataDBConnection = null;
            DbDataReader dbDataReader = null;
            try
            {
                // This connection is always opened as non-SQL with empty credentials, whatever the
                // company's own store is.
                if (this.OpenConnection(ref dbDataDBConnection, this._configuration.AdditionalDatabases["Tax&ni"], false, string.Empty, string.Empty, string.Empty, string.Empty, false))
                {
                    string commandText = string.Format(@"SELECT TOP 1 [NI_Bands].[Limit_Annually]
                            FROM [NI_Bands]
                            WHERE [NI_Bands].[Band_Name] = 'To LEL'
                            AND [NI_Bands].[NI_Year] = {0}", taxYear);

                    // Each field is set only when its reader opens, so a missing band row for the
                    // year leaves that field unchanged.
                    if (dbDataDBConnection.OpenReader(ref dbDataReader, commandText, false, true))
                    {
                        this._annualLowerEarningsLimit = dbDataReader.Read("Limit_Annually", 0M);
                    }

                    commandText = string.Format(@"SELECT TOP 1 [NI_Bands].[Limit_Annually]
                        FROM [NI_Bands]
                        WHERE [NI_Bands].[Band_Name] = 'To UEL'
                        AND [NI_Bands].[NI_Year] = {0}", taxYear);

                    if (dbDataDBConnection.OpenReader(ref dbDataReader, commandText, false, true))
                    {
                        this._annualUEL = dbDataReader.Read("Limit_Annually", 0M);
                    }

                    // Only the rate row with Frequency 1 is read, giving the annual
                    // qualifying-earnings lower and upper bands.
                    commandText = string.Format(@"SELECT TOP 1 [tblPension_Rate].[Qualify_Earnings_Lower],
                        [tblPension_Rate].[Qualify_Earnings_Upper]
                        FROM [tblPension_Rate]
                        WHERE [tblPension_Rate].[Frequency] = 1
                        AND [tblPension_Rate].[Tax_Year] = {0}", taxYear);

                    if (dbDataDBConnection.OpenReader(ref dbDataReader, commandText, false, true))
                    {
                        this._annualQualifyingEarningsLower = dbDataReader.Read("Qualify_Earnings_Lower", 0M);
                        this._annualQualifyingEarningsUpper = dbDataReader.Read("Qualify_Earnings_Upper", 0M);
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                // The same reader variable is reused for all three queries, so only the last one
                // opened is closed here, followed by the connection.
                if (dbDataReader != null)
                {
                    dbDataReader.CloseReader();
                }
                if (dbDataDBConnection != null)
                {
                    dbDataDBConnection.CloseConnection();
                }
            }
        }

        #endregion

        #region Bank Accounts

        /// <summary>
        /// Reads the first Employer Details row for the company's bank account, then adds details
        /// from the T2 data store.
        /// </summary>
        public bool GetBankAccounts(CommonCompany commonCompany)
        {
            string commandText = @"SELECT TOP 1 [Employer Details].[BankCode],
                    [Employer Details].[ACNum],
                    [Employer Details].[ACName],
                    [Employer Details].[BACS No]
                   FROM [Employer Details]";

            // The result of this PopulateItems call is ignored.
            this.PopulateItems<CommonCompany>(commonCompany, commandText, commonCompany.IsSQL, this.PopulateBankAccountDatafileDetails);
            // The method's result comes only from the T2 data step.
            return this.PopulateBankAccountT2DataDetails(commonCompany);
        }
        #endregion
    }
}
