/*
 * Connects the Earnie IQ payroll product to the common ProductAPI base: the overrides fix its
 * login rules and data location kind, and the constructor hands the base a product name, a service
 * type name and an EarnieIQConfig read from "EarnieIQ.config". Sign-in is checked by opening a SQL
 * Server connection built from the configured source data location and the supplied password
 * through AsConnectionString, which takes the SQL login name from an app setting. Install
 * location, tax year and licence checks give fixed answers, and company or directory listing throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.Products.EarnieIQ.Config;
using BRAROZO.Payroll.Migration.Products.EarnieIQ.Extensions;

namespace BRAROZO.Payroll.Migration.Products.EarnieIQ
{
    public  class ConcreteProductAPI : ProductAPI, IDisposable 
    {
        #region Overrides

        public override string ProductName => "Earnie IQ";
        public override AuthenticationMethod AuthMethod => AuthenticationMethod.UsernameAndPassword;
        public override SourceDataLocationType SourceDataLocationType => SourceDataLocationType.DataFileStorage;
        public override bool CanHaveBlankUsername => false;
        public override bool CanHaveBlankPassword => false;

        public override string InvalidSourceLoginMessage => "Invalid username and/or password.";

        public override bool RequiredInstallDirectory => false;
        public override bool SourceCanUpgradetoLive => true;

        #endregion

        /// <summary>
        /// The optional fileName and audit arguments are passed straight to the base constructor
        /// with the fixed product details.
        /// </summary>
        public ConcreteProductAPI(string fileName = null, APIAuditUpgrade audit = null):
            base(  "Earnie IQ",
                   "BRAROZO.Payroll.Migration.Products.EarnieIQ.Services.SourceService",
                   new EarnieIQConfig("EarnieIQ.config"),        fileName, audit)
        {

        }

        /// <summary>
        /// Accepts every location without inspecting it.
        /// </summary>
        public override bool ValidateInstallLocation(string installLocation)
        {
            return true;
        }
        /// <summary>
        /// Reports data for every tax year without querying the source.
        /// </summary>
        public override bool TaxYearDataExists(int taxyear)
        {
            return true;
        }

        public override string GetLicenceNo()
        {
            return String.Empty;
        }

        /// <summary>
        /// Returns true only when Open succeeds and the connection then reports the Open state. Any
        /// exception, such as rejected credentials or an unreachable server, is added to Audit at
        /// Error level with all nested messages, and false is returned.
        /// </summary>
        public override bool ValidateUserAuthentication(string username, string password, ref int loginUserId, string directory = "")
        {
            try
            {

                using (SqlConnection connection = new SqlConnection(Configuration.SourceDataLocation.AsConnectionString(password)))
                {
                    connection.Open();

                    bool success = connection.ConnectionIsOpen();

                    connection.Close();

                    return success;
                }

            }
            catch (Exception ex)
            {
                Audit.Add(ex.GetAllExceptionMessages(), APIAuditLevel.Error);
            }

            return false;
        }

        /// <summary>
        /// Callers must not use company listing for this product, because it always throws.
        /// </summary>
        public override bool GetCompanies(object commonProduct)
        {
            throw new NotSupportedException();
        }
        public override List<string> GetAPIDirectories(string token)
        {
            throw new NotSupportedException();
        }
    }
}
