/*
 * Interface over the XmlDocument operations that callers need, so a fake document can stand in
 * during tests. Each member mirrors the XmlDocument member of the same name.
 */
using System.Xml;

namespace CommonUtils.OsFiles
{
    /// <summary>
    /// IXmlDocument
    /// </summary>
    public interface XmlDocumentWrapperInterface
    {
        void Load(string fileName);
        void LoadXml(string xml);
        void Save(string fileName);
        XmlNode AppendChild(XmlNode newChild);
        XmlDeclaration CreateXmlDeclaration(string version, string encoding, string standalone);
        /// <summary>
        /// Stands for the DocumentElement property, which is null while the document has no root.
        /// </summary>
        XmlElement GetDocumentElement();
        XmlNode InsertBefore(XmlNode newChild, XmlNode refChild);
        XmlNode InsertAfter(XmlNode newChild, XmlNode refChild);
        XmlElement CreateElement(string name);
        XmlNode SelectSingleNode(string xpath);
        /// <summary>
        /// The namespace manager resolves the prefixes used in the XPath expression.
        /// </summary>
        XmlNode SelectSingleNode(string xpath, XmlNamespaceManager nsmgr);
        XmlNodeList SelectNodes(string xpath);
        XmlNodeList SelectNodes(string xpath, XmlNamespaceManager nsmgr);
    }
}
