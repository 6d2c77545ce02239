using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.Products.FlexiPay.Extensions;
using FlexiPayApi;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace BRAROZO.Payroll.Migration.Tests
{
    /// <summary>
    /// A FlexiPay bureau directory of two companies, served by the FlexiPay API stand-in, with
    /// FlexiPay.config pointing at it.
    /// </summary>
    public sealed class FlexiPayStandIn : IDisposable
    {
        /// <summary>
        /// The tests pass this value as --password, and the server is built with it; the
        /// wrong-token test sends a different value and expects a refusal.
        /// </summary>
        public const string Token = "flexi-token";
        private readonly FlexiPayApiServer _server;

        public FlexiPayStandIn()
        {
            // The Guid gives each fixture its own folder, so runs never read each other's files.
            var folder = Path.Combine(Path.GetTempPath(), "flexipay-" + Guid.NewGuid());
            // Files go into Bureau1, the name the Login arguments pass as --directory, but the
            // server is given the parent folder.
            var directory = Directory.CreateDirectory(Path.Combine(folder, "Bureau1")).FullName;
            Write(directory, "companies", Company(1, "Acme Ltd"), Company(2, "Beta Ltd"));
            // One monthly pay group, M1, whose period starts 6 April 2025; the upgrade test
            // expects the first period to end 5 May 2025.
            Write(directory, "pay_groups", new JObject { ["group_ref"] = "M1", ["description"] = "Monthly staff", ["pay_period"] = "Monthly", ["actual_pay_date"] = "2025-04-25T00:00:00", ["start_pay_period"] = "2025-04-06T00:00:00" });
            Write(directory, "departments", new JObject { ["company_number"] = 1, ["department_number"] = 3, ["name"] = "Sales" });
            Write(directory, "vehicles", new JArray());
            Write(directory, "pay_codes", new JObject
            {
                ["company_number"] = 1,
                ["addition"] = new JArray(new JObject { ["system_code"] = false, ["name"] = "Bonus", ["period_value_field"] = new JObject { ["display_name"] = "Bonus payment", ["short_name"] = "BONUS" }, ["taxable"] = true, ["subject_to_ni"] = true, ["pension_calculated"] = false })
            });
            // Ann, Bob and Dan belong to company 1 and Cara to company 2, but Dan is given pay
            // group X9, which no pay group defines; the upgrade test expects only Ann and Bob
            // under Acme Ltd.
            Write(directory, "employees", Employee(1, "1", "Ann", "Smith", 2500m, "1257L", 10000m, 1200m), Employee(1, "2", "Bob", "Jones", 3100m, "BR", 12400m, 2480m), Employee(2, "7", "Cara", "Brown", 1800m, "1257L", 7200m, 500m), UnknownPayGroup(Employee(1, "9", "Dan", "Gray", 900m, "1257L", 3600m, 0m)));
            var port = TeltatroStandIn.FreePort();
            // The relative path writes FlexiPay.config into the working directory, and
            // SourceInstallLocation carries the same port the server listens on.
            File.WriteAllText("FlexiPay.config", new JObject { ["SourceInstallLocation"] = $"http://127.0.0.1:{port}/", ["TaxYear"] = 2025, ["SkipPayCodes"] = false }.ToString());
            _server = new FlexiPayApiServer(port, Token, folder);
            // The server is started only after every file is written, so the first request already
            // finds them.
            _server.Start();
        }

        private static void Write(string directory, string resource, params JToken[] items)
        {
            // An item that is itself a JArray contributes its children, so every resource file
            // holds a single flat array: the empty JArray written for vehicles gives "[]", and the
            // four employees give an array of four objects.
            File.WriteAllText(Path.Combine(directory, resource + ".json"), new JArray(items.SelectMany(i => i is JArray a ? a.Children().ToArray() : new[] { i })).ToString());
        }

        private static JObject UnknownPayGroup(JObject employee)
        {
            // Changes the employee in place and returns the same object, so it can wrap an
            // Employee call inside the argument list.
            employee["pay_group"] = "X9";
            return employee;
        }

        /// <summary>
        /// Both companies share every field but the number and name, including a bank account named
        /// "Acme".
        /// </summary>
        private static JObject Company(int number, string name) => new JObject
        {
            ["company_number"] = number, ["current_tax_year"] = 2025, ["name"] = name, ["cessation_date"] = null, ["total_employees"] = 2,
            ["paye_ref"] = "123/AB456", ["address_line_1"] = "1 High Street", ["address_line_2"] = "Town", ["address_line_3"] = "", ["address_line_4"] = "",
            ["address_post_code"] = "AB1 2CD", ["tax_district_name"] = "District", ["accounts_office_reference"] = "123pa00012345",
            ["small_employer_relief_this_year"] = false, ["claiming_employment_allowance"] = "yes", ["maximum_annual_employment_allowance"] = 10500,
            ["self_assessment_utr"] = "1234567890", ["corporation_tax_ref"] = "0987654321", ["paying_apprentice_levy"] = "no", ["apprentice_levy_allowance_allocated"] = 0,
            ["quarterly_returns"] = false, ["gateway_user_id"] = "GW1", ["contact_forename"] = "Pat", ["contact_surname"] = "Lee", ["contact_phone"] = "01234 567890",
            ["contact_email"] = "pat@example.com", ["hmrc_messages_active"] = false, ["enrolment_staging_date"] = "2016-04-01T00:00:00", ["reenrolment_date"] = "2025-04-01T00:00:00",
            ["previous_reenrolment_date"] = "2022-04-01T00:00:00", ["pension_to_enrol"] = "", ["bank_account"] = BankAccount("Acme")
        };

        private static JObject BankAccount(string name) => new JObject { ["name"] = "Good Bank", ["account_sort_code"] = "12-34-56", ["account_number"] = "12345678", ["account_name"] = name };

        /// <summary>
        /// The reference drives the differences between employees: "1" gets SMP of 900 and a
        /// maternity leave, and "2" gets a plan_2 student loan. The NI number is built around the
        /// reference, so "2" gives AB123452C. The NI band above the primary threshold is
        /// grossToDate − 3000, for example 9400 for Bob's 12400.
        /// </summary>
        private static JObject Employee(int company, string reference, string forename, string surname, decimal salary, string taxCode, decimal grossToDate, decimal taxToDate) => new JObject
        {
            ["company_number"] = company, ["payroll_ref"] = reference, ["pay_group"] = "M1", ["forename_1"] = forename, ["forename_2"] = "", ["surname"] = surname,
            ["title"] = "Ms", ["sex"] = "Female", ["date_of_birth"] = "1985-02-03T00:00:00",
            ["address"] = new JObject { ["line_1"] = "2 Low Road", ["line_2"] = "", ["line_3"] = "", ["line_4"] = "", ["post_code"] = "AB1 3EF", ["country"] = "England" },
            ["email_address"] = forename.ToLower() + "@example.com", ["standard_salary"] = salary, ["ni_number"] = "AB12345" + reference + "C", ["ni_letter"] = "a",
            ["tax_code"] = taxCode, ["is_week_1"] = false, ["passport_number"] = "", ["deceased"] = false, ["start_date"] = "2020-01-06T00:00:00", ["leave_date"] = null,
            ["department_number"] = 3, ["apprentice"] = false, ["partner"] = new JObject { ["forename_1"] = "", ["surname"] = "", ["ni_number"] = "" },
            ["bank_account"] = BankAccount(forename + " " + surname), ["director"] = false, ["eea_citzen"] = false, ["epm6_scheme"] = false, ["starter_declaration"] = "A",
            ["first_civilian_employment_date"] = null, ["is_working_in_freeport"] = null, ["is_veteran"] = null,
            ["previous_employment_gross_taxable"] = 0m, ["previous_employment_tax_paid"] = 0m, ["irregular_payment"] = false, ["off_payroll_worker"] = false,
            ["payment_method"] = "bacs", ["weekly_hours_worked"] = "30_plus", ["workplace_post_code"] = "AB1 2CD",
            ["year_to_dates"] = new JObject
            {
                ["gross_pay"] = grossToDate, ["tax_paid"] = taxToDate, ["shpp"] = 0m, ["sap"] = 0m, ["smp"] = reference == "1" ? 900m : 0m, ["spp"] = 0m, ["spbp"] = 0m,
                ["student_loan"] = 0m, ["post_graduate_loan"] = 0m, ["sncp"] = 0m,
                ["ni"] = new JArray(new JObject { ["letter"] = "A", ["earnings_to_lower_limit"] = 2000m, ["earnings_from_lower_limit_to_primary_threshold"] = 1000m, ["earnings_from_primary_threshold_to_upper_limit"] = grossToDate - 3000m, ["employee_paid"] = 500m, ["company_paid"] = 800m, ["gross"] = grossToDate })
            },
            ["student_loan"] = new JObject { ["enabled"] = reference == "2", ["start_date"] = "2024-04-06T00:00:00", ["end_date"] = null, ["plan_type"] = "plan_2" },
            ["post_graduate_loan"] = new JObject { ["enabled"] = false, ["start_date"] = null, ["end_date"] = null },
            ["leave"] = reference == "1" ? new JArray(new JObject { ["type"] = "maternity", ["average_earnings"] = 600m, ["start"] = "2025-05-01T00:00:00", ["end"] = "2027-01-29T00:00:00", ["due_date"] = "2025-05-20T00:00:00", ["date_of_birth"] = "2025-05-18T00:00:00" }) : new JArray(),
            ["aoes"] = new JArray(), ["benefits"] = new JArray(), ["memos"] = new JArray()
        };

        /// <summary>
        /// Stops the server only; the temp folder and FlexiPay.config are left in place.
        /// </summary>
        public void Dispose() => _server.Dispose();
    }

    [Collection("Stand-ins")]
    public class FlexiPayTests : IClassFixture<FlexiPayStandIn>, IClassFixture<TeltatroStandIn>
    {
        private readonly TeltatroStandIn _teltatro;

        /// <summary>
        /// Asking for both fixtures makes xUnit build both servers before any test runs; the
        /// Teltatro one is kept so the tests can read its store.
        /// </summary>
        public FlexiPayTests(FlexiPayStandIn flexiPay, TeltatroStandIn teltatro)
        {
            _teltatro = teltatro;
        }

        private static readonly string[] Login = { "--product", "FlexiPay", "--user", "bureau", "--password", FlexiPayStandIn.Token, "--directory", "Bureau1" };

        [Fact]
        public void CompaniesListsTheDirectorysCompanies()
        {
            // The program is expected to print each company as its number, a tab and its name.
            var (exitCode, output) = ProgramTests.Run(new[] { "companies" }.Concat(Login).ToArray());
            Assert.Equal(0, exitCode);
            Assert.Contains("1\tAcme Ltd", output);
            Assert.Contains("2\tBeta Ltd", output);
        }

        [Fact]
        public void AWrongTokenIsRefusedWithTheProductsMessage()
        {
            // The same login but with a wrong password, which must end with exit code 1 and this
            // exact message in the output.
            var (exitCode, output) = ProgramTests.Run("companies", "--product", "FlexiPay", "--user", "bureau", "--password", "wrong", "--directory", "Bureau1");
            Assert.Equal(1, exitCode);
            Assert.Contains("Invalid authenication token.", output);
        }

        [Fact]
        public void UpgradeMigratesTheCompanysEmployees()
        {
            var (exitCode, output) = ProgramTests.Run(new[] { "upgrade" }.Concat(Login).Concat(new[] { "--company", "Acme Ltd", "--email", TeltatroStandIn.Email, "--apikey", TeltatroStandIn.ApiKey }).ToArray());
            // The output is the failure message, so a failed run shows what the program printed.
            Assert.True(exitCode == 0, output);

            var store = _teltatro.Server.Store();
            // An employer's key has two segments, employers/<id>, and an employee's has four,
            // employers/<id>/employees/<id>; the Split lengths tell them apart from the employer's
            // other entries.
            var employer = store.Properties().Single(p => p.Name.Split('/').Length == 2 && p.Name.StartsWith("employers/") && (string)p.Value["name"] == "Acme Ltd");
            var employees = store.Properties().Where(p => p.Name.StartsWith(employer.Name + "/employees/") && p.Name.Split('/').Length == 4).Select(p => p.Value).ToList();
            Assert.Equal(new[] { "Ann Smith", "Bob Jones" }, employees.Select(e => $"{e["personalDetails"]["firstName"]} {e["personalDetails"]["lastName"]}").OrderBy(n => n));
            var bob = employees.Single(e => (string)e["personalDetails"]["firstName"] == "Bob");
            // Bob's standard_salary of 3100 becomes his pay amount, and his plan_2 loan becomes
            // PlanTwo.
            Assert.Equal(3100m, (decimal)bob["payOptions"]["payAmount"]);
            Assert.Equal("BR", (string)bob["payOptions"]["taxAndNi"]["taxCode"]);
            Assert.Equal("PlanTwo", (string)bob["payOptions"]["taxAndNi"]["studentLoan"]);
            // With no freeport or veteran value in the source he is neither.
            Assert.Equal(new[] { false, false }, new[] { (bool)bob["employmentDetails"]["isWorkingInFreeport"], (bool)bob["employmentDetails"]["veteranDetails"]["isVeteran"] });
            var bobsPath = store.Properties().Single(p => p.Value == bob).Name;
            // Bob's grossToDate of 12400 from the source lands in the opening balances stored
            // under his employee path.
            Assert.Equal(12400m, (decimal)store[bobsPath + "/openingbalances"]["currentEmployerGross"]);
            var ann = store.Properties().Single(p => p.Value is JObject e && (string)e["personalDetails"]?["firstName"] == "Ann").Name;
            // Her maternity leave, longer than the statutory 39 weeks, is cut to 273 days.
            var maternity = store.Properties().Single(p => p.Name.StartsWith(ann + "/leave") && (string)p.Value["type"] == "Maternity").Value;
            // Counting the start, 1 May 2025, as day 1, 28 January 2026 is day 273, whereas the
            // source's end is 29 January 2027.
            Assert.Equal(new DateTime(2026, 1, 28), ((DateTime)maternity["to"]).Date);
            // The pay group's period starting 6 April ends a month later.
            var schedule = store.Properties().Single(p => p.Name.StartsWith(employer.Name + "/schedules/")).Value;
            // 6 April plus one month, less a day, gives 5 May.
            Assert.Equal(new DateTime(2025, 5, 5), (DateTime)schedule["firstPeriodEndDate"]);
        }

        [Fact]
        public void ConversionsOfTheSourcesCodes()
        {
            // The frequency names are matched without regard to case, and yearly, which is not in
            // the list, falls back to W.
            Assert.Equal("M", "Monthly".ToPayFrequency());
            Assert.Equal("2", "FORTNIGHTLY".ToPayFrequency());
            Assert.Equal("W", "yearly".ToPayFrequency());
            Assert.Equal(StatutoryLeaveType.Maternity, "maternity".ToCommonStatutoryLeaveType());
            Assert.Equal(StatutoryLeaveType.SharedParental, "Shared_Parental".ToCommonStatutoryLeaveType());
            // A leave type that is not known falls back to Maternity.
            Assert.Equal(StatutoryLeaveType.Maternity, "unknown".ToCommonStatutoryLeaveType());
            Assert.Equal(AttachmentOrderType.AeoNp, "m".ToAttachmentOrderType());
            // With true the eligible jobholder comes back as Exclude; with null it keeps its own
            // status.
            Assert.Equal(AEWorkerStatus.Exclude, "eligible_jobholder".ToAeWorkerStatus(true));
            Assert.Equal(AEWorkerStatus.EligibleJobHolder, "Eligible_Jobholder".ToAeWorkerStatus(null));
            Assert.Equal(PaymentMethod.Unknown, "BACS".ToPaymentMethod());
            Assert.Equal((int)StudentLoanPlan.PlanScot, "scottish".ToStudentLoanPlanType());
        }
    }
}
