/*
 * Copies pension, auto-enrolment, deferral, exemption and attachment-of-earnings-order data from
 * source reader rows into the common payroll model. Each Populate method is a per-row callback
 * that receives a reader positioned on one row and looks up the employee by EeID. It returns true
 * even when no employee matches, so processing carries on. The auto-enrolment and exemption
 * methods both read _eeRunPensionDuties, a shared table of per-run pension duty rows that they
 * filter by employee. PopulateEmployeeAEDetails calls PopulateEmployeePensionContributions for
 * employees not already in a pension. GetEmployeeAttachments queries an employee's orders and
 * hands each row to PopulateEmployeeAttachment, which adds a warning instead of an attachment for
 * unsupported types or mismatched frequencies.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.Products.GarnoTec.Extensions;

namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Services
{
    public partial class SourceService
    {
        #region Private  Members

        /// <summary>
        /// Populate Employee Pension details
        /// </summary>
        /// <param name="commonPayroll">CommonPayroll</param>
        /// <param name="dataReader">DbDataReader</param>
        /// <returns>true or false</returns>
        private bool PopulateEmployeeAEDetails(CommonPayroll commonPayroll, DbDataReader dataReader)
        {
            // A null result means the row's EeID has no matching employee in the payroll; the row
            // is skipped but true is still returned so the caller keeps reading rows.
            var commonEmployee = commonPayroll.Employees.Item(dataReader.Read<int>("EeID"), false, true);
            if (commonEmployee == null)
                return true;

            // Rows are applied only while the employee is not yet in a pension, so the first row
            // that sets IsInAPension wins and later rows for that employee are ignored; until then
            // each row overwrites PensionFundNo.
            if ((commonEmployee.PensionDetails == null) || (!commonEmployee.PensionDetails.IsInAPension))
            {
                commonEmployee.PensionDetails.PensionFundNo = dataReader.Read<int>("PolicyID");
                // Membership is decided by IsEmployeePensionSet for the row's PolicyID, and the
                // remaining details are read only when it reports true.
                commonEmployee.PensionDetails.IsInAPension = IsEmployeePensionSet(commonEmployee.PensionDetails.PensionFundNo);

                if (commonEmployee.PensionDetails.IsInAPension)
                {
                    commonEmployee.PensionDetails.MemberNumber = dataReader.Read<string>("PolicyNumber");
                    commonEmployee.PensionDetails.JoinDate = dataReader.Read<DateTime>("Join date");
                    commonEmployee.PensionDetails.CeaseContributionsDate = dataReader.Read<DateTime>("Duty_Qualifying_Pension_Terminated");

                    // Keeps only this employee's duty rows; the list is scanned for event dates
                    // and reused afterwards to find the run that sets the status.
                    var sourceEmployeePaySlips = _eeRunPensionDuties.AsEnumerable()
                        .Where(p => p.Field<int>("EeID") == dataReader.Read<int>("EeID",0)).ToList();

                    DateTime dateValue;
                    // statusDateTime starts at DateTime's default (its minimum), so any parsed
                    // event date beats it; statusRunID at -1 means no run has been chosen yet.
                    var statusDateTime = new DateTime();
                    var statusRunID = -1;
                    // Each run is checked for six kinds of event, and each kind replaces its
                    // stored date only when later, so the latest date per kind is kept. The run
                    // holding the latest accepted date of any kind becomes the status run. For
                    // example, an opt-in dated 1 March in run 5 and an auto-enrolment dated 1 June
                    // in run 7 leave statusRunID at 7.
                    foreach (var eeRun in sourceEmployeePaySlips)
                    {
                        //optIn
                        if (eeRun["OptIn_Enrolment_Ee_Pension_ID"].ReadDBValue(-1) == dataReader.Read<int>("EePension_ID",0) 
                            && DateTime.TryParse(eeRun["OptIn_Enrolment_Date"].ToString(), out dateValue) && commonEmployee.PensionDetails.OptInDate < dateValue)
                        {
                            // Accepted only when the run's opt-in pension id equals this row's
                            // EePension_ID and the date text parses.
                            commonEmployee.PensionDetails.OptInDate = dateValue;
                            if (dateValue > statusDateTime)
                            { statusDateTime = dateValue; statusRunID = eeRun["RunID"].ReadDBValue(-1); }
                        }
                        //OptOut
                        if (eeRun["OptOut_Refund_Due_Ee_Pension_ID"].ReadDBValue(-1) == dataReader.Read<int>("EePension_ID",0) 
                            && DateTime.TryParse(eeRun["OptOut_Refund_Due_Date"].ToString(), out dateValue) && commonEmployee.PensionDetails.OptOutDate < dateValue)
                        {
                            // Same rule as opt-in, keyed on the refund-due pension id and date.
                            commonEmployee.PensionDetails.OptOutDate = dateValue;
                            if (dateValue > statusDateTime)
                            { statusDateTime = dateValue; statusRunID = eeRun["RunID"].ReadDBValue(-1); }
                        }
                        //AE
                        if (eeRun["Auto_Enrolment_Ee_Pension_ID"].ReadDBValue(-1) == dataReader.Read<int>("EePension_ID",0) 
                            && DateTime.TryParse(eeRun["Auto_Enrolment_Date"].ToString(), out dateValue) && commonEmployee.PensionDetails.AutoEnrolmentDate < dateValue)
                        {
                            // Keyed on the auto-enrolment pension id; the re-enrolment block below
                            // shares this id and property.
                            commonEmployee.PensionDetails.AutoEnrolmentDate = dateValue;
                            if (dateValue > statusDateTime)
                            { statusDateTime = dateValue; statusRunID = eeRun["RunID"].ReadDBValue(-1); }
                        }
                        //Re-enrolment
                        if (eeRun["Auto_Enrolment_Ee_Pension_ID"].ReadDBValue(-1) == dataReader.Read<int>("EePension_ID",0) 
                            && DateTime.TryParse(eeRun["Auto_Reenrolment_Date"].ToString(), out dateValue) && commonEmployee.PensionDetails.AutoEnrolmentDate < dateValue)
                        {
                            // Because re-enrolment writes AutoEnrolmentDate too, the later of
                            // enrolment and re-enrolment across all runs ends up stored.
                            commonEmployee.PensionDetails.AutoEnrolmentDate = dateValue;
                            if (dateValue > statusDateTime)
                            { statusDateTime = dateValue; statusRunID = eeRun["RunID"].ReadDBValue(-1); }
                        }
                        //NON Jobholder
                        if (eeRun["Active_Membership_Start_Ee_Pension_ID"].ReadDBValue(-1) == dataReader.Read<int>("EePension_ID",0) 
                            && DateTime.TryParse(eeRun["Non_Jobholder_Worker_Start_Date"].ToString(), out dateValue) && commonEmployee.PensionDetails.JoinDate < dateValue)
                        {
                            // A non-jobholder start date later than the row's Join date replaces
                            // JoinDate, keyed on the active-membership pension id.
                            commonEmployee.PensionDetails.JoinDate = dateValue;
                            if (dateValue > statusDateTime)
                            { statusDateTime = dateValue; statusRunID = eeRun["RunID"].ReadDBValue(-1); }
                        }
                        //Existing member
                        if (DateTime.TryParse(eeRun["Existing_Member_Join_Date"].ToString(), out dateValue) && commonEmployee.PensionDetails.ContractualPensionDate < dateValue)
                        {
                            // Unlike the other events, this one is not matched against
                            // EePension_ID, so any run for the employee can supply it.
                            commonEmployee.PensionDetails.ContractualPensionDate = dateValue;
                            if (dateValue > statusDateTime)
                            { statusDateTime = dateValue; statusRunID = eeRun["RunID"].ReadDBValue(-1); }
                        }
                    }

                    //AE Status //Assessment dates
                    commonEmployee.PensionDetails.AssessmentDate = null;
                    // A positive id exists only if some event date was accepted and its RunID read
                    // as positive; a DBNull RunID falls back to -1 and is skipped. AssessmentDate,
                    // reset just above, stays null in that case.
                    if (statusRunID > 0)
                    {
                        // Takes the first duty row for the chosen run from the already filtered
                        // list.
                        var eeRunStatus = sourceEmployeePaySlips.Where(p => p.Field<int>("RunID") == statusRunID).AsEnumerable().FirstOrDefault();
                        // A DBNull assessment date becomes DateTime.MinValue rather than null.
                        commonEmployee.PensionDetails.AssessmentDate = eeRunStatus["Assessment_Date"].ReadDBValue(DateTime.MinValue);
                        // Flags are tested in fixed order: eligible, non-eligible, non-jobholder
                        // (mapped to EntitledWorker), then non-reform (mapped to NotSet). If none
                        // is set, AutoEnrolmentStatus keeps its previous value.
                        if (eeRunStatus["Eligible_Jobholder"].ReadDBValue(false))
                        { commonEmployee.PensionDetails.AutoEnrolmentStatus = AEWorkerStatus.EligibleJobHolder; }
                        else if (eeRunStatus["Non_Eligible_Jobholder"].ReadDBValue(false))
                        { commonEmployee.PensionDetails.AutoEnrolmentStatus = AEWorkerStatus.NonEligibleJobHolder; }
                        else if (eeRunStatus["Non_Jobholder_Worker"].ReadDBValue(false))
                        { commonEmployee.PensionDetails.AutoEnrolmentStatus = AEWorkerStatus.EntitledWorker; }
                        else if (eeRunStatus["Non_Reform_Worker"].ReadDBValue(false))
                        { 
                            //Refer to PopulateExpatDetails for this, since eNRollment is set, we need it to be set to emptier
                            commonEmployee.PensionDetails.AutoEnrolmentStatus = AEWorkerStatus.NotSet; 
                        }
                    }

                    
                }

                // Runs for every employee entering the outer branch, even when IsInAPension came
                // out false; contributions change only if PensionFundNo matches a company fund.
                PopulateEmployeePensionContributions(commonEmployee, dataReader);
            }

            // Always true; an unmatched employee or an existing pension never stops the caller.
            return true;
        }

        /// <summary>
        /// Populate Employee AE Deferral Date
        /// </summary>
        /// <param name="commonPayroll">CommonPayroll</param>
        /// <param name="dataReader">DbDataReader</param>
        /// <returns>true or false</returns>
        private bool PopulateEmployeeDeferralDate(CommonPayroll commonPayroll, DbDataReader dataReader)
        {
            // Same lookup and skip rule as the other row callbacks.
            var commonEmployee = commonPayroll.Employees.Item(dataReader.Read<int>("EeID"), false, true);
            if (commonEmployee == null)
                return true;

            // Overwritten on every row for the employee, so the last row read decides the deferral
            // date.
            commonEmployee.PensionDetails.DeferralDate = dataReader.Read<DateTime>("Worker_Subject_To_Deferral_End");

            return true;
        }


        /// <summary>
        /// Populate Employee AE Expat details
        /// </summary>
        /// <param name="commonPayroll">CommonPayroll</param>
        /// <param name="dataReader">DbDataReader</param>
        /// <returns>true or false</returns>
        private bool PopulateExpatDetails(CommonPayroll commonPayroll, DbDataReader dataReader)
        {
            var commonEmployee = commonPayroll.Employees.Item(dataReader.Read<int>("EeID"), false, true);
            if (commonEmployee == null)
                return true;

            // Any positive ExpatWorkerTypeID marks the employee exempt, only 1 marks work outside
            // the UK, and the same id is mapped to an exclusion code. For example, 0 gives not
            // exempt, not outside the UK, and whatever code ToAeExclusionCode returns for 0.
            commonEmployee.PensionDetails.EmployeeIsExempt = (dataReader.Read<int>("ExpatWorkerTypeID") > 0);
            commonEmployee.PensionDetails.WorksOutsideUK = (dataReader.Read<int>("ExpatWorkerTypeID") == 1);
            commonEmployee.PensionDetails.AeExclusionCode = dataReader.Read<int>("ExpatWorkerTypeID").ToAeExclusionCode();
            // Both old-rule types split into two choices in Teltatro. The first choice is taken,
            // and a warning tells the user it can be changed.
            if (commonEmployee.PensionDetails.AeExclusionCode == AeExclusionCode.ReceivedWulsInPast12Mo)
            {
                // The mapped code is kept as is, and a warning tells the user it can be changed in
                // the target system.
                commonEmployee.WarningsToAdd.Add(new CommonMessage()
                {
                    Message =
                        "Employee [" + commonEmployee.Code +
                        "] has Worker Type 'Winding up lump sum' selected. Teltatro separates this out into 'Worker who received WULS within the last 12 months' and 'Worker who received WULS more than 12 months ago'. The first option has been selected, but this can be changed within Teltatro."
                });
            }
            else if (commonEmployee.PensionDetails.AeExclusionCode == AeExclusionCode.CeasedActiveMembershipInPast12Mo)
            {
                // Same handling as the lump-sum case: the code is kept and a warning is added.
                commonEmployee.WarningsToAdd.Add(new CommonMessage()
                {
                    Message =
                        "Employee [" + commonEmployee.Code +
                        "] has Worker Type 'Ceased active membership' selected. Teltatro separates this out into 'Worker who has previously ceased active membership of a QPS in the last 12 months' and 'Worker who has previously ceased active membership of a QPS more than 12 months ago'. The first option has been selected, but this can be changed within Teltatro."
                });
            }
            else if (commonEmployee.PensionDetails.AeExclusionCode == AeExclusionCode.NotKnown)
            {
                // For an unknown code, CIS subcontractor status wins; this reads CISDetails, so
                // the outcome depends on CIS data being present on the employee.
                if (commonEmployee.CISDetails.IsSubcontrator)
                {
                    commonEmployee.PensionDetails.EmployeeIsExempt = true;
                    commonEmployee.PensionDetails.AeExclusionCode = AeExclusionCode.CisSubContractor;
                }
                else
                {
                    //Find any exception from last AEDuty for this employee
                    var lastEmployeeRunPensionDuty = _eeRunPensionDuties.AsEnumerable().Where(p => p.Field<int>("EeID") == dataReader.Read<int>("EeID",0))
                        .OrderByDescending(p => p.Field<int>("EeRun_Pension_ID")).FirstOrDefault();

                    // The latest duty row is the one with the highest EeRun_Pension_ID; with no
                    // rows it is null and the code stays NotKnown. Non-reform workers become
                    // exempt with NotAWorker, which pairs with the NotSet status given in
                    // PopulateEmployeeAEDetails.
                    if (lastEmployeeRunPensionDuty != null && lastEmployeeRunPensionDuty["Non_Reform_Worker"].ReadDBValue(false))
                    {
                        commonEmployee.PensionDetails.EmployeeIsExempt = true;
                        commonEmployee.PensionDetails.AeExclusionCode = AeExclusionCode.NotAWorker;
                    }
                }
            }

            // Always true, whether or not the employee was found or changed.
            return true;
        }

        /// <summary>
        /// Populate Employee Pension Contributions Rules
        /// </summary>
        /// <param name="commonEmployee"></param>
        /// <param name="dataReader"></param>
        private void PopulateEmployeePensionContributions(CommonEmployee commonEmployee, DbDataReader dataReader)
        {
            // The fund is matched on the PensionFundNo set by PopulateEmployeeAEDetails; with no
            // match, contributions are left untouched.
            var pensionFund = commonEmployee.Payroll.Company.PensionFunds.FirstOrDefault(pf => pf.Id == commonEmployee.PensionDetails.PensionFundNo);
            if (pensionFund == null) return;

            // Both sides default to percentage and switch to a flat amount only when a fixed
            // figure is used.
            commonEmployee.PensionContributions.EmployeeContributionIsPercentage = true;
            commonEmployee.PensionContributions.EmployerContributionIsPercentage = true;

            // A non-zero value in any of the four columns means the row's own figures are used;
            // otherwise the fund defaults apply. On each side a variable percentage takes
            // precedence over a fixed amount.
            if (dataReader.Read<decimal>("VariableEePension") != 0
                || dataReader.Read<decimal>("FixedEePension") != 0
                || dataReader.Read<decimal>("VariableErPension") != 0
                || dataReader.Read<decimal>("FixedErPension") != 0)
            {
                if (dataReader.Read<decimal>("VariableEePension") != 0)
                {
                    // For example, VariableEePension 0 and FixedEePension 25 skip this and give a
                    // flat employee value of 25; VariableErPension 3 gives an employer percentage
                    // of 3.
                    commonEmployee.PensionContributions.EmployeeContributionPercentageValue = dataReader.Read<decimal>("VariableEePension");
                }
                else if(dataReader.Read<decimal>("FixedEePension") != 0)
                {
                    commonEmployee.PensionContributions.EmployeeContributionIsPercentage = false;
                    commonEmployee.PensionContributions.EmployeeContributionFlatValue = dataReader.Read<decimal>("FixedEePension");
                }
                else
                    commonEmployee.PensionContributions.EmployeeContributionPercentageValue = 0;


                if (dataReader.Read<decimal>("VariableErPension") != 0)
                {
                    commonEmployee.PensionContributions.EmployerContributionPercentageValue = dataReader.Read<decimal>("VariableErPension");
                }
                else if (dataReader.Read<decimal>("FixedErPension") != 0)
                {
                    commonEmployee.PensionContributions.EmployerContributionIsPercentage = false;
                    commonEmployee.PensionContributions.EmployerContributionFlatValue = dataReader.Read<decimal>("FixedErPension");
                }
                else
                    commonEmployee.PensionContributions.EmployerContributionFlatValue = 0;
            }
            else
            {
                // Both percentages come from the fund, and both IsPercentage flags remain true
                // from above.
                commonEmployee.PensionContributions.EmployeeContributionPercentageValue = pensionFund.DefaultEmployeesPercentage;
                commonEmployee.PensionContributions.EmployerContributionPercentageValue = pensionFund.DefaultEmployersPercentage;
            }
        }
        #endregion

        #region Public Members

        /// <summary>
        /// Get all Employee attachments (AEO)
        /// </summary>
        /// <param name="commonEmployee">CommonEmployee</param>
        /// <returns>true or false</returns>
        public bool GetEmployeeAttachments(CommonEmployee commonEmployee)
        {
            // Selects every attachment order whose EeID equals the employee's EmployeeNo, with the
            // columns PopulateEmployeeAttachment reads by name.
            var sql = @"SELECT [EeAEOs].[AEOID], 
                    [EeAEOs].[AEOTypeID], 
                    [EeAEOs].[Reference],
                    [EeAEOs].[StartDate],
                    [EeAEOs].[Discharged],
                    [EeAEOs].[DischargedDate],
                    [EeAEOs].[AdminCharge],
                    [EeAEOs].[UnlimitedPayments],
                    [EeAEOs].[TotalToPay],
                    [EeAEOs].[PaidToDate],
                    [EeAEOs].[DeductionBF],
                    [EeAEOs].[TableBased],
                    [EeAEOs].[Deduction],
                    [EeAEOs].[DeductionFrequency],
                    [EeAEOs].[ProtectedNetPay],
                    [EeAEOs].[ProtectedFrequency]
                    FROM [EeAEOs]
                    WHERE [EeAEOs].[EeID] = " + commonEmployee.EmployeeNo;

            // PopulateItems runs the query against the company's source, using the IsSQL flag, and
            // passes each row to PopulateEmployeeAttachment; its result is returned as is.
            return this.PopulateItems(commonEmployee,sql, commonEmployee.Company.IsSQL, PopulateEmployeeAttachment);
        }

        /// <summary>
        /// Populate Employee Attachment (AEO)
        /// </summary>
        /// <param name="commonEmployee">CommonEmployee</param>
        /// <param name="dataReader">DbDataReader</param>
        /// <returns>true or false</returns>
        private bool PopulateEmployeeAttachment(CommonEmployee commonEmployee, DbDataReader dataReader)
        {
            // The source AEOTypeID is mapped to an attachment type, which decides whether the
            // order can be migrated at all.
            var attachmentType = dataReader.Read<int>("AEOTypeID").ToIPPAttachmentOrderType();
            switch (attachmentType)
            {
                //These attachment types are not supported by Teltatro
                case IPPAttachmentType.NPAEO:
                case IPPAttachmentType.JAEO:
                case IPPAttachmentType.MAEO:
                case IPPAttachmentType.FPAEO:
                    // These four types are never migrated; each one only adds a warning naming the
                    // employee code and type.
                    commonEmployee.WarningsToAdd.Add(new CommonMessage()
                    {
                        Message =
                            "Employee [" + commonEmployee.Code + "] has an AEO of type " + attachmentType.ToString() +
                            " which cannot be migrated due to the type not being supported by Teltatro."
                    });
                    break;
                // An order is migrated only if both checks pass. The deduction needs to be zero,
                // table-based, or have frequency 1 on a "M" payroll or 2 on a "W" payroll;
                // protected pay needs to be zero, have frequency 3, or match the same way. For
                // example, a fixed deduction of 50 with frequency 1 on a "W" payroll fails and
                // adds a warning instead.
                default:
                    //Deduction and Protected frequencies must match the employee pay frequency, otherwise it will not be migrated
                    if ((dataReader.Read<decimal>("Deduction") == 0
                        || dataReader.Read<bool>("TableBased")
                        || (dataReader.Read<int>("DeductionFrequency") == 1 && commonEmployee.Payroll.Frequency == "M") //Monthly 
                        || (dataReader.Read<int>("DeductionFrequency") == 2 && commonEmployee.Payroll.Frequency == "W")) //Weekly
                        && (dataReader.Read<decimal>("ProtectedNetPay") == 0
                        || dataReader.Read<int>("ProtectedFrequency") == 3 //Annual
                        || (dataReader.Read<int>("ProtectedFrequency") == 1 && commonEmployee.Payroll.Frequency == "M")  //Monthly 
                        || (dataReader.Read<int>("ProtectedFrequency") == 2 && commonEmployee.Payroll.Frequency == "W")))  //Weekly
                    {
                        // Gets the attachment keyed by the source AEOID, which the fields below
                        // fill in.
                        var commonEmployeeAttachment = commonEmployee.Attachments.Item(
                            dataReader.Read<int>("AEOID"), true, true);

                        commonEmployeeAttachment.EmployeeID = commonEmployee.EmployeeNo;
                        commonEmployeeAttachment.ApplyFrom = dataReader.Read<DateTime>("StartDate");
                        // Type is set before Description because Description is its string form.
                        commonEmployeeAttachment.Type = GetAttachmentOrderType(attachmentType, commonEmployeeAttachment);
                        commonEmployeeAttachment.Reference = dataReader.Read<string>("Reference");
                        commonEmployeeAttachment.Description = commonEmployeeAttachment.Type.ToString();
                        // No separate issue date is selected, so the start date is reused.
                        commonEmployeeAttachment.IssueDate = commonEmployeeAttachment.ApplyFrom;
                        commonEmployeeAttachment.Stopped = dataReader.Read<bool>("Discharged");
                        commonEmployeeAttachment.ApplyUntil = dataReader.Read<DateTime>("DischargedDate");
                        commonEmployeeAttachment.ChargeAdminFee = dataReader.Read<bool>("AdminCharge");
                        // Unlimited orders get a total of 0; otherwise the source total applies.
                        commonEmployeeAttachment.TotalAmountToPay = dataReader.Read<bool>("UnlimitedPayments") ? 0 : dataReader.Read<decimal>("TotalToPay");
                        commonEmployeeAttachment.AmountPreviouslyPaid = dataReader.Read<decimal>("PaidToDate");
                        commonEmployeeAttachment.Shortfall = dataReader.Read<decimal>("DeductionBF");

                        //Deduction
                        commonEmployeeAttachment.DeductionPaymentMethod = dataReader.Read<bool>("TableBased")
                            ? AttachmentPaymentMethod.Standard
                            : AttachmentPaymentMethod.FixedAmount;
                        // Table-based orders use the Standard method and others FixedAmount, but
                        // the Deduction value is copied in both cases.
                        commonEmployeeAttachment.Deduction = dataReader.Read<decimal>("Deduction");

                        //Protected
                        commonEmployeeAttachment.ProtectedEarningsIsPercentage = dataReader.Read<int>("ProtectedFrequency") == 3; // Annual
                        // Protected earnings are treated as a percentage only for frequency 3; the
                        // amount is ProtectedNetPay either way.
                        commonEmployeeAttachment.ProtectedEarnings = dataReader.Read<decimal>("ProtectedNetPay");
                    }
                    else
                    {
                        // The rejected order is reported by its Reference and creates no
                        // attachment.
                        commonEmployee.WarningsToAdd.Add(new CommonMessage()
                        {
                            Message = string.Format("Employee [{0}] - The AEO with reference [{1}] cannot be migrated because the frequency for Deduction and/or Protected are different to the employees pay frequency, this is not supported by Teltatro.", commonEmployee.Id, dataReader.Read<string>("Reference"))
                        });
                    }
                    break;
            }

            // Always true, including when the order was skipped with a warning, so one row never
            // stops the others.
            return true;
        }

        #endregion

    }
}
