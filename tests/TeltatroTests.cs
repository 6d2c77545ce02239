using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Teltatro;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using TeltatroApi;
using Xunit;

namespace BRAROZO.Payroll.Migration.Tests
{
    /// <summary>
    /// Starts the Teltatro API stand-in on a free port of this machine and points Teltatro.config at it.
    /// </summary>
    public sealed class TeltatroStandIn : IDisposable
    {
        public const string ApiKey = "test-key";
        public const string Email = "payroll@example.com";
        public TeltatroApiServer Server { get; }

        public TeltatroStandIn()
        {
            var port = TeltatroStandIn.FreePort();
            // The doubled braces are literal braces in the interpolated string, so this writes a
            // JSON object with the "Custom" environment and the chosen port's URL.
            File.WriteAllText("Teltatro.config", $"{{\"Environment\": \"Custom\", \"CustomApiUrl\": \"http://127.0.0.1:{port}/\"}}");
            Server = new TeltatroApiServer(port, ApiKey, Email);
            Server.Start();
        }

        /// <summary>
        /// A port of this machine that nothing listens on, for a stand-in to take.
        /// </summary>
        public static int FreePort()
        {
            // Port 0 makes the operating system choose an unused port. Stopping the listener
            // releases the port so the server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose() => Server.Dispose();
    }

    /// <summary>
    /// xUnit does not run tests in the same named collection in parallel with each other.
    /// </summary>
    [Collection("Stand-ins")]
    public class TeltatroTests : IClassFixture<TeltatroStandIn>
    {
        private readonly TeltatroStandIn _standIn;

        public TeltatroTests(TeltatroStandIn standIn)
        {
            _standIn = standIn;
        }

        /// <summary>
        /// Builds a company with one monthly payroll for 2024, with periods generated from 30
        /// April. It has employees 1 and 2, whose payroll codes are their ids as text.
        /// </summary>
        private static CommonCompany Company()
        {
            var company = new CommonCompany { Id = 1, Name = "Acme Ltd", DatabaseYearVersion = 2024, TaxDistrictNo = "123", TaxEmployerRef = "AB456" };
            company.Address.Line1 = "1 High Street";
            company.Address.Postcode = "AB1 2CD";
            company.DefaultHolidayPeriod = HolidayPeriodType.Months;
            company.DefaultHolidayAllowance = 4;
            company.EmployeesCanOverrideHolidaySetup = true;
            var payroll = company.Payrolls.Create(1);
            payroll.Name = "Monthly";
            payroll.Frequency = "M";
            payroll.Year = 2024;
            payroll.GeneratePeriods(new DateTime(2024, 4, 30));
            foreach (var (id, forename, surname, salary) in new[] { (1, "Ann", "Smith", 2500m), (2, "Bob", "Jones", 3100m) })
            {
                var employee = payroll.Employees.Create(id, id.ToString());
                employee.Forename = forename;
                employee.Surname = surname;
                // Gives AB123451C for Ann and AB123452C for Bob; the first is asserted below with
                // payroll code "1".
                employee.NINo = $"AB12345{id}C";
                employee.BirthDate = new DateTime(1980 + id, 1, 1);
                employee.EmploymentDates.From = new DateTime(2020, 1, 1);
                employee.TaxCode = "1257L";
                employee.PeriodSalary = salary;
                // These match the company's default of 4 months, which the test's leave assertions
                // depend on.
                employee.EmployeeHolidaySettings.HolidayPeriod = HolidayPeriodType.Months;
                employee.EmployeeHolidaySettings.HolidayAllowance = 4;
            }
            company.ReportProgress += (sender, e) => { };
            return company;
        }

        [Fact]
        public void MigrateSendsTheEmployerAndItsEmployees()
        {
            var audit = new APIAuditUpgrade();
            var auditCompany = new APIAuditCompany { Name = "Acme Ltd", SourceProduct = "Test" };
            using (var authenticator = new Authenticator())
                Assert.Equal(AuthenticateResponse.Authenticated, authenticator.Authenticate(TeltatroStandIn.Email, TeltatroStandIn.ApiKey, true));

            // The company, key and audit company go in with the flag true, as in the
            // authentication call above.
            using (var migrator = new Migrator(audit))
                migrator.Migrate(Company(), TeltatroStandIn.ApiKey, auditCompany, true);

            // The error messages, rather than the entries, are asserted so that a failure prints
            // them.
            Assert.Empty(audit.AuditEntries.Where(e => e.Level == APIAuditLevel.Error).Select(e => e.Message));
            var store = _standIn.Server.Store();
            // The employer is the only key with one slash, such as "employers/{id}". Single fails
            // if none or several are stored.
            var employer = store.Properties().Single(p => p.Name.Count(c => c == '/') == 1 && p.Name.StartsWith("employers/")).Value;
            Assert.Equal("Acme Ltd", (string)employer["name"]);
            // Employee keys have four segments with "employees" third, such as
            // "employers/{id}/employees/{id}".
            var employees = store.Properties().Where(p => p.Name.StartsWith("employers/") && p.Name.Split('/').Length == 4 && p.Name.Split('/')[2] == "employees").Select(p => p.Value).ToList();
            // The names are sorted because the store's order is not relied on.
            Assert.Equal(new[] { "Ann Smith", "Bob Jones" }, employees.Select(e => $"{e["personalDetails"]["firstName"]} {e["personalDetails"]["lastName"]}").OrderBy(n => n));
            Assert.Contains(employees, e => (string)e["personalDetails"]["niNumber"] == "AB123451C" && (string)e["employmentDetails"]["payrollCode"] == "1");
            // An employee allowance in months, as the company's, is the company default, in days.
            Assert.Equal(20m, (decimal)employer["leaveSettings"]["allowance"]);
            // An employee whose setup equals the company's is sent as using the default allowance.
            Assert.All(employees, e => Assert.True((bool)e["leaveSettings"]["useDefaultAllowance"]));
        }

        [Fact]
        public void AuthenticatorRefusesAKeyTheServerRefuses()
        {
            using (var authenticator = new Authenticator())
                Assert.Equal(AuthenticateResponse.Unauthenticated, authenticator.Authenticate(TeltatroStandIn.Email, "wrong-key", true));
        }
    }
}
