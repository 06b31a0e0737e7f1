/*
 * Builds one Revision element numbered by its revision. Optional metadata attributes are added
 * only for non-null values, and at most one change set writer is allowed per revision. The element
 * is appended to the parent on Dispose, so revisions appear in the parent in the order their
 * writers are disposed.
 */
using System;

using System.Xml.Linq;

namespace Siemens.Automation.Portal.Server.Administration.History.Export.Xml
{
	internal sealed class XmlRevisionWriter : IRevisionWriter
	{
		private readonly XElement m_ParentElement;
		private readonly XElement m_RevisionElement;
		private bool m_ChangeSetAdded;

		public XmlRevisionWriter(XElement parentElement, int revision)
		{
			if (parentElement == null)
			{
				throw new ArgumentNullException(nameof(parentElement));
			}

			// Revision numbers start at 1, matching the range the exporter enumerates.
			if (revision <= 0)
			{
				throw new ArgumentOutOfRangeException(nameof(revision));
			}

			m_ParentElement = parentElement;

			m_RevisionElement = new XElement("Revision");
			m_RevisionElement.Add(new XAttribute("number", revision));
		}

		/// <summary>
		/// Calling any Write method twice with non-null values throws, because XElement rejects a
		/// duplicate attribute name.
		/// </summary>
		public void WriteComment(string comment)
		{
			if (comment != null)
			{
				m_RevisionElement.Add(new XAttribute("comment", comment));
			}
		}

		public void WriteCreationDate(DateTime? creationDate)
		{
			if (creationDate != null)
			{
				// The date is converted to UTC and written in round-trip ISO 8601 form.
				// ToUniversalTime treats a value of unspecified kind as local time.
				m_RevisionElement.Add(new XAttribute("creationDate", creationDate.Value.ToUniversalTime().ToString("o")));
			}
		}

		public void WriteCreatedBy(string createdBy)
		{
			if (createdBy != null)
			{
				m_RevisionElement.Add(new XAttribute("createdBy", createdBy));
			}
		}

		public void WriteComputerName(string computerName)
		{
			if (computerName != null)
			{
				m_RevisionElement.Add(new XAttribute("computerName", computerName));
			}
		}

		public void WriteProjectVersion(string projectVersion)
		{
			if (projectVersion != null)
			{
				m_RevisionElement.Add(new XAttribute("projectVersion", projectVersion));
			}
		}

        public IChangeSetWriter BeginChangeSet()
        {
            // The flag is set as soon as a change set writer is handed out, so a second call
            // throws even if the first writer added nothing.
            if (m_ChangeSetAdded)
            {
                throw new InvalidOperationException("A changeset has already been added to the revision");
            }

            m_ChangeSetAdded = true;
            return new XmlChangeSetWriter(m_RevisionElement);
        }

        public void Dispose()
        {
            m_ParentElement.Add(m_RevisionElement);
        }
    }
}
