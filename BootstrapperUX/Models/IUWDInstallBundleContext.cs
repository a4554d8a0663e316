/*
 * Declares a context that carries the services the installer bundle code works with: user
 * interaction, engine and command wrappers, logging, command-line parsing, file and XML access,
 * registry access, and OS and Win32 calls. Every member is a read-write property, so an
 * implementation can be filled in or replaced after construction.
 */
using CommonUtils.OsCommandLine;
using CommonUtils.OsDebugLog;
using CommonUtils.OsFiles;
using CommonUtils.OsFiles.XmlDocumentWrapper;
using CommonUtils.OsRegistry;
using CommonUtils.OsSystem;
using CommonUtils.Win32Api;
using WelvoTra_Common;

namespace BootstrapperUX.Models
{
    public interface IUWDInstallBundleContext
    {
        IInteractionService InteractionService { get; set; }

        IEngineWrapper EngineWrapper { get; set; }
        ICommandWrapper CommandWrapper { get; set; }

        ILogger Logger { get; set; }

        ICommandLineParser CmdParser { get; set; }

        IFileSystem FileSystem { get; set; }
        IXmlDocumentWrapperProvider XmlDocumentWrapperProvider { get; set; }

        IRegistryKeyWrapperProvider RegistryKeyWrapperProvider { get; set; }

        IOsSystem OsSystem { get; set; }

        IWin32ApiWrapper Win32ApiWrapper { get; set; }
    }
}
