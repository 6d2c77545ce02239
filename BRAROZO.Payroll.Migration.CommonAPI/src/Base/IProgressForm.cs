/*
 * Progress display: Show takes a label and total, and UpdateProgress advances it by a
 * ProgressIncrement with message text.
 */
namespace BRAROZO.Payroll.Migration.CommonAPI.Base
{
    public interface IProgressForm
    {
        void Show(string label, int totalProgress);
        void Hide();
        void Close();
        void UpdateProgress(ProgressIncrement increment, string message, string additional);
        void UpdateCompanyId(string companyID);
    }
}
