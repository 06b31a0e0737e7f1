using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Xml.XPath;

namespace Siemens.Automation.Diagnostics.Common.Diagnostics
{
    /// <summary>
    /// Use the ConfigurationBase class as basic class to implement your configuration classes. 
    /// To obtain correct behaviour implement methods and derive property according to our style guides and coding rules.
    /// </summary>
    public abstract class ConfigurationBase
    {


        #region Private Fields

        private ConfigurationBase m_Previous;

        private bool m_Valid;

        private System.Collections.Hashtable m_GlobalAttributes;

        private System.Exception m_ValidationException;

        #endregion

        #region Public self

        /// <summary>
        /// Gets the exception which was thrown during a validation done in the class.
        /// </summary>
        /// <value>The validation exception.</value>
        public Exception ValidationException
        {
            get { return m_ValidationException; }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Contains the configuration previously loaded.
        /// </summary>
        public virtual ConfigurationBase PreviousConfiguration
        {
            get
            {
                return m_Previous;
            }

            set
            {
                m_Previous = value;
            }
        }

        /// <summary>
        /// Contains information whether the contained configuration is valid.
        /// </summary>
        public virtual bool IsValid
        {
            get
            {
                return m_Valid;
            }
        }
        #endregion

        #region Protected properties

        /// <summary>
        /// Contains the configuration previously loaded.
        /// </summary>
        protected ConfigurationBase Previous
        {
            get
            {
                return m_Previous;
            }
            set
            {
                m_Previous = value;
            }
        }

        /// <summary>
        /// Contains information whether the contained configuration is valid.
        /// </summary>
        protected bool Valid
        {
            get
            {
                return m_Valid;
            }
            set
            {
                m_Valid = value;
            }
        }

        /// <summary>
        /// Contains a table with attribute settings which are applied independently of a feature within a Diagnostics package's configuration. 
        /// This is e.g. used for debug options.
        /// If attributes/values are read they are read from this table.
        /// If they are not listed in here a method ReadGlobalAttributes can be used to read from Xml.
        /// If lists in here like debug options should be overwritten, this overwriting has to be don manually using this table.
        /// </summary>
        protected System.Collections.Hashtable GlobalAttributesTable
        {
            get
            {
                return m_GlobalAttributes;
            }
            set
            {
                m_GlobalAttributes = value;
            }
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a global attribute.
        /// </summary>
        /// <param name="attributeName">Attribute name. If null or empty a argument exceptions is thrown.</param>
        /// <returns>The global attribute value</returns>
        public virtual string GetGlobalAttribute(string attributeName)
        {
            // Only a valid configuration answers; until a subclass sets Valid, every lookup throws
            // InvalidOperationException.
            CheckValid();
            CheckString("attributeName", attributeName);

            return this.InternalGetGlobalAttribute(attributeName);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Returns a global attribute
        /// </summary>
        /// <param name="attributeName">Attribute name, if empty or null an argument exception is thrown. </param>
        /// <returns>The global attribute value</returns>
        protected virtual string InternalGetGlobalAttribute(string attributeName)
        {
            CheckString("attributeName", attributeName);

            string attribute = null;

            //look in local hash table
            attribute = this.InternalGetAttributeFromTable(m_GlobalAttributes, attributeName);            
            
            //if not found look in xml
            if ((attribute == null) || (attribute.Length == 0))
            {
                attribute = this.InternalGetGlobalAttributeFromXml(attributeName);                
            }

            //if not found take attribute of previous configuration if available)
            if ((attribute == null) || (attribute.Length == 0))
            {
                // Previous configurations form a chain walked recursively; an invalid one ends the
                // search with its attribute not consulted.
                if (null != PreviousConfiguration && PreviousConfiguration.IsValid)
                {
                    attribute = PreviousConfiguration.GetGlobalAttribute(attributeName);
                }
            }

            return attribute;
        }

        /// <summary>
        /// Reads in global attributes. 
        /// </summary>
        /// <param name="attributeName">Attrubute for which to search value.</param>
        /// <returns>Attribute value.</returns>
        protected virtual string InternalGetGlobalAttributeFromXml(string attributeName)
        {   
            // The base returns null, so without an override only the table and previous
            // configuration are searched.
            return null;
        }

        /// <summary>
        /// Returns a string attribute of an XPathNavigable object or an empty string if not there.
        /// </summary>
        /// <remarks>
        /// Good for reuse, e.g. when creating global attributes method.
        /// They have to be read from a file and to be contatenated with the current value of a hash table.
        /// </remarks>
        /// <param name="node">The node to search in.</param>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <returns>Attribute value or an empty string.</returns>
        protected virtual string InternalGetAttributeFromNode(IXPathNavigable node, string attributeName)
        {            
            string returnValue = null;
            
            if (null != node)
            {
                XPathNavigator navigator = node.CreateNavigator();
                
                // A node without attributes gives an empty string, matching the navigator's result
                // for a missing attribute; only a null node gives null.
                if (navigator.HasAttributes)
                {
                    returnValue = navigator.GetAttribute(attributeName, string.Empty);
                }
                else
                {
                    returnValue = string.Empty;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Returns a string attribute of a Hashtable object or null if not there.
        /// </summary>
        /// <remarks>
        /// Good for reuse, e.g. when creating global attributes method.
        /// They have to be read from a file and to be contatenated with the current value of a hash table.
        /// </remarks>
        /// <param name="hashtableAttributes">The hashtable to search in.</param>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <returns>Attribute value, an empty string if the entry is null, or null if not there.</returns>
        protected virtual string InternalGetAttributeFromTable(Hashtable hashtableAttributes, string attributeName)
        {
            string returnvalue = null;

            if (null != hashtableAttributes)
            {
                if (hashtableAttributes.ContainsKey(attributeName))
                {
                    if (null != hashtableAttributes[attributeName])
                    {
                        returnvalue = hashtableAttributes[attributeName].ToString();
                    }
                    else
                    {
                        // A key stored with a null value reads as empty, which the caller treats
                        // as not found.
                        returnvalue = string.Empty;
                    }
                }
            }
            else
            {
                returnvalue = null;
            }
            return returnvalue;
        }

        /// <summary>
        /// Throws an InvalidOperationException if configuration is not valid.
        /// </summary>
        protected void CheckValid()
        {
            if (!IsValid)
            {
                throw new InvalidOperationException("Configuration not initialized properly!");
            }
        }

        /// <summary>
        /// Checks a string for empty or null string and throws respective exceptions.
        /// </summary>
        /// <param name="parameterName">Parameter name.</param>
        /// <param name="toCheck">String to check.</param>
        protected void CheckString(string parameterName, string toCheck)
        {
            if (null == toCheck)
            {
                throw new ArgumentNullException(parameterName, "Value must not be null");
            }

            if (toCheck.Length == 0)
            {
                throw new ArgumentException("String must not be empty", parameterName);
            }
        }

        /// <summary>
        /// To be used in an Validate method. The Exception is configured here.
        /// </summary>
        /// <param name="exception">The validation exception.</param>
        protected void SetValidationException(Exception exception)
        {
            this.m_ValidationException = exception;
        }
        #endregion


    }
}
