/*
 * Contract for an updater's UI: report progress as a percentage or as byte counts, show a message,
 * and exit.
 */
namespace ixvatro.autoupdate.logic
{
    public interface IAutoUpdateUI
    {
        void ChangeProgress(int progressPercentage);
        void ChangeProgress(long getBytes, long totalBytes);
        void Exit();
        void ShowMessage(string messge);
    }
}
