/*
 * Turns rows of payment details into company payees and declares enums that name numeric codes
 * from the source data. PopulatePayees handles one row: cheque rows are skipped, while other rows
 * become a payee named after the employee and carrying bank details, and the employee's attachment
 * with the row's AEOID is linked to that payee. Bank name and branch come from a second query
 * through _t2dataDBConnection, keyed by sort code. The method returns true in every case, so a
 * skipped row looks the same as a stored one.
 */
#region

using System;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.GarnoTec.Extensions;
using BRAROZO.Payroll.Migration.Products.GarnoTec.IPPModels;
using MoreLinq;
using File = System.IO.File;
using Path = System.IO.Path;

#endregion

namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Services
{
    public partial class SourceService
    {
        #region populate methods

        /// <summary>
        /// Reads the reader's current row, so the caller must already have advanced it; only the
        /// first payroll whose Employees holds the row's EeID gets a payee, since both branches
        /// after a match leave the loop.
        /// </summary>
        private bool PopulatePayees(CommonCompany commonCompany, System.Data.Common.DbDataReader dataReader)
        {
            int payMethod = dataReader.Read<int>("PayMethod", default(int));
            // Cheque is 3 in IPPPaymentMethod, so BACS (1), Giro (2), Cash (4) and any other code
            // all lead to a payee.
            if (payMethod != (int)IPPPaymentMethod.Cheque)
            {
                CommonEmployee commonEmployee = null;
                foreach (CommonPayroll commonPayroll in commonCompany.Payrolls)
                {
                    commonEmployee = commonPayroll.Employees.Item(dataReader.Read<int>("EeID", default(int)), false, true);

                    if (commonEmployee != null)
                    {
                        // Keys the payee one past the current count, so with three payees it asks
                        // for key 4.
                        var commonPayee = commonCompany.Payees.Item(commonCompany.Payees.Count + 1, true, true);

                        // A null Reference still gives a name ending in a hyphen, such as E001-.
                        commonPayee.Name = commonEmployee.Code + "-" + dataReader.Read<string>("Reference", null);
                        commonPayee.BankAccount.AccountName = dataReader.Read<string>("BankAcName", null);
                        commonPayee.BankAccount.Reference1 = dataReader.Read<string>("BldgSocRef", null);

                        commonPayee.BankAccount.Bank.SortCode = dataReader.Read<string>("BankCode", null);
                        commonPayee.BankAccount.AccountNo = dataReader.Read<string>("BankAcNo", null);

                        if (commonPayee.BankAccount.Bank.SortCode != null)
                        {
                            // The sort code is matched against the FirstName column of
                            // tblContacts, and SecondName and City are taken as the bank name and
                            // branch.
                            string commandText = "SELECT SecondName, City FROM tblContacts WHERE FirstName = " + Utils.GetSqlStringForStringDataType(commonPayee.BankAccount.Bank.SortCode);
                            // When OpenReader returns false, bank name and branch are left as they
                            // were.
                            if (_t2dataDBConnection.OpenReader(ref _t2dataDBReader, commandText, _isSQLT2Data, true))
                            {
                                commonPayee.BankAccount.Bank.Name = _t2dataDBReader.Read<string>("SecondName", null);
                                commonPayee.BankAccount.Bank.BranchName = _t2dataDBReader.Read<string>("City", null);
                            }
                        }

                        var commonEmployeeAttachment = commonEmployee.Attachments.Item(dataReader.Read<int>("AEOID", default(int)), false, true);

                        // The payee stays created even when the employee has no attachment with
                        // this AEOID; it is just not linked.
                        if (commonEmployeeAttachment == null)
                            break;

                        commonEmployeeAttachment.PayeeId = commonPayee.Id;
                        break;
                    }
                }



            }

            return true;
        }

        #endregion populate methods

        #region enums

        #region AEO Worker Status

        public enum IPPAEWorkerStatus
        {
            None,
            EligibleJobHolder,
            NonEligibleJobHolder,
            EntitledWorker,
            Exclude
        }

        #endregion AEO Worker Status

        #region Statutory Leave Type

        /// <summary>
        /// No explicit values, so NoAbsence is 0 and SNCP is 12.
        /// </summary>
        public enum IPPStatutoryLeaveType
        {
            NoAbsence,
            SAP,
            SMP,
            OSPPA,
            OSPPB,
            SSP,
            Other,
            ASPPA,
            ASPPB,
            ShPPA,
            ShPPB,
            SPBP,
            SNCP
        }

        #endregion

        #region Payment Method

        public enum IPPPaymentMethod
        {
            BACS = 1,
            Giro,
            Cheque,
            Cash
        }

        #endregion Payment Method

        #region Attachment Type
        /// <summary>
        /// Implicit values run from CCAEO = 1 to WCTAEO = 17; inserting a member shifts every later
        /// code.
        /// </summary>
        public enum IPPAttachmentType
        {
            CCAEO = 1,
            CTAEO,
            DEOCSA,
            ISDN,
            NPAEO,
            PAEO,
            JAEO,
            MAEO,
            SCAO,
            SCMA,
            SEA,
            FAEO,
            DEOCMS,
            DEA,
            DEAHIGHER,
            FPAEO,
            WCTAEO
        }

        #endregion Attachment Type

        #region Feed Type
        /// <summary>
        /// The values are sparse source codes, so each member must keep its exact number.
        /// </summary>
        private enum IPPFeedType
        {
            None = 0,
            Now = 2,
            ThePeoplesPension = 3,
            NEST = 4,
            ScottishWidowsAssistMe = 5,
            AegonTiers1And2 = 6,
            ScottishLife = 9,
            ThePensionsTrust = 14,
            AegonTiers3And5 = 21,
            NESTDirectFeed = 24,
            StandardLifeG2G = 37,
            PAPDISVersion1 = 40,
            ScottishWidowsFilePort = 41,
            PensionSync = 42,
            UserDefinedFeed = 50,
            PAPDISVersion2 = 52
        }
        #endregion

        #region Pension Types
        /// <summary>
        /// COMP to APPSHP take 1 to 12 implicitly and SACRIFICE is set to 14, so 13 has no name.
        /// </summary>
        private enum IPPPensionType
        {
            COMP = 1,
            COSR,
            GPP,
            APP,
            PP,
            AVC,
            FSAVC,
            CIMP,
            COP,
            SHP,
            COMPSHP,
            APPSHP,
            SACRIFICE = 14
        }
        #endregion

        #region PensionSyncProviderID
        private enum PensionSyncProviderID
        {
            NST = 1,
            LGS,
            TPP,
            SMP,
            NOW,
            AVC
        }
        #endregion

        #region EeStarter_Type
        private enum EeStarter_Type
        {
            None = 0,
            P46 = 1,
            P45_3 = 2,
            P46_Pen = 3,
            P46_Expat = 4
        }
        #endregion

        #region EVCStatus
        public enum IPPEVCStatus
        {
            OptedIn = 0,
            OptedOut = 1
        }
        #endregion
        #endregion Enums--------------------------------
    }
}
