/*
 * Loads an XML file through the injected wrapper and turns each Inf element into an InstalledInf
 * in InstalledInfs. All the work happens in the constructor. Load must run before
 * ParseInstalledInfs, which queries the document the wrapper holds.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using CommonUtils.OsFiles.XmlDocumentWrapper;

namespace WelvoTra_Common.InstalledInfs {
    public class InstalledInfsSettings {
        public List<InstalledInf> InstalledInfs { get; set; }

        private IXmlDocumentWrapper m_xmlDocumentWrapper;

        public InstalledInfsSettings(string installedInfsXmlPath, IXmlDocumentWrapper xmlDocumentWrapper) {
            m_xmlDocumentWrapper = xmlDocumentWrapper;
            InstalledInfs = new List<InstalledInf>();
            // The whole file is loaded and parsed here, so construction fails on an unreadable
            // path or malformed XML before any entry is read; XML_MAX_CHARACTERS is passed with
            // DTD processing prohibited.
            xmlDocumentWrapper.Load(installedInfsXmlPath, WelvoTraDefs.XML_MAX_CHARACTERS,
                                                          DtdProcessing.Prohibit);
            ParseInstalledInfs();
        }

        private void ParseInstalledInfs() {
            // The // prefix matches Inf elements at any depth, so the Infs root tag is never
            // checked.
            var installedInfNodes = m_xmlDocumentWrapper.SelectNodes("//" + InstalledInfsDefs.XML_INF_TAG);
            foreach (XmlNode installedInfNode in installedInfNodes) {
                var installedInf = new InstalledInf();
                // .// searches all descendants, and the first match is taken. A missing child
                // throws out of the constructor, so no partial list is returned.
                var packageIdNode = installedInfNode.SelectSingleNode(".//" + InstalledInfsDefs.XML_PACKAGE_ID)
                                 ?? throw new ArgumentNullException("packageIdNode");
                var nameNode = installedInfNode.SelectSingleNode(".//" + InstalledInfsDefs.XML_INF_NAME)
                            ?? throw new ArgumentNullException("nameNode");
                var publishedNameNode = installedInfNode.SelectSingleNode(".//" + InstalledInfsDefs.XML_INF_PUBLISHED_NAME)
                                     ?? throw new ArgumentNullException("publishedNameNode");

                // InnerText joins all text beneath the node, and an empty element gives an empty
                // string.
                installedInf.PackageId = packageIdNode.InnerText;
                installedInf.Name = nameNode.InnerText;
                installedInf.PublishedName = publishedNameNode.InnerText;

                // Entries sharing an ID are all added, with no duplicate filtering.
                InstalledInfs.Add(installedInf);
            }

        }
    }
}
