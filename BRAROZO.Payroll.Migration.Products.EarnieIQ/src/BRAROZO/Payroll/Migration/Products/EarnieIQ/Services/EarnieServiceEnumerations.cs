#region Using Directives
using System;
using System.Linq;
#endregion

namespace BRAROZO.Payroll.Migration.Products.EarnieIQ.Services
{
   #region Enumerations

   #region Other Enumerations
   /// <summary>
   /// Enumeration of possible Adjustment Calculation Basis
   /// </summary>
   public enum AdjustmentCalculationBasis
   {
      /// <summary>
      /// Members carry no explicit values, so each one's number is its position from 0. Inserting
      /// or reordering members changes the numbers of all later ones.
      /// </summary>
      OnActualValue,
      PercentageHierarchical,
      PercentageOfSpecified,
      DisplayOnlyRatePerUnit,
      BasedOnPreviousDisplayedRate,
      // Added for SSP Contra Values...
      SSPContra,
      ValueTimesPeriodsPaid,
      ValueTimesSpecifiedRate,
      Programmable
   }

   /// <summary>
   /// Enumeration of possible Adjustment Categories
   /// </summary>
   public enum AdjustmentCategory
   {
      /// <summary>
      /// Numbered by position from 0. Later members were appended at the end, which keeps the
      /// values of earlier members unchanged.
      /// </summary>
      BeforeTaxNI,
      AfterTaxNI,
      AfterTaxBeforeNI,
      AfterNIBeforeTax,
      CommunityChargePost92,
      CouncilTaxEnglandWales,
      EarningsArrestmentOrderScotland,
      PriorityOrder,
      ProtectedEarnings,
      DisplayOnly,
      Linked,
      NetToGross,
      NetToGrossSinglePay,
      NotionalAfterTaxBeforeNI,
      NotionalAfterNIBeforeTax,
      PayAdvance,
      LoanRepayment,
      ChildSupportAgency,
      Fine,
      ChildSupportAgencyPPE,
      DirectEarningsAttachment,
      DEAValue,
      ForeignTax,
      DEAHighRate,
      // Added for Pension Schemes...
      FlexPenTaxable,
      FlexPenNonTaxable,
      DeathBenTaxable,
      DeathBenNonTaxable,
      // Added to instigate Student Loan Refunds...
      StudentLoanRefund,
      // Added to augment Termination process...
      Termination,
      // Added to Implement EIP modifications...
      IllHealthTaxable,
      IllHealthNonTaxable,
      PostgradLoanRefund,
      SportingTestimonials,
      CouncilTaxWales
   }

   /// <summary>
   /// Enumeration of possible Adjustment Range Settings
   /// </summary>
   public enum AdjustmentRangeSetting
   {
      /// <summary>
      /// Values are explicit, so they stay fixed whatever the order of the members.
      /// </summary>
      NoRangeCheck = 0,
      CheckWithUser = 1,
      IfGrossInRange = 2,
      IfTotalHoursInRange = 3,
      IfBasicHoursInRange = 4,
      IfNetPayInRange = 5,
      ApplyToLimitAsYTDMax = 6,
      ApplyWithLELandUELCorrection = 7,
      ProtectedEarnings = 8,
      ProtectedEarningsCarryOver = 9
   }

   /// <summary>
   /// Enumeration of possible Adjustment Cleardown settings (the ClearDown column)
   /// </summary>
   public enum AdjustmentCleardown
   {
      /// <summary>
      /// Annually is the only named value and equals 0, the default of this enum.
      /// </summary>
      Annually = 0
   }

   /// <summary>
   /// Enumeration of possible Adjustment Types
   /// </summary>
   public enum AdjustmentType
   {
      /// <summary>
      /// Explicit values from 0 to 9; the gap-free numbering is kept by appending new values.
      /// </summary>
      Value = 0,
      ValueMulNoOfPeriods = 1,
      ValueMulSpecificRate = 2,
      Percentage = 3,
      Formula = 4,
      SSPSMPContra = 5,
      DisplayOnly = 6,
      Unit = 7,
      External = 8,
      PercentAutoEnrol = 9
   }
   /// <summary>
   /// Enumeration of possible E32 Benefit Types - V3.2 T Custom Bits Form
   /// </summary>
   public enum E32_BenefitType
   {
      /// <summary>
      /// OtherExpenses is 0 and PrivateMedical is 1, by position.
      /// </summary>
      OtherExpenses,
      PrivateMedical
   }
   /// <summary>
   /// Enumeration of possible <see cref="EIQAEWorkerStatus"/> types.
   /// </summary>
   public enum EIQAEWorkerStatus
   {
      /// <summary>
      /// The none
      /// </summary>
      None,
      /// <summary>
      /// The eligible job holder
      /// </summary>
      EligibleJobHolder,
      /// <summary>
      /// The non eligible job holder
      /// </summary>
      NonEligibleJobHolder,
      /// <summary>
      /// The entitled worker
      /// </summary>
      EntitledWorker,
      /// <summary>
      /// The excluded from ae
      /// </summary>
      ExcludedFromAE
   }
   /// <summary>
   /// Enumeration of possible <see cref="EarnieStatutoryLeaveTypes"/> types.
   /// </summary>
   public enum EarnieStatutoryLeaveTypes
   {
      /// <summary>
      /// The none
      /// </summary>
      None = 0,
      /// <summary>
      /// The maternity
      /// </summary>
      Maternity = 1,
      /// <summary>
      /// The adoption
      /// </summary>
      Adoption = 2,
      /// <summary>
      /// The paternity
      /// </summary>
      Paternity = 3,
      /// <summary>
      /// The paternity adoption
      /// </summary>
      Paternity_Adoption = 4,
      /// <summary>
      /// The shared parental (SPL type 7)
      /// </summary>
      SharedParental = 7
   }
   /// <summary>
   /// Enumeration of possible Payment Deduction Value Types
   /// </summary>
   public enum PaymentDeductionValueType
   {
      /// <summary>
      /// Numbered by position from 0: Class1A is 0.
      /// </summary>
      Class1A,
      SportingTestimonial,
      Termination
   }

   /// <summary>
   /// Enumeration of possible Postponement Types
   /// </summary>
   public enum PostponementType
   {
      /// <summary>
      /// None is 0 and so is also the default; the remaining members follow in declared order.
      /// </summary>
      None,
      Days,
      Weeks,
      Months,
      NextPeriod,
      NextPlusOne,
      NextPlusTwo
   }

   /// <summary>
   /// Added to instigate Student Loan Refunds...
   /// </summary>
   public enum StudentLoanType
   {
      /// <summary>
      /// Starts at 1, so the default value 0 is not a named member.
      /// </summary>
      Undergraduate = 1,
      Postgraduate = 2
   }

   /// <summary>
   /// Enumeration of payroll eIQ Payment Method
   /// Header 6.3-PaymentMethod; Zero based (0=BACS)
   /// </summary>
   public enum eIQPaymentMethod
   {
      /// <summary>
      /// Position is the value: Bacs must stay first as 0, matching the header comment.
      /// </summary>
      Bacs,
      BankCredit,
      Cash,
      Cheque
   };
   #endregion

   #region Earnie Enumerations
   /// <summary>
   /// Override EmploymentStatus Enumerations!
   /// </summary>
   public enum eiqEmploymentStatus
   {
      /// <summary>
      /// Used to mark an Employee as deceased...
      /// </summary>
      Deceased = 4
   }
   #endregion

   #endregion
}
