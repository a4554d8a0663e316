// Services that the WelvoTra_Common and BootstrapperUX interfaces name as property types; nothing
// calls a member of them yet.
namespace CommonUtils.OsSystem
{
    public interface IOsSystem
    {
    }
}

namespace CommonUtils.OsSystem.MutexWrapper
{
    public interface IMutexWrapperProvider
    {
    }
}

namespace CommonUtils.OsSystem.Wpf
{
    public interface IWpfWrapper
    {
    }
}

namespace CommonUtils.Win32Api
{
    public interface IWin32ApiWrapper
    {
    }
}
