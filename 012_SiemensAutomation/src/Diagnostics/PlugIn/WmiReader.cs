/*
 * Collects system information through WMI queries described in the plug-in's initialization XML
 * and writes the selected properties into the report's data items. CollectData walks each Class
 * element, builds a management scope for the local machine and the element's namespace, and passes
 * the element to ProcessClass. ProcessClass builds a select query from the ClassName and Condition
 * attributes and calls ProcessProperties once for each returned object. The Property child
 * elements decide which values are written and which of them carry a compare hint. Failures for a
 * scope, a class or a single property become warnings through m_WarningWriter, and processing
 * continues with the next class or property.
 */
using Siemens.Automation.Diagnostics.PlugIn.Properties;
using System;
using System.Collections;
using System.Management;
using System.Resources;
using System.Xml.XPath;

namespace Siemens.Automation.Diagnostics.PlugIn
{
    /// <summary>
    /// Represents plug-in for collection of smart hardware information.
    /// </summary>
    /// <remarks>
    /// Version 1
    /// Created for example purposes only.
    /// </remarks>
    /// <seealso cref="Siemens.Automation.Diagnostics.PlugIn.WmiReader"/>
    public class WmiReader : PlugInBaseReport, ICollect
    {
        #region Constants
        /// <summary>
        /// Element and attribute names read from the initialization XML. Each Class element has a
        /// ClassName and optional ItemName, ItemsName, Condition and Namespace attributes, plus
        /// Property children with a Name and an optional CompareHint.
        /// </summary>
        private const string m_QueryElement = "Class";
        private const string m_QueryStringAttribute = "ClassName"; 
        private const string m_ItemNameAttribute = "ItemName";
        private const string m_ItemsNameAttribute = "ItemsName";
        private const string m_ConditionAttribute = "Condition";
        private const string m_NamespaceAttribute = "Namespace";
        private const string m_PropertyElement = "Property";
        private const string m_NameAttribute = "Name";
        private const string m_CompareHintAttribute = "CompareHint";

        /// <summary>
        /// Texts written to the warnings when a query or a single property cannot be read.
        /// </summary>
        private const string m_ClassProblemsElement = "Invalid classes";
        private const string m_ClassProblem = "Invalid class name";

        private const string m_PropertyProblemsElement = "Invalid properties";
        private const string m_PropertyProblem = "Unsupported property";


        /// <summary>
        /// Used when a Class element has attributes but no Namespace; it is appended to
        /// m_AbsolutePathStart and the machine name to form the scope path.
        /// </summary>
        private const string m_DefaultNamespace = @"\root\cimv2";
        private const string m_DefaultItemName = @"Item";
        private const string m_DefaultItemsName = @"Items";
        private const string m_AbsolutePathStart = @"\\";
        private const string m_ErrorReason = @"Reason";
        private const string m_ErrorProcessClass = "Error while processing ManagementScope";




        #endregion

        #region Member variables
        /// <summary>
        /// Set at the start of every CollectData call and used by ProcessClass and
        /// ProcessProperties for the warnings of that same call.
        /// </summary>
        private ReportWriterHelper m_WarningWriter;
        #endregion

        #region PlugInBaseReport overrides
        /// <summary>
        /// Gets the Resource manager
        /// </summary>
        protected override ResourceManager ResourceManager { get { return Properties.WmiReader.ResourceManager; } }
        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Default constructor for WmiReader
        /// </summary>
        public WmiReader()
        {
            // No special initialization code needed
        }

        #endregion

