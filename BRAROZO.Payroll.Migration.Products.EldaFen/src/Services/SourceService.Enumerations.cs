/*
 * Holds the enumerations that the source service uses, plus a mapper from the local pension file
 * include setting to the common payroll API's matching value. The mapper is a plain switch with no
 * shared state. Explicitly numbered enums keep their values whatever the member order, while
 * implicitly numbered ones depend on declaration order.
 */
using System.Data.OleDb;
using Microsoft.Win32;
using BRAROZO.Payroll.Migration.Products.EldaFen.Extensions;
using CommonUtils = BRAROZO.Payroll.Migration.CommonAPI.CommonUtils;
using Path = System.IO.Path;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;

namespace BRAROZO.Payroll.Migration.Products.EldaFen.Services
{
    public partial class SourceService
    {

        private Migration.CommonAPI.Payroll.PensionFundFileTypeInclude FileTypeIncludeFromBusiness(FileTypeInclude type)
        {
            switch (type)
            {
                case FileTypeInclude.None:
                    return CommonAPI.Payroll.PensionFundFileTypeInclude.None;
                case FileTypeInclude.AllEmployees:
                    return CommonAPI.Payroll.PensionFundFileTypeInclude.AllEmployees;
                case FileTypeInclude.ThisFundOnly:
                    return CommonAPI.Payroll.PensionFundFileTypeInclude.ThisFundOnly;
                case FileTypeInclude.ThisFundAndNoFund:
                    return CommonAPI.Payroll.PensionFundFileTypeInclude.ThisFundAndNoFund;
                // Any value outside the four named members, such as 0 cast to FileTypeInclude,
                // maps to ThisFundOnly.
                default:
                    return CommonAPI.Payroll.PensionFundFileTypeInclude.ThisFundOnly;
            }
        }

        /// <summary>
        /// Every member has an explicit number, so reordering the members leaves each value
        /// unchanged.
        /// </summary>
        private enum EmployeeDefaultsFieldID
        {
            None = 0,
            Title = 1,
            DepartmentNo = 2,
            Male = 3,
            Status = 4,
            TaxCode = 5,
            Week1 = 6,
            NICode = 7,
            Director = 8,
            PayPeriod = 9,
            PayMethod = 10,
            NetPayRounding = 11,
            AccessLevel = 12,
            Salary = 13,
            AccountGroups = 14,
            NextPayPeriod = 15,
            HolidayPeriod = 16,
            HolidayRate = 17,
            HolidayEntitlement = 18,
            HolidayLeft = 19,
            SconNumber = 20,
            JobTitle = 21,
            MaritalStatus = 22
        }


        private enum FileTypeInclude
        {
            /// <summary>
            /// None is -1 and no member is numbered 0, so a zero value reaches the mapper's default
            /// branch.
            /// </summary>
            None = -1,
            AllEmployees = 1,
            ThisFundOnly = 2,
            ThisFundAndNoFund = 3
        }

        public enum AttachmentOrderType
        {
            /// <summary>
            /// Values are implicit, running from 0 for the first member to 10 for the last, so
            /// inserting a member shifts every later value.
            /// </summary>
            CouncilTax,
            EarningsArrestmentScotland,
            DEO,
            Fine,
            PriorityOrder,
            NonPriorityOrder,
            AdminFee,
            DEOPEP,
            DEA,
            DEAFixed,
            CouncilTaxWales
        }

        private enum IPBPensionProvider
        {
            None = -1,
            NEST = 1,
            Aegon,
            Aviva,
            /// <summary>
            /// A member without a number takes the previous value plus one, which gives 1 to 3 and
            /// 5 to 12 across this enum, and no member has the value 4.
            /// </summary>
            FriendsLife = 5,
            NowPensions,
            PeoplesPension,
            ScottishWidows,
            StandardLifeG2G,
            RoyalLondon,
            ISLPencoms,
            StandardLifeWPH
        }
    }
}
