using System;
using System.Collections;
using System.Xml.XPath;

namespace Siemens.Automation.Diagnostics {

	/// <summary>
	/// Abstract base class for configuration classes.
	/// </summary>
	public abstract class ConfigurationBase {
		/// <summary>
		/// The separator used in key strings to separate components.
		/// </summary>
		public const string				KeySeparator = "#";

		/// <summary>
		/// Link to the next, lower-priority layer in the lookup chain. A lookup falls through to it
		/// only while that layer reports IsValid.
		/// </summary>
		private ConfigurationBase		m_Previous = null;
		private bool					m_Valid = false;
		/// <summary>
		/// The three tables stay null until a derived class assigns them. While null, getters
		/// return null, setters return false and removals return false, without throwing.
		/// </summary>
		private Hashtable				m_GlobalAttributes = null;
		private Hashtable				m_PlugInAttributes = null;
		private Hashtable				m_PlugInInitialization = null;
		private Exception				m_ValidationException = null;

		/// <summary>
		/// Returns an exception thrown during setup if configuration is invalid. Null otherwise.
		/// </summary>
		public System.Exception ValidationException {
			get {
				return m_ValidationException;
			}
		}

		/// <summary>
		/// Returns the previous configuration or sets a new one.
		/// </summary>
		/// <remarks>
		/// Previous configurations are used as fallback, so that all of the required attributes will
		/// be resolved:
		/// The specific branch section in custom configuration.
		/// The base section in custom configuration.
		/// The specific branch section in the embedded default configuration.
		/// The base section in the embedded default configuration.
		/// </remarks>
		public virtual Siemens.Automation.Diagnostics.ConfigurationBase PreviousConfiguration {
			get {
				return m_Previous;
			}

			set {
				m_Previous = value;
			}
		}

		/// <summary>
		/// Returns true if the configuration is initialized and valid. False otherwise.
		/// </summary>
		public virtual bool IsValid {
			get {
				return m_Valid;
			}
		}

		/// <summary>
		/// Returns or sets the previous configuration for use as a fallback.
		/// </summary>
		protected ConfigurationBase Previous {
			get {
				return m_Previous;
			}

			set {
				m_Previous = value;
			}
		}

		/// <summary>
		/// Returns a bool value that shows, if this configuration is completely initialized and
		/// valid, or sets this value.
		/// </summary>
		protected bool Valid {
			get {
				return m_Valid;
			}

			set {
				m_Valid = value;
			}
		}

		/// <summary>
		/// Returns the global attributes for caching or to set the initial table. For internal use only.
		/// </summary>
		protected Hashtable GlobalAttributesTable {
			get {
				return m_GlobalAttributes;
			}

			set {
				m_GlobalAttributes = value;
			}
		}

		/// <summary>
		/// Returns the plug-in attributes for caching or to set the initial table. For internal use only.
		/// </summary>
		protected Hashtable PlugInAttributesTable {
			get {
				return m_PlugInAttributes;
			}

			set {
				m_PlugInAttributes = value;
			}
		}

