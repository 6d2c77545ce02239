/*
 * Serves three payrolls from a QuanelinApiServer started on a free local port, with
 * Quanelin.config pointing at it, and checks the companies listing and an upgrade into a
 * TeltatroStandIn fixture. The QuanelinStandIn fixture splits Quanelin.json into the payrolls and
 * employees files the server reads, starts the server, and stops it on Dispose. The upgrade test
 * checks employees per pay frequency, the first monthly payment, and history and benefits of the
 * configured tax year.
 */
using Newtonsoft.Json.Linq;
using QuanelinApi;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace BRAROZO.Payroll.Migration.Tests
{
    /// <summary>
    /// Three Quanelin payrolls, one with monthly and weekly employees, served by the Quanelin API stand-in, with
    /// Quanelin.config pointing at it.
    /// </summary>
    public sealed class QuanelinStandIn : IDisposable
    {
        /// <summary>
        /// The server runs for the fixture's lifetime and is disposed with it.
        /// </summary>
        private readonly QuanelinApiServer _server;

        public QuanelinStandIn()
        {
            // A new Guid in the folder name keeps each fixture's files apart from earlier runs in
            // the same temp folder.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "quanelin-" + Guid.NewGuid())).FullName;
            // The data file is read from the Data folder beside the test assembly, not from the
            // working directory.
            var data = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Quanelin.json")));
            File.WriteAllText(Path.Combine(folder, "payrolls.json"), data["payrolls"].ToString());
            File.WriteAllText(Path.Combine(folder, "employees.json"), data["employees"].ToString());
            // The free port is chosen first because both the config URL and the server need it.
            var port = TeltatroStandIn.FreePort();
            // The config's install location is the server's base URL, and the tax year here
            // decides which payrolls are open and which history is kept.
            File.WriteAllText("Quanelin.config", new JObject { ["SourceInstallLocation"] = $"http://127.0.0.1:{port}/", ["TaxYear"] = 2025 }.ToString());
            _server = new QuanelinApiServer(port, folder);
            // The server is started before any test runs, so each Run call can reach it.
            _server.Start();
        }

        /// <summary>
        /// Disposing the fixture stops the server when the class's tests are done.
        /// </summary>
        public void Dispose() => _server.Dispose();
    }

    [Collection("Stand-ins")]
    public class QuanelinTests : IClassFixture<QuanelinStandIn>, IClassFixture<TeltatroStandIn>
    {
        private readonly TeltatroStandIn _teltatro;

        public QuanelinTests(QuanelinStandIn quanelin, TeltatroStandIn teltatro)
        {
            _teltatro = teltatro;
        }

        [Fact]
        public void CompaniesAreThePayrollsOfTheTaxYearOpenToExport()
        {
            // No user or password arguments are given to this product.
            var (exitCode, output) = ProgramTests.Run("companies", "--product", "Quanelin");
            Assert.True(exitCode == 0, output);
            Assert.Contains("1\tHazel Print", output);
            // Payrolls outside the tax year or not open to export are left out of the listing.
            Assert.DoesNotContain("Ivy Cafe", output);
            Assert.DoesNotContain("Juniper Farm", output);
        }

        [Fact]
        public void UpgradeMigratesThePayrollsEmployees()
        {
            // The upgrade also needs no login, only the company name and the target's email and
            // API key.
            var (exitCode, output) = ProgramTests.Run("upgrade", "--product", "Quanelin", "--company", "Hazel Print", "--email", TeltatroStandIn.Email, "--apikey", TeltatroStandIn.ApiKey);
            Assert.True(exitCode == 0, output);

            var store = _teltatro.Server.Store();
            var employer = store.Properties().Single(p => p.Name.Split('/').Length == 2 && (string)p.Value["name"] == "Hazel Print").Name;
            // Select keeps the employee records themselves, so the lookups below index them
            // directly.
            var employees = store.Properties().Where(p => p.Name.StartsWith(employer + "/employees/") && p.Name.Split('/').Length == 4).Select(p => p.Value).ToList();
            // Each employee once, under the schedule of its own pay frequency.
            Assert.Equal(new[] { "H01 Monthly", "H02 Monthly", "H03 Weekly" }, employees.Select(e => $"{e["employmentDetails"]["payrollCode"]} {e["payOptions"]["period"]}").OrderBy(e => e));
            // The first month is paid; history from before the tax year is left out.
            var monthly = store.Properties().Single(p => p.Name.StartsWith(employer + "/schedules/Year2025/Monthly/")).Value;
            Assert.Equal(new DateTime(2025, 5, 25), (DateTime)monthly["firstPaymentDate"]);
            var nia = employees.Single(e => (string)e["employmentDetails"]["payrollCode"] == "H01");
            Assert.Equal("Evans", (string)nia["personalDetails"]["lastName"]);
            Assert.Equal(2400m, (decimal)nia["payOptions"]["payAmount"]);
            Assert.Equal("1257L", (string)nia["payOptions"]["taxAndNi"]["taxCode"]);
            // Her history and benefit are of the configured tax year, read from the variables the product reads.
            var history = ((JArray)store[$"{employer}/employees/{nia["id"]}/p11history"]).Single();
            // A single string compares pay date, NIable pay, period, period number and tax year in
            // one assertion, for instance 2400 for monthly period 1.
            Assert.Equal("2025-04-25 2400 Monthly 1 Year2025", $"{(DateTime)history["payDate"]:yyyy-MM-dd} {(decimal)history["niablePay"]} {history["payPeriod"]} {history["periodNumber"]} {history["taxYear"]}");
            // Single requires exactly one benefit, and it must be of the configured tax year.
            Assert.Equal("Year2025", (string)store.Properties().Single(p => p.Name.StartsWith($"{employer}/employees/{nia["id"]}/benefits/")).Value["taxYear"]);
            // The second monthly employee's tax code is BR, while the first keeps a cumulative
            // code.
            Assert.Equal("BR", (string)employees.Single(e => (string)e["employmentDetails"]["payrollCode"] == "H02")["payOptions"]["taxAndNi"]["taxCode"]);
        }
    }
}
