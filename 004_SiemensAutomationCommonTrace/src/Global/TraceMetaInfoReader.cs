/*
 * Parses the trace meta info XML file into MessageBlobElement lists for the TraceMessage and
 * ProfileMessage nodes, with each node's FormatStyle, and reads the root Version attribute. The
 * constructor only stores paths; Initialize opens a FileStream and an XmlReader carrying the
 * embedded schema when first needed. That single forward-only reader is shared, so Load and
 * ReadMessageBlob continue from wherever the previous call left it, while GetVersion closes and
 * reopens it. XML, schema and IO exceptions are logged as warnings, not rethrown, and they clear
 * m_Initialized so the next Initialize opens a new stream and reader.
 */
namespace Siemens.Automation.CommonTrace.Global
{
    using System;
    using System.IO;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml;
    using System.Xml.Schema;
    using System.Collections;
    using System.Reflection;
    using Siemens.Automation.ComponentContracts;

    /// <summary>
    /// Provides parsing capabilities to read the trace meta info file.
    /// </summary>
    [InternalUse]
    public class TraceMetaInfoReader : IDisposable
    {

        #region const
        /// <summary>
        /// Fixed event ID and category passed with every warning this class logs, through the
        /// ILogger overloads that take them.
        /// </summary>
        private const int m_EventID         = 33;
        private const short m_Category      = 33;
        /// <summary>
        /// Trace category for parse and file failures; m_ProgramFlow is used only for the
        /// disposed-object warning in AmIDisposed.
        /// </summary>
        private const string m_TraceSystem  = "TraceSystem";
        private const string m_ProgramFlow  = "ProgramFlow";

        /// <summary>
        /// Format strings picked by index. Index 0 is the disposed warning, 1 reports missing child
        /// nodes with {0} the file and {1} the node, and 2 to 4 cover XML, schema and IO exceptions
        /// with {0} the exception.
        /// </summary>
        private readonly string[] m_Messages = 
        {
            "ObjectDisposedException is thrown.",
            "In trace meta info file '{0}' the node '{1}' doesn't have any child nodes.",
            "A XML exception was thrown during reading the trace meta info file. Following exception was caught: {0}",
            "A XML schema exception was thrown during reading the trace meta info file. Following exception was caught: {0}",
            "There was an IO problem during reading the trace meta info file. Following exception was caught: {0}"
        };
        #endregion

        #region private members
        /// <summary>
        /// Elements parsed from the TraceMessage node, filled by Load or ReadMessageBlob and
        /// cleared when parsing fails; m_TraceFormatStyle holds that node's trimmed FormatStyle
        /// attribute, or null.
        /// </summary>
        private ArrayList m_TraceMessageBlob;
        private string m_TraceFormatStyle;

        /// <summary>
        /// Filled only by Load; ReadMessageBlob never parses a ProfileMessage node.
        /// </summary>
        private ArrayList m_ProfileMessageBlob;
        private string m_ProfileFormatStyle;

        /// <summary>
        /// Prefix of the schema's manifest resource name in GetXmlSchema; m_FileToBeRead is the
        /// full path Initialize opens.
        /// </summary>
        private string m_SchemaPath;
        private string m_FileToBeRead;
        private XmlSchema m_ValidationSchema;
        /// <summary>
        /// One forward-only cursor shared by every parsing helper; each expects it where the
        /// previous step left it.
        /// </summary>
        private XmlReader m_XmlReader;

        private FileStream m_FileStream;
        /// <summary>
        /// Set only when Load finds at least one message node; while it stays false,
        /// GetTraceMessage and GetProfileMessage run Load again on each call.
        /// </summary>
        private bool m_Loaded;

        private ILogger m_OuterTracer;
        private bool m_Disposed;
        /// <summary>
        /// Tells Initialize whether to open a new stream and reader: set after a successful open,
        /// cleared after failures and in GetVersion.
        /// </summary>
        private bool m_Initialized;
        #endregion private members

        #region public members
        /// <summary>
        /// Gets format style of trace message as a string of query syntax.
        /// </summary>
        /// <value>
        /// Format style of trace message as a string of query syntax.
        /// </value>
        public string TraceMessageBlobFormatStyle
        {
            get { return m_TraceFormatStyle; }
        }
        #endregion public members