		/// <summary>
		/// Returns the plug-in initialization nodes for caching or to set the initial table.
		/// For internal use only.
		/// </summary>
		protected Hashtable PlugInInitializationTable {
			get {
				return m_PlugInInitialization;
			}

			set {
				m_PlugInInitialization = value;
			}
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		protected ConfigurationBase() {
		}

		/// <summary>
		/// Looks up the global attributes for the specified attribute name.
		/// </summary>
		/// <param name="attributeName">The name of the attribute to look for. Must not be null or an empty string.</param>
		/// <returns>The path specified in the global attributes section or null.</returns>
		public virtual string GetGlobalAttribute(string attributeName) {
			// The public members throw InvalidOperationException until a derived class sets Valid
			// to true.
			CheckValid();
			CheckString("attributeName", attributeName);

			string				result = null;

			// First, look it up, if we have it in our table
			result = InternalGetGlobalAttribute(attributeName);

			return result;
		}

		/// <summary>
		/// Sets an attribute in the table of global attributes.
		/// </summary>
		/// <param name="attributeName">The name of the attribute to look for. Must not be null or an empty string.</param>
		/// <param name="attributeValue">The value the attribute is to be set to.</param>
		/// <returns>True, if an attribute was updated, false if it was added to the table.</returns>
		public virtual bool SetGlobalAttribute(string attributeName, string attributeValue) {
			CheckValid();
			CheckString("attributeName", attributeName);

			// Updates the value if the name is already present, otherwise adds it; a null value is
			// stored as an empty string. Only this layer's table changes; previous configurations
			// are never written.
			return InternalSetAttributeToTable(m_GlobalAttributes, attributeName, attributeValue);
		}

		/// <summary>
		/// Removes an attribute from the table of global attributes.
		/// </summary>
		/// <param name="attributeName">The name of the attribute to look for. Must not be null or an empty string.</param>
		/// <returns>True if the attribute was removed, false if it hadn't been in the table to begin with.</returns>
		public virtual bool RemoveGlobalAttribute(string attributeName) {
			CheckValid();
			CheckString("attributeName", attributeName);

			return InternalRemoveAttributeFromTable(m_GlobalAttributes, attributeName);
		}

		/// <summary>
		/// Sets a value for a plug-in attribute in internal cache table.
		/// </summary>
		/// <param name="nodeName">Node name in configuration file.</param>
		/// <param name="assemblyName">Name of the assembly that includes the specific plug-in.</param>
		/// <param name="className">Full class name of the specific plug-in class.</param>
		/// <param name="attributeName">Name of the attribute, which value is to be set.</param>
		/// <param name="attributeValue">New value for the attribute.</param>
		/// <returns>True, if attribute was updated. False if complete path is null or attribute was added instead.</returns>
		public virtual bool SetPlugInAttribute(string nodeName, string assemblyName, string className, string attributeName,
												string attributeValue) {
			CheckValid();
			CheckString("nodeName", nodeName);
			CheckString("assemblyName", assemblyName);
			CheckString("className", className);
			CheckString("attributeName", attributeName);

			if (attributeValue == null) {
				throw new ArgumentNullException("attributeValue", "Object value is null!");
			}

			// In this base class the key is never null. The null checks only matter for overrides
			// of InternalGetPlugInKeyName.
			string				keyName = InternalGetPlugInKeyName(nodeName, assemblyName, className, attributeName);

			// A null value is rejected above, even though the table helper would accept it and
			// store an empty string.
			return keyName != null && InternalSetAttributeToTable(m_PlugInAttributes, keyName, attributeValue);
		}

		/// <summary>
		/// Returns the value of a plug-in attribute.
		/// </summary>
		/// <param name="nodeName">Node name in configuration file.</param>
		/// <param name="assemblyName">Name of the assembly that includes the specific plug-in.</param>
		/// <param name="className">Full class name of the specific plug-in class.</param>
		/// <param name="attributeName">Name of the attribute, which value is to be retrieved.</param>
		/// <returns>Value of the attribute. Null if not found.</returns>
		public virtual string GetPlugInAttribute(string nodeName, string assemblyName, string className, string attributeName) {
			CheckValid();
			CheckString("nodeName", nodeName);
			CheckString("assemblyName", assemblyName);
			CheckString("className", className);
			CheckString("attributeName", attributeName);

			return InternalGetPlugInAttribute(nodeName, assemblyName, className, attributeName);
		}

		/// <summary>
		/// Removes a plug-in attribute from internal caching table.
		/// </summary>
		/// <param name="nodeName">Node name in configuration file.</param>
		/// <param name="assemblyName">Name of the assembly that includes the specific plug-in.</param>
		/// <param name="className">Full class name of the specific plug-in class.</param>
		/// <param name="attributeName">Name of the attribute, which value is to be removed.</param>
		/// <returns>True, if attribute was removed.</returns>
		public virtual bool RemovePlugInAttribute(string nodeName, string assemblyName, string className, string attributeName) {
 			CheckValid();
			CheckString("nodeName", nodeName);
			CheckString("assemblyName", assemblyName);
			CheckString("className", className);
			CheckString("attributeName", attributeName);

			string				keyName = InternalGetPlugInKeyName(nodeName, assemblyName, className, attributeName);

			return keyName != null && InternalRemoveAttributeFromTable(m_PlugInAttributes, keyName);
		}

		/// <summary>
		/// Returns an XML Xpath node object with the initialization data for the specified plug-in.
		/// </summary>
		/// <param name="nodeName">Node name in configuration file.</param>
		/// <param name="assemblyName">Name of the assembly that includes the specific plug-in.</param>
		/// <param name="className">Full class name of the specific plug-in class.</param>
		/// <returns>Xpath navigable node object for the initialization node belonging to the plug-in.</returns>
		public virtual IXPathNavigable GetPlugInInitialization(string nodeName, string assemblyName, string className) {
			CheckValid();
			CheckString("nodeName", nodeName);
			CheckString("assemblyName", assemblyName);
			CheckString("className", className);

			return InternalGetPlugInInitialization(nodeName, assemblyName, className);
		}

		/// <summary>
		/// Sets the Xml initialization node for a plug-in.
		/// </summary>
		/// <param name="nodeName">Node name in configuration file.</param>
		/// <param name="assemblyName">Name of the assembly that includes the specific plug-in.</param>
		/// <param name="className">Full class name of the specific plug-in class.</param>
		/// <param name="initializationData">Xml Xpath node element containing the initialization data for the plug-in.</param>
		/// <returns>True, if initialization data was replaced with new data. False if key is null or initialization data was added instead.</returns>
		public virtual bool SetPlugInInitialization(string nodeName, string assemblyName, string className,
													IXPathNavigable initializationData) {
			CheckValid();
			CheckString("nodeName", nodeName);
			CheckString("assemblyName", assemblyName);
			CheckString("className", className);
			CheckObject("initializationData", initializationData);

			// Initialization data uses the plug-in key with an empty attribute part. For example,
			// ("Node", "Asm", "Ns.Cls") gives "Node#Asm#Ns.Cls#". This never equals an attribute
			// key, because CheckString forbids empty attribute names.
			string				keyName = InternalGetPlugInKeyName(nodeName, assemblyName, className, String.Empty);

			return keyName != null && InternalSetInitializationToTable(m_PlugInInitialization, keyName, initializationData);
		}

		/// <summary>
		/// Removes initialization data for a plug-in from caching table.
		/// </summary>
		/// <param name="nodeName">Node name in configuration file.</param>
		/// <param name="assemblyName">Name of the assembly that includes the specific plug-in.</param>
		/// <param name="className">Full class name of the specific plug-in class.</param>
		/// <returns>True, if initialization is removed. False if key is null or initialization is not in table.</returns>
		public virtual bool RemovePlugInInitialization(string nodeName, string assemblyName, string className) {
			CheckValid();
			CheckString("nodeName", nodeName);
			CheckString("assemblyName", assemblyName);
			CheckString("className", className);

			string				keyName = InternalGetPlugInKeyName(nodeName, assemblyName, className, String.Empty);

			return keyName != null && InternalRemoveInitializationFromTable(m_PlugInInitialization, keyName);
		}

		/// <summary>
		/// Internal interface to get global attributes in derived classes.
		/// </summary>
		/// <param name="attributeName">Name of the attribute, for which the value is to be retrieved.</param>
		/// <returns>Value of the global attribute, null if not found anywhere.</returns>
		protected virtual string InternalGetGlobalAttribute(string attributeName) {
			CheckString("attributeName", attributeName);

			string				result = null;

			// find the attribute in our table
			result = InternalGetAttributeFromTable(m_GlobalAttributes, attributeName);

			// Lookup order is this layer's table, then this layer's XML, then the previous layer.
			// An empty string counts as missing at every step, so a blank value in a higher layer
			// cannot hide a value set lower down.
			if (result == null || result.Length == 0) {
				// If this particular configuration does not know the attribute, try to get it from XML
				result = InternalGetGlobalAttributeFromXml(attributeName);
			}

			if (result == null || result.Length == 0) {
				// if this value is still missing, try the previous configuration, if there is one
				if (this.PreviousConfiguration != null && this.PreviousConfiguration.IsValid) {
					// This goes through the public method, so a long chain is resolved recursively
					// one layer at a time. If every layer lacks the value, the result is null, or
					// empty if the last layer returns empty.
					result = this.PreviousConfiguration.GetGlobalAttribute(attributeName);
				}
			}

			return result;
		}

		/// <summary>
		/// Internal interface to get a global attributes value from this configuration's XML.
		/// </summary>
		/// <param name="attributeName">Name of the attribute, for which the value is to be retrieved.</param>
		/// <returns>Value of the global attribute, null if not found in this configuration part. This may return an empty
		/// string, if the specific XML configuration implementation finds an empty attribute value in its XML data.</returns>
		protected virtual string InternalGetGlobalAttributeFromXml(string attributeName) {
			// just a stub, if derived classes don't implement this function
			return null;
		}

		/// <summary>
		/// Internal interface to get a plug-in attribute in derived classes.
		/// </summary>
		/// <param name="nodeName">Node name in configuration file.</param>
		/// <param name="assemblyName">Name of the assembly that includes the specific plug-in.</param>
		/// <param name="className">Full class name of the specific plug-in class.</param>
		/// <param name="attributeName">Name of the attribute, which value is to be retrieved.</param>
		/// <returns>Value of the plug-in attribute, null if not found anywhere.</returns>
		protected virtual string InternalGetPlugInAttribute(string nodeName, string assemblyName, string className,
															string attributeName) {
			string				result = null;

			string				keyName = InternalGetPlugInKeyName(nodeName, assemblyName, className, attributeName);

			if (keyName != null) {
				result = InternalGetAttributeFromTable(m_PlugInAttributes, keyName);
			}

			// Same fallback order as global attributes: table, XML, then previous layer. Empty
			// counts as missing here too.
			if (result == null || result.Length == 0) {
				// If this particular configuration does not know the attribute, try to get it from XML
				result = InternalGetPlugInAttributeFromXml(nodeName, assemblyName, className, attributeName);
			}

			if (result == null || result.Length == 0) {
				// if this value is still missing, try the previous configuration, if there is one
				if (this.PreviousConfiguration != null && this.PreviousConfiguration.IsValid) {
					result = this.PreviousConfiguration.GetPlugInAttribute(nodeName, assemblyName, className, attributeName);
				}
			}

			return result;
		}

		/// <summary>
		/// Internal interface to get a plug-in attributes value from this configuration's XML.
		/// </summary>
		/// <param name="nodeName">Node name in configuration file.</param>
		/// <param name="assemblyName">Name of the assembly that includes the specific plug-in.</param>
		/// <param name="className">Full class name of the specific plug-in class.</param>
		/// <param name="attributeName">Name of the attribute, which value is to be retrieved.</param>
		/// <returns>Value of the global attribute, null if not found in this configuration part. This may return an empty
		/// string, if the specific XML configuration implementation finds an empty attribute value in its XML data.</returns>
		protected virtual string InternalGetPlugInAttributeFromXml(string nodeName, string assemblyName, string className,
																	string attributeName) {
			// just a stub, if derived classes don't implement this function
			return null;
		}

		/// <summary>
		/// Internal interface to get plug-in initialization data in derived classes.
		/// </summary>
		/// <param name="nodeName">Node name in configuration file.</param>
		/// <param name="assemblyName">Name of the assembly that includes the specific plug-in.</param>
		/// <param name="className">Full class name of the specific plug-in class.</param>
		/// <returns>An Xml Xpath navigatable data object containing Xml data to initialize the plug-ins.
		/// Null, if not found or not valid.</returns>
		protected virtual IXPathNavigable InternalGetPlugInInitialization(string nodeName, string assemblyName, String className) {
			IXPathNavigable		result = null;

			string				keyName = InternalGetPlugInKeyName(nodeName, assemblyName, className, String.Empty);

			if (keyName != null) {
				result = InternalGetInitializationFromTable(m_PlugInInitialization, keyName);
			}

			// Only null triggers the fallback here. Unlike attributes, any cached or XML node
			// found in this layer wins, even if it has no content.
			if (result == null) {
				// look for the initialization in this configuration's XML
				result = InternalGetPlugInInitializationNode(nodeName, assemblyName, className);
			}

			// A previous layer that is not valid is skipped, so its data is not consulted. This
			// avoids the InvalidOperationException its public getter would throw.
			if (result == null && this.PreviousConfiguration != null && this.PreviousConfiguration.IsValid) {
				// look for the initialization in previous configurations' XML
				result = this.PreviousConfiguration.GetPlugInInitialization(nodeName, assemblyName, className);
			}

			return result;
		}

		/// <summary>
		/// Internal interface to get plug-in initialization data from current configuration's XML in derived classes.
		/// </summary>
		/// <param name="nodeName">Node name in configuration file.</param>
		/// <param name="assemblyName">Name of the assembly that includes the specific plug-in.</param>
		/// <param name="className">Full class name of the specific plug-in class.</param>
		/// <returns>An Xml Xpath navigatable data object containing Xml data to initialize the plug-ins.
		/// Null, if not found or not valid.</returns>
		protected virtual IXPathNavigable InternalGetPlugInInitializationNode(string nodeName, string assemblyName,
																				String className) {
			// just a stub, if derived classes don't implement this function
			return null;
		}

		/// <summary>
		/// Tries to get the value of an attribute from an Xpath navigatable node object.
		/// </summary>
		/// <param name="node">Xpath navigatable node object, from which the value is to be retrieved.</param>
		/// <param name="attributeName">Attribute name for the value to be retrieved.</param>
		/// <returns>Attribute value; null, if attribute is not found; empty string if attribute is found,
		/// but is empty.</returns>
		protected virtual string InternalGetAttributeFromNode(IXPathNavigable node, string attributeName) {
			string				attributeValue = null;

			if (node != null) {
				XPathNavigator		nav = node.CreateNavigator();

				// A node with no attributes at all yields an empty string, not null. Callers
				// therefore see "found but empty" rather than "missing".
				// XPathNavigator.GetAttribute also returns an empty string for a name it does not
				// find.
				if (nav.HasAttributes) {
					attributeValue = nav.GetAttribute(attributeName, String.Empty);
				}
				else {
					attributeValue = String.Empty;
				}
			}

			return attributeValue;
		}

		/// <summary>
		/// Internal interface to retrieve a unique plug-in key from configuration and class names.
		/// </summary>
		/// <remarks>
		/// The unique key is constructed by the following format: nodeName#assemblyName#classname#attributeName.
		/// '#' is the KeySeparator.
		/// </remarks>
		/// <param name="nodeName">Node name in configuration file.</param>
		/// <param name="assemblyName">Name of the assembly that includes the specific plug-in.</param>
		/// <param name="className">Full class name of the specific plug-in class.</param>
		/// <param name="attributeName">Name of the attribute, which value is to be set.</param>
		/// <returns>Unique string for comparison.</returns>
		protected virtual string InternalGetPlugInKeyName(string nodeName, string assemblyName, string className,
															string attributeName) {
			// Builds a key like "Node#Asm#Ns.Cls#Attr". All four parts go into every key, so the
			// same attribute name under different plug-ins never shares an entry.
			System.Text.StringBuilder		result = new System.Text.StringBuilder();

			result.Append(nodeName);
			result.Append(ConfigurationBase.KeySeparator);
			result.Append(assemblyName);
			result.Append(ConfigurationBase.KeySeparator);
			result.Append(className);
			result.Append(ConfigurationBase.KeySeparator);
			result.Append(attributeName);

			return result.ToString();
		}

		/// <summary>
		/// Internal interface to get attribute values from a table.
		/// </summary>
		/// <param name="hashtableAttributes">Hashtable with attribute values.</param>
		/// <param name="attributeName">Attribute name for the value to be retrieved.</param>
		/// <returns>Attribute value; null, if attribute is not found; empty string if attribute is found,
		/// but is empty.</returns>
		protected virtual string InternalGetAttributeFromTable(Hashtable hashtableAttributes, string attributeName) {
			String				value = null;

			// A key present with a null value reads as an empty string. Callers then treat it as
			// missing and fall through to XML and earlier layers.
			if (hashtableAttributes != null && hashtableAttributes.ContainsKey(attributeName)) {
				if (hashtableAttributes[attributeName] != null) {
					value = hashtableAttributes[attributeName].ToString();
				}
				else {
					value = String.Empty;
				}
			}

			return value;
		}

		/// <summary>
		/// Internal interface to set an attribute value in a table.
		/// </summary>
		/// <param name="hashtableAttributes">Hashtable with attribute values.</param>
		/// <param name="attributeName">Attribute name for the value to be retrieved.</param>
		/// <param name="attributeValue">Value to set for the attribute</param>
		/// <returns>True, if attribute was updated. False if complete path is null or attribute was added instead.</returns>
		protected virtual bool InternalSetAttributeToTable(Hashtable hashtableAttributes, string attributeName, string attributeValue) {
			bool				result = false;

			// A null value is normalised to an empty string, so a later read returns "" instead of
			// treating the key as absent in the table.
			if (attributeValue == null) {
				attributeValue = String.Empty;
			}

			// With a null table or name nothing is stored, and the result is false. That is the
			// same result as a successful add, so callers cannot tell the two apart from the
			// return value.
			if (hashtableAttributes != null && attributeName != null) {
				if (hashtableAttributes.ContainsKey(attributeName)) {
					hashtableAttributes[attributeName] = attributeValue;
					result = true;
				}
				else {
					hashtableAttributes.Add(attributeName, attributeValue);
					result = false;
				}
			}

			return result;
		}

		/// <summary>
		/// Internal interface to remove an attribute value from a table.
		/// </summary>
		/// <param name="hashtableAttributes">Hashtable with attribute values.</param>
		/// <param name="attributeName">Attribute name for which the value is to be removed.</param>
		/// <returns>True, if attribute was removed; false, if key was null or not found in the table.</returns>
		protected virtual bool InternalRemoveAttributeFromTable(Hashtable hashtableAttributes, string attributeName) {
			bool				result = false;

			if (hashtableAttributes != null && hashtableAttributes.ContainsKey(attributeName)) {
				hashtableAttributes.Remove(attributeName);
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Internal interface to get an initialization configuration node from a caching table.
		/// </summary>
		/// <param name="hashtableAttributes">Hashtable containing the caching info.</param>
		/// <param name="pluginName">Key string containing all the information to distinguish the nodes.</param>
		/// <returns>Xml Xpath node element containing initialization information for the plug-in. Null, if not found.</returns>
		protected virtual IXPathNavigable InternalGetInitializationFromTable(Hashtable hashtableAttributes, string pluginName) {
			IXPathNavigable		result = null;

			if (hashtableAttributes != null && hashtableAttributes.ContainsKey(pluginName)) {
				// An entry whose value is not an IXPathNavigable reads as null, and the caller
				// then falls back to XML and earlier layers.
				result = hashtableAttributes[pluginName] as IXPathNavigable;
			}

			return result;
		}

		/// <summary>
		/// Internal interface to set an initialization configuration node in caching table.
		/// </summary>
		/// <param name="hashtableAttributes">Hashtable containing the caching info.</param>
		/// <param name="pluginName">Key string containing all the information to distinguish the nodes.</param>
		/// <param name="initializationValue">Xml Xpath node element containing initialization information for the plug-in.</param>
		/// <returns>True, if initialization data was replaced with new data. False if key is null or initialization data was added instead.</returns>
		protected virtual bool InternalSetInitializationToTable(Hashtable hashtableAttributes, string pluginName,
																IXPathNavigable initializationValue) {
			bool				result = false;

			// Here a null table is the only case that yields false: both replacing and adding
			// return true.
			if (hashtableAttributes != null) {
				if (hashtableAttributes.ContainsKey(pluginName)) {
					hashtableAttributes[pluginName] = initializationValue;
					result = true;
				}
				else {
					hashtableAttributes.Add(pluginName, initializationValue);
					result = true;
				}
			}

			return result;
		}

		/// <summary>
		/// Internal interface to remove an initialization configuration node in caching table.
		/// </summary>
		/// <param name="hashtableAttributes">Hashtable containing the caching info.</param>
		/// <param name="pluginName">Key string containing all the information to distinguish the nodes.</param>
		/// <returns>True, if initialization is removed. False if key is null or initialization is not in table.</returns>
		protected virtual bool InternalRemoveInitializationFromTable(Hashtable hashtableAttributes, string pluginName) {
			bool				result = false;

			if (hashtableAttributes != null && hashtableAttributes.ContainsKey(pluginName)) {
				hashtableAttributes.Remove(pluginName);
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Throws an exception if this configuration is not valid.
		/// </summary>
		protected void CheckValid() {
			// Uses the virtual IsValid, so a derived class that overrides it controls whether the
			// public members are usable.
			if (!this.IsValid) {
				throw new InvalidOperationException("Configuration not initialized properly!");
			}
		}

		/// <summary>
		/// Throws an exception if parameters are not valid.
		/// </summary>
		/// <param name="parameterName">Name of the parameter to be written into the exception.</param>
		/// <param name="toCheck">Object to check for its value.</param>
		protected void CheckObject(string parameterName, object toCheck) {
			if (toCheck == null) {
				throw new ArgumentNullException(parameterName, "Value must not be null");
			}
		}

		/// <summary>
		/// Throws an exception if parameters are not valid.
		/// </summary>
		/// <param name="parameterName">Name of the parameter to be written into the exception.</param>
		/// <param name="toCheck">String to check for its value.</param>
		protected void CheckString(string parameterName, string toCheck) {
			if (toCheck == null) {
				throw new ArgumentNullException(parameterName, "Value must not be null");
			}

			// Empty names are rejected as well as null. This keeps every key with a non-empty
			// segment, and CheckString is what keeps the initialization keys, with their empty
			// attribute part, apart from attribute keys.
			if (toCheck.Length == 0) {
				throw new ArgumentException("String must not be empty", parameterName);
			}
		}

		/// <summary>
		/// Sets the exception, which occured on initialization, if any.
		/// </summary>
		/// <param name="exception">New exception to be set.</param>
		protected void SetValidationException(Exception exception) {
			// Only stored. Nothing in this class sets Valid or throws based on it, so derived
			// classes decide whether an error here also leaves the configuration invalid.
			m_ValidationException = exception;
		}
	}
}
