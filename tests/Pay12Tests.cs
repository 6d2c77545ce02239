/*
 * Builds a source install once per test class, then drives the program's command line against it.
 * The fixture constructor builds SQLite databases from Pay12.json and writes a user.config listing
 * two of them. It then points XDG_DATA_HOME at that folder and writes Pay12.config into the
 * working directory, so both must exist before any test runs. The tests list companies and run an
 * upgrade whose results are read back from the TeltatroStandIn server's JSON store. They also call
 * the code conversions and SourceService period arithmetic directly.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.Products.Pay12.Config;
using BRAROZO.Payroll.Migration.Products.Pay12.Extensions;
using BRAROZO.Payroll.Migration.Products.Pay12.Services;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace BRAROZO.Payroll.Migration.Tests
{
    /// <summary>
    /// A 12Pay install: two company databases as SQLite files, listed in the user.config 12Pay keeps
    /// under the local application data folder, which XDG_DATA_HOME moves into the test's folder.
    /// </summary>
    public sealed class Pay12Install
    {
        /// <summary>
        /// SourceDatabases.Build is called once per fixture instance, and every path the
        /// constructor writes hangs off the folder it returns.
        /// </summary>
        public string Folder { get; } = SourceDatabases.Build("Pay12.json");

        public Pay12Install()
        {
            // The settings path sits under appdata, which XDG_DATA_HOME names below, so only this
            // one product's folder exists; the rebrand test relies on that.
            var settings = Path.Combine(Folder, "appdata", "12Pay_Ltd", "12Pay.exe_Url_x", "1.0.0.0");
            Directory.CreateDirectory(settings);
            // The Databases setting holds one path per line, and the companies test expects them
            // listed in this order, as indexes 0 and 1.
            File.WriteAllText(Path.Combine(settings, "user.config"), $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <sectionGroup name=""userSettings"" type=""System.Configuration.UserSettingsGroup, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"">
      <section name=""McCounts.Helpers.Settings"" type=""System.Configuration.ClientSettingsSection, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"" />
    </sectionGroup>
  </configSections>
  <userSettings>
    <McCounts.Helpers.Settings>
      <setting name=""Databases"" serializeAs=""String""><value>{Folder}/data/Acme.mdb{Environment.NewLine}{Folder}/data/Bolt.mdb</value></setting>
      <setting name=""LicenceNumber"" serializeAs=""String""><value>12P-4471</value></setting>
    </McCounts.Helpers.Settings>
  </userSettings>
</configuration>");
            // Environment variables are process-wide, so this also affects every other test
            // running in the same process.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Folder, "appdata"));
            // The relative file name puts Pay12.config in the current working directory, naming
            // the data subfolder and the tax year.
            File.WriteAllText("Pay12.config", new JObject { ["SourceDataLocation"] = Folder + "/data", ["TaxYear"] = 2025 }.ToString());
        }
    }

    /// <summary>
    /// xUnit runs the test classes in one collection one after another rather than in parallel,
    /// which matters because of the shared environment variable and config file.
    /// </summary>
    [Collection("Stand-ins")]
    public class Pay12Tests : IClassFixture<Pay12Install>, IClassFixture<TeltatroStandIn>
    {
        private readonly TeltatroStandIn _teltatro;

        public Pay12Tests(Pay12Install install, TeltatroStandIn teltatro)
        {
            _teltatro = teltatro;
        }

        [Fact]
        public void CompaniesListsTheDatabasesOfTheUserConfig()
        {
            // Run returns the exit code and the captured output, and each company is printed as
            // its index, a tab and its name.
            var (exitCode, output) = ProgramTests.Run("companies", "--product", "12Pay");
            Assert.Equal(0, exitCode);
            Assert.Contains("0\tAcme Tools", output);
            Assert.Contains("1\tBolt Couriers", output);
        }

        [Fact]
        public void ARebrandWithoutItsUserConfigReadsNoCompanies()
        {
            // Payroll One keeps its user.config under a folder of its own, which this install lacks.
            var (exitCode, output) = ProgramTests.Run("companies", "--product", "Payroll One");
            Assert.Equal(1, exitCode);
            Assert.Contains("could not read its companies", output);
        }

        [Fact]
        public void UpgradeMigratesPayYearToDatesAndLeave()
        {
            var (exitCode, output) = ProgramTests.Run("upgrade", "--product", "12Pay", "--company", "Acme Tools", "--email", TeltatroStandIn.Email, "--apikey", TeltatroStandIn.ApiKey);
            // Passing the output as the message shows the program's text when the exit code is not
            // zero.
            Assert.True(exitCode == 0, output);

            var store = _teltatro.Server.Store();
            // Store keys are slash-separated paths: an employer is a two-segment key, and its
            // employees are four-segment keys under "employer/employees/".
            var employer = store.Properties().Single(p => p.Name.Split('/').Length == 2 && (string)p.Value["name"] == "Acme Tools").Name;
            var employees = store.Properties().Where(p => p.Name.StartsWith(employer + "/employees/") && p.Name.Split('/').Length == 4).ToList();
            var jane = employees.Single(e => (string)e.Value["employmentDetails"]["payrollCode"] == "A100").Name;
            Assert.Equal(2500m, (decimal)store[jane]["payOptions"]["payAmount"]);
            Assert.Equal(20000m, (decimal)store[jane + "/openingbalances"]["currentEmployerGross"]);
            // Her Class 1A NI is the total of both NI letters she was paid under.
            Assert.Equal(50m, (decimal)store[jane + "/openingbalances"]["realTimeClass1ANi"]);
            Assert.Contains(store.Properties(), p => p.Name.StartsWith(jane + "/leave/") && (string)p.Value["type"] == "Maternity" && (decimal)p.Value["openingPay"] == 2100m);
            // Her bereavement pay already paid is her own, not Sam's from the same date too.
            Assert.Contains(store.Properties(), p => p.Name.StartsWith(jane + "/leave/") && (string)p.Value["type"] == "Bereavement" && (decimal)p.Value["openingPay"] == 187.18m);

            // A weekly basic pay of 400 comes to a month's 400 x 52 / 12; the paternity pay already
            // paid is shared by its two blocks.
            var sam = employees.Single(e => (string)e.Value["employmentDetails"]["payrollCode"] == "A101").Name;
            // Worked: 400 x 52 = 20800, and 20800 / 12 = 1733.333…, which rounds to 1733.33.
            Assert.Equal(1733.33m, Math.Round((decimal)store[sam]["payOptions"]["payAmount"], 2));
            // Ordering by the from date lines the blocks up with the expected amounts.
            var leaves = store.Properties().Where(p => p.Name.StartsWith(sam + "/leave/") && (string)p.Value["type"] == "Paternity").Select(p => p.Value).OrderBy(l => (DateTime)l["from"]);
            // The two shares sum to 370.05, and the later block takes the odd penny.
            Assert.Equal(new[] { 185.02m, 185.03m }, leaves.Select(l => (decimal)l["openingPay"]));
        }

        [Fact]
        public void ConversionsOfTheSourcesCodes()
        {
            Assert.Equal(StatutoryLeaveType.SharedParental, "ASHARED".ToCommonStatutoryLeaveType());
            Assert.Equal(StatutoryLeaveType.PaternityAdoption, "APATERNITY".ToCommonStatutoryLeaveType());
            Assert.Equal(AttachmentOrderType.DeaFixed, "HDEA".ToAttachmentOrderType());
            // An unrecognised code falls back to AeoNp.
            Assert.Equal(AttachmentOrderType.AeoNp, "UNKNOWN".ToAttachmentOrderType());
            // The source's "LessThan24" band maps to the common MoreThan16 value.
            Assert.Equal(HoursNormallyWorked.MoreThan16, "LessThan24".ToHoursWorked());

            // A period's first day steps back from its last work day by the frequency.
            var service = new SourceService(new Pay12Config("none.config"), new APIAuditUpgrade());
            // Frequency "2" steps back two weeks: 16 January minus 14 days is 2 January, and the
            // next day, 3 January, is the first day.
            Assert.Equal(new DateTime(2026, 1, 3), service.FirstDateForPeriodEnding(new DateTime(2026, 1, 16), "2"));
            // Frequency "Q" spans a quarter, so a period ending on 31 March starts on 1 January.
            Assert.Equal(new DateTime(2026, 1, 1), service.FirstDateForPeriodEnding(new DateTime(2026, 3, 31), "Q"));
        }
    }
}
