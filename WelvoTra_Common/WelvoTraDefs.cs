using System.Windows;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using WelvoTra_Common.Localization;
using CommonUtils.OsFiles;
using System.Windows.Forms;
using Operation = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RelatedOperation;
using CommonUtils.OsRegistry;
using Microsoft.Win32;
using System.Security.Principal;
using System.Security.Cryptography;
using CommonUtils.OsSystem;
using CommonUtils.OsFiles.XmlDocumentWrapper;
using CommonUtils.OsDebugLog;
using CommonUtils.Win32Api;

namespace WelvoTra_Common
{
    /// <summary>
    /// Names shared by the command line, the cache files, the registry and Burn variables; each
    /// must match what the bundle and its authoring define.
    /// </summary>
    public static class WelvoTraDefs
    {
        /// <summary>
        /// The maximum characters to read in xml is 1MB.
        /// </summary>
        public const int XML_MAX_CHARACTERS = 1048576;

        /// <summary>
        /// Debug mode (define log output).
        /// </summary>
        public const string CMD_DEBUG_ID = "debug";

        /// <summary>
        /// Override blockers.
        /// </summary>
        public const string CMD_FCODE_ID = "fcode";

        /// <summary>
        /// Ignore reboot.
        /// </summary>
        public const string CMD_IGNORE_REBOOT_ID = "ignorereboot";

        /// <summary>
        /// Install/Uninstall INFs dry mode.
        /// </summary>
        public const string CMD_DRY_MODE_ID = "drymode";

        /// <summary>
        /// Force uninstallation of all drivers.
        /// </summary>
        public const string CMD_UNINSTALL_ALL_ID = "uninstallall";

        /// <summary>
        /// Force some installation user interface.
        /// </summary>
        public const string CMD_LANG_ID = "lang";

        /// <summary>
        /// Debug mode (define log output) for parameter linking.
        /// </summary>
        public const string CMD_DEBUG_PARAMS = "dbg|debug";

        /// <summary>
        /// Override blockers for parameter linking.
        /// </summary>
        public const string CMD_FCODE_PARAMS = "fcode";

        /// <summary>
        /// Ignore reboot for parameter linking.
        /// </summary>
        public const string CMD_IGNORE_REBOOT_PARAMS = "ignorereboot";

        /// <summary>
        /// Install/Uninstall INFs dry mode for parameter linking.
        /// </summary>
        public const string CMD_DRY_MODE_PARAMS = "dry|drymode";

        /// <summary>
        /// Force uninstallation of all drivers for parameter linking.
        /// </summary>
        public const string CMD_UNINSTALL_ALL_PARAMS = "ua|uninstallall";

        /// <summary>
        /// Force some installation user interface for parameter linking.
        /// </summary>
        public const string CMD_LANG_PARAMS = "lang";

        /// <summary>
        /// Debug mode (define log output).
        /// </summary>
        public const string CMD_DEBUG_DESC = "Debug mode";

        /// <summary>
        /// Override blockers.
        /// </summary>
        public const string CMD_FCODE_DESC = "Override install blocking mechanism";

        /// <summary>
        /// Ignore reboot.
        /// </summary>
        public const string CMD_IGNORE_REBOOT_DESC = "Ignore reboot";

        /// <summary>
        /// Install/Uninstall INFs dry mode.
        /// </summary>
        public const string CMD_DRY_MODE_DESC = "Don't install/uninstall INFs";

        /// <summary>
        /// Force uninstallation of all drivers.
        /// </summary>
        public const string CMD_UNINSTALL_ALL_DESC = "Uninstall all, including INFs";

        /// <summary>
        /// Force some installation user interface.
        /// </summary>
        public const string CMD_LANG_DESC = "Change installer language";

        /// <summary>
        /// Cache file where info about INFs will be stored and managed
        /// </summary>
        public const string PACKAGES_CACHE_FILE = "InstalledPackages.xml";

        /// <summary>
        /// Settings file for every Software Bundle
        /// </summary>
        public const string SETTINGS_FILE = "setup.xml";

        /// <summary>
        /// Registry path for installed application
        /// </summary>
        public const string REG_UNINSTALL_PATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Registry path for installed 64-bit application
        /// </summary>
        public const string REG_UNINSTALL_PATH_6432 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Registry path for installed 32-bit application on a 64-bit machine
        /// </summary>
        public const string REG_UNINSTALL_PATH_3264 = @"SOFTWARE\Wow3264Node\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Description of suffix will append to installed package registry key name
        /// </summary>
        public const string REG_REBOOT_REQUIRED_SUFFIX = ".RebootRequired";

        /// <summary>
        /// MEF constants
        /// </summary>
        public const string MEF_INSTALLER_UI_WINDOW = "InstallerUIWindow";

        /// <summary>
        /// Display name of the Bundle.
        /// </summary>
        public const string Burn_WixBundleName = "WixBundleName";

        /// <summary>
        /// Bundle already installed on this machine.
        /// </summary>
        public const string Burn_WixBundleInstalled = "WixBundleInstalled";

        /// <summary>
        /// Burn variable names must match the bundle's variable declarations exactly, including
        /// letter case.
        /// </summary>
        public const string Burn_ModifyScreenEnabled = "ModifyScreenEnabled";

        public const string Burn_GUIUninstallEnabled = "GUIUninstallEnabled";

        public const string Burn_GUIComponentSelectionEnabled = "GUIComponentSelectionEnabled";

        public const string Burn_GUIComponentMultiSelectionEnabled = "GUIComponentMultiSelectionEnabled";

        public const string Burn_GUIShowSummaryPopup = "GUIShowSummaryPopup";

        public const string Burn_GUIShowFinalSummary = "GUIShowFinalSummary";

        public const string Burn_DowngradeEnabled = "DowngradeEnabled";

        public const string Burn_ElevationRequired = "ElevationRequired";

        /// <summary>
        /// The names below are Burn built-in variables; the engine sets them itself.
        /// </summary>
        public const string Burn_WixBundleProviderKey = "WixBundleProviderKey";

        public const string Burn_WixBundleVersion = "WixBundleVersion";

        public const string Burn_WixBundleElevated = "WixBundleElevated";

        public const string Burn_ProductName = "ProductName";

        /// <summary>
        /// Variable named in the bundle authoring rather than built into the engine.
        /// </summary>
        public const string Burn_RebootPending = "RebootPending";

        public const string Burn_ProcessorArchitecture = "ProcessorArchitecture";

        public const string Burn_CommonAppDataFolder = "CommonAppDataFolder";

        public const string Burn_WixBundleLastUsedSource = "WixBundleLastUsedSource";

        public const string Burn_WixBundleLastUsedSourceFolder = "WixBundleLastUsedSourceFolder";

        public const string Burn_WixBundleOriginalSource = "WixBundleOriginalSource";

        public const string Burn_WixBundleOriginalSourceFolder = "WixBundleOriginalSourceFolder";

        public const string Burn_WixBundleSourceProcessPath = "WixBundleSourceProcessPath";

        public const string Burn_WixBundleSourceProcessFolder = "WixBundleSourceProcessFolder";

        public const string Burn_WixBundleLog = "WixBundleLog";
    }
}
