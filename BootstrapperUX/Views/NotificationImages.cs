/*
 * Icons a notification can show, numbered in order from None (0) to Information (7).
 */
namespace BootstrapperUX.Views
{
    public enum NotificationImages
    {
        None = 0,
        Hand,
        Error,
        Question,
        Exclamation,
        Warning,
        Asterisk,
        Information
    }
}
