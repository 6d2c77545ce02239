/*
 * Plain holder for the settings needed to reach one SQL Server, with no behaviour of its own; the
 * port is kept as text.
 */
namespace BRAROZO.Payroll.Migration.Products.GarnoTec.IPPModels
{
    public class PaySQLServer
    {
        public string ServerName { get; set; }

        public string LoginName { get; set; }

        public string LoginPassword { get; set; }

        public int ServerId { get; set; }

        public string PortNumber { get; set; }

        public bool UseIntegratedSecurity { get; set; }
    }
}
