/*
 * Copies pension scheme and auto-enrolment data from source SQL rows onto a CommonCompany.
 * GetCompanyLevelDetails stores one pension contact and the LinkedToOE flag in shared fields, and
 * PopulatePensionFunds copies them onto every fund it fills, so it has to run before the funds are
 * read. Each fund then takes its provider details, default employee and employer contributions
 * from the company's already loaded adjustments, its tax and NI treatment, and its worker-group
 * rules. Auto-enrolment settings pick their default fund from the funds already populated, and
 * pension groups get sequential ids as their rows are added.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.Products.EarnieIQ.Extensions;
using BRAROZO.Payroll.Migration.Products.EarnieIQ.Services.Destination;
using System;
using System.Data.SqlClient;
using System.Linq;
namespace BRAROZO.Payroll.Migration.Products.EarnieIQ.Services;
public partial class SourceService
{
    /// <summary>
    /// Sits between the source FileFormat text and the common PensionProvider; None is what
    /// unrecognised text becomes.
    /// </summary>
    private enum EiqPensionProvider
    {
        None,
        NEST,
        Aviva,
        FriendsLife,
        NowPensions,
        PeoplesPension,
        ScottishWidows,
        StandardLife
    }

    /// <summary>
    /// Postponement units read by GetOptoutPeriodLength and OptputPeriodIsMonths; members take
    /// default values starting at 0 for None.
    /// </summary>
    private enum DeferralPeriod
    {
        None,
        Days,
        Weeks,
        Months,
        StartofNextPayPeriod,
        StartofNextPayPeriodPlusOne
    }

    /// <summary>
    /// Cast directly from the source Include column, so the declared order fixes the mapping: 0 is
    /// AllEmployees, 1 ThisFundOnly, 2 ThisFundAndNoFund.
    /// </summary>
    private enum FileTypeInclude
    {
        AllEmployees,
        ThisFundOnly,
        ThisFundAndNoFund
    }

    /// <summary>
    /// Members carry explicit, non-contiguous values, so reordering them leaves each member's
    /// integer unchanged.
    /// </summary>
    public enum AttachmentOrderType
    {
        CommCharge1992 = 4,
        CouncilTaxEW = 5,
        EarningsArrestScotland = 6,
        PriorityOrder = 7,
        OtherCourtOrder = 8,
        CSA = 17,
        Fine = 18,
        CSA2012 = 19,
        DEA = 20,
        DEAFixed = 21,
        DEAHigh = 23,
        CouncilTaxWales = 34
    }

    /// <summary>
    /// Builds new auto-enrolment settings from one row and replaces whatever settings the company
    /// held; DateTime.MinValue and 0 are the fallbacks handed to Read.
    /// </summary>
    private bool PopulatePensionAutoEnrolmentSettings(CommonCompany commonCompany, SqlDataReader dataReader)
    {
        CommonAutoEnrolmentSettings commonAutoEnrolmentSettings = new CommonAutoEnrolmentSettings();
        commonAutoEnrolmentSettings.StagingDate = dataReader.Read("StagingDate", DateTime.MinValue);
        commonAutoEnrolmentSettings.ReEnrolmentDate = dataReader.Read("ReEnrolmentDate", DateTime.MinValue);
        commonAutoEnrolmentSettings.PreviousReEnrolmentDate = dataReader.Read("PrevReEnrolDate", DateTime.MinValue);
        commonAutoEnrolmentSettings.DeferralPeriodNewStarter = dataReader.Read("AEDefferalUnit", 0).ToDeferralPeriod();
        commonAutoEnrolmentSettings.DeferralPeriodNewStarterLength = dataReader.Read("AEDefferalValue", 0);
        commonAutoEnrolmentSettings.DeferralPeriodEligibleJobholder = dataReader.Read("AEDefferalUnitEJ", 0).ToDeferralPeriod();
        commonAutoEnrolmentSettings.DeferralPeriodEligibleJobholderLength = dataReader.Read("AEDefferalValueEJ", 0);
        // Matches DefaultPensionFundID against fund Ids, so funds must be populated first; with no
        // match, for example an ID of 0 and no fund with Id 0, PensionFund is null and the next
        // line falls back to false.
        commonAutoEnrolmentSettings.PensionFund = commonCompany.PensionFunds.FirstOrDefault((CommonPensionFund pf) => pf.Id == dataReader.Read("DefaultPensionFundID", 0));
        commonAutoEnrolmentSettings.IncludeNonPensionedEmployeesInSubmission = commonAutoEnrolmentSettings.PensionFund?.IncludeNonPensionedEmployeesInSubmission ?? false;
        commonCompany.AutoEnrolmentSettings = commonAutoEnrolmentSettings;
        return true;
    }
    private bool PopulatePensionFunds(CommonCompany commonCompany, SqlDataReader dataReader)
    {   
        // The fund entry is keyed by the source DisplayNumber column.
        CommonPensionFund commonPensionFund = commonCompany.PensionFunds.Item(dataReader.Read("DisplayNumber", 0), true, true);

        commonPensionFund.Name = dataReader.Read<string>("Name", null);
        commonPensionFund.Description = dataReader.Read<string>("Name", null);
        commonPensionFund.QualifyingScheme = dataReader.Read("QualifyingScheme", false);
        // This and the next line use the fields set by GetCompanyLevelDetails; AE letters stay
        // enabled only when the company is linked to OE.
        commonPensionFund.AdministratorContact = _pensionContact;
        commonPensionFund.DisableAeLetters = !_isLinkedToOE;
        commonPensionFund.FileTypeInclude = FileTypeIncludeFromEarnie((FileTypeInclude)dataReader.Read("Include", 0));

        // PopulateProviderDetails must come before SetRequiresWorkerGroups, which reads the
        // PensionProvider it sets; the adjustment lookup matches adjustments on this fund's Id.
        PopulateProviderDetails(dataReader, commonPensionFund);
        PopulateDetailsFromEesandErsPayments(commonCompany, commonPensionFund);
        PopulateTaxableAndNIable(commonCompany, dataReader, commonPensionFund);
        SetRequiresWorkerGroups(commonPensionFund.PensionProvider, commonPensionFund);
        return true;
    }

    /// <summary>
    /// Derives tax and NI flags from the source Category: AfterTaxNI sets both, AfterTaxBeforeNI
    /// only Taxable, AfterNIBeforeTax only Niable, and any other category leaves both false.
    /// </summary>
    private static void PopulateTaxableAndNIable(CommonCompany commonCompany, SqlDataReader dataReader, CommonPensionFund commonPensionFund)
    {
        AdjustmentCategory aDJCAT = (AdjustmentCategory)dataReader.Read("Category", 0);
        commonPensionFund.Taxable = aDJCAT == AdjustmentCategory.AfterTaxNI || aDJCAT == AdjustmentCategory.AfterTaxBeforeNI;
        commonPensionFund.Niable = aDJCAT == AdjustmentCategory.AfterTaxNI || aDJCAT == AdjustmentCategory.AfterNIBeforeTax;

        // Only AfterTaxBeforeNI is reported; the message passes through ReplaceProductNames before
        // it is added to the company's WarningsToAdd.
        if (aDJCAT == AdjustmentCategory.AfterTaxBeforeNI)
        {
            commonCompany.WarningsToAdd.Add(new CommonMessage
            {
                Message = ("Pension Scheme [" + commonPensionFund.Name + "] has a Type that is not supported in [NextGenName]. The Type has been amended to Relief At Source. Please check any pensions using this Scheme are paid correctly.").ReplaceProductNames(),
                Level = APIAuditLevel.Warning
            });
        }
    }

    private void PopulateBankAccount(SqlDataReader dataReader, CommonPensionFund commonPensionFund)
    {
        // Reference1 takes BankRef1 unless it is null, empty or whitespace, in which case BankRef2
        // is used.
        commonPensionFund.BankAccount = new CommonBankAccount
        {
            Bank = new CommonBank
            {
                Name = dataReader.Read<string>("BankName", null),
                SortCode = dataReader.Read<string>("BankSortCode", null)
            },
            AccountNo = dataReader.Read<string>("BankAccountNo", null),
            AccountName = dataReader.Read<string>("BankAccountName", null),

            Reference1 = string.IsNullOrWhiteSpace(dataReader.Read<string>("BankRef1", null)) ? dataReader.Read<string>("BankRef2", null) : dataReader.Read<string>("BankRef1", null)
        };
        // Bacs is chosen only when the account reports itself Populated; otherwise the method is
        // Unknown.
        commonPensionFund.PayMethod = ((!commonPensionFund.BankAccount.Populated) ? PaymentMethod.Unknown : PaymentMethod.Bacs);
    }

    private void PopulateProviderDetails(SqlDataReader dataReader, CommonPensionFund commonPensionFund)
    {
        // Provider text passes through the source enum, so an unrecognised FileFormat becomes
        // PensionProvider.NotSet.
        commonPensionFund.PensionProvider = ToCommonPensionProvider(ToEiqPensionProvider(dataReader.Read<string>("FileFormat", null)));
        commonPensionFund.Website = dataReader.Read<string>("Website", null);
        commonPensionFund.EmployeePortal = dataReader.Read<string>("Portal", null);
        commonPensionFund.ProviderContact.Address.Line1 = dataReader.Read<string>("Address1", null);
        commonPensionFund.ProviderContact.Address.Line2 = dataReader.Read<string>("Address2", null);
        commonPensionFund.ProviderContact.Address.Line3 = dataReader.Read<string>("Address3", null);
        commonPensionFund.ProviderContact.Address.Line4 = dataReader.Read<string>("Address4", null);
        commonPensionFund.ProviderContact.Address.Postcode = dataReader.Read<string>("PostCode", null);
        commonPensionFund.ProviderContact.Telephone = dataReader.Read<string>("Telephone", null);
        commonPensionFund.PaymentSource = dataReader.Read<string>("PaymentSource", null);
        // The PAPDIS provider and employer identifiers come from the SchemeCode and PayCode
        // columns.
        commonPensionFund.PapdisProviderId = dataReader.Read<string>("SchemeCode", null);
        commonPensionFund.PapdisEmployerId = dataReader.Read<string>("PayCode", null);
        commonPensionFund.AccountNo = dataReader.Read<string>("ErCode", null);
        // TaxReliefAtSource mirrors the LessBasicRateTax flag, with false as the fallback handed
        // to Read.
        commonPensionFund.TaxReliefAtSource = dataReader.Read("LessBasicRateTax", false);
    }

    /// <summary>
    /// Stores the company-wide pension contact and the OE link flag in fields that
    /// PopulatePensionFunds later reads; each call replaces the previous contact with a new object.
    /// </summary>
    private bool GetCompanyLevelDetails(CommonCompany commonCompany, SqlDataReader dataReader)
    {
        _pensionContact = new CommonContact();
        _pensionContact.Name = dataReader.Read<string>("PensionContact", null);
        _pensionContact.Address.Line1 = dataReader.Read<string>("Address1", null);
        _pensionContact.Address.Line2 = dataReader.Read<string>("Address2", null);
        _pensionContact.Address.Line3 = dataReader.Read<string>("Address3", null);
        _pensionContact.Address.Line4 = dataReader.Read<string>("Address4", null);
        _pensionContact.Address.Postcode = dataReader.Read<string>("Postcode", null);
        _pensionContact.Address.Country = dataReader.Read<string>("PensionCountry", null);
        _pensionContact.Telephone = dataReader.Read<string>("PensionTelephone", null);
        _pensionContact.Email = dataReader.Read<string>("PensionEmail", null);
        _isLinkedToOE = dataReader.Read("LinkedToOE", false);
        return true;
    }
    /// <summary>
    /// Assigns the same shared contact that PopulatePensionFunds sets directly.
    /// </summary>
    private void PopulateAdministratorContact(CommonPensionFund commonPensionFund)
    {
        commonPensionFund.AdministratorContact = _pensionContact;
    }
    /// <summary>
    /// Each lookup orders adjustments by Id and takes the first match, so the lowest Id wins: with
    /// employee pensions 3 and 5 for this fund, 3 supplies the defaults. A missing adjustment
    /// leaves percentage mode on, the values at 0 and the Id at 0.
    /// </summary>
    private void PopulateDetailsFromEesandErsPayments(CommonCompany commonCompany, CommonPensionFund commonPensionFund)
    {
        CommonAdjustment commonAdjustment = (from adj in commonCompany.CompanyAdjustments.OrderBy((CommonAdjustment adj) => adj.Id)
                                             where adj.IsAPension && adj.IsEmployeesPension && adj.Agency == commonPensionFund.Id && !adj.IsAVCPension
                                             select adj).FirstOrDefault();
        commonPensionFund.EmployeesIsPercentage = commonAdjustment?.IsPercentagePension ?? true;
        commonPensionFund.DefaultEmployeesValue = (commonAdjustment?.StandardValue ?? 0m);
        // Value and percentage both take StandardValue, so the same number serves whichever mode
        // the IsPercentage flag selects.
        commonPensionFund.DefaultEmployeesPercentage = (commonAdjustment?.StandardValue ?? 0m);
        commonPensionFund.EmployeesAdjustmentId = commonAdjustment?.Id ?? 0;
        CommonAdjustment commonAdjustment2 = (from adj in commonCompany.CompanyAdjustments.OrderBy((CommonAdjustment adj) => adj.Id)
                                              where adj.IsAPension && !adj.IsEmployeesPension && adj.Agency == commonPensionFund.Id && !adj.IsAVCPension
                                              select adj).FirstOrDefault();
        commonPensionFund.EmployersIsPercentage = commonAdjustment2?.IsPercentagePension ?? true;
        commonPensionFund.DefaultEmployersValue = (commonAdjustment2?.StandardValue ?? 0m);
        commonPensionFund.DefaultEmployersPercentage = (commonAdjustment2?.StandardValue ?? 0m);
        commonPensionFund.EmployersAdjustmentId = commonAdjustment2?.Id ?? 0;
        // The AVC lookup covers employee-side adjustments only.
        CommonAdjustment commonAdjustment3 = (from adj in commonCompany.CompanyAdjustments.OrderBy((CommonAdjustment adj) => adj.Id)
                                              where adj.IsAPension && adj.IsEmployeesPension && adj.Agency == commonPensionFund.Id && adj.IsAVCPension
                                              select adj).FirstOrDefault();
        commonPensionFund.AVCAdjustmentId = commonAdjustment3?.Id ?? 0;
        // UseAELimits follows the employee adjustment, or the employer one when no employee
        // adjustment exists.
        CommonAdjustment commonAdjustment4 = commonAdjustment ?? commonAdjustment2;
        commonPensionFund.UseAELimits = commonAdjustment4?.IsAEBandedPensionType ?? false;
        CommonAdjustment commonAdjustment5 = (from adj in commonCompany.CompanyAdjustments.OrderBy((CommonAdjustment adj) => adj.Id)
                                              where adj.IsAPension && !adj.IsEmployeesPension && adj.Agency == commonPensionFund.Id && adj.IsERsNISaving && !adj.IsAVCPension
                                              select adj).FirstOrDefault();
        // An Id of 0 stands for no employer NI-saving adjustment; finding one applies the full
        // saving, 100, and otherwise 0.
        commonPensionFund.EmployersNISavingAdjustmentId = commonAdjustment5?.Id ?? 0;
        commonPensionFund.EmployersNISavingApplies = commonPensionFund.EmployersNISavingAdjustmentId != 0;
        commonPensionFund.PercentageOfEmployersNISavingApplied = (commonPensionFund.EmployersNISavingApplies ? 100m : 0m);
    }
    /// <summary>
    /// Recreates the group list, then hands the query and PopulatePensionGroups to PopulateItems.
    /// UNION drops duplicate rows, and with no ORDER BY the row order, and so each group's assigned
    /// id, is whatever the server returns.
    /// </summary>
    public bool GetPensionGroups(CommonCompany commonCompany)
    {
        string query = " SELECT Description, 0 AS FundID FROM NESTGroupSources WHERE IsGroup = 1\r\n                            UNION\r\n                            SELECT ISNULL(WorkerGroup, '') AS Description, ID AS FundID FROM PensionFunds WHERE WorkerGroup <> ''";
        // Starting from an empty list lets PopulatePensionGroups number the first group 1.
        commonCompany.PensionGroups = new CommonDataList<CommonPensionGroup, CommonCompany>(commonCompany);
        PopulateItems(commonCompany, query, PopulatePensionGroups);
        return true;
    }

    private bool PopulatePensionGroups(CommonCompany commonCompany, SqlDataReader dataReader)
    {
        // The id is one more than the current count, so ids depend on the list holding only groups
        // added here.
        int id = commonCompany.PensionGroups.Count() + 1;
        CommonPensionGroup commonPensionGroup = commonCompany.PensionGroups.Item(id, true, true);

        commonPensionGroup.Description = dataReader.Read<string>("Description", null);
        commonPensionGroup.PensionFundId = dataReader.Read("FundID", 0);
        // NEST group source rows carry FundID 0 and stay available to company-based funds; rows
        // tied to a fund are excluded from them.
        commonPensionGroup.ExcludeFromCompanyBasedFunds = commonPensionGroup.PensionFundId != 0;
        return true;
    }

    private SourceService.EiqPensionProvider ToEiqPensionProvider(string provider)
    {
        // Null becomes empty, and the text is trimmed and upper-cased, so " Standard Life G2G "
        // and "standard life" both give StandardLife; anything unlisted gives None.
        switch ((provider ?? string.Empty).Trim().ToUpper())
        {
            case "STANDARD LIFE G2G":
            case "STANDARD LIFE":
                return SourceService.EiqPensionProvider.StandardLife;
            case "PEOPLES PENSION":
                return SourceService.EiqPensionProvider.PeoplesPension;
            case "SCOTTISH WIDOWS":
                return SourceService.EiqPensionProvider.ScottishWidows;
            case "NOW PENSIONS":
                return SourceService.EiqPensionProvider.NowPensions;
            case "NEST":
                return SourceService.EiqPensionProvider.NEST;
            case "FRIENDS LIFE":
                return SourceService.EiqPensionProvider.FriendsLife;
            case "AVIVA":
                return SourceService.EiqPensionProvider.Aviva;
            default:
                return SourceService.EiqPensionProvider.None;
        }
    }

    /// <summary>
    /// None and any other unlisted value fall through to NotSet.
    /// </summary>
    private PensionProvider ToCommonPensionProvider(SourceService.EiqPensionProvider provider)
    {
        switch (provider)
        {
            case SourceService.EiqPensionProvider.StandardLife:
                return PensionProvider.StandardLife;
            case SourceService.EiqPensionProvider.PeoplesPension:
                return PensionProvider.PeoplePension;
            case SourceService.EiqPensionProvider.ScottishWidows:
                return PensionProvider.ScottishWidows;
            case SourceService.EiqPensionProvider.NowPensions:
                return PensionProvider.Now;
            case SourceService.EiqPensionProvider.NEST:
                return PensionProvider.Nest;
            case SourceService.EiqPensionProvider.FriendsLife:
                return PensionProvider.FriendsLife;
            case SourceService.EiqPensionProvider.Aviva:
                return PensionProvider.Aviva;
            default:
                return PensionProvider.NotSet;
        }
    }

    /// <summary>
    /// Returns a length in the unit OptputPeriodIsMonths reports: Days and Months pass through,
    /// Weeks converts to days (4 weeks gives 28), and None or either pay-period option gives 0.
    /// </summary>
    private int GetOptoutPeriodLength(DeferralPeriod postponementPeriod, int periodLength)
    {
        switch (postponementPeriod)
        {
            case DeferralPeriod.Days:
            case DeferralPeriod.Months:
                return periodLength;
            case DeferralPeriod.Weeks:
                return periodLength * 7;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Only Days and Weeks count as day-based; Months, None and both pay-period options report
    /// months, and GetOptoutPeriodLength gives 0 for all of these but Months.
    /// </summary>
    private bool OptputPeriodIsMonths(DeferralPeriod postponementPeriod)
    {
        switch (postponementPeriod)
        {
            case DeferralPeriod.Days:
            case DeferralPeriod.Weeks:
                return false;
            default:
                return true;
        }
    }

    /// <summary>
    /// NEST and Standard Life use company-based worker groups, People's Pension and Scottish Widows
    /// fund-level ones; for any other provider CompanyBasedWorkerGroups keeps whatever value it
    /// had.
    /// </summary>
    private void SetRequiresWorkerGroups(PensionProvider provider, CommonPensionFund commonPensionFund)
    {
        switch (provider)
        {
            case PensionProvider.Nest:
            case PensionProvider.StandardLife:
                commonPensionFund.RequiresWorkerGroups = true;
                commonPensionFund.CompanyBasedWorkerGroups = true;
                break;
            case PensionProvider.PeoplePension:
            case PensionProvider.ScottishWidows:
                commonPensionFund.RequiresWorkerGroups = true;
                commonPensionFund.CompanyBasedWorkerGroups = false;
                break;
            default:
                commonPensionFund.RequiresWorkerGroups = false;
                break;
        }
    }

    /// <summary>
    /// Include is cast from an integer, so values outside the three defined members, such as 5,
    /// reach the default and become ThisFundOnly.
    /// </summary>
    private PensionFundFileTypeInclude FileTypeIncludeFromEarnie(FileTypeInclude fileIncludeType)
    {
        switch (fileIncludeType)
        {
            case FileTypeInclude.AllEmployees:
                return PensionFundFileTypeInclude.AllEmployees;
            case FileTypeInclude.ThisFundOnly:
                return PensionFundFileTypeInclude.ThisFundOnly;
            case FileTypeInclude.ThisFundAndNoFund:
                return PensionFundFileTypeInclude.ThisFundAndNoFund;
            default:
                return PensionFundFileTypeInclude.ThisFundOnly;
        }
    }
}