        #region properties
        private ILogger Logger
        {
            get
            {
                return m_OuterTracer;
            }
            set
            {
                // A null logger is swapped for the one LoggerMockup.Create() returns, so the Emit
                // calls elsewhere need no null check.
                if (value == null)
                {
                    m_OuterTracer = LoggerMockup.Create();
                    return;
                }
                m_OuterTracer = value;
            }
        }
        #endregion properties

        #region CTORs and DTOR
        private TraceMetaInfoReader()
        {
        }

        /// <summary>
        /// Constructor of class TraceMetaInfoReader.
        /// 
        /// Contructor initializes general properties but the trace message meta info file (XML) will not be
        /// read. Use <see cref="TraceMetaInfoReader.Load()"/> after construction to read the XML file.
        /// </summary>
        /// <param name="schemaPath">Valid Xml schema namespace.</param>
        /// <param name="fileName">Name of trace message meta info file (full path).</param>
        internal TraceMetaInfoReader(string schemaPath, string fileName, ILogger logger)
            : this()
        {
            // Both lists exist from construction, so the Count checks and Clear calls elsewhere
            // never see null.
            m_TraceMessageBlob = new ArrayList();
            m_ProfileMessageBlob = new ArrayList();

            m_FileToBeRead = fileName;
            m_SchemaPath = schemaPath;

            Logger = logger;
        }
        #endregion CTORs and DTOR

        #region Functions
        /// <summary>
        /// Scans every node after the root and parses each TraceMessage or ProfileMessage node into
        /// its list. Example: one TraceMessage with two complete Element entries and no
        /// ProfileMessage gives two trace items, an empty profile list and m_Loaded true.
        /// </summary>
        internal void Load()
        {
            AmIDisposed("Load()");

            // Names the node being parsed so a catch clears only that partly filled list; it is
            // null between nodes, and ResetSingleData then clears nothing.
            string parentNode = null;

            try
            {
                // Reuses an open reader, so a Load after GetTraceMessageBlob starts scanning where
                // that call stopped.
                Initialize();

                // The bool result is not checked, so scanning goes on even when the first element
                // is not the expected root.
                m_XmlReader.IsStartElement(TraceMetaInfoFileElements.RootNode, TraceMetaInfoFileElements.Namespace);

                bool found = false;

                while (m_XmlReader.Read())
                {
                    switch (m_XmlReader.Name)
                    {
                        case TraceMetaInfoFileElements.TraceMessage:
                            parentNode = TraceMetaInfoFileElements.TraceMessage;
                            // Because the out argument is the field itself, m_TraceFormatStyle is
                            // null from the start of parsing until a FormatStyle attribute is
                            // read.
                            OnMessageBlob(m_TraceMessageBlob, out m_TraceFormatStyle);
                            parentNode = null;
                            found = true;
                            break;
                        case TraceMetaInfoFileElements.ProfileMessage:
                            parentNode = TraceMetaInfoFileElements.ProfileMessage;
                            OnMessageBlob(m_ProfileMessageBlob, out m_ProfileFormatStyle);
                            parentNode = null;
                            found = true;
                            break;
                        default:
                            break;
                    }
                }

                // Neither node appeared, so m_Loaded stays false and the next GetTraceMessage or
                // GetProfileMessage call runs Load again.
                if (found == false)
                {
                    Logger.EmitWarning(m_EventID, m_Category, m_TraceSystem, "Load()", m_Messages[1],
                        m_FileToBeRead, TraceMetaInfoFileElements.RootNode);
                }
                else
                {
                    m_Loaded = true;
                }
            }
            catch (XmlException xmlEx)
            {
                Logger.EmitWarning(m_EventID, m_Category, m_TraceSystem, "Load()", m_Messages[2], xmlEx);
                m_Initialized = false;
                ResetSingleData(parentNode);
            }
            catch (XmlSchemaException xmlSchemaEx)
            {
                Logger.EmitWarning(m_EventID, m_Category, m_TraceSystem, "Load()", m_Messages[3], xmlSchemaEx);
                m_Initialized = false;
                ResetSingleData(parentNode);
            }
            catch (IOException ioEx)
            {
                Logger.EmitWarning(m_EventID, m_Category, m_TraceSystem, "Load()", m_Messages[4], ioEx);
                m_Initialized = false;
            }
        }

        /// <summary>
        /// Loads on demand, then returns a new array copied from the trace list, or null, not an
        /// empty array, when nothing was parsed.
        /// </summary>
        internal MessageBlobElement[] GetTraceMessage()
        {
            AmIDisposed("GetTraceMessage()");

            MessageBlobElement [] traceMessageBlobArray = null;

            if (m_Loaded == false)
            {
                Load();
            }

            if (m_TraceMessageBlob.Count > 0)
            {
                traceMessageBlobArray = (MessageBlobElement[])m_TraceMessageBlob.ToArray(typeof(MessageBlobElement));
            }

            return traceMessageBlobArray;
        }

