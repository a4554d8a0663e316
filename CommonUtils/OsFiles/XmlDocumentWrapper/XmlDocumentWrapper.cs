/*
 * Wraps one XmlDocument, created in the constructor, and forwards each load, save, create, insert
 * and XPath query call to it unchanged, so callers can work through an interface and use a fake in
 * tests. Only the three-argument Load adds behavior of its own, reading the file through an
 * XmlReader with limits.
 */
using System.Xml;

namespace CommonUtils.OsFiles.XmlDocumentWrapper
{
    /// <summary>
    /// Wrapper class for XmlDocument
    /// </summary>
    public class XmlDocumentWrapper : IXmlDocumentWrapper
    {
        /// <summary>
        /// All members act on this single document, so each load replaces what an earlier load put
        /// there.
        /// </summary>
        private XmlDocument m_xmlDoc;

        public XmlDocumentWrapper()
        {
            m_xmlDoc = new XmlDocument();
        }

        public void Load(string fileName) { m_xmlDoc.Load(fileName); }
        public void Load(string fileName, int maxCharacters, DtdProcessing dtdProcessing)
        {
            // MaxCharactersInDocument caps the document size, with 0 meaning no limit, and loading
            // throws once the cap is passed; dtdProcessing chooses whether a DTD is prohibited,
            // ignored or parsed.
            XmlReaderSettings settings = new XmlReaderSettings { MaxCharactersInDocument = maxCharacters, DtdProcessing = dtdProcessing };
            // The using block disposes the reader and closes the file when loading ends, even if
            // it throws.
            using (XmlReader reader = XmlReader.Create(fileName, settings)) { m_xmlDoc.Load(reader); }
        }
        public void LoadXml(string xml) { m_xmlDoc.LoadXml(xml); }
        public void Save(string fileName) { m_xmlDoc.Save(fileName); }

        public XmlNode AppendChild(XmlNode newChild) { return m_xmlDoc.AppendChild(newChild); }
        public XmlDeclaration CreateXmlDeclaration(string version, string encoding, string standalone) { return m_xmlDoc.CreateXmlDeclaration(version, encoding, standalone); }
        /// <summary>
        /// Null until a root element has been loaded or appended.
        /// </summary>
        public XmlElement GetDocumentElement() { return m_xmlDoc.DocumentElement; }
        public XmlNode InsertBefore(XmlNode newChild, XmlNode refChild) { return m_xmlDoc.InsertBefore(newChild, refChild); }
        public XmlNode InsertAfter(XmlNode newChild, XmlNode refChild) { return m_xmlDoc.InsertAfter(newChild, refChild); }
        public XmlElement CreateElement(string name) { return m_xmlDoc.CreateElement(name); }
        public XmlNode SelectSingleNode(string xpath) { return m_xmlDoc.SelectSingleNode(xpath); }
        public XmlNode SelectSingleNode(string xpath, XmlNamespaceManager nsmgr) { return m_xmlDoc.SelectSingleNode(xpath, nsmgr); }
        public XmlNodeList SelectNodes(string xpath) { return m_xmlDoc.SelectNodes(xpath); }
        public XmlNodeList SelectNodes(string xpath, XmlNamespaceManager nsmgr) { return m_xmlDoc.SelectNodes(xpath, nsmgr); }
    }
}
