using CommonUtils.OsDebugLog;
using CommonUtils.OsFiles;
using CommonUtils.OsFiles.XmlDocumentWrapper;
using CommonUtils.OsRegistry;
using CommonUtils.OsSystem;
using CommonUtils.Win32Api;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WelvoTra_Common.InstalledPackages;
using WelvoTra_Common.Localization;
using Microsoft.Tools.WindowsInstallerXml;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace WelvoTra_Common
{
    /// <summary>
    /// Return codes of installation bundle
    /// </summary>
    public enum InstallBundleResult
    {
        /// <summary>
        /// Values map onto ReturnCode at shutdown; Help covers a usage request from the command
        /// line.
        /// </summary>
        Success,
        Failed,
        Help,
        Blocked,
        Cancelled,
        Unknown
    }

    /// <summary>
    /// Present states of bootstrapper for UI state display and resolving user ability to manipulate with the UI elements
    /// </summary>
    public enum InstallBundleState
    {
        /// <summary>
        /// Normal order is Initializing, Idle, Planning, Summary, Applying, Finalize; Canceling may
        /// interrupt Applying.
        /// </summary>
        Initializing,
        Idle,
        Planning,
        Summary,
        Applying,
        Canceling,
        Finalize
    }

    /// <value>The return value can be defined with <see cref="WelvoTraDefs"/> and <see cref="PnPInstallerReturnCode"/>.</value>
    public enum ReturnCode
    {
        // returns in range (0 - 1000)
        UNKNOWN = -1,
        /// <summary>
        /// This value goes back to the shell as the exit code, so existing numbers must never be
        /// renumbered.
        /// </summary>
        SUCCESS = 0,

        // error codes in range (101 - 150)
        NEWER_PRODUCT_FOUND = 101,
        /// <summary>
        /// Codes 101 to 108 are launch blockers; 106 is unassigned.
        /// </summary>
        UNSUPPORTED_PRODUCT_UPGRADE = 102,
        UNSUPPORTED_OS = 103,
        OEM_BLOCK = 104,
        LOW_BATTERY_LEVEL = 105,
        BLOCKED_EXTENSION = 107,
        UNSUPPORTED_ADAPTER = 108,

        // restart is pending
        PENDING_REBOOT = 350,

        // The installation was cancelled.
        CANCELED = 1602,

        // Something went wrong. This exit code is intentionally vague because otherwise we'd be establishing a public API contract for our error codes.
        ERROR = 1603,

        //  Burn was unable to start the elevated child process? As per precedent established by the HRESULT_FROM_WIN32 function, we will normalize.
        ELEVATION_ERROR = 1604,

        // cmd returned error
        CMD_ERROR = 1605,

        // The feature bundle says that the MSI that this bundle is building is already running.
        INSTALLER_ALREADY_RUNNING = 1618,

        // The feature bundle says that the bundle is not supported on the current platform.
        UNSUPPORTED_PLATFORM = 1633,

        // A restart is required to complete the install. This status is often returned from child MSIs or patch MSPs..
        REBOOT_REQUIRED = 3010
    }

    /// <summary>
    /// Codes returned by the INF installer step, kept apart from the bundle's own ReturnCode.
    /// </summary>
    public enum PnPInstallerReturnCode
    {
        SUCCESS = 0,
        ERROR = 1,
        WARNING = 2,
        CLEAN_UNINSTALL_FAILED = 3,
        /// <summary>
        /// 0x103 is 259 in decimal.
        /// </summary>
        PNPUTIL_STILL_RUNNING = 0x103,
        MARKED_FOR_DELETION = 1072,
        REBOOT_INITIATED = 1641,
        REBOOT_REQUIRED = 3010,
    }

    /// <summary>
    /// Types of selectable features
    /// </summary>
    public enum SelectableFeatureType
    {
        // Unknown package type
        Unknown = 0,
        // Install information (.inf) file
        INF,
        // Microsoft installer (.msi) file
        MSI,
        // Executable (.exe) file
        EXE
    }

    public interface IUWDInstallBundle
    {
        #region Properties

        /// <summary>
        /// Representation of feature bundle in bootstrapper, define all necessary data to base for UI and installation process
        /// </summary>
        IBundle Bundle { get; set; }

        /// <summary>
        /// Encapsulation of <see cref="IWelvoTra"/> interact functionality
        /// </summary>
        IInteractionService InteractionService { get; set; }

        /// <summary>
        /// Encapsulation of burn <see cref="Engine"/>
        /// </summary>
        IEngineWrapper EngineWrapper { get; set; }

        /// <summary>
        /// Encapsulation of burn <see cref="Command"/>
        /// </summary>
        ICommandWrapper CommandWrapper { get; set; }

        /// <summary>
        /// Handler to <see cref="ILogger"/> to log bootstrapper activity
        /// </summary>
        ILogger Logger { get; set; }

        /// <summary>
        /// Handler to WIX display value passed from command line argument
        /// </summary>
        Display Display { get; }

        /// <summary>
        /// WXL Localization 
        /// </summary>
        WxlLocalization Localization { get; set; }

        /// <summary>
        /// File system access behind an interface so it can be replaced in tests.
        /// </summary>
        IFileSystem FileSystem { get; set; }

        /// <summary>
        /// Win32 calls behind an interface so they can be replaced in tests.
        /// </summary>
        IWin32ApiWrapper Win32ApiWrapper { get; set; }

        /// <summary>
        /// <see cref="XmlDocumentWrapper"/> wrapper provider to get unique instance
        /// </summary>
        IXmlDocumentWrapperProvider XmlDocumentWrapperProvider { get; set; }

        /// <summary>
        /// <see cref="RegistryKeyWrapper"/> wrapper provider to get unique instance
        /// </summary>
        IRegistryKeyWrapperProvider RegistryKeyWrapperProvider { get; set; }

        /// <summary>
        /// <see cref="OsSystem"/> interface to get unique instance.
        /// </summary>
        IOsSystem OsSystem { get; set; }

        /// <summary>
        /// <see cref="InstalledPackagesSettings"/> instalation informations loaded from Settings and Sotup XML.
        /// </summary>
        InstalledPackagesSettings InstalledPackagesSettings { get; set; }

        /// <summary>
        /// <inheritdoc cref="Bundle.IsInstalled"/>
        /// </summary>
        bool IsInstalled { get; }

        /// <summary>
        /// <inheritdoc cref="Bundle.ModifyScreenEnabled"/>
        /// </summary>
        bool ModifyScreenEnabled { get; }

        /// <summary>
        /// <inheritdoc cref="Bundle.GUIUninstallEnabled"/>
        /// </summary>
        bool GUIUninstallEnabled { get; }

        /// <summary>
        /// <inheritdoc cref="Bundle.GUIComponentMultiSelectionEnabled"/>
        /// </summary>
        bool GUIComponentMultiSelectionEnabled { get; }

        /// <summary>
        /// <inheritdoc cref="Bundle.GUIShowSummaryPopup"/>
        /// </summary>
        bool GUIShowSummaryPopup { get; }

        /// <summary>
        /// <inheritdoc cref="Bundle.GUIShowFinalSummary"/>
        /// </summary>
        bool GUIShowFinalSummary { get; }

        /// <summary>
        /// <inheritdoc cref="Bundle.DowngradeEnabled"/>
        /// </summary>
        bool DowngradeEnabled { get; }

        /// <summary>
        /// <inheritdoc cref="Bundle.ElevationRequired"/>
        /// </summary>
        bool ElevationRequired { get; }

        /// <summary>
        /// Action bootstrapper should take at the plan phase to install feature application
        /// </summary>
        LaunchAction InstallAction { get; set; }

        /// <summary>
        /// Action bootstrapper should take to uninstall or upgrade feature application
        /// </summary>
        RelatedOperation UpgradeAction { get; set; }

        /// <summary>
        /// <inheritdoc cref="Command.Relation"/>
        /// </summary>
        RelationType RelationType { get; set; }

        /// <summary>
        /// <see cref="IUWDInstallBundlePaths"/> handle to bundle paths
        /// </summary>
        IUWDInstallBundlePaths BundlePaths { get; set; }

        /// <summary>
        /// Feature application identifier to match with PRIVEDEX application
        /// </summary>
        string BundleId { get; }

        /// <summary>
        /// Feature application name to display in UI
        /// </summary>
        string ProductName { get; }

        /// <summary>
        /// Version of the feature we are installing
        /// </summary>
        Version Version { get; set; }

        /// <summary>
        /// Return code of PRIVEDEX Software Bundle installation reported to shell (command line)
        /// <inheritdoc cref="ReturnCode"/>
        /// </summary>
        ReturnCode ReturnCode { get; set; }

        /// <summary>
        /// Result of installation process of PRIVEDEX Sotware Bundle
        /// <inheritdoc cref="InstallBundleResult"/>
        /// </summary>
        InstallBundleResult Result { get; set; }

        /// <summary>
        /// Text describing expanded result (e.g. error message) missing reasons for specific result
        /// </summary>
        string ResultMessage { get; set; }

        /// <summary>
        /// State of PRIVEDEX Software Bundle
        /// <inheritdoc cref="InstallBundleState"/>
        /// </summary>
        InstallBundleState State { get; set; }

        /// <summary>
        /// ID of package which is the current task assigned to
        /// </summary>
        string CurrentPackage { get; set; }

        /// <summary>
        /// Current progress reported by installer
        /// </summary>
        int CurrentProgress { get; set; }

        /// <summary>
        /// Determine that installation of PRIVEDEX Sotware Bundle was failed and reboot the Windows is required
        /// </summary>
        bool RebootRequired { get; set; }

        /// <summary>
        /// Determine that the restart is accpeted at the end of the setup
        /// </summary>
        bool? RebootAccepted { get; set; }

        /// <summary>
        /// True if user confirmed that modifications mode of application would be started
        /// </summary>
        bool? SummaryAccepted { get; set; }

        /// <summary>
        /// Feature bundle definitions from the bundle.xml file
        /// </summary>
        IUWDBundleDefinition BundleDefinition { get; set; }

        /// <summary>
        /// Feature bundle settings to override bundle definitions
        /// </summary>
        IUWDBundleSettings BundleSettings { get; set; }

        /// <summary>
        /// Override blockers from command line arguments
        /// </summary>
        bool FCode { get; }

        /// <summary>
        /// Ignore reboot
        /// </summary>
        bool IgnoreReboot { get; }

        /// <summary>
        /// Don't install/uninstall INF files
        /// </summary>
        bool DryMode { get; }

        /// <summary>
        /// Enable/Disable uninstalling of INFs
        /// </summary>
        bool UninstallAllSwitch { get; }

        /// <summary>
        /// Merged state from UI and UninstallAllSwitch
        /// </summary>
        bool? UninstallAll { get; set; }

        /// <summary>
        /// Language passed from command line argument
        /// </summary>
        string Lang { get; }

        /// <summary>
        /// Check if the current install runs with elevated permissions
        /// </summary>
        bool IsElevated { get; }

        /// <summary>
        /// Currently Windows OS platform
        /// </summary>
        string CurrentPlatform { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Get global bundle configurations from <see cref="IUWDInstallBundle.Bundle"/>
        /// </summary>
        void LoadConfiguration();

        /// <summary>
        /// Get localized WXL text of indicited ID identifier
        /// </summary>
        /// <param name="id">Identifier of text to localize</param>
        string GetLocalizedString(string id);

        /// <summary>
        /// Get localized WXL text of indicited ID identifier
        /// </summary>
        /// <param name="id">Identifier of text to localize</param>
        /// <param name="parameters">Parameters to replace in text localization</param>
        string GetLocalizedString(string id, Dictionary<string, string> parameters);

        /// <summary>
        /// Return localization FlowDirection
        /// </summary>
        FlowDirection GetLocalizationFlowDirection();

        /// <summary>
        /// Plan installation of packages
        /// </summary>
        void Plan();

        /// <summary>
        /// Check if battery level is sufficient to proceed installation
        /// </summary>
        /// <param name="batteryLevel">Current battery level</param>
        bool IsSufficientBattery(int batteryLevel);

        /// <summary>
        /// Resolve given string containing Burn <see cref="Engine"/> variable
        /// </summary>
        string ResolveBurnVariables(string resolveString);

        /// <summary>
        /// Get currently Windows OS platform
        /// </summary>
        string GetCurrentPlatform();

        /// <summary>
        /// Evaluate all LaunchConditions defined in Bundle.xml and setup.xml
        /// </summary>
        bool EvaluateLaunchConditions();

        /// <summary>
        /// Configure package
        /// </summary>
        /// <param name="package"></param>
        void ConfigurePackage(IPackage package);

        #endregion Methods
    }

    /// <summary>
    /// All derived from the bundle and its cache location; read-only to callers.
    /// </summary>
    public interface IUWDInstallBundlePaths
    {
        /// <summary>
        /// Path to the bundle module - the executable that contains the bootstrapper application
        /// and/or UX assemblies managed by BAL.
        /// </summary>
        string ModulePath { get; }

        /// <summary>
        /// Get a new cache path for the bundle.
        /// </summary>
        string CachePath { get; }

        /// <summary>
        /// Path where the bundle is cached.
        /// </summary>
        string BundleCachePath { get; }

        /// <summary>
        /// Path to the installlation cache file.
        /// </summary>
        string PackagesCacheFilePath { get; }

        /// <summary>
        /// Cache file path for the settings file, named by SETTINGS_FILE.
        /// </summary>
        string SettingsCacheFilePath { get; }

        /// <summary>
        /// Path to the directory containing to the bundle.
        /// </summary>
        string StartupPath { get; }

        /// <summary>
        /// Path to the directory for saving definition config file.
        /// </summary>
        string DefinitionPath { get; }

        /// <summary>
        /// Path to the directory for saving setting config file.
        /// </summary>
        string SettingsPath { get; }

        /// <summary>
        /// Path to the EULA.
        /// </summary>
        string EulaPath { get; }

        /// <summary>
        /// Path to bundle log file.
        /// </summary>
        string BundleLogFile { get; }

        /// <summary>
        /// Path to the bundle directory for logging to in the local file system.
        /// </summary>
        string BundleLogFolder { get; }
    }
}
