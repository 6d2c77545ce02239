/*
 * Holds a company's pension fund: contacts, bank account, logon, scheme references, default
 * contribution rates, tax and NI flags, auto-enrolment thresholds, linked adjustment ids,
 * submission file settings, and Australian, UK and LGPS fields. Most members are plain stored
 * values. Three read-only properties are worked out from stored values on each read: whether
 * non-pensioned employees go into submissions, and whether the provider is a teachers' or an LGPS
 * pension. The owning company is found through the parent link rather than stored.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using Newtonsoft.Json;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Payroll
{
    [Serializable]
    public class CommonPensionFund : CommonData, IDisposable
    {
        /// <summary>
        /// Creates the contact, bank account and logon objects up front, so a new fund can have
        /// their members set straight away without a null check.
        /// </summary>
        public CommonPensionFund()
        {
            AdministratorContact = new CommonContact();
            ProviderContact = new CommonContact();
            BankAccount = new CommonBankAccount();
            Logon = new CommonLogon();
        }

        #region Parent

        /// <summary>
        /// Left out of JSON. The company is looked up through GetParent on each read, so it has no
        /// stored value to write.
        /// </summary>
        [JsonIgnore]
        public CommonCompany Company { get => this.GetParent<CommonCompany>(); }

        #endregion

        #region Properties

        public int AgencyType { get; set; }

        public CommonContact AdministratorContact { get; set; }

        public CommonContact ProviderContact { get; set; }

        public string SchemeRef { get; set; }

        public decimal MinContribution { get; set; }

        public CommonBankAccount BankAccount { get; set; }

        public bool BankIncludeInBACS { get; set; }

        public PensionProvider PensionProvider { get; set; }

        /// <summary>
        /// Custom provider name for PenComms.
        /// </summary>
        public string ISLPenCommsCustomProviderName { get; set; }

        public string FundUniqueId { get; set; }

        public string SCONNo { get; set; }

        public string Website { get; set; }

        public string EmployeePortal { get; set; }

        public int PensionScheme { get; set; }

        public bool QualifyingScheme { get; set; }

        public bool RollupSalarySacrifice { get; set; }

        public bool IgnoreEmployeeUnderPayment { get; set; }

        public int OptOutPeriod { get; set; }

        /// <summary>
        /// Starts as true, unlike the other flags here, so a fund built without this value set
        /// allows contribution overrides.
        /// </summary>
        public bool CanOverrideContributions { get; set; } = true;

        /// <summary>
        /// Starts as true, so the opt-out window is in months unless it is set to false.
        /// </summary>
        public bool OptOutWindowIsMonths { get; set; } = true;

        public string PensionRef1 { get; set; }

        public string PensionRef2 { get; set; }

        public string PensionRef3 { get; set; }

        public CommonLogon Logon { get; set; }

        public bool MinContributionPaidByEmployer { get; set; }

        public decimal DefaultEmployeesPercentage { get; set; }

        public decimal DefaultEmployersPercentage { get; set; }

        public decimal DefaultEmployeesValue { get; set; }

        public decimal DefaultEmployersValue { get; set; }

        // Tax relief flags.

        public bool EmployeesTaxRelief { get; set; }
        
        public bool EmployersTaxRelief { get; set; }
        
        public bool EmployeesIsPercentage { get; set; }
        
        public bool EmployersIsPercentage { get; set; }
        
        public bool TaxReliefAtSource { get; set; }
        
        public bool Taxable { get; set; }
        
        public bool Niable { get; set; }

        // UK

        public bool UseAELimits { get; set; }

        public decimal CustomLowerThreshold { get; set; }
        public decimal CustomUpperThreshold { get; set; }

        // Pension packge fields

        public int EmployeesAdjustmentId { get; set; }
        public int EmployersAdjustmentId { get; set; }
        public string PensionAdjustmentCode { get; set; }
        public int AVCAdjustmentId { get; set; }
        public int EmployersNISavingAdjustmentId { get; set; }

        public bool EmployersNISavingApplies { get; set; }
        public decimal PercentageOfEmployersNISavingApplied { get; set; }

        public bool DisableAeLetters { get; set; }

        public string AccountNo { get; set; }
        public string PapdisProviderId { get; set; }
        public string PapdisEmployerId { get; set; }
        public bool RequiresWorkerGroups { get; set; }
        public bool CompanyBasedWorkerGroups { get; set; }

        public PaymentMethod PayMethod { get; set; }
        public PensionFundFileTypeInclude FileTypeInclude { get; set; }
        /// <summary>
        /// True only for ThisFundAndNoFund and AllEmployees. Any other FileTypeInclude value,
        /// including the enum's default, gives false.
        /// </summary>
        public bool IncludeNonPensionedEmployeesInSubmission => FileTypeInclude == PensionFundFileTypeInclude.ThisFundAndNoFund || FileTypeInclude == PensionFundFileTypeInclude.AllEmployees;

        #endregion

        #region Australia Fields (Superannuation in Aussie lingo)

        public string PaymentSource { get; set; }
        public string LocalAuthorityNumber { get; set; }

        #endregion

        #region UK Fields

        public string SchoolEmployerType { get; set; }

        /// <summary>
        /// True only when PensionProvider is TeachersPensionMcr or TeachersPensionMdc. Any other
        /// provider gives false.
        /// </summary>
        public bool IsATeachersPension => PensionProvider == PensionProvider.TeachersPensionMcr || PensionProvider == PensionProvider.TeachersPensionMdc;

        /// <summary>
        /// True only when PensionProvider is LgpsCivicaUpm or LgpsIConnect. This is the provider
        /// check, separate from the LgpsFund property below.
        /// </summary>
        public bool IsALgpsPension => PensionProvider == PensionProvider.LgpsCivicaUpm || PensionProvider == PensionProvider.LgpsIConnect;

        public string MatIdentifier { get; set; }
        public string MatUniqueNumber { get; set; }

        #endregion


        #region LGPS File fields
        public string LgpsEmployerReference { get; set; }
        /// <summary>
        /// Nullable, so a fund with no LGPS setting holds null here instead of the enum's first
        /// value.
        /// </summary>
        public LgpsFund? LgpsFund { get; set; }
        public AssumedPensionablePay? AssumedPensionablePay { get; set; }


        #endregion
    }
}