        /// <summary>
        /// Same as GetTraceMessage for the profile list, which only Load fills.
        /// </summary>
        internal MessageBlobElement[] GetProfileMessage()
        {
            AmIDisposed("GetProfileMessage()");

            MessageBlobElement [] profileMessageBlobArray = null;

            if (m_Loaded == false)
            {
                Load();
            }

            if (m_ProfileMessageBlob.Count > 0)
            {
                profileMessageBlobArray = (MessageBlobElement[])m_ProfileMessageBlob.ToArray(typeof(MessageBlobElement));
            }

            return profileMessageBlobArray;
        }

        /// <summary>
        /// Unlike GetTraceMessage, this reads only while the list is empty, goes through
        /// ReadMessageBlob instead of Load, and never sets m_Loaded.
        /// </summary>
        internal MessageBlobElement[] GetTraceMessageBlob()
        {
            AmIDisposed("GetTraceMessageBlob()");

            MessageBlobElement[] traceMessageBlobArray = null;

            if (m_TraceMessageBlob.Count == 0)
            {
                // Continues from the shared reader's position, so a TraceMessage node that an
                // earlier scan already passed is not found again until the reader is reopened.
                ReadMessageBlob(TraceMetaInfoFileElements.TraceMessage, m_TraceMessageBlob);
            }

            if (m_TraceMessageBlob.Count > 0)
            {
                traceMessageBlobArray = (MessageBlobElement[])m_TraceMessageBlob.ToArray(typeof(MessageBlobElement));
            }

            return traceMessageBlobArray;
        }

        /// <summary>
        /// Reads version of the trace meta info file.
        /// </summary>
        /// <returns>Version number of current trace meta info file. If no version number is available null is returned.</returns>
        internal string GetVersion()
        {
            AmIDisposed("GetVersion()");

            string version = null;

            try
            {
                // The reader only moves forward, so a fresh one is opened to reach the root node.
                if (m_XmlReader != null)
                {
                    m_XmlReader.Close();
                }
                if (m_FileStream != null)
                {
                    m_FileStream.Close();
                }
                m_Initialized = false;
                Initialize();

                m_XmlReader.IsStartElement(TraceMetaInfoFileElements.RootNode, TraceMetaInfoFileElements.Namespace);

                // Leaves the new reader on the root's attributes with m_Initialized true, so a
                // following Load scans the whole document from there.
                version = OnRootNode();
            }
            catch (XmlException xmlEx)
            {
                Logger.EmitWarning(m_EventID, m_Category, m_TraceSystem, "GetVersion()", m_Messages[2], xmlEx);
                m_Initialized = false;
            }
            catch (XmlSchemaException xmlSchemaEx)
            {
                Logger.EmitWarning(m_EventID, m_Category, m_TraceSystem, "GetVersion()", m_Messages[3], xmlSchemaEx);
                m_Initialized = false;
            }
            catch (IOException ioEx)
            {
                Logger.EmitWarning(m_EventID, m_Category, m_TraceSystem, "GetVersion()", m_Messages[4], ioEx);
                m_Initialized = false;
            }

            return version;
        }
        #endregion Functions

        /// <summary>
        /// Invokes <see cref="TraceMetaInfoReader.Dispose(bool)"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Reads schema validation file for trace meta info file. 
        /// 
        /// Once read, the schema file is kept for faster and easier access for all following read processes.
        /// If the schema file could not be read an exception is generated.
        /// </summary>
        /// <returns>XML schema file reader which provides functions for validating trace meta info files.</returns>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Xml.Schema.XmlSchema.Read(System.IO.Stream,System.Xml.Schema.ValidationEventHandler)", Justification="Read method catches Exceptions before returning.")]
        private XmlSchema GetXmlSchema()
        {
            // The schema is read from a resource of the executing assembly on the first call only.
            // With m_SchemaPath "My.Assembly." the resource name becomes
            // "My.Assembly.Automation-CommonTrace-TraceMetaInfo-v1.0.xsd".
            if (m_ValidationSchema == null)
            {
                // NOTE: In order to keep the trace message format definition encapsulated
                // we state it as resource member of this assembly and that's why we use 
                // the GetExecutingAssembly().
                Stream inputStream =
                    Assembly.GetExecutingAssembly().GetManifestResourceStream(m_SchemaPath + @"Automation-CommonTrace-TraceMetaInfo-v1.0.xsd");

                // With no validation handler, errors in the schema surface as exceptions instead
                // of through a callback.
                m_ValidationSchema = XmlSchema.Read(inputStream, null);
            }

            return m_ValidationSchema;
        }

