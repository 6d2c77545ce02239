namespace BRAROZO.Payroll.Migration.CommonAPI.ProductAPI
{
    /// <summary>
    /// Which company details a product leaves out when its companies are listed.
    /// </summary>
    public class CompanyScreenConfig
    {
        public bool HideEmployeeCount { get; set; }
        public bool HideCeasedTradingDate { get; set; }
        public bool HidePeriodsFinalised { get; set; }
        public bool HideIsSQL { get; set; } = true;
        public bool HideSQLPassword { get; set; } = true;
        public bool HideLastAccessed { get; set; } = true;
    }
}
