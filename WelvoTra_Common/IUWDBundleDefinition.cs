using System;
using System.Collections.Generic;

namespace WelvoTra_Common
{
    /// <summary>
    /// Settings that come from the bundle definition file and may be overridden by
    /// IUWDBundleSettings.
    /// </summary>
    public interface IUWDBundleDefinition
    {
        /// <summary>
        /// Minimal supported OS versions
        /// </summary>
        Version MinSupportedOsVersion { get; set; }

        /// <summary>
        /// List of supported architecture
        /// </summary>
        List<string> SupportedArchitectures { get; set; }

        /// <summary>
        /// List of selectable features, where the user may select what will be installed in the second installation stage
        /// </summary>
        Dictionary<string, ISelectableFeature> SelectableFeatures { get; set; }

        /// <summary>
        /// List of installation modes, defines how installation should be performed
        /// </summary>
        Dictionary<string, InstallationMode> InstallationModes { get; set; }

        /// <summary>
        /// List of custom Burn variables defined by system administrator for more configurable installation
        /// </summary>
        List<CustomBurnVariable> CustomBurnVariables { get; set; }

        /// <summary>
        /// List of extensions (files with concrete extension) that should be blocked for installation
        /// </summary>
        List<string> BlockExtensions { get; set; }
    }
}
