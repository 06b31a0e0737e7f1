namespace Siemens.Automation.CommonTrace.Global
{
    using System;

    /// <summary>
    /// Wraps a message blob element.
    /// </summary>
    internal class MessageBlobElement
    {
        /// <summary>
        /// Defines the valid raw type values.
        /// </summary>
        internal enum BlobRawType : byte
        {
            /// <summary>
            /// No type.
            /// </summary>
            None = 0x00,

            ///<summary>
            /// 16 bit signed integer little endian.
            ///</summary>
            Int16LittleEndian = 0x01,

            ///<summary>
            /// 32 bit signed integer little endian.
            ///</summary>
            Int32LittleEndian = 0x02,

            ///<summary>
            /// 64 bit signed integer little endian.
            ///</summary>
            Int64LittleEndian = 0x03,

            /// <summary>
            /// 8 bit unsigned integer little endian.
            /// </summary>
            Byte = 0x0B, /* hex(11), dec( 11) */

            ///<summary>
            /// 16 bit unsigned integer little endian.
            ///</summary>
            UInt16LittleEndian = 0x04,

            ///<summary>
            /// 32 bit unsigned integer little endian.
            ///</summary>
            UInt32LittleEndian = 0x05,

            ///<summary>
            /// 64 bit unsigned integer little endian.
            ///</summary>
            UInt64LittleEndian = 0x06,

            ///<summary>
            /// 8 bit ANSI character string.
            ///</summary>
            StringAnsi = 0x07,

            ///<summary>
            /// 16 bit UTF-16 character string.
            ///</summary>
            StringUTF16 = 0x08,

            /// <summary>
            /// Floating-point number (single precision) little endian.
            /// </summary>
            FloatLittleEndian = 0x09,

            /// <summary>
            /// Floating-point number (double precision) little endian.
            /// </summary>
            DoubleLittleEndian = 0x0A
        }

        /// <summary>
        /// Defines the valid message blob identifier values.
        /// </summary>
        internal enum Identifier
        {
            /// <summary>
            /// No ID.
            /// </summary>
            None = 0x00,

            ///<summary>App domain name.</summary>
            AppDomainName = 0x01,

            ///<summary>Assembly info.</summary>
            AssemblyInfo = 0x02,

            ///<summary>Class name.</summary>
            ClassName = 0x03,

            ///<summary>Computer name.</summary>
            ComputerName = 0x04,

            ///<summary>File name.</summary>
            FileName = 0x05,

            ///<summary>Line number.</summary>
            Line = 0x06,

            ///<summary>Message.</summary>
            Message = 0x07,

            ///<summary>Message parameter.</summary>
            MessageParameter = 0x08,

            ///<summary>Method name.</summary>
            MethodName = 0x09,

            ///<summary>Module path.</summary>
            ModulePath = 0x0a,

            ///<summary>Process ID.</summary>
            ProcessID = 0x0b,

            ///<summary>Profile point.</summary>
            ProfilePoint = 0x0c,

            ///<summary>Profile results.</summary>
            ProfileResults = 0x0d,

            ///<summary>Profile types.(not used by now)</summary>
            ProfileTypes = 0x0e,

            ///<summary>Thread ID.</summary>
            ThreadID = 0x0f,
            
            ///<summary>Thread name.</summary>
            ThreadName = 0x10,

            ///<summary>Trace category.</summary>
            TraceCategory = 0x11,

            ///<summary>Trace level.</summary>
            TraceLevel = 0x12
        }

        #region Fields

        /// <summary>
        /// The element identifier.
        /// </summary>
        private Identifier m_Identifier;

        /// <summary>
        /// The element raw type.
        /// </summary>
        private string m_RawType;

        /// <summary>
        /// The element column name.
        /// </summary>
        private string m_ColumnName;

        /// <summary>
        /// The element display type.
        /// </summary>
        private string m_DisplayType;

        #endregion Fields

        /// <summary>
        /// Gets the blob ID.
        /// </summary>
        public Identifier ID
        {
            get
            {
                return m_Identifier;
            }
        }

        /// <summary>
        /// Gets the blob raw type.
        /// </summary>
        public string RawType
        {
            get
            {
                return m_RawType;
            }
        }

        /// <summary>
        /// Gets the blob column name.
        /// </summary>
        public string ColumnName
        {
            get
            {
                return m_ColumnName;
            }
        }

        /// <summary>
        /// Gets the blob display type.
        /// </summary>
        public string DisplayType
        {
            get
            {
                return m_DisplayType;
            }
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="MessageBlobElement"/> class from being created.
        /// </summary>
        private MessageBlobElement()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageBlobElement"/> class.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="rawType">The raw type.</param>
        /// <param name="columnName">Name of the column.</param>
        /// <param name="displayType">The display type.</param>
        public MessageBlobElement(string identifier, string rawType, string columnName, string displayType) : this()
        {
            // Check the passed string parameters.
            if (identifier == null)
            {
                // Every argument must be non-null and non-empty; null raises ArgumentNullException
                // and an empty string raises ArgumentException, both before any field is set.
                throw new ArgumentNullException("identifier");
            }
            else if (identifier.Length == 0)
            {
                throw new ArgumentException("The input parameter 'identifier' is empty.");
            }
            // rawType is kept as the given text and is not checked against BlobRawType, so any
            // non-empty string is accepted.
            if (rawType == null)
            {
                throw new ArgumentNullException("rawType");
            }
            else if (rawType.Length == 0)
            {
                throw new ArgumentException("The input parameter 'rawType' is empty.");
            }
            if (columnName == null)
            {
                throw new ArgumentNullException("columnName");
            }
            else if (columnName.Length == 0)
            {
                throw new ArgumentException("The input parameter 'columnName' is empty.");
            }
            if (displayType == null)
            {
                throw new ArgumentNullException("displayType");
            }
            else if (displayType.Length == 0)
            {
                throw new ArgumentException("The input parameter 'displayType' is empty.");
            }

            // Ok. Everything is fine, so store the values.
            m_Identifier = (Identifier)Enum.Parse(typeof(Identifier), identifier, true);
            // The remaining strings are stored unchanged, with no trimming or validation of their
            // content.
            m_RawType = rawType;
            m_ColumnName = columnName;
            m_DisplayType = displayType;
        }

        public override string ToString()
        {
            // Formats with the fixed en-US culture so the text does not depend on the thread
            // culture, e.g. "MessageBlobElement: id = 'Message', raw type = 'StringUTF16'".
            return string.Format(GlobalConstants.DefaultFormatProvider, "MessageBlobElement: id = '{0}', raw type = '{1}'", m_Identifier, m_RawType);
        }
    }
}
