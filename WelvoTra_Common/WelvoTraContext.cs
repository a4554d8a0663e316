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
    /// <summary>
    /// Property bag of service abstractions; nothing here checks that the properties are assigned.
    /// </summary>
    public class WelvoTraContext : IWelvoTraContext
    {
        /// <summary>
        /// Logger
        /// </summary>
        public ILogger Logger { get; set; }

        /// <summary>
        /// Engine Wrapper
        /// </summary>
        public IEngineWrapper EngineWrapper { get; set; }

        /// <summary>
        /// Command Wrapper
        /// </summary>
        public ICommandWrapper CommandWrapper { get; set; }

        /// <summary>
        /// Provider of a mutex wrapper
        /// </summary>
        public IMutexWrapperProvider MutexWrapperProvider { get; set; }

        /// <summary>
        /// File system abstraction
        /// </summary>
        public IFileSystem FileSystem { get; set; }

        /// <summary>
        /// Provider for wrappers to <see cref="System.Xml.XmlDocument" />
        /// </summary>
        public IXmlDocumentWrapperProvider XmlDocumentWrapperProvider { get; set; }

        /// <summary>
        /// Provider for wrappers to <see cref="Microsoft.Win32.RegistryKey" />
        /// </summary>
        public IRegistryKeyWrapperProvider RegistryKeyWrapperProvider { get; set; }

        /// <summary>
        /// Operating system abstraction
        /// </summary>
        public IOsSystem OsSystem { get; set; }

        /// <summary>
        /// WPF wrapper
        /// </summary>
        public IWpfWrapper WpfWrapper { get; set; }

        public IWin32ApiWrapper Win32ApiWrapper { get; set; }
    }
}
