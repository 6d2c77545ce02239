/*
 * One company's audit record: source product, licence and id, tax year, name, destination id,
 * UpgradeStatus and upgrade key, on top of IAPIAuditItem's storage members.
 */
namespace BRAROZO.Payroll.Migration.CommonAPI.Audit
{
    public interface IAPIAuditCompany : IAPIAuditItem
    {
        string SourceProduct { get; set; }
        string Licence { get; set; }
        int TaxYear { get; set; }
        string SourceID { get; set; }
        string Name { get; set; }
        string DestinationId { get; set; }
        UpgradeStatus Status { get; set; }
        string UpgradeKey { get; set; }
    }
}
