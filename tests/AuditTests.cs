/*
 * Checks that audit records survive a round trip through table storage. A company logged twice
 * with the same name, partition, licence, tax year and source id must leave exactly one row,
 * holding the later status under the first record's row key. An upgrade and its entries are
 * logged, and the entries are then read back from the partition named by the upgrade's row key,
 * while the upgrade itself is found by that row key.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Repositories;
using Microsoft.WindowsAzure.Storage.Table;
using System;
using System.Linq;
using Xunit;

namespace BRAROZO.Payroll.Migration.Tests
{
    /// <summary>
    /// Audit records in the table storage emulator that .ci/run starts.
    /// </summary>
    [Collection("Stand-ins")]
    public class AuditTests
    {
        [Fact]
        public void LoggingACompanyTwiceUpdatesItsRow()
        {
            // The GUID keeps rows left by earlier runs out of the name filter, so the single-row
            // assertion counts only this test's writes.
            var name = "Company " + Guid.NewGuid();
            var first = new APIAuditCompany { Name = name, SourceProduct = "Test", PartitionKey = "Test", Licence = "L1", TaxYear = 2024, SourceID = "7", Status = UpgradeStatus.InProgress };
            Assert.True(first.LogRecord());
            var second = new APIAuditCompany { Name = name, SourceProduct = "Test", PartitionKey = "Test", Licence = "L1", TaxYear = 2024, SourceID = "7", Status = UpgradeStatus.Successful };
            Assert.True(second.LogRecord());

            var rows = new CompanyRepository().All(TableQuery.GenerateFilterCondition("Name", QueryComparisons.Equal, name)).ToList();
            Assert.Single(rows);
            // No Status is set here, so Successful can only come from the stored row, and a RowKey
            // equal to the first record's shows the second log updated that row rather than adding
            // one.
            var readBack = new APIAuditCompany { Name = name, PartitionKey = "Test", Licence = "L1", TaxYear = 2024, SourceID = "7" };
            Assert.True(readBack.OverrideObjectWithExistingRecordIfExists());
            Assert.Equal(UpgradeStatus.Successful, readBack.Status);
            Assert.Equal(first.RowKey, readBack.RowKey);
        }

        [Fact]
        public void UpgradeEntriesAreLoggedUnderTheUpgrade()
        {
            var audit = new APIAuditUpgrade { DestinationUser = "payroll@example.com" };
            audit.Add("Started", APIAuditLevel.Information);
            audit.Add(new APIAuditCompany { Name = "Acme" }, "Pension scheme not upgraded", APIAuditLevel.Warning, HelpCentreCategory.Pensions);
            Assert.True(audit.LogRecord());
            // The test does not count on the upgrade's own LogRecord to write its entries, so each
            // entry is logged separately.
            audit.AuditEntries.ForEach(entry => Assert.True(entry.LogRecord()));

            var rows = new UpgradeLogRepository().All(TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, audit.RowKey)).ToList();
            var entries = rows.Select(row => { var entry = new APIAuditUpgradeLog(null, null, null, APIAuditLevel.Verbose, null); entry.Fill(row); return entry; }).ToList();
            // Both lists are sorted, so the check does not depend on the order in which the table
            // returns rows.
            Assert.Equal(new[] { "Pension scheme not upgraded", "Started" }, entries.Select(e => e.Message).OrderBy(m => m));
            // The expected link belongs to the Pensions category that was passed with the warning
            // entry.
            Assert.Contains(entries, e => e.Level == APIAuditLevel.Warning && e.HelpCentreLink == "https://help.example/upgradetool-pensions");
            Assert.NotNull(new UpgradeRepository().Get(TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, audit.RowKey)));
        }
    }
}
