/*
 * Turns the source payroll's pay components into company adjustments, and fills the employee
 * defaults and opening balances for the company year. Each pay component row first passes
 * CanMigratePayComponent, which logs a warning for every blocking setting; only rows with no new
 * warnings become adjustments. Each adjustment gets a code from its description that is unique
 * among the codes already collected in _adjustmentCodes, and that list grows with every row, so
 * codes depend on row order. Qualifying is set from _pensionDutiesEnabled and
 * _qualifyingEarningsType, so LoadPensionDutyValues must run before adjustments are populated.
 * Other rows are mapped by callbacks passed to PopulateItems together with their SQL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.GarnoTec.Extensions;

namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Row callback with the same shape as those passed to PopulateItems below. It returns true
        /// even when the row is rejected, so a blocked component only leaves its warnings behind.
        /// It does not stop the rest of the rows.
        /// </summary>
        private bool PopulateCompanyAdjustment( CommonCompany commonCompany, System.Data.Common.DbDataReader dataReader )
        {
            if( CanMigratePayComponent( commonCompany, dataReader ) )
            {
                var adjustment = commonCompany.CompanyAdjustments.Item( dataReader.Read( "PCompID", 0 ), true, true );

                // Name and Description both take PCDescr through a chained assignment, so the two
                // are always equal.
                adjustment.Name         = 
                adjustment.Description  = dataReader.Read<string>( "PCDescr", null );
                // The code comes from the description just read, so Description must be set before
                // this line. CreateAdjustmentCode checks _adjustmentCodes, which does not yet hold
                // this row's code, so the Add at the end must stay after this call.
                adjustment.Code         = CreateAdjustmentCode( adjustment.Description );
                adjustment.IsDeduction  = dataReader.Read<bool>( "PCDeduction", false );
                adjustment.CalculationMethod 
                                        = CalculationMethod.OnActualValue;

                // Only rate type 1 carries a standard value. Other rate types leave StandardValue
                // as the item already had it.
                if( dataReader.Read<int>( "PCRateType", 0 ) == 1 )
                {
                    adjustment.StandardValue = dataReader.Read<decimal>( "GlobalRate", default(decimal) );
                }
                if( dataReader.Read<bool>( "PCUnitBased", false ) )
                {
                    // A unit description of "days", in any case, is mapped to a time multiplier.
                    // Any other description counts as plain units. A null PCUnitDescr on a
                    // unit-based component is treated as plain units.
                    adjustment.MultiplierType = ( dataReader.Read<string>( "PCUnitDescr", null ) ?? string.Empty ).ToLower() == "days" ? PayCodeMultiplierType.Time
                                                                                                                    : PayCodeMultiplierType.Units;
                }
                adjustment.IsNiable         = dataReader.Read<bool>( "PCNIable", false );
                adjustment.IsTaxable        = dataReader.Read<bool>( "PCTaxable", false );
                adjustment.Pensionable      = dataReader.Read<bool>( "PCPensionable", false );
                adjustment.IsAttachable     = Extensions.Extensions.IsAttachableAdjustmentId( dataReader.Read<int>( "ComponentTypeID", 0 ) );

                // The pension duty fields come from LoadPensionDutyValues; if it has not run, both
                // keep their initial values. When duties are enabled, type 2 takes IsContractual,
                // 1 takes PCTaxable and 0 takes PCNIable. Any other type leaves Qualifying
                // untouched rather than false.
                if( _pensionDutiesEnabled )
                {
                    if( _qualifyingEarningsType == 2 )
                    {
                        adjustment.Qualifying   = dataReader.Read<bool>( "IsContractual", false );
                    }
                    else if( _qualifyingEarningsType == 1 )
                    {
                        adjustment.Qualifying   = dataReader.Read<bool>( "PCTaxable", false );
                    }
                    else if( _qualifyingEarningsType == 0 )
                    {
                        adjustment.Qualifying   = dataReader.Read<bool>( "PCNIable", false );
                    }
                }
                else
                {
                    // With pension duties disabled, no adjustment counts as qualifying, whatever
                    // its flags.
                    adjustment.Qualifying               = false;
                }

                adjustment.IsRealTimeClass1aNiable      = dataReader.Read( "PCClass_1A_NICs", false );
                // The flag is inverted, so when PCHolidayAble falls back to false, the adjustment
                // is marked as not contributing to holiday pay.
                adjustment.IsNotContributingToHolidayPay= !dataReader.Read( "PCHolidayAble", false );
                // Each of the following flags compares ComponentTypeID with a different single
                // value, so at most one of them can be true for a row. Types 14 to 19, 22 and 23
                // each set their own flag here.
                adjustment.IsTrivialCommutationPaymentTcls
                                                        = dataReader.Read<int>( "ComponentTypeID", 0 ) == 14;
                adjustment.IsTrivialCommutationPaymentPersonalPension
                                                        = dataReader.Read<int>( "ComponentTypeID", 0 ) == 15;
                adjustment.IsTrivialCommutationPaymentOccPension
                                                        = dataReader.Read<int>( "ComponentTypeID", 0 ) == 16;
                adjustment.IsFlexiDdPension             = dataReader.Read<int>( "ComponentTypeID", 0 ) == 17;
                adjustment.IsFlexiDdDeathBenefit        = dataReader.Read<int>( "ComponentTypeID", 0 ) == 18;
                adjustment.IsSeriousIllHealth           = dataReader.Read<int>( "ComponentTypeID", 0 ) == 19;
                adjustment.IsFlexiDdPensionCommencementExcess
                                                        = dataReader.Read<int>( "ComponentTypeID", 0 ) == 22;
                adjustment.IsFlexiDdStandAloneLumpSum   = dataReader.Read<int>( "ComponentTypeID", 0 ) == 23;

                // Recording the code here makes later rows avoid it. A later description that
                // reduces to the same base code gets a numeric suffix instead.
                _adjustmentCodes.Add( adjustment.Code );
            }
            return true;
        }

        /// <summary>
        /// Returns true only when PayComponents holds exactly one row and that row matches a fixed
        /// pattern. The pattern is ID 1, described as "salary" in any case, taxable and NIable, not
        /// a deduction, unit based, net-to-gross or benefit in kind, and rate type 0. An empty
        /// table, two or more rows, or a single row differing in any one of these gives false.
        /// </summary>
        private bool IsOnlySalary( bool isSQL )
        {
            var source              = "SELECT [PayComponents].[PCompID],\r\n" +
                                      "                            [PayComponents].[PCDescr],\r\n" +
                                      "                            [PayComponents].[PCTaxable],\r\n" +
                                      "                            [PayComponents].[PCNIable],\r\n" +
                                      "                            [PayComponents].[PCDeduction],\r\n" +
                                      "                            [PayComponents].[PCUnitBased],\r\n" +
                                      "                            [PayComponents].[PCNetToGross],\r\n" +
                                      "                            [PayComponents].[PCBenefitInKind],\r\n" +
                                      "                            [PayComponents].[PCRateType]\r\n" +
                                      "                            FROM [PayComponents]";
            // The whole table is loaded because the row count is part of the test.
            DataTable dataTable     = Utils.LoadDataTable( source, "PayComponents", _connection.ConnectionString.ToString(), isSQL );

            if( dataTable.AsEnumerable().Count() == 1 )
            {
                // Only one row can reach here, so FirstOrDefault returns that row when every
                // condition holds and null otherwise.
                var firstRow        = dataTable.AsEnumerable().Where( p => p.Field<string>( "PCDescr" ).ToLower() == "salary" 
                                                                        && p.Field<int>( "PCompID" ) == 1 
                                                                        && p.Field<bool>( "PCTaxable" ) == true 
                                                                        && p.Field<bool>( "PCNIable" ) == true 
                                                                        && p.Field<bool>( "PCDeduction" ) == false 
                                                                        && p.Field<bool>( "PCUnitBased" ) == false 
                                                                        && p.Field<bool>( "PCNetToGross" ) == false 
                                                                        && p.Field<bool>( "PCBenefitInKind" ) == false 
                                                                        && p.Field<byte>( "PCRateType" ) == 0 ).FirstOrDefault();
                if( firstRow != null )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the first ErPension_Duties row into the two fields that steer Qualifying in
        /// PopulateCompanyAdjustment. If the table is empty or null, both fields keep whatever
        /// values they had.
        /// </summary>
        private void LoadPensionDutyValues( bool isSQL )
        {
            var source              = "SELECT TOP 1 [ErPension_Duties].[Total_Qualifying_Earnings_Type], [ErPension_Duties].[IsEnabled] FROM [ErPension_Duties]";
            DataTable dataTable     = Utils.LoadDataTable( source, "ErPension_Duties", _connection.ConnectionString.ToString(), isSQL );

            if( dataTable != null && dataTable.Rows.Count > 0 )
            {
                // The value is converted through its text, and a failed parse writes 0. Type 0
                // selects the PCNIable rule for Qualifying.
                int.TryParse( dataTable.Rows[ 0 ][ "Total_Qualifying_Earnings_Type" ].ToString(), out _qualifyingEarningsType );
                // bool.TryParse accepts only the text "True" or "False", in any case. Any other
                // text, such as "1", leaves pension duties disabled.
                bool.TryParse( dataTable.Rows[ 0 ][ "IsEnabled" ].ToString(), out _pensionDutiesEnabled );
            }
        }

        /// <summary>
        /// Decides whether a pay component row can be migrated by counting the warnings it adds.
        /// The result is true only when the company's warning count is unchanged after all checks.
        /// A suspended component gets that single warning. Otherwise one type warning may be added,
        /// followed by any of the benefit-in-kind, multi-currency and link warnings, so one row can
        /// collect several.
        /// </summary>
        private bool CanMigratePayComponent( CommonCompany commonCompany, System.Data.Common.DbDataReader dataReader )
        {
            // The count is taken first because the result compares against it. Warnings left by
            // earlier rows must not reject this one.
            var oldWarningCount = commonCompany.WarningsToAdd.Count();

            if( dataReader.Read( "Suspended", false ) )
            {
                commonCompany.WarningsToAdd.Add( new CommonMessage { Message = string.Format( "Pay component ID {0} ({1}) is suspended, unable to migrate.", dataReader.Read<int>( "PCompID", 0 ), dataReader.Read<string>( "PCDescr", null ) ) } );
            }
            else
            {
                // Component types 11, 12, 13, 20 and 21 are mutually exclusive branches, each with
                // its own message.
                if( dataReader.Read<int>( "ComponentTypeID", 0 ) == 11 ) //CIS VAT
                {
                    commonCompany.WarningsToAdd.Add( new CommonMessage { Message = string.Format( "Pay component ID {0} ({1}) is set as type CIS VAT, unable to migrate.", dataReader.Read<int>( "PCompID", 0 ), dataReader.Read<string>( "PCDescr", null ) ) } );
                }
                else if( dataReader.Read<int>( "ComponentTypeID", 0 ) == 12 ) //CIS Materials
                {
                    commonCompany.WarningsToAdd.Add( new CommonMessage { Message = string.Format( "Pay component ID {0} ({1}) is set as type CIS Materials, unable to migrate.", dataReader.Read<int>( "PCompID", 0 ), dataReader.Read<string>( "PCDescr", null ) ) } );
                }
                else if( dataReader.Read<int>( "ComponentTypeID", 0 ) == 13 ) //CIS Net on not return
                {
                    commonCompany.WarningsToAdd.Add( new CommonMessage { Message = string.Format( "Pay component ID {0} ({1}) is set as type CIS Net (Not on Return), unable to migrate.", dataReader.Read<int>( "PCompID", 0 ), dataReader.Read<string>( "PCDescr", null ) ) } );
                }
                else if( dataReader.Read<int>( "ComponentTypeID", 0 ) == 20 ) //Termination Payment
                {
                    commonCompany.WarningsToAdd.Add( new CommonMessage { Message = string.Format( "Pay component ID {0} ({1}) is set as type Temination Payment, unable to migrate.", dataReader.Read<int>( "PCompID", 0 ), dataReader.Read<string>( "PCDescr", null ) ) } );
                }
                else if( dataReader.Read<int>( "ComponentTypeID", 0 ) == 21 ) //Sporting Testimonial payment
                {
                    commonCompany.WarningsToAdd.Add( new CommonMessage { Message = string.Format( "Pay component ID {0} ({1}) is set as type Sporting testimonial payment, unable to migrate.", dataReader.Read<int>( "PCompID", 0 ), dataReader.Read<string>( "PCDescr", null ) ) } );
                }

                // These checks are independent of the type check above and of each other. A
                // benefit-in-kind component of type 11 gets two warnings.
                if( dataReader.Read<bool>( "PCBenefitInKind", false ) )
                {
                    commonCompany.WarningsToAdd.Add( new CommonMessage { Message = string.Format( "Pay component ID {0} ({1}) is marked as a Benefit in Kind, unable to migrate.", dataReader.Read<int>( "PCompID", 0 ), dataReader.Read<string>( "PCDescr", null ) ) } );
                }

                if ( dataReader.Read<int>( "PCRateType", 0 ) == 2 ) //Multi Currency
                {
                    commonCompany.WarningsToAdd.Add( new CommonMessage { Message = string.Format("Pay component ID {0} ({1}) has the Rate type set as Multi Currency, unable to migrate.", dataReader.Read<int>("PCompID", 0), dataReader.Read<string>("PCDescr", null)) } );
                }

                // Link checks are skipped for rate type 1. Rate type 2 can therefore raise the
                // multi-currency warning and both link warnings. Either a positive PCLinkComp or a
                // positive LinkID blocks the component.
                if( dataReader.Read<int>( "PCRateType", 0 ) != 1 )
                {
                    if( dataReader.Read<int>( "PCLinkComp", 0 ) > 0 )
                    {
                        commonCompany.WarningsToAdd.Add( new CommonMessage { Message = string.Format( "Pay component ID {0} ({1}) has basic Links set up, unable to migrate.", 
                                                                                                        dataReader.Read<int>( "PCompID", 0 ), 
                                                                                                        dataReader.Read<string>( "PCDescr", null ) ) } );
                    }
                    if( dataReader.Read<int>( "LinkID", 0 ) > 0 )
                    {
                        commonCompany.WarningsToAdd.Add( new CommonMessage { Message = string.Format( "Pay component ID {0} ({1}) has advanced Links set up, unable to migrate.", 
                                                                                                        dataReader.Read<int>( "PCompID", 0 ), 
                                                                                                        dataReader.Read<string>( "PCDescr", null ) ) } );
                    }
                }
            }
            // This is correct only if nothing else adds to WarningsToAdd while these checks run.
            return oldWarningCount == commonCompany.WarningsToAdd.Count;
        }

        /// <summary>
        /// Leaves the company untouched and reports success.
        /// </summary>
        public bool GetRates( CommonCompany commonCompany )
        {
            return true;
        }

        /// <summary>
        /// Builds a code of at most 20 characters from a description. It removes the characters
        /// given as "()", cuts the result to 20 and then looks for a free variant. Attempt starts
        /// at 1 and is raised before the first retry, so suffixes start at 2. For example,
        /// "Overtime" becomes "Overtime2" when "Overtime" is taken, then "Overtime3".
        /// </summary>
        private string CreateAdjustmentCode( string code )
        {
            const int maxLength         = 20;
            var       attempt           = 1;
            var       adjustmentCode    = code.RemoveUnwantedCharacters( "()" );

            if( adjustmentCode.Length > maxLength )
            {
                adjustmentCode          = adjustmentCode.Substring( 0, maxLength );
            }

            // The cut base is passed both as the fixed base and as the first candidate. Every
            // retry is rebuilt from the base, not from the previous candidate.
            return FindUniqueCode( adjustmentCode, adjustmentCode, ref attempt, maxLength );
        }

        /// <summary>
        /// Recurses once per collision, raising attempt each time, until a candidate is not in
        /// _adjustmentCodes. The number of existing codes sharing a base sets the recursion depth.
        /// </summary>
        private string FindUniqueCode( string origCode, string code, ref int attempt, int maxLength )
        {
            attempt++;

            if( AlreadyExists( _adjustmentCodes, code ) )
            {
                return FindUniqueCode( origCode, BuildNewCodeFromAttempt( origCode, attempt, maxLength ), ref attempt, maxLength );
            }

            return code;
        }

        /// <summary>
        /// Appends the attempt number to the base, trimming the base's tail when the result would
        /// pass maxLength. For a 20-character base, attempt 2 keeps 19 characters plus "2" and
        /// attempt 10 keeps 18 plus "10". A 19-character base with attempt 10 would give 21
        /// characters, so it keeps 17 plus "10".
        /// </summary>
        private string BuildNewCodeFromAttempt( string origCode, int attempt, int maxLength )
        {
            if( string.Format( "{0}{1}", origCode, attempt ).Length > maxLength )
            {
                return origCode.Substring( 0, origCode.Length - attempt.ToString().Length ) + attempt.ToString();
            }

            return origCode + attempt.ToString();
        }

        /// <summary>
        /// List.Contains uses ordinal, case-sensitive string equality, so "Bonus" and "BONUS" count
        /// as different codes.
        /// </summary>
        private bool AlreadyExists( List<string> codes, string code )
        {
            return codes.Contains( code );
        }

        /// <summary>
        /// Leaves the company untouched and reports success.
        /// </summary>
        public bool GetFactors( CommonCompany commonCompany )
        {
            return true;
        }

        /// <summary>
        /// Leaves the company untouched and reports success.
        /// </summary>
        public bool GetNarratives( CommonCompany commonCompany )
        {
            return true;
        }

        /// <summary>
        /// Sets the hours normally worked on employee default 1. NotRegular is written first so it
        /// stays whenever the query is not run or its callback does not overwrite it. With exactly
        /// one entry in _frequencyList, the standard hours stored for that frequency are converted.
        /// With none or several, a warning is added to the employee defaults and NotRegular stays.
        /// </summary>
        public bool GetEmployeeDefaults( CommonCompany commonCompany )
        {
            var employeeDefaults                    = commonCompany.EmployeeDefaults.Item( 1, true, true );
            employeeDefaults.HoursNormallyWorked    = HoursNormallyWorked.NotRegular; /* (Only hours worked) */

            if( _frequencyList.Count == 1 )
            {
                var source                          = string.Format( "SELECT TOP 1\r\n" + 
                                                                     "                    [Frequency_Period_End].[Frequency],\r\n" +
                                                                     "                    [Frequency_Period_End].[Default_Standard_Hours]\r\n" +
                                                                     "                    FROM [Frequency_Period_End]\r\n" +
                                                                     "                    WHERE [Frequency_Period_End].[Frequency] = {0}", 
                                                                      _frequencyList[ 0 ] );
                PopulateItems( commonCompany, source, commonCompany.IsSQL, PopulateEmployeeDefaults );
            }
            else
            {
                // This message also covers an empty frequency list, since any count other than one
                // reaches this branch.
                employeeDefaults.WarningsToAdd.Add( new CommonMessage { Message = "Source company stores the default standard hours per enabled frequency. This is not supported in [NextGenName], therefore the Hours Normally Worked have not been migrated.".ReplaceProductNames() } );
            }

            return true;
        }

        /// <summary>
        /// Callback for the Frequency_Period_End query above. It writes to the same employee
        /// default key 1 that GetEmployeeDefaults prepared.
        /// </summary>
        private bool PopulateEmployeeDefaults( CommonCompany commonCompany, System.Data.Common.DbDataReader dataReader )
        {
            var employeeDefaults                    = commonCompany.EmployeeDefaults.Item( 1, true, true );
            var savedFrequency                      = dataReader.Read<int>( "Frequency", 0 );
            // Default_Standard_Hours is read as an int and then widened, so any fraction of an
            // hour in the source is not kept.
            var savedDefaultHours                   = (decimal)dataReader.Read<int>( "Default_Standard_Hours", 0 );

            // Scales the stored hours by the frequency value over 52, in decimal. For example,
            // frequency 12 with 160 hours gives 1920 / 52, about 36.92. Frequency 52 with 37 hours
            // gives 37.
            var weekDefaultHours                    = savedDefaultHours * savedFrequency / 52;
            employeeDefaults.HoursNormallyWorked    = weekDefaultHours.ToHoursNormallyWorked();

            return true;
        }

        /// <summary>
        /// Fills the company's opening balances for commonCompany.Year with two queries. The first
        /// takes a single EPS row: among rows whose submission has status type 3, the one with the
        /// latest PAYEMonth, with the highest SubmissionID breaking ties. The second sums Funding
        /// over payroll runs of type 15 into EmploymentAllowance, a field the first query does not
        /// touch.
        /// </summary>
        private void PopulateCompanyOpeningBalances( CommonCompany commonCompany )
        {
            var source              = string.Format( "SELECT TOP 1 [IF_RTI_EPS].[SMPRecovered_submtd],\r\n" +
                                                     "                    [IF_RTI_EPS].[SMPComp_submtd],\r\n" +
                                                     "                    [IF_RTI_EPS].[SAPRecovered_submtd],\r\n" +
                                                     "                    [IF_RTI_EPS].[SAPComp_submtd],\r\n" +
                                                     "                    [IF_RTI_EPS].[OSPPRecovered_submtd],\r\n" +
                                                     "                    [IF_RTI_EPS].[OSPPComp_submtd],\r\n" +
                                                     "                    [IF_RTI_EPS].[ASPPRecovered_submtd],\r\n" +
                                                     "                    [IF_RTI_EPS].[ASPPComp_submtd],\r\n" +
                                                     "                    [IF_RTI_EPS].[SPBPRecovered_submtd],\r\n" +
                                                     "                    [IF_RTI_EPS].[SPBPComp_submtd],\r\n" +
                                                     "                    [IF_RTI_EPS].[SNCPRecovered_submtd],\r\n" +
                                                     "                    [IF_RTI_EPS].[SNCPComp_submtd],\r\n" +
                                                     "                    [IF_RTI_EPS].[CISDeductions_submtd],\r\n" +
                                                     "                    [IF_RTI_EPS].[Apprenticeship_Levy_submtd]\r\n" +
                                                     "                    FROM [IF_RTI_EPS] INNER JOIN [IF_Submission] ON [IF_RTI_EPS].[SubmissionID] = [IF_Submission].[SubmissionID]\r\n" +
                                                     "                    WHERE [IF_Submission].[SubmissionStatusTypeID] = 3 AND [IF_RTI_EPS].[PYear] = {0}\r\n" +
                                                     "                    ORDER BY [IF_RTI_EPS].[PAYEMonth] DESC, [IF_RTI_EPS].[SubmissionID] DESC", commonCompany.Year );

            // The method group resolves to the bool overload below, whose parameters fit a row
            // callback. It does not resolve to this void method.
            PopulateItems( commonCompany, source, commonCompany.IsSQL, PopulateCompanyOpeningBalances );

            // SUM without GROUP BY returns one row even when no runs match, with a NULL Funding.
            // That NULL reaches Read with its default(decimal) fallback.
            source                  = string.Format( "SELECT SUM([PayrollRuns].[Funding]) AS Funding\r\n" +
                                                     "                    FROM [PayrollRuns]\r\n" +
                                                     "                    WHERE [PayrollRuns].[RunTypeID] = 15 AND [PayrollRuns].[PYear] = {0}", commonCompany.Year );

            PopulateItems( commonCompany, source, commonCompany.IsSQL, PopulateCompanyEmploymentAllowance );
        }

        /// <summary>
        /// Copies the EPS totals one for one into OpeningBalances. Some prefixes differ between
        /// source and target, as the next lines show.
        /// </summary>
        private bool PopulateCompanyOpeningBalances( CommonCompany commonCompany, System.Data.Common.DbDataReader dataReader )
        {
            commonCompany.OpeningBalances.SmpRecovered              = dataReader.Read<decimal>( "SMPRecovered_submtd", default(decimal) );
            commonCompany.OpeningBalances.SmpCompensation           = dataReader.Read<decimal>( "SMPComp_submtd", default(decimal) );
            commonCompany.OpeningBalances.SapRecovered              = dataReader.Read<decimal>( "SAPRecovered_submtd", default(decimal) );
            commonCompany.OpeningBalances.SapCompensation           = dataReader.Read<decimal>( "SAPComp_submtd", default(decimal) );
            commonCompany.OpeningBalances.SpbpRecovered             = dataReader.Read<decimal>( "SPBPRecovered_submtd", default(decimal) );
            commonCompany.OpeningBalances.SpbpCompensation          = dataReader.Read<decimal>( "SPBPComp_submtd", default(decimal) );
            // The OSPP columns feed the Spp fields.
            commonCompany.OpeningBalances.SppRecovered              = dataReader.Read<decimal>( "OSPPRecovered_submtd", default(decimal) );
            commonCompany.OpeningBalances.SppCompensation           = dataReader.Read<decimal>( "OSPPComp_submtd", default(decimal) );
            // The ASPP columns feed the Shpp fields.
            commonCompany.OpeningBalances.ShppRecovered             = dataReader.Read<decimal>( "ASPPRecovered_submtd", default(decimal) );
            commonCompany.OpeningBalances.ShppCompensation          = dataReader.Read<decimal>( "ASPPComp_submtd", default(decimal) );
            commonCompany.OpeningBalances.SncpRecovered             = dataReader.Read<decimal>( "SNCPRecovered_submtd", default(decimal) );
            commonCompany.OpeningBalances.SncpCompensation          = dataReader.Read<decimal>( "SNCPComp_submtd", default(decimal) );
            commonCompany.OpeningBalances.CISDeductionsSuffered     = dataReader.Read<decimal>( "CISDeductions_submtd", default(decimal) );
            commonCompany.OpeningBalances.ApprenticeshipLevy        = dataReader.Read<decimal>( "Apprenticeship_Levy_submtd", default(decimal) );

            return true;
        }

        private bool PopulateCompanyEmploymentAllowance( CommonCompany commonCompany, System.Data.Common.DbDataReader dataReader )
        {
            commonCompany.OpeningBalances.EmploymentAllowance       = dataReader.Read<decimal>( "Funding", default(decimal) );

            return true;
        }

        /// <summary>
        /// Leaves the company untouched and reports success.
        /// </summary>
        public bool GetCostCentres( CommonCompany commonCompany )
        {
            return true;
        }
    }
}
