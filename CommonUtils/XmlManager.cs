using System.Security.Cryptography.Xml;
using System.Xml;

namespace CommonUtils
{
    /// <summary>
    /// Settings files may be encrypted with W3C XML Encryption. The key comes from the document's
    /// KeyInfo and the machine's certificate store.
    /// </summary>
    public class XmlManager
    {
        public bool IsEncrypted(XmlDocument xmlDoc)
        {
            return xmlDoc.GetElementsByTagName("EncryptedData", EncryptedXml.XmlEncNamespaceUrl).Count > 0;
        }

        /// <summary>
        /// Replaces each EncryptedData element of the document with its plain text, in place.
        /// </summary>
        public void Decrypt(XmlDocument xmlDoc)
        {
            new EncryptedXml(xmlDoc).DecryptDocument();
        }
    }
}
