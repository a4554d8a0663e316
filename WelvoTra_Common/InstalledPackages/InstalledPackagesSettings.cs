/*
 * Loads an installed-packages XML file and indexes its INF and MSI package entries by package Id.
 * The constructor loads the document through the given wrapper with a character limit and DTD
 * processing prohibited. It then parses INF packages and MSI packages, in that order, into two
 * dictionaries. Both parsers require an InstalledPackages element that contains a Packages
 * element, and they throw otherwise, so a malformed file makes construction fail.
 */
using CommonUtils.OsFiles.XmlDocumentWrapper;
using System;
using System.Collections.Generic;
using System.Xml;

namespace WelvoTra_Common.InstalledPackages
{
    /// <summary>
    /// Installation data that bootstrapper must know for an uinstalling process
    /// </summary>
    public class InstalledPackagesSettings
    {
        /// <summary>
        /// Kept so that both parse methods can query the document loaded in the constructor.
        /// </summary>
        private IXmlDocumentWrapper m_xmlDocumentWrapper;

        public Dictionary<string, IInstalledPackage> InstalledINFPackages { get; set; }

        public Dictionary<string, IInstalledPackage> InstalledMSIPackages { get; set; }

        /// <exception cref="NullReferenceException"></exception>
        /// <exception cref="ArgumentNullException"></exception>
        public InstalledPackagesSettings(string installedInfsXmlPath, IXmlDocumentWrapper xmlDocumentWrapper)
        {
            m_xmlDocumentWrapper = xmlDocumentWrapper;

            InstalledINFPackages = new Dictionary<string, IInstalledPackage>();
            InstalledMSIPackages = new Dictionary<string, IInstalledPackage>();
            // Calls the constructor argument directly, so a null wrapper throws
            // NullReferenceException here, before any parsing.
            xmlDocumentWrapper.Load(installedInfsXmlPath, WelvoTraDefs.XML_MAX_CHARACTERS, DtdProcessing.Prohibit);

            // Index of INFs installed after installation per Id
            ParseInstalledInfs();

            // Index of MSIs installed after installation per Id
            ParseInstalledMSIs();
        }

        /// <exception cref="ArgumentNullException"></exception>
        private void ParseInstalledInfs()
        {
            // Searches the whole document for the first InstalledPackages element; if it is
            // missing, this is reported as ArgumentNullException rather than as a format error.
            XmlNode installedPackagesNode = m_xmlDocumentWrapper.SelectSingleNode($"//{InstalledPackagesDefs.XML_INSTALLED_PACKAGES_TAG}");
            if (installedPackagesNode == null)
                throw new ArgumentNullException(nameof(installedPackagesNode));


            XmlNode packagesNode = installedPackagesNode.SelectSingleNode($".//{InstalledPackagesDefs.XML_PACKAGES_TAG}");
            if (packagesNode == null)
                throw new ArgumentNullException(nameof(packagesNode));


            // Descendant search, so InfPackage elements at any depth under Packages are found; an
            // empty result adds nothing and leaves the dictionary empty.
            XmlNodeList infPackageNodes = packagesNode.SelectNodes($".//{InstalledPackagesDefs.XML_INF_PACKAGE_TAG}");
            if (infPackageNodes != null)
            {
                foreach (XmlNode infPackageNode in infPackageNodes)
                {
                    InstalledInfPackage installedPackage = new InstalledInfPackage();
                    installedPackage.InstalledInfs = new List<InstalledInf>();

                    // The Id attribute is required: when it is absent, the Attributes indexer
                    // returns null and reading InnerText throws NullReferenceException.
                    installedPackage.PackageId = infPackageNode.Attributes[InstalledPackagesDefs.XML_PACKAGE_ID].InnerText;

                    // Each Inf element yields one InstalledInf; Name and PublishedName stay unset
                    // when their child element is missing.
                    XmlNodeList infNodes = infPackageNode.SelectNodes($".//{InstalledPackagesDefs.XML_INF_TAG}");
                    foreach (XmlNode infNode in infNodes)
                    {
                        InstalledInf installedInf = new InstalledInf();

                        XmlNode nameNode = infNode.SelectSingleNode($".//{InstalledPackagesDefs.XML_INF_NAME}");
                        if (nameNode != null)
                            installedInf.Name = nameNode.InnerText;

                        XmlNode publishedNameNode = infNode.SelectSingleNode($".//{InstalledPackagesDefs.XML_INF_PUBLISHED_NAME}");
                        if (publishedNameNode != null)
                            installedInf.PublishedName = publishedNameNode.InnerText;

                        installedPackage.InstalledInfs.Add(installedInf);
                    }
                    // Indexer assignment, so a repeated Id replaces the earlier package instead of
                    // throwing.
                    InstalledINFPackages[installedPackage.PackageId] = installedPackage;
                }
            }
            return;
        }

        /// <exception cref="ArgumentNullException"></exception>
        private void ParseInstalledMSIs()
        {
            // Repeats the INF parser's structure checks on the same unchanged document, so a file
            // that passed them there passes here too.
            XmlNode installedPackagesNode = m_xmlDocumentWrapper.SelectSingleNode($"//{InstalledPackagesDefs.XML_INSTALLED_PACKAGES_TAG}");
            if (installedPackagesNode == null)
                throw new ArgumentNullException(nameof(installedPackagesNode));


            XmlNode packagesNode = installedPackagesNode.SelectSingleNode($".//{InstalledPackagesDefs.XML_PACKAGES_TAG}");
            if (packagesNode == null)
                throw new ArgumentNullException(nameof(packagesNode));


            // Matches every Msi element anywhere below Packages, including ones nested inside an
            // Msis element.
            XmlNodeList msiPackageNodes = packagesNode.SelectNodes($".//{InstalledPackagesDefs.XML_MSI_TAG}");
            if (msiPackageNodes != null)
            {
                foreach (XmlNode msiPackageNode in msiPackageNodes)
                {
                    InstalledPackage installedPackage = new InstalledPackage();
                    installedPackage.PackageId = msiPackageNode.Attributes[InstalledPackagesDefs.XML_PACKAGE_ID].InnerText;
                    // Add throws ArgumentException on a duplicate Id, unlike the INF parser, which
                    // keeps the last entry; a missing Id attribute throws NullReferenceException
                    // on the line above.
                    InstalledMSIPackages.Add(installedPackage.PackageId, installedPackage);
                }
            }
            return;
        }
    }
}
