/*
 * Answers a notification can return: OK is 1, Cancel is 2, and Yes jumps to 6, which makes No 7.
 */
namespace BootstrapperUX.Views
{
    public enum NotificationResults
    {
        None = 0,
        OK,
        Cancel,
        Yes = 6,
        No,
    }
}
