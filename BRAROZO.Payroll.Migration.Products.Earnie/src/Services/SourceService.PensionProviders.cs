/*
 * Turns Earnie's pension data into common payroll items. Provider and file-type numbers become
 * common enums, and a fund gets its output file references, default contributions and tax
 * treatment. An employee gets a fund, contributions and a year-to-date pension split into net and
 * not-net, and a company gets its recovered statutory payments. An employee is only matched to a
 * fund whose EmployeesAdjustmentId is non-zero, which PopulateDetailsFromEesandErsPayments sets.
 * Membership is checked through the shared _connection, and the net-pay split reads the
 * PensionFundNo that PopulateEmployeeAEDetails sets first.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Earnie.Extensions;
using System.Data.OleDb;
using System.Linq;

namespace BRAROZO.Payroll.Migration.Products.Earnie.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// The pension providers whose output files Earnie writes, by its ProviderID.
        /// </summary>
        private enum E32PensionProvider
        {
            /// <summary>
            /// Aegon and Aviva count on from NEST as 2 and 3, and NowPensions to RoyalLondon count
            /// on from FriendsLife as 6 to 10, so ProviderID 4 has no member.
            /// </summary>
            None = -1,
            NEST = 1,
            Aegon,
            Aviva,
            FriendsLife = 5,
            NowPensions,
            PeoplesPension,
            ScottishWidows,
            StandardLife,
            RoyalLondon
        }

        /// <summary>
        /// Which employees a fund's output file includes.
        /// </summary>
        private enum FileTypeInclude
        {
            None = -1,
            AllEmployees = 1,
            ThisFundOnly = 2,
            ThisFundAndNoFund = 3
        }

        /// <summary>
        /// IsDefined checks the number against the members, so 0, 4 or any unknown ProviderID gives
        /// None rather than an unnamed value.
        /// </summary>
        private E32PensionProvider ToE32PensionProvider(int providerId)
        {
            return System.Enum.IsDefined(typeof(E32PensionProvider), providerId) ? (E32PensionProvider)providerId : E32PensionProvider.None;
        }

        /// <summary>
        /// None and any other unlisted value fall to Papdis, so ProviderID 4 reaches the common
        /// type as Papdis by way of None.
        /// </summary>
        private CommonAPI.PensionProvider ToCommonPensionProvider(E32PensionProvider provider)
        {
            switch (provider)
            {
                case E32PensionProvider.NEST: return CommonAPI.PensionProvider.Nest;
                case E32PensionProvider.Aegon: return CommonAPI.PensionProvider.Aegon;
                case E32PensionProvider.Aviva: return CommonAPI.PensionProvider.Aviva;
                case E32PensionProvider.FriendsLife: return CommonAPI.PensionProvider.FriendsLife;
                case E32PensionProvider.NowPensions: return CommonAPI.PensionProvider.Now;
                case E32PensionProvider.PeoplesPension: return CommonAPI.PensionProvider.PeoplePension;
                case E32PensionProvider.ScottishWidows: return CommonAPI.PensionProvider.ScottishWidows;
                case E32PensionProvider.StandardLife: return CommonAPI.PensionProvider.StandardLife;
                case E32PensionProvider.RoyalLondon: return CommonAPI.PensionProvider.RoyalLondon;
                default: return CommonAPI.PensionProvider.Papdis;
            }
        }

        /// <summary>
        /// ThisFundOnly and any value outside the enum both end up as ThisFundOnly.
        /// </summary>
        private PensionFundFileTypeInclude FileTypeIncludeFromEarnie(FileTypeInclude type)
        {
            switch (type)
            {
                case FileTypeInclude.None: return PensionFundFileTypeInclude.None;
                case FileTypeInclude.AllEmployees: return PensionFundFileTypeInclude.AllEmployees;
                case FileTypeInclude.ThisFundAndNoFund: return PensionFundFileTypeInclude.ThisFundAndNoFund;
                default: return PensionFundFileTypeInclude.ThisFundOnly;
            }
        }

        /// <summary>
        /// The provider's references sit in the fund's columns whose names fit them, as each
        /// provider's file format wants them: the fund's unique id, the scheme reference and NEST's
        /// employer reference. A reference that no column fits is left unset.
        /// </summary>
        private void PopulateOutputFileFields(E32PensionProvider provider, CommonPensionFund commonPensionFund, OleDbDataReader dataReader)
        {
            // Only NEST and StandardLife need worker groups. Aegon, Aviva, FriendsLife,
            // RoyalLondon and None read no column and leave the fund unchanged. FundUniqueID goes
            // to AccountNo for NowPensions but to PapdisProviderId for PeoplesPension.
            switch (provider)
            {
                case E32PensionProvider.NEST:
                    commonPensionFund.RequiresWorkerGroups = true;
                    commonPensionFund.AccountNo = dataReader.Read<string>("NestEmpRefNum");
                    break;
                case E32PensionProvider.StandardLife:
                    commonPensionFund.RequiresWorkerGroups = true;
                    break;
                case E32PensionProvider.NowPensions:
                    commonPensionFund.AccountNo = dataReader.Read<string>("FundUniqueID");
                    commonPensionFund.PapdisEmployerId = dataReader.Read<string>("SchemeRef");
                    break;
                case E32PensionProvider.PeoplesPension:
                    commonPensionFund.PapdisProviderId = dataReader.Read<string>("FundUniqueID");
                    commonPensionFund.PapdisEmployerId = dataReader.Read<string>("SchemeRef");
                    break;
                case E32PensionProvider.ScottishWidows:
                    commonPensionFund.PapdisEmployerId = dataReader.Read<string>("SchemeRef");
                    break;
            }
        }

        /// <summary>
        /// The fund's default contributions and tax treatment come from the company's pension
        /// adjustments for it: the employee's, the employer's, the AVC and the NI saving.
        /// </summary>
        private void PopulateDetailsFromEesandErsPayments(CommonCompany commonCompany, CommonPensionFund commonPensionFund)
        {
            // Ordering by Id before filtering makes each FirstOrDefault below take the
            // lowest-numbered adjustment of its kind among the pensions whose Agency is this fund.
            var pensions = commonCompany.CompanyAdjustments.OrderBy(adj => adj.Id).Where(adj => adj.IsAPension && adj.Agency == commonPensionFund.Id).ToList();
            // Three flags separate the four kinds: the employee's pension without AVC, the
            // employer's pension that is neither NI saving nor AVC, the employee's AVC, and the
            // employer's NI saving without AVC.
            var eePension = pensions.FirstOrDefault(adj => adj.IsEmployeesPension && !adj.IsAVCPension);
            var erPension = pensions.FirstOrDefault(adj => !adj.IsEmployeesPension && !adj.IsERsNISaving && !adj.IsAVCPension);
            var avc = pensions.FirstOrDefault(adj => adj.IsEmployeesPension && adj.IsAVCPension);
            var niSaving = pensions.FirstOrDefault(adj => !adj.IsEmployeesPension && adj.IsERsNISaving && !adj.IsAVCPension);

            // StandardValue fills both the value and the percentage, and the IsPercentage flag
            // says which one applies. With no employee's adjustment, the fund is percentage-based
            // at zero with adjustment Id 0.
            commonPensionFund.EmployeesIsPercentage = eePension?.IsPercentagePension ?? true;
            commonPensionFund.DefaultEmployeesValue = eePension?.StandardValue ?? decimal.Zero;
            commonPensionFund.DefaultEmployeesPercentage = eePension?.StandardValue ?? decimal.Zero;
            commonPensionFund.EmployeesAdjustmentId = eePension?.Id ?? 0;
            commonPensionFund.EmployersIsPercentage = erPension?.IsPercentagePension ?? true;
            commonPensionFund.DefaultEmployersValue = erPension?.StandardValue ?? decimal.Zero;
            commonPensionFund.DefaultEmployersPercentage = erPension?.StandardValue ?? decimal.Zero;
            commonPensionFund.EmployersAdjustmentId = erPension?.Id ?? 0;
            commonPensionFund.AVCAdjustmentId = avc?.Id ?? 0;

            // Tax treatment comes from the employee's adjustment, or else the employer's. With
            // neither, the fund is taxable and NIable, without AE limits or relief at source.
            var pensionTypeDetails = eePension ?? erPension;
            commonPensionFund.Taxable = pensionTypeDetails?.IsTaxable ?? true;
            commonPensionFund.Niable = pensionTypeDetails?.IsNiable ?? true;
            commonPensionFund.UseAELimits = pensionTypeDetails?.IsAEBandedPensionType ?? false;
            commonPensionFund.TaxReliefAtSource = pensionTypeDetails?.SubtractBasicRateTax ?? false;

            commonPensionFund.EmployersNISavingAdjustmentId = niSaving?.Id ?? 0;
            // Finding an NI saving adjustment turns the saving on at 100 percent; without one it
            // is off at zero.
            commonPensionFund.EmployersNISavingApplies = commonPensionFund.EmployersNISavingAdjustmentId != 0;
            commonPensionFund.PercentageOfEmployersNISavingApplied = commonPensionFund.EmployersNISavingApplies ? 100 : decimal.Zero;
        }

        /// <summary>
        /// The employee's fund, the employee's and employer's contributions to it, their totals to
        /// date and the part of the employee's pension taken under net pay.
        /// </summary>
        private void PopulateEmployeeAEDetails(CommonEmployee commonEmployee)
        {
            // The fund is found first because the net-pay check below reads PensionFundNo, and the
            // year-to-date totals are set before they are copied into YearToDateValues.
            PopulateEmployeePensionFund(commonEmployee);
            PopulateEmployeeAEPensionValues(commonEmployee);
            PopulateEmployerAEPensionValues(commonEmployee);
            commonEmployee.PensionContributions.EmployeeContributionYTD = EmployeePensionYTD(commonEmployee.Id);
            commonEmployee.PensionContributions.EmployerContributionYTD = EmployerPensionYTD(commonEmployee.Id);

            commonEmployee.YearToDateValues.EmployeesPension = commonEmployee.PensionContributions.EmployeeContributionYTD;
            commonEmployee.YearToDateValues.EmployersPension = commonEmployee.PensionContributions.EmployerContributionYTD;
            var pensionFund = commonEmployee.Payroll.Company.PensionFunds.FirstOrDefault(fund => fund.Id == commonEmployee.PensionDetails.PensionFundNo);
            // && binds tighter than ||, so net pay holds when no fund has that Id, or when the
            // fund is not taxable but is NIable. For example, Taxable false and Niable true put
            // the whole employee's pension in NetPension and zero in NotNetPension, while a
            // taxable fund puts it all in NotNetPension.
            var netPay = pensionFund == null || !pensionFund.Taxable && pensionFund.Niable;
            commonEmployee.YearToDateValues.NetPension = netPay ? commonEmployee.YearToDateValues.EmployeesPension : decimal.Zero;
            commonEmployee.YearToDateValues.NotNetPension = netPay ? decimal.Zero : commonEmployee.YearToDateValues.EmployeesPension;
        }

        /// <summary>
        /// The employee is a member of the fund whose employee's pension adjustment, the one that
        /// carries the fund in its Agency, the employee holds.
        /// </summary>
        private void PopulateEmployeePensionFund(CommonEmployee commonEmployee)
        {
            // Funds are tried in list order, running one query per fund until the employee has
            // rows for that fund's employee's adjustment. A fund with adjustment Id 0 is never
            // chosen, and no match leaves fund 0 with IsInAPension false.
            var pensionFund = commonEmployee.Payroll.Company.PensionFunds.FirstOrDefault(fund => fund.EmployeesAdjustmentId != 0 && _connection.HasRows(SQLForPensionValues(commonEmployee.Id, fund.EmployeesAdjustmentId)));
            commonEmployee.PensionDetails.PensionFundNo = pensionFund?.Id ?? 0;
            commonEmployee.PensionDetails.IsInAPension = pensionFund != null;
        }

        /// <summary>
        /// The SSP, SMP and other statutory payments the company has recovered this year.
        /// </summary>
        private bool PopulateCompanyOpeningBalances(CommonCompany commonCompany, OleDbDataReader dataReader)
        {
            var balances = commonCompany.OpeningBalances;
            // Zero is passed to Read as the default for each column, and the method returns true
            // whatever values it reads.
            balances.SmpRecovered = dataReader.Read("SMPRec", decimal.Zero);
            balances.SapRecovered = dataReader.Read("SAPRec", decimal.Zero);
            balances.SppRecovered = dataReader.Read("SPPRec", decimal.Zero);
            balances.ShppRecovered = dataReader.Read("ShPPRec", decimal.Zero);
            balances.SpbpRecovered = dataReader.Read("SPBPRec", decimal.Zero);
            balances.SncpRecovered = dataReader.Read("SNCPRec", decimal.Zero);
            return true;
        }
    }
}
