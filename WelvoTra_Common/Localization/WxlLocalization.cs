using CommonUtils.OsDebugLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace WelvoTra_Common.Localization
{
    public class WxlLocalization
    {
        private Dictionary<string, WxlLocale> m_locales;
        private WxlLocale m_currentLocale;
        private string m_currentLcid;
        private WxlLocale m_defaultLocale;
        private string m_defaultLcid;

        private Dictionary<string, string> m_TLAMap; // CultureInfo.TwoLetterISOLanguageName to MSBuild ThreeLetterAbbreviation

        public string Locale
        {
            get
            {
                return this.m_currentLcid;
            }
            set
            {
                // Runs again only when the culture changes or none is selected yet.
                if (this.m_currentLocale == null || string.Compare(this.m_currentLcid, value) != 0)
                {
                    //set the currentCulture to value. if not found, set it to the default language culture found
                    string cultureName = value.ToLower();

                    //Find the culture in the locales list

                    if (this.m_locales.ContainsKey(cultureName))
                    {
                        // The WxlLocale file supports a region specific file. i.e. zh-hk
                        this.m_currentLcid = value;
                        this.m_currentLocale = this.m_locales[cultureName];
                    }
                    else if (cultureName.Length >= 2 && this.m_locales.ContainsKey(cultureName.Substring(0, 2)))
                    {
                        // The WxlLocale file only supports the language not the region
                        // E.g. zh-hk doesn't exist but zh exists
                        this.m_currentLcid = value;
                        this.m_currentLocale = this.m_locales[cultureName.Substring(0, 2)];
                    }
                    else
                    {
                        //The locale specified doesn't exit, so use the default language culture
                        m_currentLcid = m_defaultLcid;
                        m_currentLocale = m_defaultLocale;
                    }

                    //If the culture table isn't loaded yet, load it now
                    if (!this.m_currentLocale.IsLoaded)
                    {
                        this.m_currentLocale.LoadTable();
                    }
                }
            }
        }

        public string LocaleId
        {
            get
            {
                // Be aware that we are returning the default value if current locale is null
                if (this.m_currentLocale != null)
                {
                    return this.m_currentLocale.LocaleId;
                }

                return this.m_defaultLocale.LocaleId;
            }
        }

        /// <summary>
        /// Uses the first two letters of the current id; requires LoadConfiguration to have set it.
        /// </summary>
        public FlowDirection FlowDirection
        {
            get
            {
                string lang = m_currentLcid.Substring(0, 2);

                //Arabic and Hebrew are right to left languages
                if (string.Compare(lang, "ar") == 0  ||
                    string.Compare(lang, "he") == 0)
                {
                    return FlowDirection.RightToLeft;
                }

                return FlowDirection.LeftToRight;
            }
        }

        public MessageBoxOptions MessageBoxFlow
        {
            get
            {
                string lang = m_currentLcid.Substring(0, 2);

                //Arabic and Hebrew are right to left languages which require special MessageBox flags
                if (string.Compare(lang, "ar") == 0  ||
                    string.Compare(lang, "he") == 0)
                {
                    return MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
                }

                // Non right-to-left languages get the default options.
                return 0;
            }
        }

        /// <summary>
        /// Dictionary of variables to maintain the mapping of custom error/warning strings
        /// </summary>
        public Dictionary<string, string> Variables { get; set; }

        public WxlLocalization()
        {
            Variables = new Dictionary<string, string>();

            m_locales = new Dictionary<string, WxlLocale>();

            m_currentLocale = null;
            m_currentLcid = null;
            m_defaultLocale = null;
            m_defaultLcid = null;

            this.InitializeTLAMap();
        }

        /// <summary>
        /// Lookup of culture names to three-letter codes; keys are lower case.
        /// </summary>
        private void InitializeTLAMap()
        {
            this.m_TLAMap = new Dictionary<string, string>
            {
                // LCID 1025
                { "ar", "ARA" },  //ISO 639 Arabic

                // LCID 2052
                { "zh-hans", "CHS" },
                { "zh-cn", "CHS" },  //ISO 639 Chinese-Mainland China

                // LCID 3076
                { "zh-hk", "CHT" },
                // LCID 1028
                { "zh-tw", "CHT" },  //ISO 639 Chinese-Taiwan
                { "zh-hant", "CHT" },

                // LCID 1029 ISO 693 Czech
                { "cs", "CSY" },

                // LCID 1030
                { "da", "DAN" },  //ISO 639 Danish

                // LCID 1031
                { "de", "DEU" },  //ISO 639 German-Germany

                // LCID 1032
                { "el", "ELL" },  //ISO 639 Greek

                // LCID 2057 ISO 639 English-United Kingdom
                // LCID 1033 ISO 639 English-United States
                { "en", "ENU" },

                // LCID 3082
                // LCID 1034
                { "es", "ESN" },  //ISO 639 Spanish-Spain (Traditional Sort)

                // LCID 1035
                { "fi", "FIN" },  //ISO 693 Finnish

                // LCID 1036
                { "fr", "FRA" },  //ISO 639 French-France

                // LCID 1037
                { "he", "HEB" },  //ISO 639 Hebrew

                // LCID 1038
                { "hu", "HUN" },  //ISO 693 Hungarian

                // LCID 1040
                { "it", "ITA" },  //ISO 693 Italian-Italy

                // LCID 1041
                { "ja", "JPN" },  //ISO 639 Japanese

                // LCID 1042
                { "ko", "KOR" },  //ISO 639 Korean

                // LCID 1043
                { "nl", "NLD" },  //ISO 639 Dutch-Netherlands

                // LCID 1044
                { "nb", "NOR" }, //ISO 639 Norwegian-Bokmyl

                // LCID 1045
                { "pl", "PLK" },  //ISO 693 Polish

                // LCID 1046
                { "pt-br", "PTB" },

                // LCID 2070
                { "pt", "PTG" },
                // Fall back to default if customer does not specify region
                { "pt-pt", "PTG" },

                // LCID 1049
                { "ru", "RUS" },  //ISO 693 Russian

                // LCID 1053
                { "sv", "SVE" },  //ISO 639 Swedish-Sweden

                // LCID 1054
                { "th", "THA" },  //ISO 639 Thai

                // LCID 1055
                { "tr", "TRK" },  //ISO 639 Turkish
            };
        }

        /// <summary>
        /// Must run before any lookup; it sets the default locale, which is the final fallback.
        /// </summary>
        public void LoadConfiguration(string bundleDefinitionXml, string resourcesPath, string locale = "")
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(bundleDefinitionXml);

            // Locate Localization node
            XmlNode wixLocalizationNode = xmlDocument.SelectSingleNode("/PRIVEDEXBundleDefinition/WxlLocalization");
            if (wixLocalizationNode == null)
            {
                throw new ArgumentNullException("wxlLocalizationNode");
            }

            // Retrieve the default LCID attribute
            XmlAttribute defaultLcidAttr = wixLocalizationNode.Attributes["defaultLangId"] ?? throw new ArgumentNullException(nameof(defaultLcidAttr));
            // The default id is stored as given, but Locale lowercases before lookup, so a
            // mixed-case default is only reached through the final fallback.
            this.m_defaultLcid = defaultLcidAttr.Value;

            // And the default WXL file attribute
            string defaultWxlFile = wixLocalizationNode.Attributes["defaultWxlFile"].Value;

            string defaultExtendedWxlFile = null;
            XmlNode defaultExtendedWxlFileAttr = wixLocalizationNode.Attributes["defaultExtendedWxlFile"];


            defaultWxlFile = Path.Combine(resourcesPath, defaultWxlFile);

            // An extension attribute that names a missing file throws rather than being ignored.
            if (defaultExtendedWxlFileAttr != null)
            {
                defaultExtendedWxlFile = defaultExtendedWxlFileAttr.Value;
                defaultExtendedWxlFile = Path.Combine(resourcesPath, defaultExtendedWxlFile);
            }

            if (File.Exists(defaultWxlFile))
            {
                m_defaultLocale = new WxlLocale(m_defaultLcid, defaultWxlFile);
                if (!string.IsNullOrEmpty(defaultExtendedWxlFile))
                {
                    if (File.Exists(defaultExtendedWxlFile))
                    {
                        m_defaultLocale.Extend(defaultExtendedWxlFile);
                    }
                    else
                    {
                        throw new ApplicationException("Invalid Default Extended Localization Specification");
                    }
                }

                //Load the strings (at this point we just need the error strings for custom error messages)
                m_defaultLocale.LoadTable();

                m_locales.Add(m_defaultLcid, m_defaultLocale);
            }
            else
            {
                throw new ApplicationException("Invalid Default Localization Specification");
            }

            // The default is current until UpdateLocale below picks the requested culture.
            m_currentLcid = m_defaultLcid;
            m_currentLocale = m_defaultLocale;

            // Examing child nodes
            foreach (XmlNode childNode in wixLocalizationNode.ChildNodes)
            {
                // Find Localization child
                if (string.Compare(childNode.Name, "Locale", ignoreCase: true) == 0)
                {
                    // Retrieve wxl Lang Id attribute
                    XmlAttribute wxlLcidAttr = childNode.Attributes["Id"] ?? throw new ArgumentNullException("lcidAttr");

                    // Retrieve the wxl file attribute
                    XmlAttribute wxlFileAttr = childNode.Attributes["WxlFile"];
                    if (wxlFileAttr == null)
                    {
                        throw new ArgumentNullException(nameof(wxlFileAttr));
                    }

                    string wxlLcid = wxlLcidAttr.Value;
                    string wxlFile = wxlFileAttr.Value;
                    string extWxlFile = null;

                    XmlNode extendedWxlFileAttr = childNode.Attributes["ExtendedWxlFile"];


                    wxlFile = Path.Combine(resourcesPath, wxlFile);

                    if (extendedWxlFileAttr != null)
                    {
                        extWxlFile = extendedWxlFileAttr.Value;
                        extWxlFile = Path.Combine(resourcesPath, extWxlFile);
                    }

                    if (File.Exists(wxlFile))
                    {
                        //Create a new locale
                        WxlLocale wixLocale = new WxlLocale(wxlLcid, wxlFile);
                        if (!string.IsNullOrEmpty(extWxlFile))
                        {
                            if (File.Exists(extWxlFile))
                            {
                                wixLocale.Extend(extWxlFile);
                            }
                            else
                            {
                                throw new ApplicationException("Invalid Extended Localization Specification");
                            }
                        }

                        // A duplicate Locale id, or one equal to the default id, throws.
                        m_locales.Add(wxlLcid, wixLocale);

                        //Fixup Traditional Chinese (zh-hant), there is inconsistency between the OS and the actual support culture names
                        if (string.Compare(wxlLcid.ToLower(), "zh-hant") == 0)
                        {
                            //Add zh-tw
                            this.m_locales.Add("zh-tw", wixLocale);
                            this.m_locales.Add("zh-hk", wixLocale);
                        }

                        //Add the TwoLetterISOLanguageName for languages that don't specify the complete RFC string, but want to
                        //represent all the langauges (as is the case for Chinese)
                        string isoLangName = wxlLcid.Substring(0, 2);
                        if (!m_locales.ContainsKey(isoLangName))
                        {
                            m_locales.Add(isoLangName, wixLocale);
                        }
                    }
                    else
                    {
                        throw new ApplicationException("Invalid Localization Specification");
                    }
                }
            }

            // An empty locale argument means the current UI culture.
            if (string.IsNullOrEmpty(locale))
            {
                this.UpdateLocale(CultureInfo.CurrentUICulture.Name);
            }
            else
            {
                this.UpdateLocale(locale);
            }
        }

        public void UpdateLocale(string cultureName)
        {
            this.Locale = cultureName;
        }

        /// <summary>
        /// Get the specified string from the current culture table
        /// </summary>
        /// <param name="sId">The id of the string to retrieve</param>
        /// <returns>localized string value</returns>
        public string GetString(string sId)
        {
            // A Variables entry redirects to another id, resolved recursively; a cycle never
            // terminates.
            if (!string.IsNullOrEmpty(sId) && Variables.Keys.Contains(sId))
            {
                return GetString(Variables[sId]);
            }

            // Retrieve the string
            try
            {
                return this.m_currentLocale.GetString(sId);
            }
            catch (NullReferenceException)
            {
                // Try to update the locale
                this.UpdateLocale(CultureInfo.CurrentUICulture.Name);
            }

            return this.m_currentLocale.GetString(sId);
        }
    }
}