        /// <summary>
        /// Builds the reader chain: a schema set holding the cached schema, an XmlTextReader over
        /// the stream, and settings from TracingSecureXml with that set attached, all wrapped by
        /// XmlReader.Create.
        /// </summary>
        private XmlReader CreateXmlReader(FileStream inputStream)
        {
            // NOTE: Supress Exception handling because these functions are checked in the external environment and a neccesary double check
            // shouldn't have impact on the performance.
            XmlSchemaSet schemas = new XmlSchemaSet();
            schemas.Add(GetXmlSchema());

            XmlTextReader xmlTextReader = new XmlTextReader(inputStream);
            // Whitespace nodes are dropped, so the Read loops step only over markup and text.
            xmlTextReader.WhitespaceHandling = WhitespaceHandling.None;
            xmlTextReader.XmlResolver = null;

            XmlReaderSettings settings = TracingSecureXml.CreateXmlReaderSettings();
            settings.Schemas = schemas;

            return XmlReader.Create(xmlTextReader, settings);
        }

        /// <summary>
        /// Expects the reader on a blob's start element. It reads FormatStyle, then child nodes up
        /// to the first end tag, which with self-closing Element children is the blob's own closing
        /// tag, and passes each Element to OnMessageElement.
        /// </summary>
        private void OnMessageBlob(ArrayList messageBlobList, out string formatStyle)
        {
            formatStyle = null;

            // With no attributes the reader stays on the element itself and the loop ends after
            // one pass.
            m_XmlReader.MoveToFirstAttribute();
            do
            {
                if (m_XmlReader.Name == TraceMetaInfoFileElements.FormatStyleAttribute)
                {
                    formatStyle = m_XmlReader.Value.Trim();
                }
            }
            while (m_XmlReader.MoveToNextAttribute());

            while (m_XmlReader.Read() &&
                m_XmlReader.NodeType != XmlNodeType.EndElement)
            {
                if (m_XmlReader.MoveToContent() == XmlNodeType.Element &&
                    m_XmlReader.Name == TraceMetaInfoFileElements.MessageElement)
                {
                    OnMessageElement(messageBlobList);
                }
            }
        }

        /// <summary>
        /// Collects the Id, RawType, ColumnName and DisplayType attributes, trimmed, and adds an
        /// element only when all four are present. Example: an Element without DisplayType is
        /// dropped with no warning.
        /// </summary>
        private void OnMessageElement(ArrayList messageBlobList)
        {
            string id = null;
            string rawType = null;
            string columnName = null;
            string displayType = null;

            m_XmlReader.MoveToFirstAttribute();
            do
            {
                switch(m_XmlReader.Name)
                {
                    case TraceMetaInfoFileElements.IdentifierAttribute:
                        id = m_XmlReader.Value.Trim();
                        break;
                    case TraceMetaInfoFileElements.RawTypeAttribute:
                        rawType = m_XmlReader.Value.Trim();
                        break;
                    case TraceMetaInfoFileElements.ColumnNameAttribute:
                        columnName = m_XmlReader.Value.Trim();
                        break;
                    case TraceMetaInfoFileElements.DisplayTypeAttribute:
                        displayType = m_XmlReader.Value.Trim();
                        break;
                }
            }
            while (m_XmlReader.MoveToNextAttribute());

            if(id != null && rawType != null && columnName != null && displayType != null)
            {
                MessageBlobElement messageBlobElement = new MessageBlobElement(id, rawType, columnName, displayType);
                messageBlobList.Add(messageBlobElement);
            }
        }

        private string OnRootNode()
        {
            string version = null;

            m_XmlReader.MoveToFirstAttribute();
            do
            {
                if (m_XmlReader.Name == TraceMetaInfoFileElements.VersionAttribute)
                {
                    version = m_XmlReader.Value.Trim();
                }
            }
            while (m_XmlReader.MoveToNextAttribute());

            return version;
        }

