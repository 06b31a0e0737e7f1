/*
 * Adds named Item elements under the XML node that the given navigator points to. The navigator's
 * prefix and namespace are captured once, in the constructor. CreateItem inserts each Item as the
 * first child and hands back an ItemWriter on a clone, so the writer's own navigator stays on the
 * parent node.
 */
using System;
using System.Xml.XPath;

namespace Siemens.Automation.Diagnostics
{
	public class ReportWriter : IReportWriter
	{
		public ReportWriter(XPathNavigator navigator)
		{
			if (navigator == null)
			{
				throw new ArgumentNullException("navigator", "Value cannot be null");
			}

			m_Navigator = navigator;

			m_Prefix = m_Navigator.Prefix;

			// Every Item element created later uses this prefix and namespace, as read from the
			// node at construction time.
			m_Namespace = m_Navigator.LookupNamespace(m_Navigator.Prefix);
		}
		#region IReportWriter Members

		public IItemWriter CreateItem(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name", "Value must not be null");
			}

			// Prepend the element which shall be created to the beginning of the navigator

			m_Navigator.PrependChildElement(m_Prefix, "Item", m_Namespace, null);

			// Get the prepended node

			XPathNavigator newNode = m_Navigator.Clone();

			// Prepending makes the new element the first child, so MoveToChild, which lands on the
			// first matching Item, reaches it rather than an older one.
			if (!newNode.MoveToChild("Item", m_Namespace))
			{
				throw new ArgumentException("The given xpath query did not match the created node");
			}

			// Create attribute "Name"

			newNode.CreateAttribute(string.Empty, "Name", string.Empty, name);

			return new ItemWriter(newNode);
		}
		#endregion

		#region Private member variables

		private XPathNavigator m_Navigator;
		private string m_Prefix;
		private string m_Namespace;
		#endregion
	}
}
