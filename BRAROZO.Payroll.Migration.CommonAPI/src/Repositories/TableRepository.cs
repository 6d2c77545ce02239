using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace BRAROZO.Payroll.Migration.CommonAPI.Repositories
{
    /// <summary>
    /// One Azure storage table, reached through the appSetting AuditStorageConnectionString the
    /// first time a row is written or read, and created when missing.
    /// </summary>
    public abstract class TableRepository : IRepository<DynamicTableEntity>
    {
        private readonly string _tableName;
        private CloudTable _table;

        protected TableRepository(string tableName)
        {
            _tableName = tableName;
        }

        private CloudTable Table
        {
            get
            {
                if (_table == null)
                {
                    var account = CloudStorageAccount.Parse(ConfigurationManager.AppSettings["AuditStorageConnectionString"]);
                    _table = account.CreateCloudTableClient().GetTableReference(_tableName);
                    _table.CreateIfNotExists();
                }
                return _table;
            }
        }

        /// <summary>
        /// Every row is added under a new key, so an insert the client retries after the first one
        /// reached the table must not fail as a conflict.
        /// </summary>
        public void Add(DynamicTableEntity item) => Table.Execute(TableOperation.InsertOrReplace(item));

        public void Update(DynamicTableEntity item) => Table.Execute(TableOperation.Replace(item));

        public DynamicTableEntity Get(string filter) => All(filter).FirstOrDefault();

        public IEnumerable<DynamicTableEntity> All(string filter) => Table.ExecuteQuery(new TableQuery<DynamicTableEntity>().Where(filter));

        public void Delete(DynamicTableEntity item) => Table.Execute(TableOperation.Delete(item));
    }

    public class UpgradeRepository : TableRepository
    {
        public UpgradeRepository() : base("Upgrades") { }
    }

    public class CompanyRepository : TableRepository
    {
        public CompanyRepository() : base("UpgradeCompanies") { }
    }

    public class UpgradeLogRepository : TableRepository
    {
        public UpgradeLogRepository() : base("UpgradeLogs") { }
    }
}
