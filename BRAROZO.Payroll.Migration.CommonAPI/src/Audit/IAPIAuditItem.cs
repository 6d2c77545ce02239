/*
 * Audit records kept as Azure Table rows keyed by PartitionKey and RowKey; ToTableEntity writes a
 * record as a DynamicTableEntity and Fill reads one back.
 */
using Microsoft.WindowsAzure.Storage.Table;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.Audit
{
    public interface IAPIAuditItem
    {
        string PartitionKey { get; set; }
        string RowKey { get; set; }
        string ETag { get; set; }
        DateTimeOffset TimeStamp { get; set; }
        bool LogRecord();
        DynamicTableEntity ToTableEntity();
        void Fill(DynamicTableEntity entity);
    }
}
