/*
 * Converts a starter deferral period into a count and loads company vehicle records from the
 * source API. GetCars builds a vehicles query URL from the configured source directory and the
 * company's Id, then hands it with PopulateCar to PopulateItems and returns that call's result.
 * The other paydata methods here take a company or related entity and return true.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Weeks become days, so 3 weeks gives 21. Days and Months pass through unchanged, so the
        /// unit of the result depends on the enum value. Any other value yields 0.
        /// </summary>
        private int GetStarterDeferralPeriod(DeferralPeriod postponementPeriod, int period)
        {
            switch (postponementPeriod)
            {
                case DeferralPeriod.Days:
                case DeferralPeriod.Months:
                    return period;

                case DeferralPeriod.Weeks:
                    return period * 7;

                default:
                    return 0;
            }
        }

        #region Paydata

        public bool GetPayees(CommonCompany commonCompany)
        {
            return true;
        }

        public bool GetPayCodeSets(CommonCompany commonCompany)
        {
            return true;
        }

        public bool GetPaySpines(CommonCompany commonCompany)
        {
            return true;
        }

        public bool GetSpinalPoints(CommonPaySpine commonPaySpine)
        {
            return true;
        }

        public bool GetPaySpineGrades(CommonPaySpine commonPaySpine)
        {
            return true;
        }

        public bool GetOccupationalPolicies(CommonCompany commonCompany)
        {
            return true;
        }
        public bool GetServiceBands(CommonOccupationalPolicy commonOccupationalPolicy)
        {
            return true;
        }

        public bool GetEntitlementBands(CommonServiceBand commonServiceBand)
        {
            return true;
        }

      
        /// <summary>
        /// The company Id fills the company_number query parameter, so Id 42 gives
        /// .../vehicles?company_number=42. PopulateCar is passed to PopulateItems along with that
        /// URL.
        /// </summary>
        public bool GetCars(Migration.CommonAPI.Payroll.CommonCompany commonCompany)
        {
            return PopulateItems(commonCompany, $"directories/{_configuration.SourceApiDirectory}/vehicles?company_number={commonCompany.Id}", PopulateCar);
        }
        #endregion
    }
}
