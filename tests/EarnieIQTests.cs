using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.Products.EarnieIQ.Extensions;
using BRAROZO.Payroll.Migration.Products.EarnieIQ.Services;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Linq;
using Xunit;

namespace BRAROZO.Payroll.Migration.Tests
{
    /// <summary>
    /// An Earnie IQ server of three companies whose SQL Server databases stand as SQLite files.
    /// </summary>
    public sealed class EarnieIQServer
    {
        /// <summary>
        /// The property initialiser runs before the constructor body, so the folder exists by the
        /// time the config below refers to it.
        /// </summary>
        public string Folder { get; } = SourceDatabases.Build("EarnieIQ.json");

        public EarnieIQServer()
        {
            // The config is written to a relative path, so a program run in the same working
            // directory reads it. Its data location is the server subfolder of the built folder,
            // and its tax year is the one the company listing is filtered by.
            File.WriteAllText("EarnieIQ.config", new JObject { ["SourceDataLocation"] = Folder + "/server", ["TaxYear"] = 2026 }.ToString());
        }
    }

    /// <summary>
    /// The config file in the working directory is shared with the other product classes. Putting
    /// them all in one collection makes xUnit run them one after another instead of in parallel.
    /// </summary>
    [Collection("Stand-ins")]
    public class EarnieIQTests : IClassFixture<EarnieIQServer>, IClassFixture<TeltatroStandIn>
    {
        /// <summary>
        /// Only the target fixture is kept. The server fixture matters only through the config file
        /// it wrote when it was created.
        /// </summary>
        private readonly TeltatroStandIn _teltatro;

        public EarnieIQTests(EarnieIQServer server, TeltatroStandIn teltatro)
        {
            _teltatro = teltatro;
        }

        /// <summary>
        /// These are the product, user and password arguments shared by the tests that expect a
        /// successful login. The wrong-password test spells out its own.
        /// </summary>
        private static readonly string[] Login = { "--product", "Earnie IQ", "--user", "payroll", "--password", "s3cret" };

        [Fact]
        public void CompaniesListsTheCompaniesOfTheTaxYear()
        {
            // Concat puts the command first and the login after it, giving Run one flat argument
            // array.
            var (exitCode, output) = ProgramTests.Run(new[] { "companies" }.Concat(Login).ToArray());
            Assert.Equal(0, exitCode);
            Assert.Contains("1\tKestrel Joinery", output);
            Assert.Contains("2\tLark Bakery", output);
            // These checks show the listing is filtered: a company not of the configured tax year
            // and the template company are both left out.
            Assert.DoesNotContain("Old Mill", output);
            Assert.DoesNotContain("Template company", output);
        }

        [Fact]
        public void AWrongPasswordIsRefusedWithTheProductsMessage()
        {
            var (exitCode, output) = ProgramTests.Run("companies", "--product", "Earnie IQ", "--user", "payroll", "--password", "wrong");
            // A refused login ends with exit code 1 and the product's own message in the output,
            // not with an exception.
            Assert.Equal(1, exitCode);
            Assert.Contains("Invalid username and/or password.", output);
        }

        [Fact]
        public void UpgradeMigratesTheCompanysEmployees()
        {
            var (exitCode, output) = ProgramTests.Run(new[] { "upgrade" }.Concat(Login).Concat(new[] { "--company", "Kestrel Joinery", "--email", TeltatroStandIn.Email, "--apikey", TeltatroStandIn.ApiKey }).ToArray());
            // Passing the output as the assertion message shows the program's whole text if the
            // upgrade fails.
            Assert.True(exitCode == 0, output);

            var store = _teltatro.Server.Store();
            // An employer key holds one slash, so splitting it gives two segments. The stored name
            // matched here carries a suffix that the --company argument lacks.
            var employer = store.Properties().Single(p => p.Name.Split('/').Length == 2 && (string)p.Value["name"] == "Kestrel Joinery Ltd");
            Assert.Equal("gateway-pass", (string)employer.Value["rtiSubmissionSettings"]["password"]);
            // Setting 79 is 0 and the company has one template, whose defaults the employer takes.
            Assert.DoesNotContain("no default employee template", output);
            Assert.Equal("A", (string)employer.Value["defaultPayOptions"]["taxAndNi"]["niTable"]);
            // Employee keys are the employer key plus "employees" and an id, which is four
            // segments. Deeper keys under an employee have more segments and are left out.
            var employees = store.Properties().Where(p => p.Name.StartsWith(employer.Name + "/employees/") && p.Name.Split('/').Length == 4).ToList();
            Assert.Equal(new[] { "K001", "K002" }, employees.Select(e => (string)e.Value["employmentDetails"]["payrollCode"]).OrderBy(c => c));
            var owen = employees.Single(e => (string)e.Value["personalDetails"]["firstName"] == "Owen");
            Assert.Equal("1257L", (string)owen.Value["payOptions"]["taxAndNi"]["taxCode"]);
            Assert.Equal(2500m, (decimal)owen.Value["payOptions"]["payAmount"]);
            Assert.Equal("Single", (string)owen.Value["personalDetails"]["maritalStatus"]);
            // Opening balances sit under a sibling key, the employee key plus "/openingbalances".
            // They are therefore read by indexing the store, not from the employee record.
            Assert.Equal(5000m, (decimal)store[owen.Name + "/openingbalances"]["currentEmployerGross"]);
            Assert.Equal(236.16m, (decimal)store[owen.Name + "/openingbalances"]["nicSummaries"][0]["employeeNics"]);
            var megan = employees.Single(e => (string)e.Value["personalDetails"]["firstName"] == "Megan");
            Assert.Equal("BR", (string)megan.Value["payOptions"]["taxAndNi"]["taxCode"]);
            // Single fails on none or on several, so exactly one leave record must have been
            // migrated for this employee.
            var leave = store.Properties().Single(p => p.Name.StartsWith(megan.Name + "/leave/")).Value;
            Assert.Equal("Maternity", (string)leave["type"]);
            Assert.Equal(900m, (decimal)leave["openingPay"]);
        }

        [Fact]
        public void ConversionsOfTheSourcesCodes()
        {
            // The hours bands include their lower bound: exactly 16 maps to MoreThan16 and exactly
            // 30 to MoreThan30, while 0 is NotRegular.
            Assert.Equal(HoursNormallyWorked.NotRegular, 0m.ToHoursNormallyWorked());
            Assert.Equal(HoursNormallyWorked.MoreThan16, 16m.ToHoursNormallyWorked());
            Assert.Equal(HoursNormallyWorked.MoreThan30, 30m.ToHoursNormallyWorked());
            // A null secondment code is not an error; it maps to the MoreThan183Days status.
            Assert.Equal(OverseasSecondmentStatus.MoreThan183Days, ((string)null).ToOverseasSecondmentStatus());
            Assert.Equal(MaritalStatus.Unknown, "Not Specified Or Registered Civil Partner".ToMaritalStatus());
            // The single-letter frequency code maps to a count of pays per year, 52 here.
            Assert.Equal(52, "H".ToTimesPaidInYear());
            Assert.Equal(DeferralPeriod.StartofNextPayPeriodPlusOne, ((int)PostponementType.NextPlusOne).ToDeferralPeriod());
            // An unrecognised payment method code yields null, not a default method.
            Assert.Null("9".ToPaymentMethod());
            Assert.True(AdjustmentCleardown.Annually.IsSupportedCleardownSetting());
            Assert.Equal(AttachmentOrderType.Ctaeo, SourceService.AttachmentOrderType.CommCharge1992.ToAttachmentOrderType());
        }
    }
}
