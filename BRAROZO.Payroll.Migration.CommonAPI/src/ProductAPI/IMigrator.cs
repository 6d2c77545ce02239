/*
 * Migrate takes one CommonCompany, an API key and its IAPIAuditCompany audit record; UpgradeSteps
 * exposes a step count, and IDisposable lets callers dispose of the migrator.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Audit;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.ProductAPI
{
    public interface IMigrator : IDisposable
    {
        int UpgradeSteps { get; }
        void Migrate(CommonCompany sourceCompany, string apiKey, IAPIAuditCompany auditcompany, bool sourceCanUpgradetoLive);
    }
}
