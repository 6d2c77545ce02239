/*
 * Runs the command-line program against an EldaFenInstall fixture and a TeltatroStandIn fixture
 * that receives the migrated records. The product's extension and service types are reached
 * through the EldaFen extern alias. The fixture builds the source databases from EldaFen.json,
 * places an empty Payroll.exe in the install folder, and writes a config naming that folder and
 * the tax year. The upgrade test checks the schedule, bank details, loans, pension and how leave
 * pay is split. The conversion test calls the extensions directly.
 */
extern alias EldaFen;
using BRAROZO.Payroll.Migration.CommonAPI;
using EldaFen::BRAROZO.Payroll.Migration.Products.EldaFen.Extensions;
using EldaFen::BRAROZO.Payroll.Migration.Products.EldaFen.Services;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace BRAROZO.Payroll.Migration.Tests
{
    /// <summary>
    /// An EldaFen install of two companies whose Access databases stand as SQLite files.
    /// </summary>
    public sealed class EldaFenInstall
    {
        /// <summary>
        /// The property is set before the constructor body, which uses it for both the program file
        /// and the config.
        /// </summary>
        public string Folder { get; } = SourceDatabases.Build("EldaFen.json");

        public EldaFenInstall()
        {
            File.WriteAllText(Path.Combine(Folder, "install", "Payroll.exe"), "");
            // The data and install locations are one folder, and the tax year here decides which
            // schedule year and leave periods the upgrade keeps.
            File.WriteAllText("EldaFen.config", new JObject { ["SourceDataLocation"] = Folder + "/install", ["SourceInstallLocation"] = Folder + "/install", ["TaxYear"] = 2025 }.ToString());
        }
    }

    [Collection("Stand-ins")]
    public class EldaFenTests : IClassFixture<EldaFenInstall>, IClassFixture<TeltatroStandIn>
    {
        private readonly TeltatroStandIn _teltatro;

        public EldaFenTests(EldaFenInstall install, TeltatroStandIn teltatro)
        {
            _teltatro = teltatro;
        }

        /// <summary>
        /// These are the login arguments for successful runs; the wrong-password test spells out
        /// its own.
        /// </summary>
        private static readonly string[] Login = { "--product", "EldaFen", "--user", "boss", "--password", "pa55" };

        [Fact]
        public void CompaniesListsTheInstallsCompanies()
        {
            var (exitCode, output) = ProgramTests.Run(new[] { "companies" }.Concat(Login).ToArray());
            Assert.Equal(0, exitCode);
            Assert.Contains("1\tCedar Dental", output);
            Assert.Contains("2\tDelta Farms", output);
        }

        [Fact]
        public void AWrongPasswordIsRefusedWithTheProductsMessage()
        {
            var (exitCode, output) = ProgramTests.Run("companies", "--product", "EldaFen", "--user", "boss", "--password", "wrong");
            Assert.Equal(1, exitCode);
            Assert.Contains("Invalid username and/or password.", output);
        }

        [Fact]
        public void UpgradeMigratesEmployeesWithBankAndLeave()
        {
            // The company argument is the name as listed by the companies command.
            var (exitCode, output) = ProgramTests.Run(new[] { "upgrade" }.Concat(Login).Concat(new[] { "--company", "Cedar Dental", "--email", TeltatroStandIn.Email, "--apikey", TeltatroStandIn.ApiKey }).ToArray());
            Assert.True(exitCode == 0, output);
            // An employee's invalid bank details do not fail the upgrade, which still exits 0.
            // They only produce a warning naming the payroll code.
            Assert.Contains("Employee [D02] has an invalid sort code and/or account number.", output);

            var store = _teltatro.Server.Store();
            var employer = store.Properties().Single(p => p.Name.Split('/').Length == 2 && (string)p.Value["name"] == "Cedar Dental").Name;
            // Employee records are the four-segment keys under the employer, which excludes their
            // nested balances, pension and leave keys.
            var employees = store.Properties().Where(p => p.Name.StartsWith(employer + "/employees/") && p.Name.Split('/').Length == 4).ToList();
            // A year still open migrates into that year, from the first period not finalised.
            var schedule = store.Properties().Single(p => p.Name.StartsWith(employer + "/schedules/")).Value;
            Assert.Equal("Year2025", (string)schedule["taxYear"]);
            Assert.Equal(new DateTime(2026, 3, 25), (DateTime)schedule["firstPaymentDate"]);
            var priya = employees.Single(e => (string)e.Value["employmentDetails"]["payrollCode"] == "D01");
            // The account number is compared as a string, so leading zeros and the full eight
            // digits must survive the migration.
            Assert.Equal("31926819", (string)priya.Value["bankDetails"]["accountNumber"]);
            Assert.Contains(store.Properties(), p => p.Name.StartsWith(priya.Name + "/leave") && (string)p.Value["type"] == "Maternity");

            // The paid paternity pay is shared by the two leave blocks, the second taking the remainder.
            var tom = employees.Single(e => (string)e.Value["employmentDetails"]["payrollCode"] == "D02").Name;
            // A plan 2 student loan (type 1) and a member of the fund whose pension adjustment he holds.
            Assert.Equal(new[] { 62m, 0m }, new[] { (decimal)store[tom + "/openingbalances"]["studentLoanDeductions"], (decimal)store[tom + "/openingbalances"]["postgradLoanDeductions"] });
            // Single requires exactly one pension record for this employee, and its worker group
            // carries the employee rate.
            Assert.Equal(5m, (decimal)store.Properties().Single(p => p.Name.StartsWith(tom + "/pension/")).Value["workerGroup"]["employeeContribution"]);
            // His bereavement leave is migrated once with the pay of both its periods; the one that ended before the tax year is not.
            var leaves = store.Properties().Where(p => p.Name.StartsWith(tom + "/leave/")).Select(p => p.Value).OrderBy(l => (DateTime)l["from"]).ToList();
            // The bereavement leave appears once with its two periods' pay combined. The odd-penny
            // paternity total of 184.03 halves to 92.015, so the first block holds 92.02 and the
            // second the remaining 92.01.
            Assert.Equal(new[] { "Bereavement 287.18", "Paternity 92.02", "Paternity 92.01" }, leaves.Select(l => $"{l["type"]} {(decimal)l["openingPay"]}"));
        }

        [Fact]
        public void ConversionsOfTheSourcesCodes()
        {
            // The second argument decides the DEA variant: a non-null status such as "active"
            // gives the higher rate, and null gives the plain DEA type.
            Assert.Equal(AttachmentOrderType.DeaHigher, SourceService.AttachmentOrderType.DEA.ToAttachmentOrderType("active"));
            Assert.Equal(AttachmentOrderType.Dea, SourceService.AttachmentOrderType.DEA.ToAttachmentOrderType(null));
            // A lower-case "w" maps to days here, not weeks.
            Assert.Equal(HolidayPeriodType.Days, "w".ToCommonHolidayPeriodType());
            // Two weeks of absence from the 2nd end on the 15th, which is 14 days counting the
            // first day, so the span stops the day before a third week would start.
            Assert.Equal(new DateTime(2026, 3, 15), new DateTime(2026, 3, 2).AddWeeksOfAbsence(2));
            Assert.Equal(2019, 2019052.TaxYearFromFullPayrollPeriodNumber());
            // A full period number packs the tax year before three period digits, so the trailing
            // 052 gives period 52.
            Assert.Equal(52, 2019052.PeriodNumberFromFullPayrollPeriodNumber());
        }
    }
}
