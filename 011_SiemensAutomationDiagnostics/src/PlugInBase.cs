using System;
using System.ComponentModel;
using System.Resources;
using System.Xml.XPath;

namespace Siemens.Automation.Diagnostics
{
	public abstract class PlugInBase : IPlugInDescription
	{
		#region Constructor
		
		/// <summary>
		/// Constructor
		/// </summary>
		protected PlugInBase()
		{
		}
		#endregion

		#region Protected members

		protected abstract ResourceManager ResourceManager { get; }
		
		/// <summary>
		/// Virtual method to get friendly name string
		/// </summary>
		/// <returns>full name of the plugin type</returns>
		protected virtual string GetFriendlyName()
		{
			return GetType().FullName;
		}

		/// <summary>
		/// Uses the set value when it is non-empty, otherwise the resource string, otherwise the
		/// type's full name. The result is cached, so a later resource change is not seen until
		/// SetTooltip is called with null or an empty string.
		/// </summary>
		protected virtual string GetTooltip()
		{
			if (m_ToolTip == null || m_ToolTip.Length == 0)
			{
				if (ResourceManager != null)
				{
					// If the PlugIn has a ToolTip string set in the resource manager, use it.
					try
					{
						// GetString returns null when the key is missing, which falls through to
						// the type-name default.
						m_ToolTip = ResourceManager.GetString(m_ToolTipResourceKey);
					}
					catch (MissingManifestResourceException)
					{
						m_ToolTip = null;
					}
				}
				if (m_ToolTip == null)
				{
					// Use the FullName of the type as default ToolTip
					m_ToolTip = GetType().FullName;
				}
			}
			return m_ToolTip;
		}

		
		/// <summary>
		/// This uses the same lookup order and caching as GetTooltip, with the resource key
		/// "HeadingDisplayName".
		/// </summary>
		protected virtual string GetDisplayName()
		{
			if (m_DisplayName == null || m_DisplayName.Length == 0)
			{
				if (ResourceManager != null)
				{
					// If the PlugIn has a DisplayName string set in the resource manager, use it.
					try
					{
						m_DisplayName = ResourceManager.GetString(m_DisplayNameResourceKey);
					}
					catch (MissingManifestResourceException)
					{
						m_DisplayName = null;
					}
				}
				if (m_DisplayName == null)
				{
					// Use the FullName of the type as default DisplayName
					m_DisplayName = GetType().FullName;
				}
			}
			return m_DisplayName;
		}
		/// <summary>
		/// Virtual method to get Short Description string
		/// </summary>
		/// <returns>string that should be shown in plugin list</returns>
		protected virtual string GetShortDescription()
		{
			if (m_ShortDescription == null || m_ShortDescription.Length == 0)
			{
				if (ResourceManager != null)
				{
					// If the PlugIn has a ShortDescription string set in the resource manager, use it.
					try
					{
						m_ShortDescription = ResourceManager.GetString(m_ShortDescriptionResourceKey);
					}
					catch (MissingManifestResourceException)
					{
						m_ShortDescription = null;
					}
				}
				if (m_ShortDescription == null)
				{
					// Use the FullName of the type as default ShortDescription
					m_ShortDescription = GetType().FullName;
				}
			}
			return m_ShortDescription;
		}

		/// <summary>
		/// Virtual method to get long description.
		/// </summary>
		/// <returns>resources from ressource manager, current culture</returns>
		protected virtual string GetDetailedDescription()
		{
			if (m_DetailedDescription == null || m_DetailedDescription.Length == 0)
			{
				if (ResourceManager != null)
				{
					// If the PlugIn has a DetailedDescription set in the resource manager, use it.
					try
					{
						m_DetailedDescription = ResourceManager.GetString(m_DetailedDescriptionResourceKey);
					}
					catch (MissingManifestResourceException)
					{
						m_DetailedDescription = null;
					}
				}
				if (m_DetailedDescription == null)
				{
					// Use the FullName of the type as default DetailedDescription
					m_DetailedDescription = GetType().FullName;
				}
			}
			return m_DetailedDescription;
		}

		/// <summary>
		/// Returns true only when the attribute, in no namespace, equals "True" ignoring case. It
		/// returns false for a null node, an empty name, a missing attribute, or any other value.
		/// </summary>
		protected static bool IsAttributeSet(IXPathNavigable node, string attributeName)
		{
			bool result = false;

			if (node != null && attributeName != null && attributeName.Length > 0)
			{
				// Get the attribute of the node to check if it is set or not

				string state = node.CreateNavigator().GetAttribute(attributeName, String.Empty);

				// GetAttribute returns an empty string, not null, when the attribute is absent.
				if (state.Length > 0)
				{
					result = String.Equals(bool.TrueString, state, StringComparison.InvariantCultureIgnoreCase);
				}
			}

			return result;
		}
		#endregion

		#region IPlugInDescription Members

		/// <summary>
		/// String containing the display name of the plugin
		/// </summary>
		public string DisplayName
		{
			// Each read can query the ResourceManager until a non-empty value has been cached.
			get
			{
				return GetDisplayName();
			}
		}

		/// <summary>
		/// String containing the detailed description of the plugin
		/// </summary>
		public string DetailedDescription
		{
			get
			{
				return GetDetailedDescription();
			}
		}

		/// <summary>
		/// String containing the shortdescription of the plugin that will be displayed within the list
		/// </summary>
		public string ShortDescription
		{
			get
			{
				return GetShortDescription();
			}
		}

		/// <summary>
		/// String containing the tooltip of the plugin that will be displayed
		/// </summary>
		public string TooltipText
		{
			get
			{
				return GetTooltip();
			}
		}

		/// <summary>
		/// String containing the friendly name of the plugin
		/// </summary>
		public string FriendlyName
		{
			get
			{
				return GetFriendlyName();
			}
		}

		/// <summary>
		/// Sets the tooltip of the plugin that will be displayed
		/// </summary>
		public void SetTooltip(string tooltip)
		{
			m_ToolTip = tooltip;
		}

		/// <summary>
		/// Sets the display name of the plugin
		/// </summary>
		public void SetDisplayName(string displayName)
		{
			m_DisplayName = displayName;
		}

		/// <summary>
		/// Sets the shortdescription of the plugin that will be displayed within the list
		/// </summary>
		public void SetShortDescription(string shortDescription)
		{
			m_ShortDescription = shortDescription;
		}

		/// <summary>
		/// Sets the detailed description of the plugin
		/// </summary>
		public void SetDetailedDescription(string detailedDescription)
		{
			m_DetailedDescription = detailedDescription;
		}

		#endregion

		#region Private member variables

		private const string m_DetailedDescriptionResourceKey = "MsgDetailedDescription";
		private const string m_ShortDescriptionResourceKey = "MsgShortDescription";
		private const string m_ToolTipResourceKey = "Tooltip";
		private const string m_DisplayNameResourceKey = "HeadingDisplayName";

		private string m_DetailedDescription;
		private string m_ShortDescription;
		private string m_ToolTip;
		private string m_DisplayName;

		#endregion
	}
}
