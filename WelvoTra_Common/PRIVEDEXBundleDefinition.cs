/*
 * Reads a bundle definition XML file into typed settings: minimum OS version, supported
 * architectures, blocked extension ids, custom Burn variables, selectable features with their
 * groups, and, in INSTALLATION_MODE selection mode only, installation modes. The constructor runs
 * the parsers in a fixed order, and installation modes must come after selectable features because
 * every mode feature id is checked against SelectableFeatures. Feature, group and mode names are
 * resolved through the supplied WxlLocalization, which therefore needs LoadConfiguration to have
 * run. Missing required nodes or attributes, malformed values and duplicate ids end construction
 * with an exception.
 */
using CommonUtils.OsDebugLog;
using CommonUtils.OsFiles.XmlDocumentWrapper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using WelvoTra_Common.Localization;

namespace WelvoTra_Common
{
    /// <summary>
    /// A class describing a Custom Burn variable to pass to the bundle
    /// </summary>
    public class CustomBurnVariable
    {
        /// <summary>
        /// The custom variable name
        /// </summary>
        public string Name;

        /// <summary>
        /// The custom variable value
        /// </summary>
        public string Value;

        /// <summary>
        /// Is Localization
        /// </summary>
        public bool Localization;
    }

    /// <summary>
    /// PRIVEDEX Bundle Definition
    /// </summary>
    public class PRIVEDEXBundleDefinition : IUWDBundleDefinition
    {
        /// <summary>
        /// Parsed from the required MinSupportedOsVersion element; an element that is missing or
        /// not a valid version string throws.
        /// </summary>
        public Version MinSupportedOsVersion { get; set; }

        /// <summary>
        /// The supported architectures ids
        /// </summary>
        public List<string> SupportedArchitectures { get; set; }

        /// <summary>
        /// Keyed by feature id and holding both ungrouped features and features inside groups; an
        /// id repeated anywhere in the file throws on Add.
        /// </summary>
        public Dictionary<string, ISelectableFeature> SelectableFeatures { get; set; }

        /// <summary>
        /// Filled only when the selection mode is INSTALLATION_MODE, otherwise it stays empty.
        /// </summary>
        public Dictionary<string, InstallationMode> InstallationModes { get; set; }

        /// <summary>
        /// Custom Burn Variables to send to the bundle
        /// </summary>
        public List<CustomBurnVariable> CustomBurnVariables { get; set; }

        /// <summary>
        /// Ids of the extensions to block
        /// </summary>
        public List<string> BlockExtensions { get; set; }

        private string m_resourcesPath;

        /// <summary>
        /// Turns the name and description ids of features, groups and installation modes into
        /// display strings.
        /// </summary>
        private WxlLocalization m_localization;

        /// <summary>
        /// Decides whether the constructor parses installation modes.
        /// </summary>
        private ComponentSelectionMode m_componentSelectionMode;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="bundleDefXmlFile">Path to bundle Definition Xml</param>
        /// <param name="resourcesPath">Path to wxl files</param>
        public PRIVEDEXBundleDefinition(IXmlDocumentWrapperProvider xmlDocumentWrapperProvider, WxlLocalization localization, string bundleDefXmlFile, string resourcesPath, ComponentSelectionMode componentSelectionMode)
        {
            this.m_resourcesPath = resourcesPath;
            this.m_localization = localization;

            this.m_componentSelectionMode = componentSelectionMode;

            // Initialize variables
            this.SelectableFeatures = new Dictionary<string, ISelectableFeature>();

            // Created even when modes are not parsed, so outside INSTALLATION_MODE it is empty but
            // not null.
            this.InstallationModes = new Dictionary<string, InstallationMode>();

            this.CustomBurnVariables = new List<CustomBurnVariable>();

            this.BlockExtensions = new List<string>();

            this.SupportedArchitectures = new List<string>();

            // The load caps input at XML_MAX_CHARACTERS (1 MB) and prohibits DTDs.
            IXmlDocumentWrapper xmlDocWrapper = xmlDocumentWrapperProvider.GetXmlDocumentWrapper();
            xmlDocWrapper.Load(bundleDefXmlFile, WelvoTraDefs.XML_MAX_CHARACTERS, DtdProcessing.Prohibit);

            // Order matters for ParseInstallationModes, which needs SelectableFeatures filled; the
            // other parsers each fill only their own collection and read none of the others.
            this.ParseMinSupportedOS(xmlDocWrapper);

            this.ParseSupportedArchitectures(xmlDocWrapper);

            this.ParseBlockExtensions(xmlDocWrapper);

            this.ParseCustomBurnVariables(xmlDocWrapper);

            this.ParseSelectableFeatures(xmlDocWrapper);

            // Installation modes are only read, and only required, in INSTALLATION_MODE mode.
            if (this.m_componentSelectionMode == ComponentSelectionMode.INSTALLATION_MODE)
            {
                this.ParseInstallationModes(xmlDocWrapper);
            }
        }

