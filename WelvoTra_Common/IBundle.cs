using CommonUtils.OsRegistry;
using CommonUtils.OsDebugLog;
using System.Collections.Generic;
using System.Security.Principal;
using Microsoft.Win32;

namespace WelvoTra_Common
{
    /// <summary>
    /// Bundle-level data shared by the UI and the install logic.
    /// </summary>
    public interface IBundle
    {
        /// <summary>
        /// Get application name to display in UI
        /// </summary>
        string DisplayName { get; set; }

        /// <summary>
        /// Determine if package will be installed per machine
        /// </summary>
        bool PerMachine { get; set; }

        /// <summary>
        /// Dictonary of packages
        /// </summary>
        Dictionary<string, IPackage> Packages { get; set; }

        /// <summary>
        /// Check if restart pending isset
        /// </summary>
        bool IsRebootPendingForBundle(string bundleId, IRegistryKeyWrapperProvider registryKeyWrapperProvider);
    }
}
