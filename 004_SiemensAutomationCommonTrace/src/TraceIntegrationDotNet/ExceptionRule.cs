/*
 * Describes how one exception type is handled: whether it is rethrown, traced, shows a debug
 * message, and which trace message template is used. `Deserialize` reads the type name and three
 * boolean flags from attributes, plus an optional `TraceMessage` child, and marks the rule as a
 * core rule. Setting the type by name resolves it with `Type.GetType`, then goes through the
 * `ExceptionType` setter, which accepts only `System.Exception` or a subclass.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Xml;

using CSF = Siemens.Automation.CommonTrace.Global;

namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    internal class ExceptionRule
    {

        #region Instance variables

        private const string m_XmlElementName = "ExceptionRule";
        private const string m_XmlElement_TraceMessage = "TraceMessage";
        private const string m_XmlAttribute_Name = "ExceptionType";
        private const string m_XmlAttribute_Rethrow = "Rethrow";
        private const string m_XmlAttribute_Trace = "Trace";
        private const string m_XmlAttribute_DebugMessage = "DebugMessage";

        /// <summary>
        /// Set to true only by `Deserialize`; rules built with a constructor, such as the manager's
        /// default rule, report false.
        /// </summary>
        private bool IsCoreRule = false;
        private Type m_ExceptionType = typeof(Exception);
        private bool m_ShouldBeRethrown = true;
        private bool m_ShouldBeTraced = true;
        private bool m_ShouldCauseDebugMessage = true;
        /// <summary>
        /// Default template used when no `TraceMessage` element is present.
        /// </summary>
        private string m_TraceMessage = "{e}";

        #endregion Instance variables
        #region Properties

        internal Type ExceptionType
        {
            get { return m_ExceptionType; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Accepts `System.Exception` itself or any derived type; any other type throws and
                // leaves the previous value in place.
                if ((value == typeof(Exception)) || value.IsSubclassOf(typeof(Exception)))
                {
                    m_ExceptionType = value;
                }
                else
                {
                    throw new ArgumentException(value.Name + " is not an exception type.", "value");
                }
            }
        }

        internal string ExceptionName
        {
            get { return m_ExceptionType.FullName; }
            set
            {
                Type exceptionType = null;

                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                
                try
                {
                    // With `throwOnError` true, an unresolvable name throws. The failure is
                    // rethrown as an `ArgumentException` carrying the original as its inner
                    // exception. A name without an assembly part resolves only from the calling
                    // assembly or the core library.
                    exceptionType = Type.GetType(value, true);

                }
                catch(Exception exc)
                {
                    throw new ArgumentException("Invalid exception type (" + value + ").", "value", exc);
                }

                // Goes through the `ExceptionType` setter so the subclass check also applies to
                // names from XML.
                this.ExceptionType = exceptionType;
            }
        }

        /// <summary>
        /// If true, the exception will be rethrown, otherwise exception will not be rethrown.
        /// </summary>
        internal bool ShouldBeRethrown
        {
            get { return m_ShouldBeRethrown; }
            set { m_ShouldBeRethrown = value; }
        }

        /// <summary>
        /// If true, the exception will be logged into trace, otherwise the exception will be silent.
        /// </summary>
        internal bool ShouldBeTraced
        {
            get { return m_ShouldBeTraced; }
            set { m_ShouldBeTraced = value; }
        }

        /// <summary>
        /// If true, the exception will cause the debug message box.
        /// </summary>
        internal bool ShouldCauseDebugMessage
        {
            get { return m_ShouldCauseDebugMessage; }
            set { m_ShouldCauseDebugMessage = value; }
        }

        internal string TraceMessage
        {
            get { return m_TraceMessage; }
            set
            {
                if (value == null)
                {
                    // Null is stored as the empty string, so the getter never returns null.
                    m_TraceMessage = string.Empty;
                }
                else
                {
                    m_TraceMessage = value;
                }
            }
        }

        internal bool GetIsCoreRule
        {
            get { return IsCoreRule; }
        }

        #endregion Properties
        #region Construction

        internal ExceptionRule()        ///< used for deserialization only
        {
        }

        internal ExceptionRule(Type exceptionType)
        {
            // The setter's validation also applies here; a non-exception type makes construction
            // throw.
            this.ExceptionType = exceptionType;
        }

        internal ExceptionRule(Type exceptionType, bool rethrow, bool trace, bool debugMessage)
        {
            this.ExceptionType = exceptionType;
            m_ShouldBeRethrown = rethrow;
            m_ShouldBeTraced = trace;
            m_ShouldCauseDebugMessage = debugMessage;
        }

        #endregion Construction
        #region Deserialization and Serialization

        internal static string XmlElementName
        {
            get { return m_XmlElementName; }
        }

        /// <exception cref="InvalidOperationException">
        /// Unexpected XML element or element not after XML element ExceptionRule or Unexpected XML element or
        /// element not after XML element ExceptionRule
        /// </exception>
        internal static ExceptionRule Deserialize(XmlReader reader)
        {
            VerifyXmlReader(reader);

            ExceptionRule rule = new ExceptionRule();

            if (reader.HasAttributes)
            {
                // A missing `ExceptionType` attribute makes the `ExceptionName` setter throw
                // `ArgumentNullException`. `bool.Parse` throws for a missing flag or a value other
                // than `true` or `false`, in any letter case. Any of these aborts loading the
                // whole settings file.
                rule.ExceptionName = reader.GetAttribute(m_XmlAttribute_Name);
                rule.ShouldBeRethrown = bool.Parse(reader.GetAttribute(m_XmlAttribute_Rethrow));
                rule.ShouldBeTraced = bool.Parse(reader.GetAttribute(m_XmlAttribute_Trace));
                rule.ShouldCauseDebugMessage = bool.Parse(reader.GetAttribute(m_XmlAttribute_DebugMessage));
            }

            int elementDepth = reader.Depth;

            // A self-closing rule has no children and no end element, so the loop is skipped.
            bool continueOuterLoop = (reader.IsEmptyElement == false);

            if (continueOuterLoop == false)
            {
                // A self-closing element has no end element; step past it directly.
                reader.Read();
            }

            while (continueOuterLoop && (reader.EOF == false))
            {
                if (reader.IsStartElement(m_XmlElement_TraceMessage) && (reader.Depth > elementDepth))
                {
                    // `ReadInnerXml` returns the element's content as markup and moves the reader
                    // past its end element, so no extra `Read` is needed; an empty element yields
                    // the empty string.
                    rule.TraceMessage = reader.ReadInnerXml();
                }
                else
                {
                    // The end element at the rule's own depth closes the rule; it is consumed so
                    // the caller continues after it.
                    if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Depth == elementDepth))
                    {
                        continueOuterLoop = false;
                    }

                    reader.Read();
                }
            }

            //All exception rules found in the m_Profiles or m_ProfileRules are "CoreRules"
            rule.IsCoreRule = true;

            return rule;
        }

        #endregion

        /// <summary>
        /// Throws unless the reader is on an `ExceptionRule` start element; `IsStartElement` skips
        /// leading whitespace and non-content nodes first.
        /// </summary>
        private static void VerifyXmlReader(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader", "Missing XmlReader instance");
            }
            else if (reader.IsStartElement(XmlElementName) == false)
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture,
                    "XmlReader is not positioned on the start element of a '{0}' node", XmlElementName),
                    "reader");
            }
        }
    }
}