        /// <summary>
        /// Parse the info about the supported architectures from the xml node
        /// </summary>
        /// <param name="xmlDocWrapper"></param>
        private void ParseSupportedArchitectures(IXmlDocumentWrapper xmlDocWrapper)
        {
            // The leading // lets the definition element match at any depth in the document, not
            // only as the root.
            XmlNode supportedArchitecturesXml = xmlDocWrapper.SelectSingleNode("//PRIVEDEXBundleDefinition/SupportedArchitectures");

            // The section is optional: without it the list stays empty.
            if (supportedArchitecturesXml == null)
            {
                return;
            }
            else
            {
                XmlNodeList arches = supportedArchitecturesXml.SelectNodes("Arch");

                if (arches == null)
                {
                    return;
                }
                else
                {
                    foreach (XmlNode arch in arches)
                    {
                        // Inner text is added as-is, with no trimming or duplicate check, so
                        // whitespace around the text becomes part of the entry.
                        this.SupportedArchitectures.Add(arch.InnerText);
                    }
                }
            }
        }
        
        /// <summary>
        /// Parse the info about the block extensions IDs from the xml node
        /// </summary>
        /// <param name="xmlDocWrapper"></param>
        private void ParseBlockExtensions(IXmlDocumentWrapper xmlDocWrapper)
        {
            XmlNode blockExtensionsXml = xmlDocWrapper.SelectSingleNode("//PRIVEDEXBundleDefinition/BlockExtensions");

            if (blockExtensionsXml == null)
            {
                // The section is optional: without it the list stays empty.
                return;
            }
            else
            {
                // Only direct ExtensionId children count; each text value is appended as-is,
                // duplicates included.
                XmlNodeList extensions = blockExtensionsXml.SelectNodes("ExtensionId");

                if (extensions == null)
                {
                    return;
                }
                else
                {
                    foreach (XmlNode extension in extensions)
                    {
                        this.BlockExtensions.Add(extension.InnerText);
                    }
                }
            }
        }

        /// <summary>
        /// Parse the info about the min supported os version from the xml node
        /// </summary>
        /// <param name="xmlDocWrapper"></param>
        private void ParseMinSupportedOS(IXmlDocumentWrapper xmlDocWrapper)
        {
            // This element is required; a missing element throws before any version parsing.
            XmlNode minSupportedOsVersionXml = xmlDocWrapper.SelectSingleNode("//PRIVEDEXBundleDefinition/MinSupportedOsVersion")
                ?? throw new ArgumentNullException(nameof(minSupportedOsVersionXml));

            // Version.TryParse needs two to four numeric parts, so "10.0.17763" is accepted while
            // "10" alone or "10.0.x" lands in the throw below.
            if (Version.TryParse(minSupportedOsVersionXml.InnerText, out Version parseResult))
            {
                this.MinSupportedOsVersion = parseResult;
            }
            else
            {
                throw new Exception("Illegal MinSupportedOsVersion: " + minSupportedOsVersionXml.InnerText);
            }
        }

