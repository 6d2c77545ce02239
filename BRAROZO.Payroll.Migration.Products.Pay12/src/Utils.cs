/*
 * Finds the newest user.config written by a payroll application and reads one setting from it. A
 * rebrand name selects both the folder under the local application data directory and the
 * executable name. GetLatestConfigFile searches that folder for directories containing the exe
 * name and returns the most recently written user.config, or null. GetSettingElementFromUserConfig
 * then opens that file as a mapped configuration and returns the named setting.
 */
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;
using System;
using System.IO;
using System.Configuration;

namespace BRAROZO.Payroll.Migration.Products.Pay12
{
    public static class Utils
    {
        private static string GetFolderName(string rebrandName)
        {
            // Any unrecognised name, including null, maps to the default folder.
            switch (rebrandName)
            {
                case "Payroll One":
                    return "Payroll_One_Ltd";
                case "Ibcos Goldpay":
                    return "Ibcos_Ltd";
                default:
                    return "12Pay_Ltd";
            }
        }

        private static string GetExeName(string rebrandName)
        {
            switch (rebrandName)
            {
                case "Payroll One":
                    return "PayrollOne.exe";
                case "Ibcos Goldpay":
                    return "Goldpay.exe";
                default:
                    return "12Pay.exe";
            }
        }

        public static FileInfo GetLatestConfigFile(string rebrandName)
        {
            var folderName = GetFolderName(rebrandName);
            var exeName = GetExeName(rebrandName);

            // Returns null rather than throwing when the application has never written settings
            // here.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + folderName;

            if (!Directory.Exists(path))
                return null;

            FileInfo latestUserConfig = null;
            // The pattern matches the exe name anywhere in a directory name, at any depth, so a
            // file under nested matching directories may be visited twice without changing the
            // result.
            foreach (var directory in Directory.GetDirectories(path, $"*{exeName}*", SearchOption.AllDirectories))
            {
                var d = new DirectoryInfo(directory);

                foreach (var file in d.GetFiles("user.config", SearchOption.AllDirectories))
                {
                    // Using >= means that on equal write times the file found later wins.
                    if (latestUserConfig == null || file.LastWriteTime >= latestUserConfig.LastWriteTime)
                        latestUserConfig = file;
                }
            }

            return latestUserConfig;
        }

        public static SettingElement GetSettingElementFromUserConfig(FileInfo latestUserConfig,
            string settingName, string sectionName = "userSettings/McCounts.Helpers.Settings") {
            // latestUserConfig must not be null, so a null result from GetLatestConfigFile has to
            // be checked first.
            var configInfo = new ExeConfigurationFileMap { ExeConfigFilename = latestUserConfig.FullName };
            var mappedConfig = ConfigurationManager.OpenMappedExeConfiguration(configInfo, ConfigurationUserLevel.None);

            var section = mappedConfig.GetSection(sectionName);
            // A missing section leaves this null, so the next line throws; any other section type
            // makes the cast throw.
            var clientSection = (ClientSettingsSection)section;            

            return clientSection.Settings.Get(settingName);
        }
    }
}
