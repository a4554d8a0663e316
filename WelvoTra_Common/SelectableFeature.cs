/*
 * Feature data filled by the bundle definition parser: Name and Description hold localization ids,
 * and the Localized properties hold the resolved text. The INF classes add a set of relative file
 * paths and paired clean-uninstall settings.
 */
using System.Collections.Generic;

namespace WelvoTra_Common
{
    public class SelectableFeature : ISelectableFeature
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string LocalizedName { get; set; }

        public string Description { get; set; }

        public string LocalizedDescription { get; set; }

        public string SourcePath { get; set; }

        /// <summary>
        /// Set by the parser only for INF extension features that have File children.
        /// </summary>
        public string TargetPath { get; set; }

        public SelectableFeaturesGroup SelectableFeaturesGroup { get; set; }
    }

    public class SelectableFeatureMsi : SelectableFeature
    {
    }

    public class SelectableFeatureExe : SelectableFeature
    {
    }

    public class SelectableFeatureInf : SelectableFeature
    {
        public HashSet<string> Files { get; set; }

        public string CleanUninstallCatPatterns { get; set; }

        public string CleanUninstallClassGuids { get; set; }
    }

    public class SelectableFeatureInfExtension : SelectableFeatureInf
    {
    }
}