        /// <summary>
        /// Builds one feature from a SelectableFeature element. The Type attribute picks the
        /// subclass, the common attributes are copied and must be non-empty, names are localized,
        /// and INF features collect their File children into a set of relative paths.
        /// </summary>
        private SelectableFeature ParseSelectableFeature(XmlNode featureNode)
        {
            SelectableFeature selectableFeature;
            // Type is required; when it is missing the indexer returns null and reading InnerText
            // throws NullReferenceException.
            string featureTypeName = featureNode.Attributes["Type"].InnerText;
            SelectableFeatureType featureType = SelectableFeatureType.Unknown;
            // Matches Type against enum member names with a case-sensitive comparison, so "inf"
            // fails where "INF" matches.
            foreach (SelectableFeatureType type in Enum.GetValues(typeof(SelectableFeatureType)))
            {
                if (string.Compare(featureTypeName, Enum.GetName(typeof(SelectableFeatureType), type)) == 0)
                {
                    featureType = type;
                    break;
                }
            }

            // Unknown is what remains when nothing matched, and also what a Type of literally
            // "Unknown" selects, so both cases are rejected.
            if (featureType == SelectableFeatureType.Unknown)
            {
                throw new Exception("Invalid selectable feature type: " + featureTypeName);
            }

            switch (featureType)
            {
                case SelectableFeatureType.INF:
                    // For INF features the Extension attribute is required and must be "true" or
                    // "false" in any case; bool.Parse throws on "yes" or "1".
                    if (bool.Parse(featureNode.Attributes["Extension"].InnerText))
                    {
                        selectableFeature = new SelectableFeatureInfExtension();
                    }
                    else
                    {
                        selectableFeature = new SelectableFeatureInf();
                    }
                    // Both INF classes derive from SelectableFeatureInf, so this cast succeeds for
                    // either one.
                    SelectableFeatureInf infSelectableFeature = selectableFeature as SelectableFeatureInf;
                    if (featureNode.Attributes["CleanUninstallCatPatterns"] == null)
                    {
                        infSelectableFeature.CleanUninstallCatPatterns = null;
                    }
                    else
                    {
                        infSelectableFeature.CleanUninstallCatPatterns = featureNode.Attributes["CleanUninstallCatPatterns"].InnerText;
                    }
                    if (featureNode.Attributes["CleanUninstallClassGuids"] == null)
                    {
                        infSelectableFeature.CleanUninstallClassGuids = null;
                    }
                    else
                    {
                        infSelectableFeature.CleanUninstallClassGuids = featureNode.Attributes["CleanUninstallClassGuids"].InnerText;
                    }
                    // The two clean-uninstall attributes come as a pair: both present or both
                    // absent. For example, giving only CleanUninstallCatPatterns throws here; an
                    // empty attribute still counts as present.
                    if ((infSelectableFeature.CleanUninstallCatPatterns == null && infSelectableFeature.CleanUninstallClassGuids != null)
                        || (infSelectableFeature.CleanUninstallCatPatterns != null && infSelectableFeature.CleanUninstallClassGuids == null))
                    {
                        throw new Exception("Both clean install values should be set or unset");
                    }
                    break;
                case SelectableFeatureType.MSI:
                    selectableFeature = new SelectableFeatureMsi();
                    break;
                case SelectableFeatureType.EXE:
                    selectableFeature = new SelectableFeatureExe();
                    break;
                // Any other matched type name gives a plain SelectableFeature with no extra data.
                default:
                    selectableFeature = new SelectableFeature();
                    break;
            }

            // These four attributes are required; a missing one fails on the null indexer result,
            // and the checks below only catch values that are present but empty.
            selectableFeature.Id = featureNode.Attributes["Id"].InnerText;
            selectableFeature.Name = featureNode.Attributes["Name"].InnerText;
            selectableFeature.Description = featureNode.Attributes["Description"].InnerText;
            selectableFeature.SourcePath = featureNode.Attributes["SourcePath"].InnerText;
            if (String.IsNullOrEmpty(selectableFeature.Id))
            {
                throw new ArgumentNullException(selectableFeature.Id);
            }
            if (String.IsNullOrEmpty(selectableFeature.Name))
            {
                throw new ArgumentNullException(selectableFeature.Name);
            }
            if (String.IsNullOrEmpty(selectableFeature.Description))
            {
                throw new ArgumentNullException(selectableFeature.Description);
            }
            if (String.IsNullOrEmpty(selectableFeature.SourcePath))
            {
                throw new ArgumentNullException(selectableFeature.SourcePath);
            }

            // Name and Description hold string ids; the display text comes from the current
            // locale, and an id missing from its table yields null.
            selectableFeature.LocalizedName = this.m_localization.GetString(selectableFeature.Name);
            selectableFeature.LocalizedDescription = this.m_localization.GetString(selectableFeature.Description);
            // Only INF features carry a file list; it is created here even when the feature has no
            // File children.
            if (selectableFeature is SelectableFeatureInf infFeature)
            {
                infFeature.Files = new HashSet<string>();
                foreach (XmlNode featureFileNode in featureNode.SelectNodes("File"))
                {
                    string featureFile = featureFileNode.Attributes["SourcePath"].InnerText;
                    if (infFeature is SelectableFeatureInfExtension)
                    {
                        // Extension features read TargetPath from the feature element on every
                        // File, so it is required only when at least one File child exists.
                        infFeature.TargetPath = featureNode.Attributes["TargetPath"].InnerText;
                        // Example: TargetPath "Ext" and file "a.inf" give "Ext\a.inf".
                        featureFile = Path.Combine(infFeature.TargetPath, featureFile);
                    }
                    else
                    {
                        // Plain INF files resolve under Components plus the last segment of the
                        // feature's SourcePath; SourcePath "pkg\DriverA" and file "a.inf" give
                        // "Components\DriverA\a.inf".
                        featureFile = Path.Combine("Components", Path.GetFileName(infFeature.SourcePath), featureFile);
                    }
                    // The HashSet drops a repeated path without an error.
                    infFeature.Files.Add(featureFile);
                }
            }
            return selectableFeature;
        }