        /// <summary>
        /// Delete content of the provided single data lists.
        /// </summary>
        /// <param name="subElementName">
        /// Parent sub node name which triggered the reset call. 
        /// </param>
        /// <remarks>
        /// If a sub node element is corrupted, the one which is already read should be keep as default.
        /// </remarks>
        private void ResetSingleData(string subElementName)
        {
            // A null or unknown name matches no case, so nothing is cleared; that is how failures
            // outside a message node keep both lists.
            switch (subElementName)
            {
                case TraceMetaInfoFileElements.TraceMessage:
                    m_TraceMessageBlob.Clear();
                    break;
                case TraceMetaInfoFileElements.ProfileMessage:
                    m_ProfileMessageBlob.Clear();
                    break;
            }
        }

        private void Dispose(bool disposing)
        {
            // Runs once, so repeated Dispose calls do nothing; the reader is closed before the
            // stream it wraps, and both fields are nulled.
            if (!m_Disposed)
            {
                //----------------------------------------------------------------
                // If disposing equals true, dispose all managed and
                // unmanaged resources.
                //----------------------------------------------------------------
                if (disposing)
                {
                    if (m_XmlReader != null)
                    {
                        m_XmlReader.Close();
                        m_XmlReader = null;
                    }

                    if(m_FileStream != null)
                    {
                        m_FileStream.Close();
                        m_FileStream = null;
                    }
                }
                m_Disposed = true;
            }
        }

        /// <summary>
        /// Guard for Load and the four internal Get methods: after Dispose it logs message 0 under
        /// ProgramFlow and throws ObjectDisposedException with the method name as object name.
        /// </summary>
        private void AmIDisposed(string methodName)
        {
            if (m_Disposed)
            {
                ObjectDisposedException e = new ObjectDisposedException(methodName);
                Logger.EmitWarning(m_EventID, m_Category, m_ProgramFlow, methodName, m_Messages[0], null);
                throw e;
            }
        }


        /// <summary>
        /// Reads specified message blob childs.
        /// </summary>
        /// <param name="blobName">Blob name (blob name is an 'XML root element').</param>
        /// <param name="messageBlobList">List to store blob elements.</param>
        private void ReadMessageBlob(string blobName, ArrayList messageBlobList)
        {
            try
            {
                Initialize();

                m_XmlReader.IsStartElement(TraceMetaInfoFileElements.RootNode, TraceMetaInfoFileElements.Namespace);

                bool found = false;

                while (m_XmlReader.Read())
                {
                    if (m_XmlReader.Name == blobName)
                    {
                        if (blobName == TraceMetaInfoFileElements.TraceMessage)
                        {
                            OnMessageBlob(messageBlobList, out m_TraceFormatStyle);
                        }

                        found = true;
                        // Stopping at the first match leaves the reader at this node, so the rest
                        // of the file stays unread until the next scan.
                        break;
                    }
                }

                if (found == false)
                {
                    Logger.EmitWarning(m_EventID, m_Category, m_TraceSystem, "ReadMessageBlob()", m_Messages[1],
                        m_FileToBeRead, TraceMetaInfoFileElements.RootNode);
                }
            }
            catch (XmlException xmlEx)
            {
                Logger.EmitWarning(m_EventID, m_Category, m_TraceSystem, "ReadMessageBlob()", m_Messages[2], xmlEx);
                messageBlobList.Clear();
                m_Initialized = false;
            }
            catch (XmlSchemaException xmlSchemaEx)
            {
                Logger.EmitWarning(m_EventID, m_Category, m_TraceSystem, "ReadMessageBlob()", m_Messages[3], xmlSchemaEx);
                messageBlobList.Clear();
                m_Initialized = false;
            }
            catch (IOException ioEx)
            {
                Logger.EmitWarning(m_EventID, m_Category, m_TraceSystem, "ReadMessageBlob()", m_Messages[4], ioEx);
                messageBlobList.Clear();
                m_Initialized = false;
            }
        }

        /// <summary>
        /// Calls GetXMLReader only once when GetMessageBlob is called for the very
        /// first time, by checking if initialized.
        /// </summary>
        private void Initialize()
        {
            // Opens the file read-only and lets other readers share it while it stays open.
            if (!m_Initialized)
            {
                m_FileStream = new FileStream(m_FileToBeRead, FileMode.Open, FileAccess.Read, FileShare.Read);
                m_XmlReader = CreateXmlReader(m_FileStream);

                // Set last, so an exception while opening leaves it false and the next call tries
                // again.
                m_Initialized = true;
            }
        }
    }
}
