/*
 * Pulls opening balances, auto-enrolment pension details, attachment orders and employee rates out
 * of Quanelin data and copies them into the common company and employee objects. Opening balances
 * come from a request to the payroll endpoint built from a fixed export layout. The other methods
 * send no requests: they read values by fixed position from employee exports already held in
 * _quanelinGetEmployeeResponseEmployees and _quanelinGetEmployeeResponseComponents. Those fields,
 * the company's pension funds and rates, and _componentNumberToAdjustmentId must be filled before
 * the method that reads them runs. Attachment types go through GetCommonAttachmentType, and the
 * mapped type then decides how protected earnings are stored.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Quanelin.Extensions;
using BRAROZO.Payroll.Migration.Products.Quanelin.Objects;
using System;
using System.Xml.XPath;
using System.Linq;

namespace BRAROZO.Payroll.Migration.Products.Quanelin.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Requests the company opening balance export for one payroll number and returns the
        /// deserialised response. It returns null when building, sending or converting the request
        /// throws; the failure is only logged as a warning, so callers must test for null rather
        /// than catch.
        /// </summary>
        private QuanelinGetPayrollResponse GetOpeningBalances(int payrollNumber)
        {
            QuanelinGetPayrollResponse cmdResponse = null;
            try
            {
                Client client = Client.Instance();
                // The array length is fixed at 15 and must match the number of slots filled below.
                // Adding a variable without enlarging the array throws IndexOutOfRangeException,
                // which the catch turns into a logged warning and a null result.
                ExportLayoutPayroll exportLayout = new ExportLayoutPayroll
                {
                    ExportVariables = new ExportVariable[15]
                };

                // Variables are requested by number, each with 0 as the second argument. The
                // numbers are not contiguous (5349 jumps to 5354, 5358 to 5366), so new entries
                // cannot be derived from a range.
                exportLayout.ExportVariables[0] = new ExportVariable(5342, 0);
                exportLayout.ExportVariables[1] = new ExportVariable(5343, 0);
                exportLayout.ExportVariables[2] = new ExportVariable(5344, 0);
                exportLayout.ExportVariables[3] = new ExportVariable(5345, 0);
                exportLayout.ExportVariables[4] = new ExportVariable(5346, 0);
                exportLayout.ExportVariables[5] = new ExportVariable(5347, 0);
                exportLayout.ExportVariables[6] = new ExportVariable(5348, 0);
                exportLayout.ExportVariables[7] = new ExportVariable(5349, 0);
                exportLayout.ExportVariables[8] = new ExportVariable(5354, 0);
                exportLayout.ExportVariables[9] = new ExportVariable(5355, 0);
                exportLayout.ExportVariables[10] = new ExportVariable(5356, 0);
                exportLayout.ExportVariables[11] = new ExportVariable(5357, 0);
                exportLayout.ExportVariables[12] = new ExportVariable(5358, 0);
                exportLayout.ExportVariables[13] = new ExportVariable(5366, 0);
                exportLayout.ExportVariables[14] = new ExportVariable(5367, 0);

                exportLayout.BaseFileType = 40;

                QuanelinGetPayrollRequest request = new QuanelinGetPayrollRequest(exportLayout, payrollNumber);
                // Serialising with ToQuanelinJsonString, posting to Client.PayrollEndpoint and
                // converting Content with JConvert all sit inside the try, so a failed conversion
                // is handled the same way as a failed post.
                cmdResponse = client.PostResponse(Client.PayrollEndpoint, request.ToQuanelinJsonString()).Content.JConvert<QuanelinGetPayrollResponse>();
            }
            catch (Exception exc)
            {
                // The payroll number and all exception messages go into the common audit at
                // Warning level. The exception is swallowed here, not rethrown.
                _commonAudit.Add(string.Format("Exception getting company opening balance details from Quanelin payroll number {0}. Exception message: {1}", payrollNumber, exc.GetAllExceptionMessages()), APIAuditLevel.Warning);
                cmdResponse = null;
            }
            return cmdResponse;
        }

        public bool GetCostCentres(CommonCompany commonCompany)
        {
            return true;
        }

        /// <summary>
        /// Copies auto-enrolment and pension values for one employee from fixed export positions.
        /// Fund number, worker status, deferral date, opt-out date and opt-out reference are copied
        /// in every case. Join, auto-enrolment and opt-in dates and the qualifying-scheme flag are
        /// set only when IsEmployeePensionSet accepts the fund number. Always returns true.
        /// </summary>
        private bool PopulateEmployeeAEDetails(CommonEmployeePensionDetails commonEmployeePensionDetails, CommonCompany commonCompany, GetEmployeesExport getEmployeesExport)
        {
            commonEmployeePensionDetails.PensionFundNo = getEmployeesExport.ExportVariableValues[61].Value.ToInt(0);
            commonEmployeePensionDetails.AutoEnrolmentStatus = getEmployeesExport.ExportVariableValues[63].Value.ToInt().ToAeWorkerStatus();
            commonEmployeePensionDetails.DeferralDate = getEmployeesExport.ExportVariableValues[64].Value.ToDateTime();
            commonEmployeePensionDetails.OptOutDate = getEmployeesExport.ExportVariableValues[65].Value.ToDateTime();
            commonEmployeePensionDetails.OptOutReferenceNo = getEmployeesExport.ExportVariableValues[66].Value;
            // IsInAPension depends on the fund number alone, so position 61 must be read before
            // this test.
            commonEmployeePensionDetails.IsInAPension = IsEmployeePensionSet(commonEmployeePensionDetails.PensionFundNo); 
            if (commonEmployeePensionDetails.IsInAPension)
            {               
                commonEmployeePensionDetails.AutoEnrolmentDate = getEmployeesExport.ExportVariableValues[67].Value.ToDateTime();
                commonEmployeePensionDetails.OptInDate = getEmployeesExport.ExportVariableValues[68].Value.ToDateTime();
                commonEmployeePensionDetails.JoinDate = getEmployeesExport.ExportVariableValues[62].Value.ToDateTime();
                // PensionEffectiveDate is not read from the export; it copies AutoEnrolmentDate,
                // so this line must stay after the AutoEnrolmentDate assignment.
                commonEmployeePensionDetails.PensionEffectiveDate = commonEmployeePensionDetails.AutoEnrolmentDate;
                // The fund number is looked up in the company's PensionFunds, so company pension
                // funds must be loaded before this method runs. The employee's qualifying-scheme
                // flag is taken from that fund.
                commonEmployeePensionDetails.MemberOfQualifyingScheme = commonCompany.PensionFunds.Item(commonEmployeePensionDetails.PensionFundNo, false, true).QualifyingScheme;
            }
            return true;
        }

        /// <summary>
        /// Adds up to six attachment orders to the employee from the matching export. Each order
        /// takes eight consecutive values starting at 321 + 8 × (order − 1): reference, type, apply
        /// from, apply until, total to pay, previously paid, deduction and protected earnings. For
        /// order 4 that is positions 345 to 352, with the type at 346. Always returns true.
        /// </summary>
        public bool GetEmployeeAttachments(CommonEmployee commonEmployee)
        {
            GetEmployeesExport getEmployeesExport = null;
            // The first export whose EmployeeNumber equals the employee's number is used; later
            // exports with the same number are ignored.
            foreach (GetEmployeesExport employeeExport in _quanelinGetEmployeeResponseEmployees.GetEmployeesExport)
                if (employeeExport.EmployeeNumber == commonEmployee.EmployeeNo)
                {
                    getEmployeesExport = employeeExport;
                    break;
                }

            //Main AO - AttachmentNumber 1 
            int attachmentType = getEmployeesExport.ExportVariableValues[322].Value.ToInt();//Type
            // A slot whose type converts to 0 or less is skipped, but the later slots are still
            // checked, so an empty first slot does not stop the second from being added.
            if (attachmentType > 0)
            {
                // The key is one more than the current count, so attachments are numbered in the
                // order they are added. If slot 1 is empty and the employee held no attachments,
                // slot 2 is requested with key 1.
                CommonEmployeeAttachment mainAttachment = commonEmployee.Attachments.Item(commonEmployee.Attachments.Count + 1, true, true);
                mainAttachment.EmployeeID = commonEmployee.EmployeeNo;
                mainAttachment.Reference = getEmployeesExport.ExportVariableValues[321].Value;//AttachmentRef
                mainAttachment.Type = GetCommonAttachmentType((QuanelinAttachmentType)attachmentType);
                // Description is the name of the mapped common type, not text taken from the
                // export.
                mainAttachment.Description = mainAttachment.Type.ToString();
                mainAttachment.ApplyFrom = getEmployeesExport.ExportVariableValues[323].Value.ToDateTime();//Apply From
                mainAttachment.ApplyUntil = getEmployeesExport.ExportVariableValues[324].Value.ToDateTime();//Apply Until
                // No issue date is read from the export, so IssueDate repeats the apply-from date.
                mainAttachment.IssueDate = mainAttachment.ApplyFrom;
                mainAttachment.TotalAmountToPay = getEmployeesExport.ExportVariableValues[325].Value.ToDecimal();//Total Amount To Pay
                mainAttachment.AmountPreviouslyPaid = getEmployeesExport.ExportVariableValues[326].Value.ToDecimal();//Amount Previously Paid
                // Every order gets the Standard payment method, whatever its source type.
                mainAttachment.DeductionPaymentMethod = AttachmentPaymentMethod.Standard;
                mainAttachment.Deduction = getEmployeesExport.ExportVariableValues[327].Value.ToDecimal();//Deduction
                // Must come after Type is set, because the protected-earnings rule switches on the
                // mapped common type. For the percentage types, the exported protected earnings
                // value is discarded.
                PopulateProtectedEarningsIsPercentageAndAmount(mainAttachment, getEmployeesExport.ExportVariableValues[328].Value.ToDecimal());//Protected Earnings
                mainAttachment.WarnIfCalcMethodCanBeStandardInProduct = true;
            }

            //Secondary AO Attachment - AttachmentNo 2 
            if (getEmployeesExport.ExportVariableValues[330].Value.ToInt() > 0)
            {
                // Same layout as the first order, shifted by eight: reference at 329, type at 330
                // and protected earnings at 336. The type value is read twice, once for the test
                // and once for the mapping.
                CommonEmployeeAttachment newEmployeeAttachment = commonEmployee.Attachments.Item(commonEmployee.Attachments.Count + 1, true, true);
                newEmployeeAttachment.EmployeeID = commonEmployee.EmployeeNo;
                newEmployeeAttachment.Reference = getEmployeesExport.ExportVariableValues[329].Value;//Attachment Ref 2
                newEmployeeAttachment.Type = GetCommonAttachmentType((QuanelinAttachmentType)getEmployeesExport.ExportVariableValues[330].Value.ToInt());
                newEmployeeAttachment.Description = newEmployeeAttachment.Type.ToString();
                newEmployeeAttachment.ApplyFrom = getEmployeesExport.ExportVariableValues[331].Value.ToDateTime();//Apply From 2
                newEmployeeAttachment.ApplyUntil = getEmployeesExport.ExportVariableValues[332].Value.ToDateTime();//Apply Until 2
                newEmployeeAttachment.IssueDate = newEmployeeAttachment.ApplyFrom;
                newEmployeeAttachment.TotalAmountToPay = getEmployeesExport.ExportVariableValues[333].Value.ToDecimal();//Total Amount To Pay 2
                newEmployeeAttachment.AmountPreviouslyPaid = getEmployeesExport.ExportVariableValues[334].Value.ToDecimal();//Amount Previously Paid 2
                newEmployeeAttachment.DeductionPaymentMethod = AttachmentPaymentMethod.Standard;
                newEmployeeAttachment.Deduction = getEmployeesExport.ExportVariableValues[335].Value.ToDecimal();//Deduction 2
                PopulateProtectedEarningsIsPercentageAndAmount(newEmployeeAttachment, getEmployeesExport.ExportVariableValues[336].Value.ToDecimal());//Protected Earnings 2
                newEmployeeAttachment.WarnIfCalcMethodCanBeStandardInProduct = true;
            }

            //Secondary AO Attachment - AttachmentNo 3
            if (getEmployeesExport.ExportVariableValues[338].Value.ToInt() > 0)
            {
                // Third order: positions 337 to 344, with the type at 338.
                CommonEmployeeAttachment newEmployeeAttachment = commonEmployee.Attachments.Item(commonEmployee.Attachments.Count + 1, true, true);
                newEmployeeAttachment.EmployeeID = commonEmployee.EmployeeNo;
                newEmployeeAttachment.Reference = getEmployeesExport.ExportVariableValues[337].Value;//Attachment Ref 3
                newEmployeeAttachment.Type = GetCommonAttachmentType((QuanelinAttachmentType)getEmployeesExport.ExportVariableValues[338].Value.ToInt());
                newEmployeeAttachment.Description = newEmployeeAttachment.Type.ToString();
                newEmployeeAttachment.ApplyFrom = getEmployeesExport.ExportVariableValues[339].Value.ToDateTime();//Apply From 3
                newEmployeeAttachment.ApplyUntil = getEmployeesExport.ExportVariableValues[340].Value.ToDateTime();//Apply Until 3
                newEmployeeAttachment.IssueDate = newEmployeeAttachment.ApplyFrom;
                newEmployeeAttachment.TotalAmountToPay = getEmployeesExport.ExportVariableValues[341].Value.ToDecimal();//Total Amount To Pay 3
                newEmployeeAttachment.AmountPreviouslyPaid = getEmployeesExport.ExportVariableValues[342].Value.ToDecimal();//Amount Previously Paid 3
                newEmployeeAttachment.DeductionPaymentMethod = AttachmentPaymentMethod.Standard;
                newEmployeeAttachment.Deduction = getEmployeesExport.ExportVariableValues[343].Value.ToDecimal();//Deduction 3
                PopulateProtectedEarningsIsPercentageAndAmount(newEmployeeAttachment, getEmployeesExport.ExportVariableValues[344].Value.ToDecimal());//Protected Earnings 3
                newEmployeeAttachment.WarnIfCalcMethodCanBeStandardInProduct = true;
            }

            //Secondary AO Attachment - AttachmentNo 4
            if (getEmployeesExport.ExportVariableValues[346].Value.ToInt() > 0)
            {
                CommonEmployeeAttachment newEmployeeAttachment = commonEmployee.Attachments.Item(commonEmployee.Attachments.Count + 1, true, true);
                newEmployeeAttachment.EmployeeID = commonEmployee.EmployeeNo;
                newEmployeeAttachment.Reference = getEmployeesExport.ExportVariableValues[345].Value;//Attachment Ref 4
                newEmployeeAttachment.Type = GetCommonAttachmentType((QuanelinAttachmentType)getEmployeesExport.ExportVariableValues[346].Value.ToInt());
                newEmployeeAttachment.Description = newEmployeeAttachment.Type.ToString();
                newEmployeeAttachment.ApplyFrom = getEmployeesExport.ExportVariableValues[347].Value.ToDateTime();//Apply From 4
                newEmployeeAttachment.ApplyUntil = getEmployeesExport.ExportVariableValues[348].Value.ToDateTime();//Apply Until 4
                newEmployeeAttachment.IssueDate = newEmployeeAttachment.ApplyFrom;
                newEmployeeAttachment.TotalAmountToPay = getEmployeesExport.ExportVariableValues[349].Value.ToDecimal();//Total Amount To Pay 4
                newEmployeeAttachment.AmountPreviouslyPaid = getEmployeesExport.ExportVariableValues[350].Value.ToDecimal();//Amount Previously Paid 4
                newEmployeeAttachment.DeductionPaymentMethod = AttachmentPaymentMethod.Standard;
                newEmployeeAttachment.Deduction = getEmployeesExport.ExportVariableValues[351].Value.ToDecimal();//Deduction 4
                PopulateProtectedEarningsIsPercentageAndAmount(newEmployeeAttachment, getEmployeesExport.ExportVariableValues[352].Value.ToDecimal());//Protected Earnings 4
                newEmployeeAttachment.WarnIfCalcMethodCanBeStandardInProduct = true;
            }

            //Secondary AO Attachment - AttachmentNo 5
            if (getEmployeesExport.ExportVariableValues[354].Value.ToInt() > 0)
            {
                // Fifth order: positions 353 to 360, with the type at 354.
                CommonEmployeeAttachment newEmployeeAttachment = commonEmployee.Attachments.Item(commonEmployee.Attachments.Count + 1, true, true);
                newEmployeeAttachment.EmployeeID = commonEmployee.EmployeeNo;
                newEmployeeAttachment.Reference = getEmployeesExport.ExportVariableValues[353].Value;//Attachment Ref 5
                newEmployeeAttachment.Type = GetCommonAttachmentType((QuanelinAttachmentType)getEmployeesExport.ExportVariableValues[354].Value.ToInt());
                newEmployeeAttachment.Description = newEmployeeAttachment.Type.ToString();
                newEmployeeAttachment.ApplyFrom = getEmployeesExport.ExportVariableValues[355].Value.ToDateTime();//Apply From 5
                newEmployeeAttachment.ApplyUntil = getEmployeesExport.ExportVariableValues[356].Value.ToDateTime();//Apply Until 5
                newEmployeeAttachment.IssueDate = newEmployeeAttachment.ApplyFrom;
                newEmployeeAttachment.TotalAmountToPay = getEmployeesExport.ExportVariableValues[357].Value.ToDecimal();//Total Amount To Pay 5
                newEmployeeAttachment.AmountPreviouslyPaid = getEmployeesExport.ExportVariableValues[358].Value.ToDecimal();//Amount Previously Paid 5
                newEmployeeAttachment.DeductionPaymentMethod = AttachmentPaymentMethod.Standard;
                newEmployeeAttachment.Deduction = getEmployeesExport.ExportVariableValues[359].Value.ToDecimal();//Deduction 5
                PopulateProtectedEarningsIsPercentageAndAmount(newEmployeeAttachment, getEmployeesExport.ExportVariableValues[360].Value.ToDecimal());//Protected Earnings 5
                newEmployeeAttachment.WarnIfCalcMethodCanBeStandardInProduct = true;
            }

            //Secondary AO Attachment - AttachmentNo 6
            if (getEmployeesExport.ExportVariableValues[362].Value.ToInt() > 0)
            {
                // Sixth and last order: positions 361 to 368. This method reads no later
                // positions.
                CommonEmployeeAttachment newEmployeeAttachment = commonEmployee.Attachments.Item(commonEmployee.Attachments.Count + 1, true, true);
                newEmployeeAttachment.EmployeeID = commonEmployee.EmployeeNo;
                newEmployeeAttachment.Reference = getEmployeesExport.ExportVariableValues[361].Value;//Attachment Ref 6
                newEmployeeAttachment.Type = GetCommonAttachmentType((QuanelinAttachmentType)getEmployeesExport.ExportVariableValues[362].Value.ToInt());
                newEmployeeAttachment.Description = newEmployeeAttachment.Type.ToString();
                newEmployeeAttachment.ApplyFrom = getEmployeesExport.ExportVariableValues[363].Value.ToDateTime();//Apply From 6
                newEmployeeAttachment.ApplyUntil = getEmployeesExport.ExportVariableValues[364].Value.ToDateTime();//Apply Until 6
                newEmployeeAttachment.IssueDate = newEmployeeAttachment.ApplyFrom;
                newEmployeeAttachment.TotalAmountToPay = getEmployeesExport.ExportVariableValues[365].Value.ToDecimal();//Total Amount To Pay 6
                newEmployeeAttachment.AmountPreviouslyPaid = getEmployeesExport.ExportVariableValues[366].Value.ToDecimal();//Amount Previously Paid 6
                newEmployeeAttachment.DeductionPaymentMethod = AttachmentPaymentMethod.Standard;
                newEmployeeAttachment.Deduction = getEmployeesExport.ExportVariableValues[367].Value.ToDecimal();//Deduction
                PopulateProtectedEarningsIsPercentageAndAmount(newEmployeeAttachment, getEmployeesExport.ExportVariableValues[368].Value.ToDecimal());//Protected Earnings 6
                newEmployeeAttachment.WarnIfCalcMethodCanBeStandardInProduct = true;
            }
            return true;
        }

        /// <summary>
        /// Sets how protected earnings are stored on an attachment whose Type is already mapped.
        /// Csa2012, Dea and DeaHigher get a fixed 60 flagged as a percentage, and every other type
        /// takes the exported value as an amount. For example, a CMEC order maps to Csa2012, so an
        /// exported 150.00 becomes 60 with ProtectedEarningsIsPercentage true, while a CSA order
        /// keeps 150.00 with the flag false.
        /// </summary>
        private void PopulateProtectedEarningsIsPercentageAndAmount(CommonEmployeeAttachment commonEmployeeAttachment, decimal protectedEarningsFromDb)
        {
            switch (commonEmployeeAttachment.Type)
            {
                case AttachmentOrderType.Csa2012:
                case AttachmentOrderType.Dea:
                case AttachmentOrderType.DeaHigher:
                    commonEmployeeAttachment.ProtectedEarningsIsPercentage = true;
                    commonEmployeeAttachment.ProtectedEarnings = 60;
                    break;
                default:
                    commonEmployeeAttachment.ProtectedEarningsIsPercentage = false;
                    commonEmployeeAttachment.ProtectedEarnings = protectedEarningsFromDb;
                    break;
            }
        }

        /// <summary>
        /// Maps a Quanelin attachment type to a common AttachmentOrderType with a single switch.
        /// The mapping is many-to-one: Fine gives Aeo, the same as the starting value, and
        /// ScottishCMATax and ScottishCMANoTax both give Cma. The result sets the attachment's Type
        /// and so also decides the protected-earnings rule.
        /// </summary>
        private AttachmentOrderType GetCommonAttachmentType(QuanelinAttachmentType quanelinAttachmentType)
        {
            // Any Quanelin type not listed below, including undefined numeric values, maps to a
            // plain AttachmentOrder.
            AttachmentOrderType commonAttachmentType = AttachmentOrderType.Aeo;
            switch (quanelinAttachmentType)
            {
                case QuanelinAttachmentType.CCAEO:
                    commonAttachmentType = AttachmentOrderType.CcPost92;
                    break;
                case QuanelinAttachmentType.CTO:
                    commonAttachmentType = AttachmentOrderType.Ctaeo;
                    break;
                case QuanelinAttachmentType.ScottishAE:
                    commonAttachmentType = AttachmentOrderType.Ea;
                    break;
                case QuanelinAttachmentType.Fine:
                    commonAttachmentType = AttachmentOrderType.Aeo;
                    break;
                case QuanelinAttachmentType.DWPLower:
                    commonAttachmentType = AttachmentOrderType.Dea;
                    break;
                case QuanelinAttachmentType.DWPHigher:
                    commonAttachmentType = AttachmentOrderType.DeaHigher;
                    break;
                case QuanelinAttachmentType.WelshAE:
                    commonAttachmentType = AttachmentOrderType.CtaeoWales;
                    break;
                case QuanelinAttachmentType.AEOPriority:
                    commonAttachmentType = AttachmentOrderType.AeoP;
                    break;
                case QuanelinAttachmentType.AEONon:
                    commonAttachmentType = AttachmentOrderType.AeoNp;
                    break;
                case QuanelinAttachmentType.CSA:
                    commonAttachmentType = AttachmentOrderType.Csa;
                    break;
                case QuanelinAttachmentType.ScottishCMATax:
                case QuanelinAttachmentType.ScottishCMANoTax:
                    commonAttachmentType = AttachmentOrderType.Cma;
                    break;
                case QuanelinAttachmentType.CMEC:
                    commonAttachmentType = AttachmentOrderType.Csa2012;
                    break;
                // DWP maps to DeaFixed, which is not one of the percentage types. DWP orders
                // therefore keep their exported protected earnings, while DWPLower and DWPHigher
                // get 60 percent.
                case QuanelinAttachmentType.DWP:
                    commonAttachmentType = AttachmentOrderType.DeaFixed;
                    break;
            }
            return commonAttachmentType;
        }

        /// <summary>
        /// Rebuilds the employee's rate list from the matching export in the components response.
        /// Values are read in blocks of five. Each block's component number is mapped through
        /// _componentNumberToAdjustmentId to a company rate Id, and a rate is added only when the
        /// company holds a rate with that Id. Always returns true.
        /// </summary>
        public bool GetEmployeeRates(CommonEmployee commonEmployee)
        {
            GetEmployeesExport getEmployeesExport = null;
            // When the components response is null, EmployeeRates is left as it was, not cleared.
            if (_quanelinGetEmployeeResponseComponents != null)
            {
                // The first export whose EmployeeNumber matches is used. If no export matches,
                // getEmployeesExport stays null and the employee is left with no rates.
                foreach (GetEmployeesExport employeeExport in _quanelinGetEmployeeResponseComponents.GetEmployeesExport)
                    if (employeeExport.EmployeeNumber == commonEmployee.EmployeeNo)
                    {
                        getEmployeesExport = employeeExport;
                        break;
                    }

                // The list is replaced before any block is read, so rates the employee held before
                // are discarded. The new list is owned by commonEmployee.
                commonEmployee.EmployeeRates = new CommonDataList<CommonEmployeeRate, CommonEmployee>(commonEmployee);
                // The block count uses integer division, so leftover values are ignored: 12 values
                // give 2 blocks covering positions 0 to 9, and positions 10 and 11 are never read.
                // The null test in the condition ends the loop at once when no export matched.
                for (int exportVarIndex = 0; getEmployeesExport != null && exportVarIndex < getEmployeesExport.ExportVariableValues.Length / 5; exportVarIndex++)
                {
                    // Within a block, offset 0 is not read; offset 1 is the component number, 2
                    // the value, 3 the hours and 4 the value to date. For the third block,
                    // exportVariableIndex is 10 and these fields sit at 11 to 14.
                    int exportVariableIndex = exportVarIndex * 5;
                    int componentNumber = getEmployeesExport.ExportVariableValues[exportVariableIndex + 1].Value.ToInt();
                    // Component numbers are not company rate Ids. This map converts them, so it
                    // must be filled before rates are read.
                    int adjustmentId = _componentNumberToAdjustmentId[componentNumber];

                    // FirstOrDefault takes the first company rate with the adjustment Id, so
                    // company rates must already be loaded; a later rate with the same Id is never
                    // used.
                    CommonRate commonRate = commonEmployee.Payroll.Company.CompanyRates.FirstOrDefault(compRate => compRate.Id == adjustmentId);
                    // A block whose adjustment Id has no company rate is skipped with no audit
                    // entry.
                    if (commonRate != null)
                    {
                        // Id and Code come from the company rate; hours, value and value to date
                        // come from the export block, where the value sits before the hours.
                        CommonEmployeeRate newEmployeeRate = new CommonEmployeeRate
                        {
                            Id = commonRate.Id,
                            Hours = getEmployeesExport.ExportVariableValues[exportVariableIndex + 3].Value.ToDecimal(),
                            Value = getEmployeesExport.ExportVariableValues[exportVariableIndex + 2].Value.ToDecimal(),
                            ValueToDate = getEmployeesExport.ExportVariableValues[exportVariableIndex + 4].Value.ToDecimal(),
                            Code = commonRate.Code
                        };

                        commonEmployee.EmployeeRates.Add(newEmployeeRate);
                    }
                }
            }
            return true;
        }
    }
}
