using Newtonsoft.Json.Linq;
using QuanelinApi;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace BRAROZO.Payroll.Migration.Tests
{
    /// <summary>
    /// Two Quanelin payrolls served by the Quanelin API stand-in, with Quanelin.config pointing at it.
    /// </summary>
    public sealed class QuanelinStandIn : IDisposable
    {
        private readonly QuanelinApiServer _server;

        public QuanelinStandIn()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "quanelin-" + Guid.NewGuid())).FullName;
            File.WriteAllText(Path.Combine(folder, "payrolls.json"), new JArray(Payroll(1, "Hazel Print", 1, "2025"), Payroll(2, "Ivy Cafe", 1, "2024"), Payroll(3, "Juniper Farm", 0, "2025")).ToString());
            File.WriteAllText(Path.Combine(folder, "employees.json"), "[]");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            File.WriteAllText("Quanelin.config", new JObject { ["SourceInstallLocation"] = $"http://127.0.0.1:{port}/", ["TaxYear"] = 2025 }.ToString());
            _server = new QuanelinApiServer(port, folder);
            _server.Start();
        }

        private static JObject Payroll(int number, string name, int importExport, string taxYear) => new JObject
        {
            ["payrollNumber"] = number, ["payrollName"] = name, ["payrollImportExportSetting"] = importExport,
            ["variables"] = new JObject { ["5450"] = taxYear }
        };

        public void Dispose() => _server.Dispose();
    }

    public class QuanelinTests : IClassFixture<QuanelinStandIn>
    {
        public QuanelinTests(QuanelinStandIn standIn)
        {
        }

        [Fact]
        public void CompaniesAreThePayrollsOfTheTaxYearOpenToExport()
        {
            var (exitCode, output) = ProgramTests.Run("companies", "--product", "Quanelin");
            Assert.True(exitCode == 0, output);
            Assert.Contains("1\tHazel Print", output);
            Assert.DoesNotContain("Ivy Cafe", output);
            Assert.DoesNotContain("Juniper Farm", output);
        }
    }
}
