using Siemens.Automation.Diagnostics.PlugIn.Properties;
using System;
using System.Globalization;
using System.Resources;
using System.Xml;
using System.Xml.XPath;

namespace Siemens.Automation.Diagnostics.PlugIn
{
    /// <summary>
    /// Represents the plug-in that collects the stack trace information.
    /// </summary>
    public class StackTrace : PlugInBaseReport, ICollect
    {
        #region member data
        // tag in adr.xml in product
        private const string m_Item = "Item";

        // warning message tag names
        private const string m_Exception = "Exception";
        /// <summary>
        /// Warning property names and texts written when no stack trace can be read.
        /// </summary>
        private const string m_ErrorReason = "Reason";
        private const string m_ErrorNotAvailableMessage = "No stack trace available";
        private const string m_ErrorFormatNotSupportedMessage = "Format not supported";
        private const string m_ErrorReadingStream = "StackTrace error reading memory stream! ";
        #endregion

        #region override PlugInBaseReportProperties
        /// <summary>
        /// Gets the resource manager of the assembly to retrieve message texts in all languages.
        /// </summary>
        protected override ResourceManager ResourceManager { get { return Properties.StackTrace.ResourceManager; } }
        #endregion

        #region constructor
        /// <summary>
        /// Constructor of the stack trace plug-in
        /// </summary>
        public StackTrace()
        {
        }
        #endregion

        #region implement PlugInBaseReport
        /// <summary>
        /// Retrieves the data from the memory mapped file.
        /// </summary>
        /// <param name="data">Container for the collected data to be written into the output xml</param>
        /// <param name="warnings">Container for the warnings to be written into the output xml</param>
        /// <param name="attachments">currently not used</param>
        /// <param name="customData">currently not used</param>
        /// <param name="genericData">currently not used</param>
        protected virtual void CollectData(IReportWriter data, IReportWriter warnings, IAttachmentWriter attachments, System.Xml.XPath.IXPathNavigable customData, IGenericPlugInData genericData)
        {
            // Reads the XML stack trace that the failing process wrote to shared memory and copies
            // it into the report data; without report and global configuration nothing is written.
            if (IsReportConfigurationPresent && IsGlobalConfigurationPresent)
            {
                SharedMemoryStream sharedMemoryStream = null;
                try
                {
                    // Create the name of the memory mapped file.
                    string mapFileName = "Local\\Siemens.Automation.Diagnostics.2006.StackTrace" + GlobalConfiguration.ProcessId.ToString(CultureInfo.InvariantCulture);

                    // Check if the stream exists.
                    sharedMemoryStream = SharedMemoryStream.Open(mapFileName);

                    IItemWriter itemWriter = null;
                    System.IO.StreamReader memFileReader = null;
                    try
                    {
                        // A null stream means no shared memory was found, and this is reported as
                        // "No stack trace available".
                        if (sharedMemoryStream != null)
                        {
                            // Seek begin position in stream.
                            sharedMemoryStream.Seek(0, System.IO.SeekOrigin.Begin);

                            // Load the stack trace xml
                            memFileReader = new System.IO.StreamReader(sharedMemoryStream);
                            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                            // No resolver, so external entities or DTDs in the shared memory
                            // content are not fetched.
                            document.XmlResolver = null;
                            document.Load(memFileReader);

                            // An Exception element is used first; a bare Stack element is accepted
                            // only when none exists.
                            XmlNode parentNode = document.SelectSingleNode("//Exception");
                            if (parentNode != null)
                            {
                                itemWriter = data.CreateItem(m_Item);
                                FormatOutputException(itemWriter, parentNode);
                            }
                            else
                            {
                                parentNode = document.SelectSingleNode("//Stack");
                                if (parentNode != null)
                                {
                                    itemWriter = data.CreateItem(m_Item);
                                    FormatOutputStackTrace(itemWriter, parentNode);
                                }
                                else
                                {
                                    IItemWriter warningItemWriter = warnings.CreateItem(m_Item);
                                    warningItemWriter.CreateProperty(m_ErrorReason, m_ErrorFormatNotSupportedMessage);
                                }
                            }

                        }
                        else
                        {
                            IItemWriter warningItemWriter = warnings.CreateItem(m_Item);
                            warningItemWriter.CreateProperty(m_ErrorReason, m_ErrorNotAvailableMessage);
                        }
                    }
                    catch (System.Exception e)
                    {
                        IItemWriter warningItemWriter = warnings.CreateItem(m_Item);
                        warningItemWriter.CreateProperty(m_Exception, m_ErrorReadingStream + e.Message);
                    }
                    finally
                    {
                        // The reader is closed before the outer finally closes the shared memory
                        // stream.
                        if (memFileReader != null)
                        {
                            memFileReader.Close();
                            memFileReader = null;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    IItemWriter warningItemWriter = warnings.CreateItem(m_Item);
                    warningItemWriter.CreateProperty(m_Exception, m_ErrorReadingStream + e.Message);
                }
                finally
                {
                    if (sharedMemoryStream != null)
                    {
                        sharedMemoryStream.Close();
                        sharedMemoryStream = null;
                    }
                }
            }
        }
        #endregion

        #region implement ICollect
        /// <summary>
        /// All five arguments must be non-null, even though the collection only uses data and
        /// warnings.
        /// </summary>
        void ICollect.CollectData(IReportWriter data, IReportWriter warnings, IAttachmentWriter attachments, IXPathNavigable customData, IGenericPlugInData genericData)
        {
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

        #region help methods
        /// <summary>
        /// Writes the exception information into the output.
        /// </summary>
        /// <param name="itemWriter">Item representing the report element at the time of exception.</param>
        /// <param name="parentInput">Exception item from stack trace xml.</param>
        private void FormatOutputException(IItemWriter itemWriter, XmlNode parentInput)
        {
            if (parentInput != null)
            {
                // Each exception becomes a sub item named after its element; nested exceptions are
                // written as sibling sub items of the same parent, not nested ones.
                IItemWriter subWriter = itemWriter.CreateSubItem(parentInput.Name);

                foreach (XmlNode node in parentInput.ChildNodes)
                {
                    if ("InnerException" == node.Name)
                    {
                        // If the exception has inner exception nodes, call format output exception again to handle each inner exception.
                        if (node.HasChildNodes)
                        {
                            // Empty InnerException elements are skipped.
                            FormatOutputException(itemWriter, node);
                        }
                    }
                    else if ("Stack" == node.Name)
                    {
                        FormatOutputStackTrace(subWriter, node);
                    }
                    else
                    {
                        subWriter.CreateProperty(node.Name, node.InnerText);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the stack trace information into the output.
        /// </summary>
        /// <param name="itemWriter">Item representing the report element.</param>
        /// <param name="parentInput">Stack item from stack trace xml.</param>
        private static void FormatOutputStackTrace(IItemWriter itemWriter, XmlNode parentInput)
        {
            // Each frame becomes a sub item and each child of a frame becomes one property holding
            // its text.
            if (parentInput != null)
            {
                IItemWriter subWriter = itemWriter.CreateSubItem(parentInput.Name);

                foreach (XmlNode node in parentInput.ChildNodes)
                {
                    IItemWriter subsubWriter = subWriter.CreateSubItem(node.Name);

                    foreach (XmlNode n in node.ChildNodes)
                    {
                        subsubWriter.CreateProperty(n.Name, n.InnerText);
                    }
                }
            }
        }
        #endregion
    }
}
