/*
 * Builds the install model once from Burn's variables and command line and from the files Burn
 * lays beside the BA: the localization, the bundle definition, the derived paths, the package list
 * and the settings. The constructor also creates the event handlers, passes this model to each and
 * lets them hook Burn's events. The handlers and the views share the model's run state; State,
 * CurrentPackage and CurrentProgress raise PropertyChanged so the window and the progress view can
 * follow them. The UI sets InstallAction and then calls Plan, which hands that action to Burn. If
 * the settings file does not parse, the model is left Blocked with an error return code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using BootstrapperUX.Models.InstallerHandlers;
using CommonUtils.OsCommandLine;
using CommonUtils.OsFiles;
using CommonUtils.OsFiles.XmlDocumentWrapper;
using CommonUtils.OsRegistry;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using WelvoTra_Common;
using WelvoTra_Common.Localization;
using BurnVariables = WelvoTra_Common.WelvoTraDefs;

namespace BootstrapperUX.Models
{
    /// <summary>
    /// The install model: what Burn and the bundle's files say, the state of the run, and the
    /// handlers that answer Burn's events.
    /// </summary>
    public class PRIVEDEXInstallBundle : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public WelvoTra Bootstrapper { get; private set; }
        public Engine Engine { get; private set; }
        public Command Command { get; private set; }
        /// <summary>
        /// Read from Command on each access, not stored.
        /// </summary>
        public Display Display { get { return Command.Display; } }
        /// <summary>
        /// Starts as Burn's command-line action; the view models overwrite it just before calling
        /// Plan, which reads it.
        /// </summary>
        public LaunchAction InstallAction { get; set; }
        public RelatedOperation UpgradeAction { get; set; }
        public Version Version { get; private set; }
        public bool IsInstalled { get; private set; }
        public string CurrentPlatform { get; private set; }

        public bool UninstallAll { get; private set; }
        public bool IgnoreReboot { get; private set; }
        public bool DryMode { get; private set; }

        public Bundle Bundle { get; private set; }
        public WxlLocalization Localization { get; private set; }
        public PRIVEDEXBundleDefinition BundleDefinition { get; private set; }
        public PRIVEDEXBundleSettings BundleSettings { get; private set; }
        public BundlePaths BundlePaths { get; private set; }

        public IFileSystem FileSystem { get; private set; }
        public IXmlDocumentWrapper XmlDocumentWrapper { get; private set; }
        public IRegistryKeyWrapperProvider OsRegistry { get; private set; }

        /// <summary>
        /// Kept for the UI, which passes the user's answer to the restart question to it.
        /// </summary>
        public InstallApply InstallApply { get; private set; }

        private List<InstallEventHandler> m_handlers;
        private InstallBundleState m_state;
        private string m_currentPackage;
        private int m_currentProgress;

        public InstallBundleResult Result { get; set; }
        public string ResultMessage { get; set; }
        public ReturnCode ReturnCode { get; set; }
        public bool RebootRequired { get; set; }
        /// <summary>
        /// Each of these three setters raises PropertyChanged with the property's own name through
        /// CallerMemberName. The window and ProgressViewModel compare against the literal strings
        /// "State", "CurrentPackage" and "CurrentProgress", so renaming one of these properties
        /// silently stops their updates.
        /// </summary>
        public InstallBundleState State { get { return m_state; } set { m_state = value; OnPropertyChanged(); } }
        public string CurrentPackage { get { return m_currentPackage; } set { m_currentPackage = value; OnPropertyChanged(); } }
        public int CurrentProgress { get { return m_currentProgress; } set { m_currentProgress = value; OnPropertyChanged(); } }

        public PRIVEDEXInstallBundle(WelvoTra bootstrapper)
        {
            Bootstrapper = bootstrapper;
            Engine = bootstrapper.Engine;
            Command = bootstrapper.Command;
            InstallAction = Command.Action;
            Result = InstallBundleResult.Unknown;
            FileSystem = new FileSystem(new DirectoryInfoWrapper());
            XmlDocumentWrapper = new XmlDocumentWrapperProvider().GetXmlDocumentWrapper();
            OsRegistry = new RegistryKeyWrapperProvider();

            Version = Engine.VersionVariables[BurnVariables.Burn_WixBundleVersion];
            // Only a value of exactly 1 counts as installed; InstallerUIWindowViewModel uses this
            // to choose ModifyView over InstallView.
            IsInstalled = Engine.NumericVariables[BurnVariables.Burn_WixBundleInstalled] == 1;
            // Any architecture other than AMD64 is reported as "x86".
            CurrentPlatform = Engine.NumericVariables[BurnVariables.Burn_ProcessorArchitecture] == CommonUtils.OsSystem.Win32Api.PROCESSOR_ARCHITECTURE_AMD64 ? "x64" : "x86";
            // Runs before the files below are read, so UninstallAll, IgnoreReboot and DryMode are
            // set by the time the handlers are created.
            ParseCommandLine();

            // Burn lays the BA, Bundle.xml, the .wxl files and BootstrapperApplicationData.xml in one
            // folder, the base of the BA's AppDomain.
            string baFolder = AppDomain.CurrentDomain.BaseDirectory;
            string bundleDefinitionXml = Path.Combine(baFolder, "Bundle.xml");
            // The order below matters. The bundle definition takes Localization, BundlePaths reads
            // the EULA name through GetLocalizedString, and ReadBundle looks packages up in
            // BundleDefinition, so each must exist before the next.
            Localization = new WxlLocalization();
            Localization.LoadConfiguration(bundleDefinitionXml, baFolder);
            BundleDefinition = new PRIVEDEXBundleDefinition(new XmlDocumentWrapperProvider(), Localization, bundleDefinitionXml, baFolder, ComponentSelectionMode.INSTALLATION_MODE);
            BundlePaths = new BundlePaths(this, baFolder);
            Bundle = ReadBundle(Path.Combine(baFolder, "BootstrapperApplicationData.xml"));

            // This same instance goes into the handler list, so the restart answer the UI writes
            // to it reaches the handler that answers Burn's apply events.
            InstallApply = new InstallApply(this);
            m_handlers = new List<InstallEventHandler> { new InstallDetect(this), new InstallPlan(this), InstallApply, new InstallExecute(this), new InstallCache(this), new InstallEvents(this) };
            // Every handler hooks its Burn events here, in list order, before WelvoTra.Run calls
            // Engine.Detect.
            m_handlers.ForEach(handler => handler.InitializeEvents());

            BundleSettings = new PRIVEDEXBundleSettings(this);
            // Settings are parsed last because PRIVEDEXBundleSettings receives the fully built
            // model. On failure only Result and ReturnCode change, and WelvoTra.Run then skips
            // detection.
            if (!BundleSettings.ParseBundleSettings(BundlePaths.SettingsPath))
            {
                Result = InstallBundleResult.Blocked;
                ReturnCode = ReturnCode.ERROR;
            }
        }

        /// <summary>
        /// Reads the BA's own switches from the command line Burn hands on.
        /// </summary>
        private void ParseCommandLine()
        {
            ICommandLineParser parser = new CommandLineParser();
            parser.AddSwitch(WelvoTraDefs.CMD_DEBUG_ID, WelvoTraDefs.CMD_DEBUG_PARAMS, WelvoTraDefs.CMD_DEBUG_DESC);
            parser.AddSwitch(WelvoTraDefs.CMD_FCODE_ID, WelvoTraDefs.CMD_FCODE_PARAMS, WelvoTraDefs.CMD_FCODE_DESC);
            parser.AddSwitch(WelvoTraDefs.CMD_IGNORE_REBOOT_ID, WelvoTraDefs.CMD_IGNORE_REBOOT_PARAMS, WelvoTraDefs.CMD_IGNORE_REBOOT_DESC);
            parser.AddSwitch(WelvoTraDefs.CMD_DRY_MODE_ID, WelvoTraDefs.CMD_DRY_MODE_PARAMS, WelvoTraDefs.CMD_DRY_MODE_DESC);
            parser.AddSwitch(WelvoTraDefs.CMD_UNINSTALL_ALL_ID, WelvoTraDefs.CMD_UNINSTALL_ALL_PARAMS, WelvoTraDefs.CMD_UNINSTALL_ALL_DESC);
            // A parse error is only logged. Parse stops at the first unknown argument or missing
            // value, so switches before it stay set and switches after it read as unset.
            CommandLineParserReturnCode rc = parser.Parse(Command.GetCommandLineArgs());
            if (rc != CommandLineParserReturnCode.SUCCESS)
            {
                Log.Warning("Failed to parse the command line, error code: " + rc);
            }
            // The return code is not checked; an unset or undeclared switch yields false.
            parser.IsSwitchSet(WelvoTraDefs.CMD_UNINSTALL_ALL_ID, out bool isSet);
            UninstallAll = isSet;
            parser.IsSwitchSet(WelvoTraDefs.CMD_IGNORE_REBOOT_ID, out isSet);
            IgnoreReboot = isSet;
            parser.IsSwitchSet(WelvoTraDefs.CMD_DRY_MODE_ID, out isSet);
            DryMode = isSet;
        }

        /// <summary>
        /// Packages and payloads from the BootstrapperApplicationData.xml that Burn lays beside the
        /// BA; the bundle definition's feature type decides each package's class.
        /// </summary>
        private Bundle ReadBundle(string dataXml)
        {
            // Elements are matched by local name, so the namespace of the data file does not
            // matter.
            XElement data = XDocument.Load(dataXml).Root;
            Func<string, IEnumerable<XElement>> elements = name => data.Elements().Where(element => element.Name.LocalName == name);
            // First throws if the file has no WixBundleProperties element.
            XElement bundleProperties = elements("WixBundleProperties").First();
            var bundle = new Bundle
            {
                DisplayName = (string)bundleProperties.Attribute("DisplayName"),
                PerMachine = (string)bundleProperties.Attribute("PerMachine") == "yes",
                Packages = new Dictionary<string, Package>(),
            };

            foreach (XElement properties in elements("WixPackageProperties"))
            {
                string id = (string)properties.Attribute("Package");
                // A package id missing from SelectableFeatures leaves feature null and gives a
                // plain Package. The InfExtension test comes first, so a feature matching both
                // types becomes an InfExtensionPackage.
                BundleDefinition.SelectableFeatures.TryGetValue(id, out ISelectableFeature feature);
                Package package = feature is SelectableFeatureInfExtension ? new InfExtensionPackage() : feature is SelectableFeatureInf ? new InfComponentPackage() : new Package();
                package.Id = id;
                package.DisplayName = (string)properties.Attribute("DisplayName");
                package.Description = (string)properties.Attribute("Description");
                package.DisplayInternalUI = (string)properties.Attribute("DisplayInternalUI") == "yes";
                package.ProductCode = (string)properties.Attribute("ProductCode");
                package.Version = (string)properties.Attribute("Version");
                package.LogPathVariable = (string)properties.Attribute("LogPathVariable");
                // Dictionary.Add throws on a repeated package id, and the exception leaves the
                // constructor.
                bundle.Packages.Add(id, package);
            }

            string bundleFolder = Engine.StringVariables[BurnVariables.Burn_WixBundleOriginalSourceFolder];
            foreach (XElement properties in elements("WixPayloadProperties"))
            {
                string name = (string)properties.Attribute("Name");
                // Payloads whose Package attribute names no package read above are skipped.
                if (!bundle.Packages.TryGetValue((string)properties.Attribute("Package"), out Package package))
                {
                    continue;
                }
                Payload payload;
                if (package is InfComponentPackage)
                {
                    payload = new InfComponentPayload();
                }
                else if (package is InfExtensionPackage)
                {
                    // The INF is looked for in the folder the bundle was started from; if it is
                    // not there, InfPath stays null.
                    string infPath = Path.Combine(bundleFolder, name);
                    payload = new InfExtensionPayload { InfPath = File.Exists(infPath) ? infPath : null };
                }
                else
                {
                    payload = new Payload();
                }
                payload.Name = name;
                // The payload records its owning package's id and is added to that package's
                // Payloads, so each package keeps its payloads in file order.
                payload.Package = package.Id;
                package.Payloads.Add(payload);
            }
            return bundle;
        }

        public string GetLocalizedString(string id)
        {
            return Localization.GetString(id);
        }

        /// <summary>
        /// Replaces each [Name] in the localized text with the value of that parameter.
        /// </summary>
        public string GetLocalizedString(string id, Dictionary<string, string> parameters)
        {
            // Example: the text "Remove [Name] now" with parameters {Name: "Tools"} becomes
            // "Remove Tools now". Keys match case-sensitively, and a placeholder with no matching
            // parameter stays in the text.
            string text = GetLocalizedString(id);
            foreach (var parameter in parameters)
            {
                text = text.Replace("[" + parameter.Key + "]", parameter.Value);
            }
            return text;
        }

        public string ResolveBurnVariables(string text)
        {
            // Burn's FormatString expands Burn variable references written as [VariableName] in
            // the text.
            return Engine.FormatString(text);
        }

        public void Plan()
        {
            // Hands Burn the current InstallAction, so callers must set InstallAction first.
            Engine.Plan(InstallAction);
        }

        /// <summary>
        /// PropertyChanged is raised on the caller's thread; the window marshals to its own
        /// dispatcher itself.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
