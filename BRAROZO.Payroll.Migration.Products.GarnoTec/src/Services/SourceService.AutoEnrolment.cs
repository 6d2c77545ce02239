/*
 * Reads the company's auto-enrolment settings in three queries, run in a fixed order, each with
 * its own row handler. The first reads the staging date and the new-starter deferral from the
 * enabled pension duties record. The second reads the jobholder deferral and the pension policy
 * id. The third reads the two newest re-enrolment dates. Boolean literals are built by
 * Utils.GetSqlStringForBooleanDataType from commonCompany.IsSQL, so the same query text serves
 * both database kinds.
 */
using System;
using System.Data.Common;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.GarnoTec.Extensions;

namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Services;

public partial class SourceService
{
    /// <summary>
    /// Category 41 44: Occupational Pensions: Schemes'
    /// </summary>
    private bool GetAutoEnrolmentDetails(CommonCompany commonCompany)
    {
        string sqlCommand =
            $@"SELECT TOP 1 [ErPension_Duties].[Start_Date],
                    [ErPension_Duties].[Worker_Deferral_Period_Set],
                    [ErPension_Duties].[Worker_Deferral_Period_Type],
                    [ErPension_Duties].[Worker_Deferral_Period_Value]
                   FROM [ErPension_Duties]
                   WHERE [ErPension_Duties].[IsEnabled] = {Utils.GetSqlStringForBooleanDataType(true, commonCompany.IsSQL)}";

        // Results of this call and the next are ignored; only the re-enrolment query decides the
        // method's return value.
        PopulateItems(commonCompany, sqlCommand, commonCompany.IsSQL, PopulateAutoEnrolmentDetailsErPensionDutites);

        // The two tables are listed without a join condition. The ErPension_Duties condition only
        // requires that some enabled duties row exists, and the selected columns all come from a
        // qualifying, auto-enrolment, non-suspended policy.
        sqlCommand =
            $@"SELECT TOP 1 [PensionPolicies].[PolicyId],
                    [PensionPolicies].[Jobholder_Deferral_Period_Set],
                    [PensionPolicies].[Jobholder_Deferral_Period_Value],
                    [PensionPolicies].[Jobholder_Deferral_Period_Type]
                   FROM [PensionPolicies], [ErPension_Duties]
                   WHERE [PensionPolicies].[IsAuto_Enrolment] = {Utils.GetSqlStringForBooleanDataType(true, commonCompany.IsSQL)}
                   AND [PensionPolicies].[IsQualifying_Pension] = {Utils.GetSqlStringForBooleanDataType(true, commonCompany.IsSQL)}
                   AND [PensionPolicies].[Suspended] = {Utils.GetSqlStringForBooleanDataType(false, commonCompany.IsSQL)}
                   AND [ErPension_Duties].[IsEnabled] = {Utils.GetSqlStringForBooleanDataType(true, commonCompany.IsSQL)}";

        PopulateItems(commonCompany, sqlCommand, commonCompany.IsSQL, PopulateAutoEnrolmentDetailsAEPension);

        // Ordering by date descending and taking two rows yields the latest re-enrolment date
        // followed by the one before it, which PopulateReEnrolmentDetails assigns in that order.
        sqlCommand =
            $@"SELECT TOP 2 [ErPension_Reenrolments].[ReEnrolmentDate]
                    FROM [ErPension_Reenrolments], [ErPension_Duties]
                    WHERE [ErPension_Duties].[IsEnabled] = {Utils.GetSqlStringForBooleanDataType(true, commonCompany.IsSQL)}
                    ORDER BY [ErPension_Reenrolments].[ReEnrolmentDate] DESC";

        return PopulateItems(commonCompany, sqlCommand, commonCompany.IsSQL, PopulateReEnrolmentDetails);
    }

    private bool PopulateAutoEnrolmentDetailsErPensionDutites(CommonCompany commonCompany, DbDataReader dataReader)
    {
        commonCompany.AutoEnrolmentSettings.StagingDate = dataReader.Read("Start_Date", DateTime.MinValue);
        // The deferral type and length are copied only when the Set flag is true; otherwise the
        // new-starter deferral settings keep whatever values they already had.
        if (dataReader.Read("Worker_Deferral_Period_Set", false))
        {
            // The stored integer code is turned into the deferral period type by ToDeferralPeriod;
            // a null column becomes code 0 before conversion.
            commonCompany.AutoEnrolmentSettings.DeferralPeriodNewStarter = dataReader.Read("Worker_Deferral_Period_Type", 0).ToDeferralPeriod();
            commonCompany.AutoEnrolmentSettings.DeferralPeriodNewStarterLength = dataReader.Read("Worker_Deferral_Period_Value", 0);
        }

        return true;
    }

    private bool PopulateAutoEnrolmentDetailsAEPension(CommonCompany commonCompany, DbDataReader dataReader)
    {
        if (dataReader.Read("Jobholder_Deferral_Period_Set", false))
        {
            commonCompany.AutoEnrolmentSettings.DeferralPeriodEligibleJobholder = dataReader.Read("Jobholder_Deferral_Period_Type", 0).ToDeferralPeriod();
            commonCompany.AutoEnrolmentSettings.DeferralPeriodEligibleJobholderLength = dataReader.Read("Jobholder_Deferral_Period_Value", 0);
        }

        // The policy id is stored whether or not a jobholder deferral is set, with 0 as the
        // fallback for null.
        commonCompany.AutoEnrolmentSettings.PensionFund.Id = dataReader.Read("PolicyId", 0);

        return true;
    }

    private bool PopulateReEnrolmentDetails(CommonCompany commonCompany, DbDataReader dataReader)
    {
        // The first row fills ReEnrolmentDate. Once that holds a real date, the next row fills
        // PreviousReEnrolmentDate instead. This works only if ReEnrolmentDate is still
        // DateTime.MinValue when the first row arrives. If a newest row reads as null, it stores
        // MinValue, so the following row overwrites ReEnrolmentDate rather than filling the
        // previous date.
        if (commonCompany.AutoEnrolmentSettings.ReEnrolmentDate > DateTime.MinValue)
        {
            commonCompany.AutoEnrolmentSettings.PreviousReEnrolmentDate = dataReader.Read("ReEnrolmentDate", DateTime.MinValue);
        }
        else
        {
            commonCompany.AutoEnrolmentSettings.ReEnrolmentDate = dataReader.Read("ReEnrolmentDate", DateTime.MinValue);
        }

        return true;
    }
}
