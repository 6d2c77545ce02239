/*
 * Imports pay components (adjustments) from the source payroll data and declares state that the
 * other SourceService partial files share. SourcePayComponent is a serializable holder for one
 * component's flags, rate and value settings. GetAdjustments first asks IsOnlySalary whether
 * anything beyond salary exists. Only if so does it load pension duty values and query the
 * PayComponents table, with its link formula and global rate, and hand each row to
 * PopulateCompanyAdjustment through PopulateItems. The connection, configuration and flag fields
 * declared here are read and set by the RTI, auto-enrolment and car allocation readers.
 */
using System;
using System.Collections.Generic;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Products.GarnoTec.Extensions;
using BRAROZO.Payroll.Migration.Products.GarnoTec.IPPModels;
using System.Data;
using System.Data.Common;

namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Services;

[Serializable]
public partial class SourceService
{
    [Serializable]
    public class SourcePayComponent : CommonData
    {
        [Serializable]
        public class LinkedPayComponents
        {
            public int LIN { get; set; }
            public int LinPayDescr { get; set; }
        }
        /// <summary>
        /// A new component is typed as TypeEnum.Adjustment unless other code assigns a different
        /// type.
        /// </summary>
        public TypeEnum Type = TypeEnum.Adjustment;
        public bool Contractual;
        public string Description;
        public bool Deduction;
        public bool Taxable;
        public bool Pensionable;
        public bool Class1A;
        public bool HolidayPay;
        public bool BenefitInKind;
        public int gvEmpLin;
        public int rateBasedOn;
        public bool NIable;
        public string UnitDescription;
        public Rate rate;
        public decimal RateLegacy;
        public int RateType;
        public int Multiplier;
        public bool UnitBased;
        public decimal Value;
        public int Preference;
        public int ValueDepRate;
        public bool Suspended;
        public int ComponentTypeID;
        public int NIPayCompClass;
        public int lewlnpaycomp;
        public int BasicPayCompNo;
        public bool convert2Gross;
    }
    /// <summary>
    /// Starts as false, the same default used by BRAROZO Payroll Pro.
    /// </summary>
    private bool _withholdTaxRefund = false; // default of BRAROZO Payroll Pro
    private DataTable _p2PrivilegeGroupPayroll;
    private DataTable _p2PrivilegeGroup;
    private DataTable _p2PrivilegeRole;
    private DataTable _p2PrivilegeRoleStaff;

    /// <summary>
    /// These two flags record whether the contact group and the sender/login group of RTI details
    /// have been filled. Each lower-priority RTI source checks them and skips a group that is
    /// already set. GetRTIDetails resets both before it reads anything.
    /// </summary>
    private bool _RTIcontactDetailsLoaded = false;
    private bool _RTIsenderDetailsLoaded = false;

    private int _qualifyingEarningsType;
    private bool _pensionDutiesEnabled;
    private bool _salaryIsTheOnlyPayComp;
    private int _absenceCurrentRecordID;
    private int _absenceCurrentWeekNumber;
    private int _absenceNumberOfWeeks;
    private int _absenceWeekStartNumber;
    private List<string> _adjustmentCodes = new List<string>();
    private List<int> _frequencyList = new List<int>();
    private bool _absenceAccumulateTotal;
    private decimal _annualLowerEarningsLimit;
    private decimal _annualQualifyingEarningsLower;
    private decimal _annualUEL;
    private decimal _annualQualifyingEarningsUpper;
    private DataTable _employerDefaultWorkingPatterns;
    private DataTable _allEmployeeWorkingPatterns;
    private DataTable _eeRunPensionDuties;
    private DataTable _eeComponentsBasic;
    private DataTable _eeSwitches;
    private DataTable _erAbsence_Method_Default;
    private int payrollId;
    private IConfig _configuration;
    private IAPIAuditUpgrade _commonAudit;
    private DbConnection _connection;
    private DbConnection _t2dataDBConnection;
    private DbDataReader _t2dataDBReader;
    /// <summary>
    /// When these flags are true, the T2Data and P2Admin lookups connect with the server details in
    /// _t2s. When they are false, they use a database location taken from _configuration.
    /// </summary>
    private bool _isSQLT2Data;
    private bool _isSQLP2Admin;
    /// <summary>
    /// Supplies database names, login name, password, server and port for the SQL connections to
    /// T2Data and P2Admin.
    /// </summary>
    private T2s _t2s;

    /// <summary>
    /// Category 11 - Pay Components
    /// </summary>
    public bool GetAdjustments(CommonCompany commonCompany)
    {

        // Saved in a field as well as tested here. When this is true, nothing is imported, yet the
        // method still returns true, so callers cannot tell the two paths apart by the result.
        _salaryIsTheOnlyPayComp = IsOnlySalary(commonCompany.IsSQL);
        if (!_salaryIsTheOnlyPayComp)
        {
            // Pension duty values are loaded only on the path that imports components, and always
            // before the component query runs.
            LoadPensionDutyValues(commonCompany.IsSQL);

            // The LEFT JOINs keep components that have no link formula or no global rate; for
            // those, LinkID and GlobalRate come back null. A component with several link formula
            // rows is returned once per row.
            string sqlCommand =
                $@"SELECT [PayComponents].[PCompID], 
                        [PayComponents].[PCDescr],
                        [PayComponents].[PCDeduction],
                        [PayComponents].[PCRateType],
                        [PayComponents].[PCUnitDescr],
                        [PayComponents].[PCNIable],
                        [PayComponents].[PCTaxable],
                        [PayComponents].[PCPensionable],
                        [PayComponents].[ComponentTypeID],
                        [PayComponents].[IsContractual],
                        [PayComponents].[PCClass_1A_NICs],
                        [PayComponents].[PCHolidayAble],
                        [PayComponents].[PCBenefitInKind],
                        [PayComponents].[PCLinkComp],
                        [PayComponents].[PCUnitBased],
                        [PayComponents].[Suspended],
                        [PayComponent_Link_Formula].[PCompID] AS LinkID,
                        [GlobalRates].[GlobalRate]
                        FROM (([PayComponents]
                        LEFT JOIN [PayComponent_Link_Formula] ON [PayComponents].[PCompID] = [PayComponent_Link_Formula].[PCompID])
                        LEFT JOIN [GlobalRates] ON [PayComponents].[PCRateID] = [GlobalRates].[GlobalRateID])";

            // The boolean result of PopulateItems is discarded here.
            PopulateItems(commonCompany, sqlCommand, commonCompany.IsSQL, PopulateCompanyAdjustment);
        }

        return true;
    }
}