        #region Overrideable methods
        /// <summary>
        /// Collect data from WMI.
        /// </summary>
        /// <param name="data">Data container</param>
        /// <param name="warnings">Warning Container</param>
        /// <param name="attachments">Attachment container</param>
        /// <param name="customData">Custom data container</param>
        /// <param name="genericData">Generic data container</param>
        protected virtual void CollectData(IReportWriter data, IReportWriter warnings, IAttachmentWriter attachments, IXPathNavigable customData, IGenericPlugInData genericData)
        {
            m_WarningWriter = new ReportWriterHelper(warnings);
            // Without plug-in configuration nothing is queried and no warning is written.
            if (IsPlugInConfigurationPresent) // Did solution developer provide stuff for us
            {
                XPathNavigator nav = PlugInConfiguration.Initialization.CreateNavigator();
                // Only direct Class children of the initialization element are used, matched in
                // that element's namespace.
                XPathNodeIterator allQueries = nav.SelectChildren(m_QueryElement, nav.NamespaceURI);
                if (allQueries != null)
                {
                    // One set of connection options is shared by all scopes; EnablePrivileges asks
                    // WMI to enable the process's privileges for each connection.
                    ConnectionOptions options = new ConnectionOptions();
                    options.EnablePrivileges = true;
                    // On a machine named PC01 this gives \\PC01, and with the default namespace
                    // the scope path becomes \\PC01\root\cimv2.
                    string scopeBase = m_AbsolutePathStart + System.Environment.MachineName;

                    foreach (XPathNavigator element in allQueries)
                    {
                        string nameSpace = null;

                        // An element without any attributes also has no ClassName, so ProcessClass
                        // writes nothing for it.
                        if (element.HasAttributes)
                        {
                            nameSpace = element.GetAttribute(m_NamespaceAttribute, string.Empty);
                            if (nameSpace == null || nameSpace.Length == 0)
                            {
                                nameSpace = m_DefaultNamespace;
                            }
                        }

                        ManagementScope scope = null;
                        try
                        {
                            // Any exception while building the scope or processing the class
                            // becomes one generic warning, and the loop continues with the next
                            // Class element; items already written for this class remain.
                            scope = new ManagementScope(scopeBase + nameSpace, options);
                            ProcessClass(element, scope, data);
                        }
                        catch (Exception)
                        {
                            m_WarningWriter.AddProperty(m_DefaultItemName, m_ErrorReason, m_ErrorProcessClass);
                        }
                    }
                }
            }
        }
        #endregion

        #region ICollect members
        /// <summary>
        /// Handles the data collect request from the Diagnostic Addon.
        /// </summary>
        /// <param name="data">Data container</param>
        /// <param name="warnings">Warning Container</param>
        /// <param name="attachments">Attachment container</param>
        /// <param name="customData">Custom data container</param>
        /// <param name="genericData">Generic data container</param>
        void ICollect.CollectData(IReportWriter data, IReportWriter warnings, IAttachmentWriter attachments, IXPathNavigable customData, IGenericPlugInData genericData)
        {
            // All five arguments are checked even though only data and warnings are used, and then
            // the protected virtual CollectData does the work, so a subclass can override it.
            if (data == null)
            {
                throw new ArgumentNullException("data", "Value must not be null");
            }

            if (warnings == null)
            {
                throw new ArgumentNullException("warnings", "Value must not be null");
            }

            if (attachments == null)
            {
                throw new ArgumentNullException("attachments", "Value must not be null");
            }

            if (customData == null)
            {
                throw new ArgumentNullException("customData", "Value must not be null");
            }

            if (genericData == null)
            {
                throw new ArgumentNullException("genericData", "Value must not be null");
            }

            CollectData(data, warnings, attachments, customData, genericData);
        }
        #endregion