        /// <summary>
        /// Parse the info about the selectable features from the xml node
        /// </summary>
        /// <param name="xmlDocWrapper"></param>
        private void ParseSelectableFeatures(IXmlDocumentWrapper xmlDocWrapper)
        {
            // Check if there features
            XmlNode selectableFeaturesNode = xmlDocWrapper.SelectSingleNode("//PRIVEDEXBundleDefinition/SelectableFeatures");
            // This section is required, even though it may hold no features.
            if (selectableFeaturesNode == null)
            {
                throw new ArgumentNullException("selectableFeatures");
            }

            // Parse SelectableFeatures
            foreach (XmlNode featureNode in selectableFeaturesNode.SelectNodes("SelectableFeature"))
            {
               // Ungrouped features are parsed first, and their group is set to null.
               SelectableFeature selectableFeature = this.ParseSelectableFeature(featureNode);
                selectableFeature.SelectableFeaturesGroup = null;

                // Add throws if any earlier feature, grouped or not, already used this id.
                this.SelectableFeatures.Add(selectableFeature.Id, selectableFeature);
            }

            //Parse SelectableFeaturesGroups
            foreach (XmlNode featuresGroupNode in selectableFeaturesNode.SelectNodes("SelectableFeaturesGroup"))
            {
                SelectableFeaturesGroup group = new SelectableFeaturesGroup();
                // Id, Name and Description are required on each group; Name and Description are
                // localization ids, resolved just below.
                group.Id = featuresGroupNode.Attributes["Id"].InnerText;
                group.Name = featuresGroupNode.Attributes["Name"].InnerText;
                group.Description = featuresGroupNode.Attributes["Description"].InnerText;

                if (String.IsNullOrEmpty(group.Id))
                {
                    throw new ArgumentNullException(group.Id);
                }
                if (String.IsNullOrEmpty(group.Name))
                {
                    throw new ArgumentNullException(group.Name);
                }
                if (String.IsNullOrEmpty(group.Description))
                {
                    throw new ArgumentNullException(group.Description);
                }

                group.LocalizedName = this.m_localization.GetString(group.Name);
                group.LocalizedDescription = this.m_localization.GetString(group.Description);

                // Each nested feature holds a reference to this shared group object; the group is
                // kept nowhere else, so it can only be reached through its features.
                foreach (XmlNode featureNode in featuresGroupNode.SelectNodes("SelectableFeature"))
                {
                    SelectableFeature selectableFeature = this.ParseSelectableFeature(featureNode);
                    selectableFeature.SelectableFeaturesGroup = group;

                    // Grouped and ungrouped features share one dictionary, so ids must be unique
                    // across all groups.
                    this.SelectableFeatures.Add(selectableFeature.Id, selectableFeature);
                }
            }
        }

        /// <summary>
        /// Parse the info about the custom burn variables from the xml node
        /// </summary>
        /// <param name="xmlDocWrapper"></param>
        private void ParseCustomBurnVariables(IXmlDocumentWrapper xmlDocWrapper)
        {
            // The section is optional: without it CustomBurnVariables stays empty.
            XmlNode customBurnVariablesNode = xmlDocWrapper.SelectSingleNode("//PRIVEDEXBundleDefinition/CustomBurnVariables");

            if (customBurnVariablesNode != null)
            {
                foreach (XmlNode variableNode in customBurnVariablesNode.SelectNodes("Variable"))
                {
                    // Name, Value and Localization are all required on every Variable, and
                    // Localization must be "true" or "false" for bool.Parse; Value is stored as
                    // written whatever Localization says.
                    CustomBurnVariable customBurnVariable = new CustomBurnVariable
                    {
                        Name = variableNode.Attributes["Name"].InnerText,
                        Value = variableNode.Attributes["Value"].InnerText,
                        Localization = bool.Parse(variableNode.Attributes["Localization"].InnerText),
                    };

                    this.CustomBurnVariables.Add(customBurnVariable);
                }
            }
        }

