using System;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.Products.GarnoTec.Extensions;

namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Services
{
    public partial class SourceService
    {
        public SourceService(IConfig config, IAPIAuditUpgrade commonAudit)
        {
            _configuration = config;
            _commonAudit = commonAudit;
        }

        /// <summary>
        /// Opens the company's own database, Access or SQL Server as GetCompanies found it, for the
        /// reads that follow, and reads the company's settings.
        /// </summary>
        public bool GetCompany(CommonCompany commonCompany)
        {
            string serverAddress = string.Empty, userName = string.Empty, password = string.Empty;
            if (commonCompany.IsSQL)
            {
                Utils.GetSQLServerDetails(commonCompany.SQLServerAddressDetails, ref serverAddress, ref userName, ref password);
            }

            _connection?.CloseConnection();
            _connection = commonCompany.IsSQL
                ? (DbConnection)new SqlConnection(commonCompany.FileLocation.Trim().AsConnectionString(true, commonCompany.UseIntegratedSecurity, commonCompany.PortNumber, password, userName, serverAddress))
                : new OleDbConnection(commonCompany.FileLocation.Trim().AsConnectionString(false, false));
            _connection.Open();
            commonCompany.DatabaseYearVersion = _configuration.TaxYear;

            GetCompanyEvcDetails(commonCompany);
            PopulateCompanyOpeningBalances(commonCompany);
            return GetAutoEnrolmentDetails(commonCompany) && GetRTIDetails(commonCompany);
        }

        /// <summary>
        /// Opens an SQL Server database (source its name) or an Access file (source its path); a
        /// failure throws where throwException is set and gives false otherwise.
        /// </summary>
        private bool OpenConnection(ref DbConnection connection, string source, bool isSQL, string userName, string userPassword, string serverName, string Port, bool throwException)
        {
            try
            {
                connection = isSQL
                    ? (DbConnection)new SqlConnection(source.AsConnectionString(true, false, Port, userPassword, userName, serverName))
                    : new OleDbConnection(source.AsConnectionString(false, false));
                connection.Open();
            }
            catch (Exception)
            {
                if (throwException)
                    throw;
                return false;
            }

            return connection.ConnectionIsOpen();
        }
    }
}
