/*
 * Reads the bundle's settings XML into properties and reports any problem through the model.
 * ParseBundleSettings loads the file, decrypts it when XmlManager reports it encrypted, parses the
 * SetupFlags children, checks that the required settings arrived, and only then collects
 * unsupported adapter names. Each failure stores a localized text in m_model.ResultMessage, logs
 * it and returns false, which skips every later step. The model must already carry
 * BundleDefinition and Engine, because parsing reads the first and writes a string variable into
 * the second.
 */
using CommonUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace BootstrapperUX.Models
{
    public class PRIVEDEXBundleSettings
    {
        /// <summary>
        /// Supplies the localized strings, the bundle definition and the engine, and receives
        /// ResultMessage when a step fails.
        /// </summary>
        private PRIVEDEXInstallBundle m_model;

        /// <summary>
        /// Stays null until a valid MinBatteryLevel flag is parsed, and ValidateSetupFlags treats
        /// null as missing.
        /// </summary>
        public int? MinBatteryLevel { get; set; }
        public Version MinSupportedOsVersion { get; set; }
        public string PreInstallHookDLL { get; set; }
        public string InstallationMode { get; set; }

        public bool SkipBlockExtensions { get; set; }
        /// <summary>
        /// Created empty in the constructor and appended to by each successful parse, so repeated
        /// parses add up their adapter names.
        /// </summary>
        public List<string> UnsupportedAdapters { get; set; }

        /// <summary>
        /// Element names under SetupFlags, also used as keys in the variables passed to the
        /// localized messages.
        /// </summary>
        private const string MIN_BATTERY_LEVEL = "MinBatteryLevel";
        private const string PRE_INSTALL_HOOK = "PreInstallHookDLL";
        private const string MIN_OS_VERSION = "MinSupportedOsVersion";
        private const string INSTALLATION_MODE = "InstallationMode";
        private const string SKIP_BLOCK_EXTENSIONS = "SkipBlockExtensions";

        public PRIVEDEXBundleSettings(PRIVEDEXInstallBundle model)
        {
            m_model = model;
            UnsupportedAdapters = new List<string>();
        }

        public bool ParseBundleSettings(string xmlFile)
        {
            var xmlDoc = new XmlDocument();
            try
            {
                // A missing file or malformed XML ends the parse here, with the exception logged
                // and a parse-failure message set.
                xmlDoc.Load(xmlFile);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                m_model.ResultMessage = m_model.GetLocalizedString("IDS_SETUP_XML_PARSE_FAIL");
                return false;
            }

            var manager = new XmlManager();
            if (manager.IsEncrypted(xmlDoc))
            {
                manager.Decrypt(xmlDoc);
            }

            // Parsing comes before the presence check, because a bad value must stop the chain
            // before any property is reported as missing.
            if (!ParseSetupFlags(xmlDoc))
            {
                return false;
            }
            if (!ValidateSetupFlags())
            {
                return false;
            }
            // Adapters are read only after the required flags pass validation, and this step has
            // no failure path.
            ParseUnsupportedAdapters(xmlDoc);

            return true;
        }

        private void ParseUnsupportedAdapters(XmlDocument xmlDoc)
        {
            // A missing list is allowed and leaves UnsupportedAdapters unchanged; otherwise each
            // Adapter child adds its inner text, with duplicates and empty strings kept.
            var unsupportedAdapterList = xmlDoc.SelectSingleNode("//PRIVEDEXInstallerSettings/UnsupportedAdapterList");
            if (unsupportedAdapterList == null)
            {
                return;
            }
            var unsupportedAdapters = unsupportedAdapterList.SelectNodes("Adapter");
            foreach (XmlNode node in unsupportedAdapters)
            {
                UnsupportedAdapters.Add(node.InnerText);
            }
        }

        private bool ValidateSetupFlags()
        {
            // Gathers every missing required setting before failing, so a single message names
            // them all, joined by a comma and a space; SkipBlockExtensions and PreInstallHookDLL
            // are optional.
            var missingSettings = new List<string>();
            if (!MinBatteryLevel.HasValue)
            {
                missingSettings.Add(m_model.GetLocalizedString("IDS_SETUP_XML_MINIMUM_BATTERY_LEVEL"));
            }
            if (MinSupportedOsVersion == null)
            {
                missingSettings.Add(m_model.GetLocalizedString("IDS_SETUP_XML_MINIMUM_OS"));
            }
            if (InstallationMode == null)
            {
                missingSettings.Add(m_model.GetLocalizedString("IDS_SETUP_XML_INSTALLATION_MODE"));
            }

            if (missingSettings.Count != 0)
            {
                var missingInfo = string.Join(", ", missingSettings);
                var variables = new Dictionary<string, string>();
                variables.Add("MissingInformation", missingInfo);
                m_model.ResultMessage = m_model.GetLocalizedString("IDS_SETUP_XML_MISSING_INFO", variables);
                Log.Error(m_model.ResultMessage);
                return false;
            }

            return true;
        }

        private bool ParseSetupFlags(XmlDocument xmlDoc)
        {
            // The "//" path finds PRIVEDEXInstallerSettings at any depth, and only the first matching
            // SetupFlags node is used.
            var setupFlagsNode = xmlDoc.SelectSingleNode("//PRIVEDEXInstallerSettings/SetupFlags");
            if (setupFlagsNode == null)
            {
                m_model.ResultMessage = m_model.GetLocalizedString("IDS_SETUP_XML_MISSING_SETUP_FLAGS");
                Log.Error(m_model.ResultMessage);
                return false;
            }

            // Child nodes are handled in document order, and unmatched names, XML comments among
            // them, are ignored. A repeated flag overwrites its earlier value, and the first bad
            // value returns false while leaving the flags parsed before it set.
            foreach (XmlNode node in setupFlagsNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case MIN_BATTERY_LEVEL:
                        var minBatteryValue = 0;
                        // Accepts integers from 0 to 100 inclusive; for example, "50" passes,
                        // while "101", "-1" or "abc" fail.
                        if (Int32.TryParse(node.InnerText, out minBatteryValue) && minBatteryValue >= 0 && minBatteryValue <= 100)
                        {
                            MinBatteryLevel = minBatteryValue;
                        }
                        else
                        {
                            var variables = new Dictionary<string, string>();
                            variables.Add(MIN_BATTERY_LEVEL, node.InnerText);
                            m_model.ResultMessage = m_model.GetLocalizedString("IDS_SETUP_XML_ILLEGAL_MIN_BATTERY_LEVEL", variables);
                            Log.Error(m_model.ResultMessage);
                            return false;
                        }

                        break;
                    case PRE_INSTALL_HOOK:
                        // Taken verbatim, with no check on its value and no requirement that it be
                        // present.
                        PreInstallHookDLL = node.InnerText;
                        break;

                    case MIN_OS_VERSION:
                        Version osVersion;
                        // Version.TryParse needs at least a major and a minor part, so "10" fails
                        // while "10.0" parses.
                        if (Version.TryParse(node.InnerText, out osVersion))
                        {
                            // The XML may raise the bundle's own minimum but not lower it; for
                            // example, a bundle minimum of 10.0 rejects 6.1 and accepts 10.0 or
                            // 10.1, and the error message shows the bundle's minimum.
                            if (m_model.BundleDefinition.MinSupportedOsVersion > osVersion)
                            {
                                var variables = new Dictionary<string, string>();
                                variables.Add(MIN_OS_VERSION, m_model.BundleDefinition.MinSupportedOsVersion.ToString());
                                m_model.ResultMessage = m_model.GetLocalizedString("IDS_SETUP_XML_ILLEGAL_MIN_SUPPORTED_OS_VERSION", variables);
                                Log.Error(m_model.ResultMessage);
                                return false;
                            }

                            MinSupportedOsVersion = osVersion;
                            // The accepted version is also published to the engine as a string
                            // variable under the same name.
                            m_model.Engine.StringVariables[MIN_OS_VERSION] = MinSupportedOsVersion.ToString();
                        }
                        else
                        {
                            var variables = new Dictionary<string, string>();
                            variables.Add(MIN_OS_VERSION, node.InnerText);
                            m_model.ResultMessage = m_model.GetLocalizedString("IDS_SETUP_XML_ILLEGAL_MIN_SUPPORTED_OS", variables);
                            Log.Error(m_model.ResultMessage);
                            return false;
                        }

                        break;
                    case INSTALLATION_MODE:
                        var value = node.InnerText;
                        // The text must match a key of the bundle's InstallationModes dictionary,
                        // as that dictionary compares its keys.
                        if (m_model.BundleDefinition.InstallationModes.ContainsKey(value))
                        {
                            InstallationMode = value;
                        }
                        else
                        {
                            var variables = new Dictionary<string, string>();
                            variables.Add(INSTALLATION_MODE, node.InnerText);
                            m_model.ResultMessage = m_model.GetLocalizedString("IDS_SETUP_XML_INVALID_INSTALLATION_MODE", variables);
                            Log.Error(m_model.ResultMessage);
                            return false;
                        }

                        break;

                    case SKIP_BLOCK_EXTENSIONS:
                        int skipBlock = 0;
                        // Only 0 or 1 are accepted, with 1 meaning true; a non-number such as
                        // "yes" and an out-of-range number such as "2" produce the same message.
                        if (Int32.TryParse(node.InnerText, out skipBlock))
                        {
                            if (skipBlock == 0 || skipBlock == 1)
                            {
                                SkipBlockExtensions = skipBlock == 1;
                            }
                            else
                            {
                                var variables = new Dictionary<string, string>();
                                variables.Add(SKIP_BLOCK_EXTENSIONS, node.InnerText);
                                m_model.ResultMessage = m_model.GetLocalizedString("IDS_SETUP_XML_ILLEGAL_SKIP_BLOCK_EXTENSIONS", variables);
                                Log.Error(m_model.ResultMessage);
                                return false;
                            }
                        }
                        else
                        {
                            var variables = new Dictionary<string, string>();
                            variables.Add(SKIP_BLOCK_EXTENSIONS, node.InnerText);
                            m_model.ResultMessage = m_model.GetLocalizedString("IDS_SETUP_XML_ILLEGAL_SKIP_BLOCK_EXTENSIONS", variables);
                            Log.Error(m_model.ResultMessage);
                            return false;
                        }
                        break;
                    default:
                        // Nothing to do
                        break;
                }

            }

            return true;
        }
    }
}