        /// <summary>
        /// Adds each InstallationModeFeature child of node into the shared features map, tagging it
        /// with arch, which is null when the mode has no Arch children. The final count check looks
        /// at the whole map, so an empty first Arch throws, but a later empty Arch passes once
        /// earlier ones have added features.
        /// </summary>
        private void GetFeatures(Dictionary<string, InstallationModeFeature> features, XmlNode node, string arch)
        {
            foreach (XmlNode featureNode in node.SelectNodes("InstallationModeFeature"))
            {
                InstallationModeFeature installationModeFeature = new InstallationModeFeature();

                string featureId = featureNode.Attributes["Id"].InnerText;
                // Every mode feature must name a feature already parsed into SelectableFeatures.
                if (!this.SelectableFeatures.ContainsKey(featureId))
                {
                    throw new Exception("SelectableFeatures doesn't contain the feature \"" + featureId + "\"");
                }

                installationModeFeature.Id = featureId;
                installationModeFeature.Architecture = arch;

                // Optional defaults to false; when given it must parse with bool.Parse.
                XmlAttribute optional = featureNode.Attributes["Optional"];
                if (optional != null)
                {
                    installationModeFeature.Optional = bool.Parse(optional.InnerText);
                }
                else
                {
                    installationModeFeature.Optional = false;
                }

                // Keyed by feature id only, so the same feature listed under two Arch elements of
                // one mode throws on Add instead of giving one entry per architecture.
                features.Add(featureId, installationModeFeature);
            }

            if (features.Count == 0)
            {
                throw new Exception(string.Format("There are no features in \"{0}\"", node));
            }
        }

        /// <summary>
        /// Parse the info about the installation modes from the xml node
        /// </summary>
        /// <param name="xmlDocWrapper"></param>
        private void ParseInstallationModes(IXmlDocumentWrapper xmlDocWrapper)
        {
            XmlNode installationModesNode = xmlDocWrapper.SelectSingleNode("//PRIVEDEXBundleDefinition/InstallationModes");
            // This section is required, but only in INSTALLATION_MODE mode, because only then is
            // this method called.
            if (installationModesNode == null)
            {
                throw new ArgumentNullException("installationModes");
            }

            // The Default attribute is required; a mode becomes default when its Id equals this
            // text exactly, and if no Id matches, no mode is marked default.
            string defaultModeId = installationModesNode.Attributes["Default"].InnerText;

            foreach (XmlNode installationModeNode in installationModesNode.SelectNodes("InstallationMode"))
            {
                string id = installationModeNode.Attributes["Id"].InnerText;
                // Name is optional; without it the mode's Name stays an empty string, not null.
                string name = installationModeNode.Attributes["Name"]?.InnerText;

                string localizedName = string.Empty;
                Dictionary<string, InstallationModeFeature> features = new Dictionary<string, InstallationModeFeature>();

                if (!string.IsNullOrEmpty(name))
                {
                    // The mode keeps only the localized text, not the id, unlike features, which
                    // keep both.
                    localizedName = this.m_localization.GetString(name);
                }

                XmlNodeList arches = installationModeNode.SelectNodes("Arch");
                // With no Arch children, features are read from the mode element itself with a
                // null architecture. Otherwise each Arch's Name becomes the architecture of its
                // features, and feature elements placed directly under the mode are ignored.
                if (arches.Count == 0)
                {// The arches is specified in the selectablefeature
                    this.GetFeatures(features, installationModeNode, null);
                }
                else
                {// Get features by arch
                    features = new Dictionary<string, InstallationModeFeature>();
                    foreach (XmlNode arch in arches)
                    {
                        // Name is required on each Arch element.
                        string archName = arch.Attributes["Name"].InnerText;
                        this.GetFeatures(features, arch, archName);
                    }
                }

                InstallationMode installationMode = new InstallationMode();
                installationMode.Id = id;
                installationMode.Name = localizedName;
                installationMode.Features = features;
                if (installationMode.Id == defaultModeId)
                {
                    installationMode.Default = true;
                }
                else
                {
                    installationMode.Default = false;
                }

                // A repeated mode id throws on Add.
                this.InstallationModes.Add(id, installationMode);
            }
        }

    }
}
