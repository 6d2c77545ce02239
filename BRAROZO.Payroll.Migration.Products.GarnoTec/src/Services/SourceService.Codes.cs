using System;

namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// The kind of a source pay component; SourcePayComponent names only Adjustment.
        /// </summary>
        public enum TypeEnum
        {
            Adjustment
        }

        /// <summary>
        /// A source pay component's rate; nothing reads its members.
        /// </summary>
        [Serializable]
        public class Rate
        {
        }

        /// <summary>
        /// A pay component's rate type (PCRateType): standard is 0, as IsOnlySalary reads it.
        /// </summary>
        private enum CONE_EeRec_ValueType
        {
            EvRateType_Standard = 0
        }

        /// <summary>
        /// A subcontractor's business type (BusinessTypeID), numbered as ToSubcontractorType reads it.
        /// </summary>
        private enum EeEmploy_Type
        {
            Partnership = 2,
            Company = 4
        }

        /// <summary>
        /// A student loan's plan type (PlanType): plans 1, 2 and 4 keep their number; the
        /// postgraduate loan takes 3, the number no plan has.
        /// </summary>
        private enum AttachmentOrder_LoanType
        {
            PlanPlusPostgraduateLoan = 3
        }

        /// <summary>
        /// An employee's directorship (EmentStatus); 0 is not a director.
        /// </summary>
        private enum Employee_DirectorStatus
        {
            Director = 1,
            AlternativeDirector = 2
        }
    }
}
