/*
 * Holds the plug-in data handed in through AddData and validates it lazily: the first read of
 * ValidPlugInNodes or NumberOfInvalidPlugIns checks each PlugIn child against the embedded report
 * schema and caches the passing navigators and the number of failures. Each plug-in is validated
 * alone, by placing it as the only child of the PlugIns element in a copy of the report document,
 * so the original report is never changed. AddData clears the cache, so the next read validates
 * the new data. When there is no data or no PlugIn children, ValidPlugInNodes stays null.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;

namespace Siemens.Automation.Diagnostics
{
	internal class GenericPlugInData : IGenericPlugInData 
	{
		private IXPathNavigable m_GenericData;
		
		private XmlNamespaceManager m_NamespaceManager;
		
		private bool m_IsValidated;
		
		private XPathNavigator[] m_ValidPlugIns;
		
		private int m_NumberOfInvalidPlugIns;
		
		private Report m_Report;
		
		public IXPathNavigable GenericData
		{
			get { return m_GenericData; }
		}
		
		public XPathNavigator[] ValidPlugInNodes 
		{
			get 
			{
				if (!m_IsValidated)
				{
					ValidateGenericData();
				}
				return m_ValidPlugIns;
			}
		}
		
		public int NumberOfInvalidPlugIns 
		{
			get 
			{
				if (!m_IsValidated)
				{
					ValidateGenericData();
				}
				return m_NumberOfInvalidPlugIns;
			}
		}
		
		private bool m_ValidXml = true;

		public GenericPlugInData(Report report)
		{
			m_Report = report;
		}
		
		public void AddData (IXPathNavigable genericData)
		{
			// Resets every cached result so that stale validation never outlives the data it was
			// computed for.
			m_IsValidated = false;
			m_NumberOfInvalidPlugIns = 0;
			m_ValidPlugIns = null;
			m_GenericData = genericData;
		}
		
		private void ValidateGenericData()
		{
			if (m_GenericData != null)
			{
				// The namespace manager is built once, from the name table of the report document,
				// and reused for every later validation.
				if (m_NamespaceManager == null)
				{
					// base is the xml document
					XmlDocument doc = m_Report.ReportCollectNode.OwnerDocument;
					m_NamespaceManager = new XmlNamespaceManager(doc.NameTable);
					m_NamespaceManager.AddNamespace("adr", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
				}
				
				// select valid plugins
				XPathNavigator myData = m_GenericData.CreateNavigator();
				// PlugIn children are only found when they are in the same namespace as the node
				// handed to AddData.
				XPathNodeIterator plugIns = myData.SelectChildren("PlugIn", myData.NamespaceURI);
				if (plugIns != null && plugIns.Count > 0)
				{
					ArrayList validPlugIns = new ArrayList();
					foreach (XPathNavigator plugIn in plugIns)
					{
						if (ValidatePlugIn(plugIn))
						{
							validPlugIns.Add(plugIn);
						}
						else
						{
							this.m_NumberOfInvalidPlugIns++;
						}
					}
					m_ValidPlugIns = (XPathNavigator[])validPlugIns.ToArray(typeof(XPathNavigator));
				}
			}
			
			m_IsValidated = true;
		}
		
		private bool ValidatePlugIn(XPathNavigator plugIn)
		{
			try
			{
				m_ValidXml = true;
				
				// copy document to prevent modifications (namespace ...)
				XmlDocument subsetContainer = (XmlDocument)m_Report.ReportCollectNode.OwnerDocument.Clone();
				XmlNode plugIns = null;
				plugIns = subsetContainer.SelectSingleNode("adr:ErrorReport/adr:Report/adr:PlugIns", m_NamespaceManager);
			
				if (plugIns == null)
				{
					// create <PlugIns> element (generic tag in XML container document)
					plugIns = subsetContainer.CreateElement("PlugIns", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");
					// When the copy has no PlugIns element yet, one is appended under the document
					// element so that the plug-in has a place in the schema's structure.
					subsetContainer.DocumentElement.AppendChild(plugIns);
				}
				else
				{
					// remove all childs of <PlugIns> element
					plugIns.RemoveAll();
				}
				
				// add <PlugIn> element
				plugIns.InnerXml = plugIn.OuterXml;
				
				// create a validating reader
				XmlReaderSettings rset = new XmlReaderSettings();
				rset.ValidationEventHandler += new ValidationEventHandler (settings_ValidationEventHandler);
				rset.ValidationType = ValidationType.Schema;

				Stream schemaStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Siemens.Automation.Diagnostics.Automation-Diagnostics-Report-v1.0.xsd");
				rset.Schemas.Add("http://www.siemens.com/Automation/2004/09/Diagnostics/Report", new XmlTextReader(schemaStream));

				// The copy is serialised and read back through a validating reader, since
				// validation only takes place while a reader passes over the XML.
				XmlReader validatingReader = XmlReader.Create (new StringReader(subsetContainer.OuterXml), rset);
				
				// read data to trigger validation
				do
				{
					/* nothing */
				} while (validatingReader.Read());

				// Reading to the end has run every validation event, so m_ValidXml now holds the
				// verdict; an exception instead logs an error and fails the plug-in.
				validatingReader.Close();
			}
			catch (Exception ex)
			{
				m_ValidXml = false;
				EventLogHelper.WriteError("Validate generic data plugIn failed.", ex);
			}
			return m_ValidXml;
		}

		/// <summary>
		/// Each validation message, warning or error, is logged as information and fails the
		/// plug-in currently being checked.
		/// </summary>
		private void settings_ValidationEventHandler(object sender, ValidationEventArgs e)
		{
			string message = e.Message;
			EventLogHelper.WriteInformation(message);
			m_ValidXml = false;
		}
	}
}
