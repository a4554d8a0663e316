using CommonUtils.OsDebugLog;
using System;
using System.Collections.Generic;
using System.Xml;

namespace WelvoTra_Common.Localization
{
    /// <summary>
    /// Strings for one WXL file plus any extension files; later files override earlier ids unless
    /// marked non-overridable.
    /// </summary>
    public class WxlStringTable
    {
        private Dictionary<string, string> m_localStrings;
        private Dictionary<string, bool> m_overridable;

        public string Culture { get; private set; }

        public string Codepage { get; private set; }


        public WxlStringTable(string sCulture = "", string sCodepage = "")
        {
            this.Culture = sCulture;
            this.Codepage = sCodepage;
            this.m_localStrings = new Dictionary<string, string>();
            this.m_overridable = new Dictionary<string, bool>();
        }

        /// <summary>
        /// Return the string as defined in the localization table
        /// </summary>
        /// <param name="sId">Wix string identifier</param>
        /// <returns>Wix string value</returns>
        public string GetString(string sId)
        {
            if (this.m_localStrings.ContainsKey(sId))
            {
                return this.m_localStrings[sId];
            }

            return null;
        }


        /// <summary>
        /// Set the string table value for the id.  Setting a new value will overwrite any existing value if it has been marked as overrideable, ref: <see cref="SetOverrideState"/>
        /// </summary>
        /// <param name="sId"></param>
        /// <param name="sValue"></param>
        public void SetString(string sId, string sValue)
        {
            // Replacing a non-overridable id falls to Add and throws on the duplicate key.
            if (this.m_localStrings.ContainsKey(sId) && this.IsOverridable(sId))
            {
                this.m_localStrings[sId] = sValue;
            }
            else
            {
                this.m_localStrings.Add(sId, sValue);
            }
        }

        /// <summary>
        /// Add the string table value for the id.  Adding a new value will overwrite any existing value if it has been marked as overrideable, ref: <see cref="SetOverrideState"/>
        /// </summary>
        /// <param name="sId"></param>
        /// <param name="sValue"></param>
        public void AddString(string sId, string sValue)
        {
            if (this.m_localStrings.ContainsKey(sId) && this.IsOverridable(sId))
            {
                this.m_localStrings[sId] = sValue;
            }
            else if (!this.m_localStrings.ContainsKey(sId))
            {
                this.m_localStrings.Add(sId, sValue);
            }
        }

        public void SetOverrideState(string sId, bool overridable)
        {
            if (this.m_overridable.ContainsKey(sId))
            {
                this.m_overridable[sId] = overridable;
            }
            else
            {
                this.m_overridable.Add(sId, overridable);
            }
        }


        /// <summary>
        /// Returns a boolean on whether the string can be overriden.  Default is true.
        /// </summary>
        /// <param name="sId"></param>
        /// <returns></returns>
        public bool IsOverridable(string sId)
        {
            // By default all localization strings can be overridden.
            bool overridable = true;

            if (this.m_overridable.ContainsKey(sId))
            {
                overridable = this.m_overridable[sId];
            }

            return overridable;
        }

        public void LoadXml(string xmlStr)
        {
            XmlDocument xmlDoc = new XmlDocument();

            //Load the WixLocalization node
            xmlDoc.LoadXml(xmlStr);

            // examine the child nodes
            foreach (XmlNode node in xmlDoc.ChildNodes)
            {
                if (string.Compare(node.Name, "WixLocalization", ignoreCase: true) == 0)
                {
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        if (string.Compare(attr.Name, "Culture") == 0)
                        {
                            this.Culture = attr.Value;
                        }
                        else if (string.Compare(attr.Name, "CodePage", ignoreCase: true) == 0)
                        {
                            this.Codepage = attr.Value;
                        }
                    }

                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        if (string.Compare(childNode.Name, "String", ignoreCase: true) == 0)
                        {
                            //Retrieve the id
                            XmlAttribute idAttr = childNode.Attributes["Id"] ?? throw new ArgumentNullException(nameof(idAttr));
                            string sId = idAttr.Value;

                            //Retreive the localized string
                            string val = childNode.InnerText ?? throw new ArgumentNullException(nameof(val));

                            // Strings that are scaped use and are used for Wpf keyboard shortcuts
                            val = val.Replace('&', '_');

                            // Added before the Overridable flag is read, so the flag only affects
                            // later files.
                            this.AddString(sId, val);

                            //Is the String Overridable?
                            XmlNode overrideAttr = childNode.Attributes["Overridable"];
                            if (overrideAttr != null)
                            {
                                bool boolVal = true;
                                string overridableVal = overrideAttr.Value;
                                // Unrecognized values such as "maybe" count as true.
                                if (string.Compare(overridableVal, "true", ignoreCase: true) == 0
                                    || string.Compare(overridableVal, "yes", ignoreCase: true) == 0
                                    || string.Compare(overridableVal, "1") == 0)
                                {
                                    boolVal = true;
                                }
                                else if (string.Compare(overridableVal, "false", ignoreCase: true) == 0
                                    || string.Compare(overridableVal, "no", ignoreCase: true) == 0
                                    || string.Compare(overridableVal, "0") == 0)
                                {
                                    boolVal = false;
                                }

                                this.SetOverrideState(sId, boolVal);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Read or parse failures are logged, not thrown, so strings loaded before the error
        /// remain.
        /// </summary>
        public void LoadXmlFile(string Path)
        {
            System.IO.StreamReader sr = null;
            try
            {
                sr = new System.IO.StreamReader(Path);
                string xmlStr = sr.ReadToEnd();
                this.LoadXml(xmlStr);

                sr.Close();
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(LogLevel.Error, ex.Message);
            }
            finally
            {
                sr?.Dispose();
            }
        }
    }
}
