using System.Xml;

namespace CommonUtils.OsFiles.XmlDocumentWrapper
{
    /// <summary>
    /// Newer name of XmlDocumentWrapperInterface, with a bounded load.
    /// </summary>
    public interface IXmlDocumentWrapper : XmlDocumentWrapperInterface
    {
        /// <summary>
        /// Loads at most maxCharacters characters, with DTDs handled as dtdProcessing says.
        /// </summary>
        void Load(string fileName, int maxCharacters, DtdProcessing dtdProcessing);
    }

    /// <summary>
    /// Hands out document wrappers, so tests can supply fakes.
    /// </summary>
    public interface IXmlDocumentWrapperProvider
    {
        IXmlDocumentWrapper GetXmlDocumentWrapper();
    }

    /// <summary>
    /// Gives a new, empty wrapper on each call.
    /// </summary>
    public class XmlDocumentWrapperProvider : IXmlDocumentWrapperProvider
    {
        public IXmlDocumentWrapper GetXmlDocumentWrapper() { return new XmlDocumentWrapper(); }
    }
}
