/*
 * Parses XML into XDocument objects only through XmlReaders built by
 * SecureXmlReaderSettings.CreatePlain, so a DTD in the input makes loading fail with an
 * XmlException and no external resource is fetched. Parse routes the text through the TextReader
 * overload.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Siemens.Automation.Basics.Xml
{
    /// <summary>
    /// Loads <see cref="XDocument"/>s with DTD processing off and no resolver.
    /// </summary>
    public static class SecureXDocument
    {
        public static XDocument Load(string uri, LoadOptions options = LoadOptions.None)
        {
            using (var reader = XmlReader.Create(uri, SecureXmlReaderSettings.CreatePlain()))
            {
                return XDocument.Load(reader, options);
            }
        }

        public static XDocument Load(Stream stream, LoadOptions options = LoadOptions.None)
        {
            // Disposing the reader leaves the caller's stream open, because the plain settings
            // keep CloseInput at its default of false. The caller still owns the stream and must
            // dispose it.
            using (var reader = XmlReader.Create(stream, SecureXmlReaderSettings.CreatePlain()))
            {
                return XDocument.Load(reader, options);
            }
        }

        public static XDocument Load(TextReader textReader, LoadOptions options = LoadOptions.None)
        {
            using (var reader = XmlReader.Create(textReader, SecureXmlReaderSettings.CreatePlain()))
            {
                return XDocument.Load(reader, options);
            }
        }

        public static XDocument Parse(string text, LoadOptions options = LoadOptions.None)
        {
            return Load(new StringReader(text), options);
        }
    }
}
