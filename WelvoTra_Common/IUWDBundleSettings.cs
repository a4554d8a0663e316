using CommonUtils.OsDebugLog;
using CommonUtils.OsFiles.XmlDocumentWrapper;
using CommonUtils.OsSystem.MutexWrapper;
using System;
using System.Collections.Generic;

namespace WelvoTra_Common
{
    /// <summary>
    /// Settings read from setup.xml that override the bundle definition.
    /// </summary>
    public interface IUWDBundleSettings
    {
        /// <summary>
        /// The minimal battery level to proceed installation
        /// </summary>
        int? MinBatteryLevel { get; set; }

        /// <summary>
        /// The minimal supported OS version
        /// </summary>
        Version MinSupportedOsVersion { get; set; }

        /// <summary>
        /// Path to pre-install DLL
        /// </summary>
        string PreInstallHookDLL { get; set; }

        /// <summary>
        /// List of unsupported display adapters
        /// </summary>
        List<string> UnsupportedAdapters { get; set; }

        /// <summary>
        /// List of features that can be installed
        /// </summary>
        HashSet<string> Features { get; set; }

        /// <summary>
        /// Parse and save PRIVEDEX Software Bundle intallation settings
        /// </summary>
        /// <param name="xmlFile">Path to XML file</param>
        /// <returns>Parsed and saved intallation settings</returns>
        bool ParseBundleSettings(string xmlFile);
    }
}
