/*
 * Runs the command-line program against a LanviriaInstall fixture and a TeltatroStandIn fixture
 * that receives the migrated records. The fixture builds the parameter database and each company's
 * database from Lanviria.json. It then writes an INI file listing the companies and their data
 * folders, an empty program file, and a config naming the data and install folders. The tests
 * check the listing, a refused login, an upgrade with schedule and leave pay, and an upgrade that
 * fails for lack of a licence. The last test calls the conversion extensions directly.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.Products.Lanviria.Extensions;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace BRAROZO.Payroll.Migration.Tests
{
    /// <summary>
    /// A Lanviria install: its Company.ini naming two companies, the parameter database and each
    /// company's database as SQLite files.
    /// </summary>
    public sealed class LanviriaInstall
    {
        public string Folder { get; } = SourceDatabases.Build("Lanviria.json");

        public LanviriaInstall()
        {
            // Both folders are created before files are written into them.
            Directory.CreateDirectory(Path.Combine(Folder, "install"));
            Directory.CreateDirectory(Path.Combine(Folder, "data"));
            File.WriteAllText(Path.Combine(Folder, "install", "KeyPay.exe"), "");
            // The INI points ParamPath at the parameter folder, gives the company count and names
            // under [Companies], and names each company's DataPath in a section of its own name.
            // Its lines end with LF only.
            File.WriteAllText(Path.Combine(Folder, "data", "Company.ini"),
                $"[Controls]\nParamPath={Folder}/param\n\n[Companies]\nNoCompanies=2\nCompany1=Elm Garage\nCompany2=Fir Farm\n\n[Elm Garage]\nDataPath={Folder}/elm\n\n[Fir Farm]\nDataPath={Folder}/fir\n");
            // The data location is the folder holding Company.ini, and the install location is the
            // folder holding the program file.
            File.WriteAllText("lanviria.config", new JObject { ["SourceDataLocation"] = Folder + "/data", ["SourceInstallLocation"] = Folder + "/install", ["TaxYear"] = 2025 }.ToString());
        }
    }

    [Collection("Stand-ins")]
    public class LanviriaTests : IClassFixture<LanviriaInstall>, IClassFixture<TeltatroStandIn>
    {
        private readonly TeltatroStandIn _teltatro;

        public LanviriaTests(LanviriaInstall install, TeltatroStandIn teltatro)
        {
            _teltatro = teltatro;
        }

        /// <summary>
        /// These are the login arguments for successful runs; the wrong-password test spells out
        /// its own.
        /// </summary>
        private static readonly string[] Login = { "--product", "Lanviria Payroll", "--user", "admin", "--password", "letmein" };

        [Fact]
        public void CompaniesListsTheCompaniesOfItsIniFile()
        {
            var (exitCode, output) = ProgramTests.Run(new[] { "companies" }.Concat(Login).ToArray());
            // Passing the output as the message shows the program's text if the listing fails.
            Assert.True(exitCode == 0, output);
            Assert.Contains("1\tElm Garage Ltd", output);
            Assert.Contains("2\tFir Farm Partners", output);
        }

        [Fact]
        public void AWrongPasswordIsRefusedWithTheProductsMessage()
        {
            // A wrong password ends with exit code 1 and the product's refusal message.
            var (exitCode, output) = ProgramTests.Run("companies", "--product", "Lanviria Payroll", "--user", "admin", "--password", "letmeout");
            Assert.Equal(1, exitCode);
            Assert.Contains("Invalid username and/or password.", output);
        }

        [Fact]
        public void UpgradeMigratesEmployeesWithPayYearToDatesAndLeave()
        {
            var (exitCode, output) = ProgramTests.Run(new[] { "upgrade" }.Concat(Login).Concat(new[] { "--company", "Elm Garage Ltd", "--email", TeltatroStandIn.Email, "--apikey", TeltatroStandIn.ApiKey }).ToArray());
            Assert.True(exitCode == 0, output);

            var store = _teltatro.Server.Store();
            var employer = store.Properties().Single(p => p.Name.Split('/').Length == 2 && (string)p.Value["name"] == "Elm Garage Ltd").Name;
            var employees = store.Properties().Where(p => p.Name.StartsWith(employer + "/employees/") && p.Name.Split('/').Length == 4).ToList();
            // The nine months run are found by their period key and marked finalised with their pay
            // dates, so the schedule of the year still open starts at the tenth.
            var schedule = store.Properties().Single(p => p.Name.StartsWith(employer + "/schedules/")).Value;
            Assert.Equal("Year2025", (string)schedule["taxYear"]);
            Assert.Equal(new DateTime(2026, 1, 28), (DateTime)schedule["firstPaymentDate"]);
            // Only the key is kept, so the record and its balances are read by indexing the store
            // with it and with "/openingbalances" appended.
            var rhian = employees.Single(e => (string)e.Value["employmentDetails"]["payrollCode"] == "E1").Name;
            Assert.Equal(2000m, (decimal)store[rhian]["payOptions"]["payAmount"]);
            Assert.Equal("1257L", (string)store[rhian]["payOptions"]["taxAndNi"]["taxCode"]);
            Assert.Equal(18000m, (decimal)store[rhian + "/openingbalances"]["currentEmployerGross"]);
            // Only the maternity pay marked paid counts as already paid.
            var leave = store.Properties().Single(p => p.Name.StartsWith(rhian + "/leave/")).Value;
            Assert.Equal("Maternity", (string)leave["type"]);
            // The expected opening pay is the maternity pay marked paid, not all of it.
            Assert.Equal(830.78m, (decimal)leave["openingPay"]);
            var owain = employees.Single(e => (string)e.Value["employmentDetails"]["payrollCode"] == "E2").Name;
            Assert.Equal("BR", (string)store[owain]["payOptions"]["taxAndNi"]["taxCode"]);
        }

        [Fact]
        public void AnIrosPasswordNeedsTheDecryptorsLicence()
        {
            // Upgrading the second company ends with exit code 1 and a licence message instead of
            // a migration.
            var (exitCode, output) = ProgramTests.Run(new[] { "upgrade" }.Concat(Login).Concat(new[] { "--company", "Fir Farm Partners", "--email", TeltatroStandIn.Email, "--apikey", TeltatroStandIn.ApiKey }).ToArray());
            Assert.Equal(1, exitCode);
            Assert.Contains("not licensed", output);
        }

        [Fact]
        public void ConversionsOfTheSourcesCodes()
        {
            // Fortnightly maps to "2", and a yearly frequency is mapped to "W".
            Assert.Equal("2", "FORN".ToPayFrequency());
            Assert.Equal("W", "YEAR".ToPayFrequency());
            // Each character becomes its character code padded to three digits, so "AB" gives 065
            // then 066.
            Assert.Equal("065066", "AB".EncryptPassword());
            // The attachment code keeps its trailing space and still maps to Mcaeo.
            Assert.Equal(AttachmentOrderType.Mcaeo, "MO ".ToAttachmentOrderType());
            Assert.Equal(StatutoryLeaveType.SharedParental, "B".ToCommonStatutoryLeaveType());
            // Zero hours map to NotRegular.
            Assert.Equal(HoursNormallyWorked.NotRegular, 0.ToHoursNormallyWorked());
            Assert.Equal(23m, 2.ToHoursWorked());
        }
    }
}
