/*
 * Holds a named set of `ExceptionRule` objects keyed by exception `Type`, optionally chained to a
 * base profile named in the XML. `Deserialize` reads the `Name` and `BaseProfile` attributes, then
 * consumes child `ExceptionRule` elements until the matching end element. The base link is
 * resolved later through `TrySetBaseProfile`, which rejects a mismatched name or a cycle.
 * `FindRule` tries the exact type, then the base profile chain, then the exception's base types,
 * combining both searches recursively.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Collections;
using System.Globalization;
using CSF = Siemens.Automation.CommonTrace.Global;

namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    internal class ExceptionProfile
    {
        #region Instance variables

        private const string m_XmlElementName = "ExceptionProfile";
        private const string m_XmlAttribute_Name = "Name";
        private const string m_XmlAttribute_BaseName = "BaseProfile";

        private bool IsCoreProfile = false;

        /// <summary>
        /// The name as read from XML. It stays set even when linking fails, so this can be non-null
        /// while `BaseProfile` is null.
        /// </summary>
        private string m_BaseName;
        /// <summary>
        /// Null until `TrySetBaseProfile` succeeds; `FindRule` and `IsBaseProfile` follow this
        /// link.
        /// </summary>
        private ExceptionProfile m_BaseProfile = null;

        private string m_Name = string.Empty;
        /// <summary>
        /// Keyed by exception `Type`; `AddRule` rejects a second rule for the same type within this
        /// profile.
        /// </summary>
        private Hashtable m_ProfileRules = new Hashtable();
        private static ITrace s_Tracer = TraceManager.Instance.CreateTracer("Siemens.Automation.TraceIntegrationDotNet");

        #endregion Instance variables
        #region Properties

        internal string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        internal bool GetIsCoreProfile
        {
            get { return IsCoreProfile; }
        }

        #endregion Properties
        #region Semi-properties (because of deserialization requirements)

        internal string BaseProfileName
        {
            get { return m_BaseName; }
            set { m_BaseName = value; }
        }

        internal ExceptionProfile BaseProfile
        {
            get { return m_BaseProfile; }
        }

        #endregion Semi-properties
        #region Construction

        internal ExceptionProfile() 		///< used for deserialization only
        {
        }

        internal ExceptionProfile(string name)
        {
            m_Name = name;
        }

        #endregion
        #region Deserialization and Serialization

        internal static string XmlElementName
        {
            get { return m_XmlElementName; }
        }

        /// <exception cref="InvalidOperationException">
        /// Unexpected XML element or element not after XML element ExceptionProfile
        /// </exception>
        internal static ExceptionProfile Deserialize(XmlReader reader)
        {
            VerifyXmlReader(reader);

            ExceptionProfile profile = new ExceptionProfile();

            if (reader.HasAttributes)
            {
                // `GetAttribute` returns null for a missing attribute. A null base name means the
                // profile has no base, and a missing `Name` leaves it null.
                profile.Name = reader.GetAttribute(m_XmlAttribute_Name);
                profile.BaseProfileName = reader.GetAttribute(m_XmlAttribute_BaseName);
            }

            // Depth of the profile's own start element; the loop ends at the end element of this
            // same depth, so nested non-rule elements are skipped rather than ending the read.
            int elementDepth = reader.Depth;

            bool continueOuterLoop = true;

            // A self-closing profile has no end element, so the reader steps past it and the loop
            // is skipped.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                continueOuterLoop = false;
            }

            while (continueOuterLoop && (reader.EOF == false))
            {
                if (reader.IsStartElement(ExceptionRule.XmlElementName) && (reader.Depth > elementDepth))
                {
                    // `ExceptionRule.Deserialize` advances the reader past the whole rule element
                    // itself, so no `Read` follows here.
                    profile.AddRule(ExceptionRule.Deserialize(reader));
                }
                else
                {
                    if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Depth == elementDepth))
                    {
                        continueOuterLoop = false;
                    }

                    // Every other node is skipped by one `Read`, including this profile's own
                    // start element on the first pass. After the matching end element is consumed,
                    // the reader rests on the next node for the caller.
                    reader.Read();
                }
            }

            return profile;
        }

        #endregion

        #region Methods

        /// <summary>
        /// On a name mismatch or a cycle, it traces an error and returns false, leaving the
        /// existing link unchanged. Example: A names B and B names A; linking A to B succeeds, then
        /// linking B to A fails because A's chain already contains B.
        /// </summary>
        internal bool TrySetBaseProfile(ExceptionProfile profile)
        {
            Debug.Assert(profile != null);

            if (profile != null)
            {
                string errorMessage = null;

                if (profile.Name != m_BaseName)
                {
                    errorMessage = "Wrong base profile!";
                }
                else if (ReferenceEquals(profile, this) || (profile.IsBaseProfile(this, false) == true))
                {
                    errorMessage = "Circular profile reference detected, Exception Service may not work as expected!";
                }

                if (errorMessage != null)
                {
                    s_Tracer.Error("SetBaseProfile", "ExceptionService", errorMessage);
                    return false;
                }
            }

            m_BaseProfile = profile;

            return true;
        }

        /// <summary>
        /// When `direct` is true, only the immediate base is compared; when false, the whole chain
        /// is followed recursively. The recursion ends because `TrySetBaseProfile` never stores a
        /// cycle.
        /// </summary>
        internal bool IsBaseProfile(ExceptionProfile profile, bool direct)
        {
            bool result = false;

            if ((profile != null) && (m_BaseProfile != null))
            {
                if (ReferenceEquals(m_BaseProfile, profile))
                {
                    result = true;
                }
                else if (direct == false)
                {
                    result = m_BaseProfile.IsBaseProfile(profile, false);
                }
            }

            return result;
        }

        internal void AddRule(ExceptionRule newRule)
        {
            if (newRule == null)
            {
                throw new ArgumentNullException("newRule");
            }

            // The duplicate check looks only at this profile's own table, so a profile may hold a
            // rule for a type its base profile also covers, and that rule wins in `FindRule`.
            if (FindRule(newRule.ExceptionType, false, false) != null)
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture,
                    "Duplicate exception rules for exception handling profile.\nProfile: {0}\nException type: {1}",
                    Name, newRule.ExceptionName),
                    "newRule");
            }

            m_ProfileRules.Add(newRule.ExceptionType, newRule);
        }

        internal ExceptionRule FindRule(Type exceptionType, bool searchBaseProfile, bool searchBaseType)
        {
            ExceptionRule result = null;

            // The `Hashtable` indexer returns null for a missing key instead of throwing.
            object tableEntry = m_ProfileRules[exceptionType];
            if (tableEntry != null)
            {
                result = tableEntry as ExceptionRule;
            }

            if (result == null)
            {
                if ((searchBaseProfile == true) && (m_BaseProfile != null))
                {
                    // The base chain is searched with `searchBaseType` false, so the base-type
                    // walk happens only at the top level, and each base type gets a full
                    // base-profile search. Example: P has base Q, and Q alone has an `IOException`
                    // rule; looking up `FileNotFoundException` misses in P and Q, then finds
                    // `IOException` in Q.
                    result = m_BaseProfile.FindRule(exceptionType, searchBaseProfile, false);
                }
            }

            if (result == null)
            {
                // The walk stops at `System.Exception`, which is not a subclass of itself, after
                // that type's own lookup has already been done.
                if ((searchBaseType == true) && (exceptionType.IsSubclassOf(typeof(Exception)) == true))
                {
                    System.Type baseException = exceptionType.BaseType;
                    result = FindRule(baseException, searchBaseProfile, searchBaseType);
                }
            }

            return result;
        }

        internal ExceptionRule FindRule(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            // Searches both the base profiles and the base types; the result is null only if
            // nothing in either chain matches.
            return FindRule(exception.GetType(), true, true);
        }

        /// <summary>
        /// `IsStartElement` first moves past whitespace and other non-content nodes, so the reader
        /// must end up on an `ExceptionProfile` start element or an exception is thrown.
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

        #endregion Methods
    }
}
