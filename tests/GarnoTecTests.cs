/*
 * Runs the command-line program against two copies of the same companies, one on Access databases
 * and one on SQL Server databases, plus a TeltatroStandIn fixture that receives the migrated
 * records. The fixture builds both installs from GarnoTec.json and writes an encrypted .t2s
 * settings file that names the SQL folder. Each call to Login rewrites GarnoTec.config to point at
 * one install, so it must come before the Run it feeds. The theories repeat the listing and the
 * upgrade for both installs. The other tests cover refusals and the conversion extensions.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.Products;
using BRAROZO.Payroll.Migration.Products.GarnoTec.Extensions;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace BRAROZO.Payroll.Migration.Tests
{
    /// <summary>
    /// Two GarnoTec installs with the same companies: one on Access databases, one whose T2DATA,
    /// P2ADMIN and company databases are on SQL Server (its .t2s settings file names the server);
    /// each database stands as an SQLite file.
    /// </summary>
    public sealed class GarnoTecInstalls
    {
        /// <summary>
        /// The folder holds an access and an sql subfolder, each with its own install folder chosen
        /// later by Login.
        /// </summary>
        public string Folder { get; } = SourceDatabases.Build("GarnoTec.json");

        public GarnoTecInstalls()
        {
            // The settings file's lines end at CR LF, so the server folder is named in a spelling
            // whose cipher text holds none.
            var server = new[] { "/sql/sqlserver", "/sql/./sqlserver" }.Select(s => Folder + s).First(s => !Utils.StringEncrypt(s).Contains("\r\n"));
            // Each pair becomes a KEY=value line of the settings file, with the value encrypted on
            // its own.
            var settings = new[] { ("SERVER", server), ("DATABASENAME", "T2DATA"), ("USERNAME", "payuser"), ("PASSWORD", "pw-t2"), ("P2DATABASENAME", "P2ADMIN") };
            Directory.CreateDirectory(Path.Combine(Folder, "sql", "data"));
            // Each value is encrypted, the lines are joined with CR LF, and the whole text is
            // encrypted again before a final CR LF is added. ISO-8859-1 writes each character
            // below 256 as one byte.
            File.WriteAllText(Path.Combine(Folder, "sql", "data", "T2DATA.t2s"),
                Utils.StringEncrypt(string.Join("\r\n", settings.Select(s => s.Item1 + "=" + Utils.StringEncrypt(s.Item2)))) + "\r\n", Encoding.GetEncoding("ISO-8859-1"));
        }

        /// <summary>
        /// The login of the install ("access" or "sql"), with GarnoTec.config pointing at it.
        /// </summary>
        public string[] Login(string install, string password = "secret")
        {
            // The install argument selects the subfolder, "access" or "sql", whose install folder
            // the config and the --directory argument both name.
            var installFolder = Path.Combine(Folder, install, "install");
            // The config is rewritten on every call, so whichever install was named last is the
            // one the next run reads.
            File.WriteAllText("GarnoTec.config", new JObject { ["SourceInstallLocation"] = installFolder, ["TaxYear"] = 2026 }.ToString());
            // The password defaults to the correct one, and the wrong-password test passes its
            // own.
            return new[] { "--product", "GarnoTec", "--user", "jsmith", "--password", password, "--directory", installFolder };
        }
    }

    [Collection("Stand-ins")]
    public class GarnoTecTests : IClassFixture<GarnoTecInstalls>, IClassFixture<TeltatroStandIn>
    {
        private readonly GarnoTecInstalls _installs;
        private readonly TeltatroStandIn _teltatro;

        public GarnoTecTests(GarnoTecInstalls installs, TeltatroStandIn teltatro)
        {
            _installs = installs;
            _teltatro = teltatro;
        }

        /// <summary>
        /// Each theory case runs the whole listing against one install, so both database kinds must
        /// give the same companies.
        /// </summary>
        [Theory]
        [InlineData("access")]
        [InlineData("sql")]
        public void CompaniesListsTheCompaniesTheStaffMemberMayMigrate(string install)
        {
            var (exitCode, output) = ProgramTests.Run(new[] { "companies" }.Concat(_installs.Login(install)).ToArray());
            Assert.Equal(0, exitCode);
            Assert.Contains("1\tMaple Print", output);
            Assert.Contains("2\tNutmeg Foods", output);
            // A company the logged-in staff member may not migrate is left out of the listing.
            Assert.DoesNotContain("Oak Haulage", output);
        }

        [Fact]
        public void AWrongPasswordIsRefusedWithTheProductsMessage()
        {
            var (exitCode, output) = ProgramTests.Run(new[] { "companies" }.Concat(_installs.Login("access", "wrong")).ToArray());
            Assert.Equal(1, exitCode);
            // This product's refusal message is its own, not the one the other products use.
            Assert.Contains("Invalid username and password, please refer to the GarnoTec application to check your account.", output);
        }

        [Fact]
        public void ACompanyWithAnOpenRunIsNotUpgraded()
        {
            var (exitCode, output) = ProgramTests.Run(new[] { "upgrade" }.Concat(_installs.Login("access")).Concat(new[] { "--company", "Nutmeg Foods", "--email", TeltatroStandIn.Email, "--apikey", TeltatroStandIn.ApiKey }).ToArray());
            // An open run blocks the upgrade, which ends with exit code 1 and this message instead
            // of migrating part of the company.
            Assert.Equal(1, exitCode);
            Assert.Contains("Cannot migrate this company as there are open runs.", output);
        }

        [Theory]
        [InlineData("access")]
        [InlineData("sql")]
        public void UpgradeMigratesTheCompanysEmployees(string install)
        {
            var (exitCode, output) = ProgramTests.Run(new[] { "upgrade" }.Concat(_installs.Login(install)).Concat(new[] { "--company", "Maple Print", "--email", TeltatroStandIn.Email, "--apikey", TeltatroStandIn.ApiKey }).ToArray());
            Assert.True(exitCode == 0, output);

            var store = _teltatro.Server.Store();
            var employer = store.Properties().Last(p => p.Name.Split('/').Length == 2 && (string)p.Value["name"] == "Maple Print");
            // The RTI password and the bank account number come from the company's settings in
            // either install.
            Assert.Equal("gateway-pw", (string)employer.Value["rtiSubmissionSettings"]["password"]);
            Assert.Equal("31926819", (string)employer.Value["bankDetails"]["accountNumber"]);
            // Employees are filtered under the employer key found above, so records from the other
            // install's run are not counted.
            var employees = store.Properties().Where(p => p.Name.StartsWith(employer.Name + "/employees/") && p.Name.Split('/').Length == 4).ToList();
            Assert.Equal(new[] { "M01", "M02" }, employees.Select(e => (string)e.Value["employmentDetails"]["payrollCode"]).OrderBy(c => c));
            var tom = employees.Single(e => (string)e.Value["personalDetails"]["firstName"] == "Tom");
            Assert.Equal(3000m, (decimal)tom.Value["payOptions"]["payAmount"]);
            Assert.Equal("Married", (string)tom.Value["personalDetails"]["maritalStatus"]);
            // Opening balances are read from the sibling key "/openingbalances", not from the
            // employee record.
            Assert.Equal(6000m, (decimal)store[tom.Name + "/openingbalances"]["currentEmployerGross"]);
            var ann = employees.Single(e => (string)e.Value["personalDetails"]["firstName"] == "Ann");
            Assert.Equal("K100", (string)ann.Value["payOptions"]["taxAndNi"]["taxCode"]);
            // Single requires exactly one leave for this employee, and it must carry the pay
            // already made.
            var leave = store.Properties().Single(p => p.Name.StartsWith(ann.Name + "/leave/")).Value;
            Assert.Equal("Maternity", (string)leave["type"]);
            Assert.Equal(1200m, (decimal)leave["openingPay"]);
        }

        [Fact]
        public void ConversionsOfTheSourcesCodes()
        {
            // Source codes 2 and 9 map to specific leave types, while 99 falls back to Maternity.
            Assert.Equal(StatutoryLeaveType.Maternity, 2.ToCommonStatutoryLeaveType());
            Assert.Equal(StatutoryLeaveType.SharedParentalAdoption, 9.ToCommonStatutoryLeaveType());
            Assert.Equal(StatutoryLeaveType.Maternity, 99.ToCommonStatutoryLeaveType());
            // Code 2 is cheque and the unknown code 9 gives Unknown, not null.
            Assert.Equal(PaymentMethod.Cheque, 2.ToPaymentMethod());
            Assert.Equal(PaymentMethod.Unknown, 9.ToPaymentMethod());
            // The string code "4" maps to 13 pays a year.
            Assert.Equal(13, "4".ToIPPFrequency());
            Assert.Equal(MaritalStatus.Unknown, 0.ToMaritalStatus());
            // Deferral is true for code 2 and false for code 1.
            Assert.False(1.ToNewStarterDeferralType());
            Assert.True(2.ToNewStarterDeferralType());
        }
    }
}