        // Functions for WMI
        /// <summary>
        /// Processes a header node.
        /// </summary>
        /// <param name="classNode">The node containing the query string</param> 
        /// <param name="scope">The scope for the WMI query</param>
        /// <param name="data">The data container</param>
        private void ProcessClass(XPathNavigator classNode, ManagementScope scope, IReportWriter data)
        {
            // An element without a non-empty ClassName is ignored without a warning.
            string classString = null;

            if (classNode.HasAttributes)
            {
                classString = classNode.GetAttribute(m_QueryStringAttribute, string.Empty);
            }

            if (classString != null && classString.Length > 0)
            {
                // Each object's values go into an item with this name, which defaults to Item.
                string itemName = classNode.GetAttribute(m_ItemNameAttribute, string.Empty);
                if (itemName == null || itemName.Length == 0)
                {
                    itemName = m_DefaultItemName;
                }

                // There is only an ItemsName attribute if this class is going to present multiple objects.
                // Otherwise ItemName is used.
                string itemsName = classNode.GetAttribute(m_ItemsNameAttribute, string.Empty);

                // Becomes the WHERE part of the query: SelectQuery("Win32_LogicalDisk",
                // "DriveType=3") produces SELECT * FROM Win32_LogicalDisk WHERE DriveType=3.
                string conditionString = classNode.GetAttribute(m_ConditionAttribute, string.Empty);

                // Property children in document order; their Name attributes fix the order in
                // which values are written.
                XPathNodeIterator properties = classNode.SelectChildren(m_PropertyElement, classNode.NamespaceURI);
                ArrayList propertyNames = new ArrayList(properties.Count);
                ArrayList compareHints = new ArrayList();

                if (properties != null)
                {
                    foreach (XPathNavigator property in properties)
                    {
                        string propertyString = null;
                        if (property.HasAttributes)
                        {
                            propertyString = property.GetAttribute(m_NameAttribute, string.Empty);

                            // Check compare hint
                            bool useCompareHint = false;
                            // bool.TryParse accepts only True or False in any letter case, so the
                            // hint is used only when parsing succeeds and the value is true;
                            // "false", "yes" or a missing attribute leave it off.
                            string compareHint = property.GetAttribute(m_CompareHintAttribute, string.Empty);
                            bool compareHintIsValidBool = false;
                            useCompareHint = bool.TryParse(compareHint, out compareHintIsValidBool);
                            if (!compareHintIsValidBool)
                            {
                                useCompareHint = false;
                            }

                            if (useCompareHint)
                            {
                                compareHints.Add(propertyString);
                            }
                        }

                        // Property elements without attributes or without a Name are skipped.
                        if (propertyString != null && propertyString.Length > 0)
                        {
                            propertyNames.Add(propertyString);
                        }
                    }
                }


                // "itemWriter" is the item writer to use for writing properties -
                // It is not used when looping collections in a WMI query because
                // subwriters are generated per collection object
                IItemWriter itemWriter;
                // With ItemsName="Disks" and ItemName="Disk", each returned object gets its own
                // Disk sub-item under one Disks item; without ItemsName, all objects write their
                // properties into the same single item.
                if (itemsName.Length > 0)
                {
                    itemWriter = data.CreateItem(itemsName);
                }
                else
                {
                    itemWriter = data.CreateItem(itemName);
                }

                ManagementObjectSearcher mos = null;
                try
                {
                    SelectQuery wmiQuery = new SelectQuery(classString, conditionString);
                    // The searcher runs against the scope built in CollectData for this element's
                    // namespace.
                    mos = new ManagementObjectSearcher(scope, wmiQuery);

                    if (mos != null)
                    {
                        // Get runs the query, and its results are walked inside the try, so a
                        // ManagementException raised during enumeration also reaches the catch
                        // below, after earlier objects were already written.
                        foreach (ManagementObject mo in mos.Get())
                        {
                            if (itemsName.Length > 0)
                            {
                                IItemWriter subWriter = itemWriter.CreateSubItem(itemName);
                                ProcessProperties(mo, subWriter, propertyNames, classString, compareHints);
                            }
                            else
                            {
                                ProcessProperties(mo, itemWriter, propertyNames, classString, compareHints);
                            }
                        }
                    }
                    else
                    {
                        if (conditionString.Length > 0)
                        {
                            classString = classString + @"[" + conditionString + @"]";
                        }
                        m_WarningWriter.AddProperty(m_ClassProblemsElement, m_ClassProblem, classString);
                    }
                }
                catch (ManagementException)
                {
                    if (conditionString != null && conditionString.Length > 0)
                    {
                        classString = classString + @"[" + conditionString + @"]";
                    }
                    m_WarningWriter.AddProperty(m_ClassProblemsElement, m_ClassProblem, classString);
                }
                finally
                {
                    // The searcher is disposed whether the query succeeded or not.
                    if (mos != null)
                    {
                        mos.Dispose();
                        mos = null;
                    }
                }
            }
        }

        /// <summary>
        /// Processes a WMI collection member.
        /// </summary>
        /// <param name="mo">The WMI collection member.</param>
        /// <param name="elementWriter">The current element in the output file.</param>
        /// <param name="propertyNames">The properties of the WMI class to include in the output</param>
        /// <param name="queryContext">The WMI query string used for the query</param>
        /// <param name="compareHints">The properties of the WMI classe to create CompareHint attributes for</param>
        private void ProcessProperties(ManagementObject mo, IItemWriter elementWriter, ArrayList propertyNames, string queryContext, ArrayList compareHints)
        {
            if (propertyNames != null)
            {
                // Values are written in the order of the Property elements, once per returned
                // object.
                foreach (string s in propertyNames)
                {
                    string propertyValue = string.Empty;

                    try
                    {
                        // The indexer throws a ManagementException for a name the class does not
                        // have; a property that exists but holds null is written as an empty
                        // string.
                        if (mo[s] != null)
                        {
                            propertyValue = mo[s].ToString();
                        }
                        if (propertyValue == null)
                        {
                            propertyValue = string.Empty;
                        }
                        // compareHints holds the names whose CompareHint was true;
                        // ArrayList.Contains matches them by exact, case-sensitive string
                        // equality.
                        if (compareHints.Contains(s))
                        {
                            elementWriter.CreatePropertyWithCompareHint(s, propertyValue);
                        }
                        else
                        {
                            elementWriter.CreateProperty(s, propertyValue);
                        }
                    }
                    catch (ManagementException)
                    {
                        // The warning names the class and the property, for example
                        // Win32_LogicalDisk[Foo]. Because this runs once per object, one bad name
                        // yields a warning for every object the query returned.
                        m_WarningWriter.AddProperty(m_PropertyProblemsElement, m_PropertyProblem, queryContext + @"[" + s + @"]");
                    }
                }
            }
        }

    }
}
