/*
 * Routes XmlDocument loading from file names, streams, text readers and strings through an
 * XmlReader that prohibits DTDs and has no resolver. LoadXml reaches the TextReader overload.
 */
using System.IO;
using System.Xml;

namespace Siemens.Automation.Basics.Xml
{
    /// <summary>
    /// An <see cref="XmlDocument"/> that loads with DTD processing off and resolves no external resources.
    /// </summary>
    public class SecureXmlDocument : XmlDocument
    {
        public SecureXmlDocument()
        {
            // Cleared at construction so that the document itself resolves nothing external
            // either.
            XmlResolver = null;
        }

        public override void Load(string filename)
        {
            using (var reader = XmlReader.Create(filename, SecureXmlReaderSettings.CreatePlain()))
            {
                // Calls the inherited Load(XmlReader), which this class does not override, so the
                // call does not recurse into the overloads here.
                Load(reader);
            }
        }

        public override void Load(Stream inStream)
        {
            using (var reader = XmlReader.Create(inStream, SecureXmlReaderSettings.CreatePlain()))
            {
                Load(reader);
            }
        }

        public override void Load(TextReader txtReader)
        {
            using (var reader = XmlReader.Create(txtReader, SecureXmlReaderSettings.CreatePlain()))
            {
                Load(reader);
            }
        }

        public override void LoadXml(string xml)
        {
            Load(new StringReader(xml));
        }
    }
}
