/*
 * Wraps one plug-in element of a report document and reads everything the render loop needs from
 * it. The constructor runs a fixed series of checks: load and type names, a renderer instance,
 * error and warning state, and the usable attachments. The results are cached in fields exposed
 * through read-only properties. Only Exclude writes back to the XML node, and only
 * PlugInDescription and HtmlFileSetter can be changed after construction.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;
using System.Reflection;
using System.IO;
using System.Globalization;
using System.Web;

namespace Siemens.Automation.Diagnostics
{
	/// <summary>
	/// constains all infos about a plugin to be called in the render loop
	/// </summary>
	internal class PlugInInfo : IPlugInInfo
	{
        private string m_ErrorMessage = string.Empty;
        private Collection<IAttachmentInfo> m_Attachments;
        private IPlugInDescription m_PlugInDescription;
        private string m_HtmlFile = string.Empty;
        private bool m_HasError;
        private bool m_HasWarnings;
        private string m_LoadPath = string.Empty;
        private string m_TypeName = string.Empty;
        private IPlugInRendering m_Renderer;
        private XmlNode m_PlugInNode;
        private XmlNamespaceManager m_NamespaceManager;

        public System.Xml.XmlNode PlugInNode
        {
            get { return m_PlugInNode; }

        }

		public PlugInInfo(XmlNode plugInNode)
		{
			if(plugInNode==null)
				throw new ArgumentNullException("plugInNode", "Object must not be null");

			m_PlugInNode = plugInNode;

            // The namespace manager must exist before the checks below, because every XPath they
            // run uses the adr prefix bound here.
            m_NamespaceManager = new XmlNamespaceManager(plugInNode.OwnerDocument.NameTable);
            
            m_NamespaceManager.AddNamespace("adr", "http://www.siemens.com/Automation/2004/09/Diagnostics/Report");

			CheckGeneralInfo(plugInNode);
            
            CheckRenderClass(plugInNode);

			CheckError(plugInNode);

			CheckWarnings(plugInNode);

			// Attachments are built last and receive this instance, after every other field has
			// been filled in.
			CheckAttachments(plugInNode);
		}

		private void CheckGeneralInfo(XmlNode plugInNode)
		{
			// A missing attribute leaves the field as an empty string rather than null.
			if(plugInNode.Attributes["AssemblyName"]!=null)
			{
				m_LoadPath = plugInNode.Attributes["AssemblyName"].Value;
			}

			if(plugInNode.Attributes["ClassName"]!=null)
			{
				m_TypeName = plugInNode.Attributes["ClassName"].Value;
			}
		}

        public string HtmlFileSetter
        {
            set { m_HtmlFile = value; }
        }

        private void CheckRenderClass(XmlNode plugInNode)
        {
            bool success = true;

            string typeName = null;

            string assemblyPath = null;

            if (plugInNode.Attributes["RenderClassName"] != null)
            {
                typeName = plugInNode.Attributes["RenderClassName"].Value;
            }
            else
            {
                success = false;
            }

            if (plugInNode.Attributes["RenderAssemblyName"] != null)
            {
                assemblyPath = plugInNode.Attributes["RenderAssemblyName"].Value;
            }
            else
            {
                success = false;
            }

            // Both render attributes must be present. If either is missing, the default renderer
            // type from the Implementation assembly beside this assembly is used instead.
            if (!success)
            {
                typeName = "Siemens.Automation.Diagnostics.DefaultPlugInRenderer";
                assemblyPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Siemens.Automation.Diagnostics.Implementation.dll");
            }

            try
            {
                Assembly assembly = Assembly.LoadFrom(assemblyPath);

                // CreateInstance returns null when the type is not found, and the as-cast yields
                // null when the type does not implement IPlugInRendering. Both cases fall through
                // to the default renderer.
                m_Renderer = assembly.CreateInstance(typeName) as IPlugInRendering;

                if (m_Renderer == null)
                {
                    m_Renderer = new DefaultPlugInRenderer();
                }
            }
            catch (Exception exc)
            {
                EventLogHelper.WriteError(string.Format(CultureInfo.InvariantCulture, "(PlugInInfo.Initialize Assembly = {0}, Class = {1}): Initializing the render class failed!"
                    , assemblyPath, typeName), exc);

                // Load or construction failures are logged, and a default renderer is used, so
                // PlugInRenderer is never left null after construction.
                m_Renderer = new DefaultPlugInRenderer();
            }
        }

		private void CheckError(XmlNode plugInNode)
		{
			XmlNode error = plugInNode.SelectSingleNode("adr:Error", m_NamespaceManager);
			
            if (error != null)
			{
				m_HasError = true;

				XmlNode message = error.SelectSingleNode("adr:Message", m_NamespaceManager);
				
                if (message != null)
				{
					// The message text is HTML-decoded, so "&lt;b&gt;" in the document becomes
					// "<b>".
					m_ErrorMessage = HttpUtility.HtmlDecode(message.InnerText);
				}
			}
			else
			{
				m_HasError=false;
			}
		}

		private void CheckWarnings(XmlNode plugInNode)
		{
			XmlNode warnings = plugInNode.SelectSingleNode("adr:Warning", m_NamespaceManager);

			if(warnings!=null)
			{
				// An empty Warning element does not count. Only one with child nodes sets
				// HasWarnings.
				if(warnings.HasChildNodes)
					m_HasWarnings=true;
			}
			else
			{
				m_HasWarnings=false;
			}
		}

		private void CheckAttachments(XmlNode plugInNode)
		{
            XmlNodeList attachmentList = plugInNode.SelectNodes("adr:Attachments/adr:Attachment", m_NamespaceManager);

			m_Attachments = new Collection<IAttachmentInfo>();

			foreach (XmlNode attachmentNode in attachmentList)
			{
				AttachmentInfo info = new AttachmentInfo(attachmentNode, this);

				// Attachments whose own parsing reported an error are dropped silently, so
				// Attachments lists only usable ones.
				if (!info.HasError)
				{
					m_Attachments.Add(info);
				}
			}
		}

		public override string ToString()
		{
            string name = string.Empty;

            // When a description is set, TypeName is not used as a fallback. A description without
            // a display name therefore yields an empty string.
            if (PlugInDescription != null)
            {
                if (PlugInDescription.DisplayName != null && PlugInDescription.DisplayName.Length > 0)
                {
                    name = PlugInDescription.DisplayName;
                }
            }
            else if (TypeName != null && TypeName.Length > 0)
            {
                name = TypeName;
            }
            else
            {
                name = base.ToString();
            }

            return name;
		}

		public Collection<IAttachmentInfo> Attachments
		{
			get
			{
				return m_Attachments;
			}
		}

		public IPlugInDescription PlugInDescription
		{
			get { return m_PlugInDescription; }
			set { m_PlugInDescription = value; }
		}

		public bool Exclude
		{
			get
            {
                // The cast assumes the wrapped node is an element. Any other node type throws
                // InvalidCastException here and in the setter.
                XmlElement element = (XmlElement)m_PlugInNode;

                string exclude = element.GetAttribute("Excluded");

                // A missing attribute makes GetAttribute return an empty string, which reads as
                // not excluded. Any casing of "true" counts as excluded.
                bool result = string.Equals(exclude, "true", StringComparison.InvariantCultureIgnoreCase);

                return result;
            }
            
            set
            {
                XmlElement element = (XmlElement)m_PlugInNode;

                bool excluded = value;

                // Always written in lower case, "true" or "false", which the case-insensitive
                // getter reads back consistently.
                element.SetAttribute("Excluded", excluded.ToString(CultureInfo.InvariantCulture).ToLowerInvariant());
            }
		}

		public bool HasError
		{
			get { return m_HasError; }
		}

		public string ErrorMessage
		{
			get { return m_ErrorMessage; }
		}

		public bool HasWarnings
		{
			get { return m_HasWarnings; }
		}

		public string HtmlFile
		{
			get { return m_HtmlFile; }
		}

		public string LoadPath
		{
			get { return m_LoadPath; }
		}

		public string TypeName
		{
			get { return m_TypeName; }
		}

        public IPlugInRendering PlugInRenderer
        {
            get
            {
                return m_Renderer;
            }
        }
    }
}
