/*
 * Collects the change entries of one revision into a ChangeSet element. The element is attached to
 * the parent revision element only on Dispose, and only if at least one change was added.
 */
using System;
using System.Collections.Generic;

using System.Xml.Linq;

namespace Siemens.Automation.Portal.Server.Administration.History.Export.Xml
{
	internal sealed class XmlChangeSetWriter : IChangeSetWriter
	{
		private readonly XElement m_ParentElement;
		private readonly XElement m_ChangeSetElement;
		/// <summary>
		/// This set only tells whether any change was added. Duplicate object IDs still each
		/// produce their own Change element.
		/// </summary>
		private readonly HashSet<Guid> m_ObjectIds = new HashSet<Guid>();

		public XmlChangeSetWriter(XElement parentElement)
		{
			if (parentElement == null)
			{
				throw new ArgumentNullException(nameof(parentElement));
			}

			m_ParentElement = parentElement;
			m_ChangeSetElement = new XElement("ChangeSet");
		}

		public void AddChange(Guid objectId, string objectName, string change, string objectType)
		{
			m_ObjectIds.Add(objectId);

			XElement changeElement = new XElement("Change");
			// objectId is always written. The name, change and objectType attributes are left out
			// when their values are null rather than written empty.
			changeElement.Add(new XAttribute("objectId", objectId));

			if (objectName != null)
			{
				changeElement.Add(new XAttribute("name", objectName));
			}

			if (change != null)
			{
				changeElement.Add(new XAttribute("change", change));
			}

			if (objectType != null)
			{
				changeElement.Add(new XAttribute("objectType", objectType));
			}

			m_ChangeSetElement.Add(changeElement);
		}

		public void Dispose()
		{
			if (m_ObjectIds.Count > 0)
			{
				m_ParentElement.Add(m_ChangeSetElement);
			}
		}
	}
}
