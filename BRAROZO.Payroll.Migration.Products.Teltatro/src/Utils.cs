/*
 * Works out where and how a migration to the Teltatro destination runs, mostly from an optional
 * JSON file, Teltatro.config, which is read again and parsed on every call. The URL and
 * environment methods each load that file, map its Environment value, and pick a URL or flag from
 * the file or from resources. A missing file or any exception falls back to the UAT defaults, or
 * to false for the live check. The class also passes collected messages to the audit and reads the
 * pay code option from app settings.
 */
namespace BRAROZO.Payroll.Migration.Products.Teltatro
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;

    using BRAROZO.Payroll.Migration.CommonAPI;
    using BRAROZO.Payroll.Migration.CommonAPI.Audit;
    using BRAROZO.Payroll.Migration.Products.Teltatro.Enums;
    using BRAROZO.Payroll.Migration.Products.Teltatro.Properties;

    public static class Utils
    {
        /// <summary>
        /// These UAT resource values are the fallbacks whenever the config file is absent, fails to
        /// load or names an unrecognised environment.
        /// </summary>
        public static readonly string DefaultApiUrl = Resources.UATApiUrl;
        public static readonly string DefaultAppUrl = Resources.UATAppUrl;

        /// <summary>
        /// The relative name is resolved against the current working directory, and nothing is
        /// cached, so edits to the file apply on the next call. A missing file returns null, while
        /// read or parse errors propagate to the callers, which catch them.
        /// </summary>
        private static object LoadConfig(string filename = "Teltatro.config")
        {
            if (File.Exists(filename))
            {
                string teltatroConfig = File.ReadAllText(filename);
                return teltatroConfig.JConvert<dynamic>();
            }

            return null;
        }

        /// <summary>
        /// The warning stays on unless the file exists and WarnForUAT reads as something other than
        /// "true" in any case. For example, "False" returns false, but a missing file or any
        /// exception returns true.
        /// </summary>
        public static bool WarnForUAT()
        {
            try
            {
                dynamic config = LoadConfig();
                if (config != null)
                {
                    return "true".Equals(config["WarnForUAT"].ToString(), StringComparison.CurrentCultureIgnoreCase);
                }

                return true;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Both conditions are needed: the caller must allow the upgrade and the configured
        /// environment must map to Live. A missing file or any error gives false.
        /// </summary>
        public static bool DesinationIsLiveEnvironment(bool sourceCanUpgradetoLive)
        {
            try
            {
                dynamic config = LoadConfig();
                if (config != null)
                {
                    string environment = config["Environment"].ToString();
                    return sourceCanUpgradetoLive && environment.ToEnvironment() == DesinationEnvironment.Live;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// For a Live environment, a source that cannot upgrade to live still gets the UAT URL. The
        /// production URL is used only when both conditions hold. In each case the config key is
        /// read with the resource value passed as its default, and Custom defaults to
        /// DefaultApiUrl, which is the UAT URL.
        /// </summary>
        public static string ApiUrl(bool sourceCanUpgradetoLive)
        {
            try
            {
                dynamic config = LoadConfig();
                if (config != null)
                {
                    string environment = config["Environment"].ToString();
                    switch (environment.ToEnvironment())
                    {
                        case DesinationEnvironment.Live:
                            return !sourceCanUpgradetoLive ? CommonUtils.GetPropertyValueFromDynamic(config, "UATApiUrl", Resources.UATApiUrl) : CommonUtils.GetPropertyValueFromDynamic(config, "LiveApiUrl", Resources.ProductionApiUrl);
                        case DesinationEnvironment.Uat:
                            return CommonUtils.GetPropertyValueFromDynamic(config, "UATApiUrl", Resources.UATApiUrl);
                        case DesinationEnvironment.Custom:
                            return CommonUtils.GetPropertyValueFromDynamic(config, "CustomApiUrl", DefaultApiUrl);
                        default:
                            return DefaultApiUrl;
                    }
                }
                return DefaultApiUrl;
            }
            catch (Exception)
            {
                return DefaultApiUrl;
            }
        }

        /// <summary>
        /// This follows the same branching as ApiUrl but uses the app URL keys and resources, so
        /// the two should be changed together.
        /// </summary>
        public static string AppUrl(bool sourceCanUpgradetoLive)
        {
            try
            {
                dynamic config = LoadConfig();
                if (config != null)
                {
                    string environment = config["Environment"].ToString();
                    switch (environment.ToEnvironment())
                    {
                        case DesinationEnvironment.Live:
                            return !sourceCanUpgradetoLive ? CommonUtils.GetPropertyValueFromDynamic(config, "UATAppUrl", Resources.UATAppUrl) : CommonUtils.GetPropertyValueFromDynamic(config, "LiveAppUrl", Resources.ProductionAppUrl);
                        case DesinationEnvironment.Uat:
                            return CommonUtils.GetPropertyValueFromDynamic(config, "UATAppUrl", Resources.UATAppUrl);
                        case DesinationEnvironment.Custom:
                            return CommonUtils.GetPropertyValueFromDynamic(config, "CustomAppUrl", DefaultAppUrl);
                        default:
                            return DefaultAppUrl;
                    }
                }
                return DefaultAppUrl;
            }
            catch (Exception)
            {
                return DefaultAppUrl;
            }
        }

        /// <summary>Adds collection of messages and warnings to audit handler.</summary>
        /// <param name="messagesAndWarnings">Error, message and warning collection.</param>
        /// <param name="audit">APIAuditUpgrade instance.</param>
        /// <param name="auditCompany">AuditCompany instance.</param>
        public static void AddMessagesAndWarnings(List<CommonMessage> messagesAndWarnings, IAPIAuditUpgrade audit, IAPIAuditCompany auditCompany)
        {
            // A null list adds nothing, and a message without a level is audited as a Warning.
            if (messagesAndWarnings != null)
            {
                messagesAndWarnings.ForEach(warning => audit.Add(auditCompany, warning.Message, warning.Level ?? APIAuditLevel.Warning, warning.HelpCentreCategory));
            }
        }

        /// <summary>Gets the employee pay code migration option.</summary>
        /// <remarks>This will control how the employee migration occurs with regards to pay codes.</remarks>
        /// <returns>EmployeePayCodeMigrationOption.</returns>
        public static EmployeePayCodeMigrationOption GetEmployeePayCodeMigrationOption()
        {
            try
            {
                EmployeePayCodeMigrationOption employeePayCodeMigrationOption;
                // A setting that is missing or does not parse becomes Valued. The catch also turns
                // configuration read errors into Valued.
                if (!Enum.TryParse(ConfigurationManager.AppSettings["EmployeePayCodeMigrationOption"], out employeePayCodeMigrationOption))
                {
                    employeePayCodeMigrationOption = EmployeePayCodeMigrationOption.Valued;
                }

                return employeePayCodeMigrationOption;
            }
            catch
            {
                return EmployeePayCodeMigrationOption.Valued;
            }
        }
    }
}
