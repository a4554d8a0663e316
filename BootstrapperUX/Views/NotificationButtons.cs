/*
 * Button sets a notification can show; YesNoCancel is pinned to 3, so no member has value 2.
 */
namespace BootstrapperUX.Views
{
    public enum NotificationButtons
    {
        OK = 0,
        OKCancel,
        YesNoCancel = 3,
        YesNo,
    }
}
