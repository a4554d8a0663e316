using System.IO;

namespace BootstrapperUX.Models
{
    /// <summary>
    /// Where the bundle's settings, cache and EULA files are, from the Burn variables.
    /// </summary>
    public class BundlePaths
    {
        /// <summary>
        /// setup.xml beside the bundle that was started.
        /// </summary>
        public string SettingsPath { get; private set; }

        /// <summary>
        /// CommonAppDataFolder\WixBundleProviderKey.
        /// </summary>
        public string BundleCachePath { get; private set; }

        public string InfCacheFilePath { get; private set; }

        /// <summary>
        /// The file named by IDS_BootStrapper_EulaDocLink, beside the BA.
        /// </summary>
        public string EulaPath { get; private set; }

        public BundlePaths(PRIVEDEXInstallBundle model, string baFolder)
        {
            var variables = model.Engine.StringVariables;
            SettingsPath = Path.Combine(variables[WelvoTra_Common.WelvoTraDefs.Burn_WixBundleOriginalSourceFolder], WelvoTra_Common.WelvoTraDefs.SETTINGS_FILE);
            BundleCachePath = Path.Combine(variables[WelvoTra_Common.WelvoTraDefs.Burn_CommonAppDataFolder], variables[WelvoTra_Common.WelvoTraDefs.Burn_WixBundleProviderKey]);
            InfCacheFilePath = Path.Combine(BundleCachePath, WelvoTraDefs.INF_CACHE_FILE);
            EulaPath = Path.Combine(baFolder, model.GetLocalizedString("IDS_BootStrapper_EulaDocLink"));
        }
    }
}
