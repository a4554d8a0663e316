/*
 * Holds a bundle's display name, install scope and packages keyed by string, plus a static
 * registry probe for a pending reboot. The probe builds a key path from each uninstall path, the
 * bundle ID and the reboot suffix, fetches a fresh wrapper from the provider for each path, and
 * stops at the first key that opens.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using CommonUtils.OsRegistry;

namespace BootstrapperUX.Models
{
    public class Bundle
    {
        public string DisplayName { get; set; }
        public bool PerMachine { get; set; }
        public Dictionary<string, Package> Packages { get; set; }

        public Bundle()
        {

        }

        /// <summary>
        /// True when the bundle's uninstall key with the reboot-required suffix exists under HKLM in
        /// any of the three uninstall paths.
        /// </summary>
        public static bool IsRebootPendingForBundle(string bundleId, IRegistryKeyWrapperProvider registryKeyWrapperProvider)
        {
            foreach (string uninstallPath in new[] { WelvoTraDefs.REG_UNINSTALL_PATH, WelvoTraDefs.REG_UNINSTALL_PATH_6432, WelvoTraDefs.REG_UNINSTALL_PATH_3264 })
            {
                string keyPath = uninstallPath + "\\" + bundleId + WelvoTra_Common.WelvoTraDefs.REG_REBOOT_REQUIRED_SUFFIX;
                if (!registryKeyWrapperProvider.GetRegistryKeyWrapper().OpenLocalMachineSubKey(keyPath).IsNull())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
