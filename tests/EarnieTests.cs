using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.Products.Earnie.Extensions;
using BRAROZO.Payroll.Migration.Products.Earnie.Services;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace BRAROZO.Payroll.Migration.Tests
{
    /// <summary>
    /// An Earnie install of two companies whose Access databases stand as SQLite files.
    /// </summary>
    public sealed class EarnieInstall
    {
        /// <summary>
        /// The built folder is read by the constructor, which runs after this initialiser.
        /// </summary>
        public string Folder { get; } = SourceDatabases.Build("Earnie.json");

        public EarnieInstall()
        {
            // An empty file of this name is written into the folder that the config names as the
            // install location.
            File.WriteAllText(Path.Combine(Folder, "install", "Payroll.exe"), "");
            // The data location and the install location are the same folder. The tax year set
            // here decides which leave periods the upgrade test expects.
            File.WriteAllText("Earnie.config", new JObject { ["SourceDataLocation"] = Folder + "/install", ["SourceInstallLocation"] = Folder + "/install", ["TaxYear"] = 2025 }.ToString());
        }
    }

    /// <summary>
    /// This shares the collection of the other product classes because each of them rewrites a
    /// config file in the working directory.
    /// </summary>
    [Collection("Stand-ins")]
    public class EarnieTests : IClassFixture<EarnieInstall>, IClassFixture<TeltatroStandIn>
    {
        private readonly EarnieInstall _install;
        private readonly TeltatroStandIn _teltatro;

        public EarnieTests(EarnieInstall install, TeltatroStandIn teltatro)
        {
            _install = install;
            _teltatro = teltatro;
        }

        /// <summary>
        /// These are the login arguments for successful runs; the wrong-password test builds its
        /// own.
        /// </summary>
        private static readonly string[] Login = { "--product", "Earnie", "--user", "admin", "--password", "secret" };

        [Fact]
        public void CompaniesListsTheInstallsCompanies()
        {
            var (exitCode, output) = ProgramTests.Run(new[] { "companies" }.Concat(Login).ToArray());
            Assert.Equal(0, exitCode);
            Assert.Contains("1\tAlpha Bakers", output);
            Assert.Contains("2\tBeta Builders", output);
        }

        [Fact]
        public void AWrongPasswordIsRefusedWithTheProductsMessage()
        {
            var (exitCode, output) = ProgramTests.Run("companies", "--product", "Earnie", "--user", "admin", "--password", "wrong");
            Assert.Equal(1, exitCode);
            Assert.Contains("Invalid username and/or password.", output);
        }

        [Fact]
        public void UpgradeMigratesTheCompanysEmployees()
        {
            var (exitCode, output) = ProgramTests.Run(new[] { "upgrade" }.Concat(Login).Concat(new[] { "--company", "Alpha Bakers", "--email", TeltatroStandIn.Email, "--apikey", TeltatroStandIn.ApiKey }).ToArray());
            Assert.True(exitCode == 0, output);

            var store = _teltatro.Server.Store();
            // Only the key is kept, so the employee, pension and leave lookups below can filter on
            // it as a prefix.
            var employer = store.Properties().Single(p => p.Name.Split('/').Length == 2 && (string)p.Value["name"] == "Alpha Bakers").Name;
            // The four-segment filter keeps the employee records themselves and drops keys nested
            // beneath them.
            var employees = store.Properties().Where(p => p.Name.StartsWith(employer + "/employees/") && p.Name.Split('/').Length == 4).ToList();
            Assert.Equal(new[] { "E001", "E002" }, employees.Select(e => (string)e.Value["employmentDetails"]["payrollCode"]).OrderBy(c => c));
            var owen = employees.Single(e => (string)e.Value["personalDetails"]["firstName"] == "Owen");
            Assert.Equal("BR", (string)owen.Value["payOptions"]["taxAndNi"]["taxCode"]);
            Assert.Equal(3050m, (decimal)owen.Value["payOptions"]["payAmount"]);
            // The gross paid to date is stored with the opening balances under the employee's key
            // plus "/openingbalances", not on the employee record.
            Assert.Equal(21350m, (decimal)store[owen.Name + "/openingbalances"]["currentEmployerGross"]);
            // A member of the fund whose pension adjustment he holds, with its rates, his pension to
            // date and the provider's references.
            var pension = store.Properties().Single(p => p.Name.StartsWith(owen.Name + "/pension/")).Value;
            // The two rates are compared as a pair, so one assertion reports both the employee and
            // the employer contribution.
            Assert.Equal(new[] { 5.5m, 3.25m }, new[] { (decimal)pension["workerGroup"]["employeeContribution"], (decimal)pension["workerGroup"]["employerContribution"] });
            Assert.Equal(948.66m, (decimal)store[owen.Name + "/openingbalances"]["empeePenContribnsNotPaid"]);
            Assert.Equal(new[] { "PP-4471", "EMP-9" }, new[] { (string)pension["pensionScheme"]["provider"]["papdisProviderId"], (string)pension["pensionScheme"]["provider"]["papdisEmployerId"] });
            // His neonatal care leaves of this tax year, the first holding all the pay for them once; the one of 2023 is left out.
            var neonatal = store.Properties().Where(p => p.Name.StartsWith(owen.Name + "/leave/") && (string)p.Value["type"] == "NeonatalCare").Select(p => p.Value).OrderBy(l => (DateTime)l["from"]);
            // The earlier leave carries the whole 558.66 and the later one 0, so the pay is
            // counted once. The yyyy-MM-dd format compares only the day, not the time.
            Assert.Equal(new[] { "2025-06-09 558.66", "2025-09-08 0" }, neonatal.Select(l => $"{(DateTime)l["from"]:yyyy-MM-dd} {(decimal)l["openingPay"]}"));
            var megan = employees.Single(e => (string)e.Value["personalDetails"]["firstName"] == "Megan").Name;
            Assert.Contains(store.Properties(), p => p.Name.StartsWith(megan + "/leave") && (string)p.Value["type"] == "Maternity");
        }

        [Fact]
        public void ConversionsOfTheSourcesCodes()
        {
            Assert.Equal(StatutoryLeaveType.PaternityAdoption, EarnieStatutoryLeaveTypes.Paternity_Adoption.ToCommonStatutoryLeaveType());
            Assert.Equal(StatutoryLeaveType.SharedParental, EarnieStatutoryLeaveTypes.SharedParental.ToCommonStatutoryLeaveType());
            // Codes 21 and 22 map to the gross and higher-deduction statuses, and 99 maps to the
            // standard net deduction.
            Assert.Equal(CISTaxStatus.Gross, 21.ToCISTaxStatus());
            Assert.Equal(CISTaxStatus.NetOfHigherDeduction, 22.ToCISTaxStatus());
            Assert.Equal(CISTaxStatus.NetOfStandardDeduction, 99.ToCISTaxStatus());
            // The frequency conversions ignore case in both directions: a lower-case code gives
            // the long name, and a lower-case long name gives the upper-case code.
            Assert.Equal("OnHold", "h".ToPayFrequency());
            Assert.Equal("H", "onhold".ToE32PayFrequency());
            Assert.Equal(HolidayPeriodType.Weeks, "W".ToCommonHolidayPeriodType());
        }
    }
}
