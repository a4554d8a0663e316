/*
 * Gathers the injectable dependencies as settable properties: the logger, the Burn engine and
 * command wrappers, and providers or wrappers for mutexes, the file system, XML documents, the
 * registry, the OS, WPF and the Win32 API. One instance can then be passed to IWelvoTra.InitTest
 * to supply them all together.
 */
using CommonUtils.OsDebugLog;
using CommonUtils.OsFiles;
using CommonUtils.OsFiles.XmlDocumentWrapper;
using CommonUtils.OsRegistry;
using CommonUtils.OsSystem;
using CommonUtils.OsSystem.MutexWrapper;
using CommonUtils.OsSystem.Wpf;
using CommonUtils.Win32Api;

namespace WelvoTra_Common
{
    public interface IWelvoTraContext
    {
        #region Properties

        ILogger Logger { get; set; }

        IEngineWrapper EngineWrapper { get; set; }

        ICommandWrapper CommandWrapper { get; set; }

        IMutexWrapperProvider MutexWrapperProvider { get; set; }

        IFileSystem FileSystem { get; set; }

        IXmlDocumentWrapperProvider XmlDocumentWrapperProvider { get; set; }

        IRegistryKeyWrapperProvider RegistryKeyWrapperProvider { get; set; }

        IOsSystem OsSystem { get; set; }

        IWpfWrapper WpfWrapper { get; set; }

        IWin32ApiWrapper Win32ApiWrapper { get; set; }
        #endregion Properties
    }
}
