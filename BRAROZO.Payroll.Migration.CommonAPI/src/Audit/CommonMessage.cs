/*
 * Carries message text together with an optional audit level and an optional help-centre category.
 */
namespace BRAROZO.Payroll.Migration.CommonAPI.Audit
{
  public class CommonMessage
  {
    public string Message { get; set; }
    public APIAuditLevel? Level { get; set; }

    public HelpCentreCategory? HelpCentreCategory { get; set; }
  }
}
