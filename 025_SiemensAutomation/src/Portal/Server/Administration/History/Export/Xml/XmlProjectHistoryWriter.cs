/*
 * Builds an in-memory XML document for a project's history. Its ProjectHistory root carries the
 * format version, the server and the project name. BeginRevision hands out one revision writer per
 * revision number, and each appends a Revision element to that root. Nothing touches the disk
 * until Dispose, which creates the target directory if needed and saves the whole document.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Xml.Linq;

using Siemens.Automation.Multiuser.Administration;

namespace Siemens.Automation.Portal.Server.Administration.History.Export.Xml
{
	internal sealed class XmlProjectHistoryWriter : IProjectHistoryWriter
	{
		private const int s_Version = 1;

		private readonly string m_Path;
		private readonly XDocument m_Document;
		private readonly XElement m_RootElement;
		/// <summary>
		/// Keeps the same revision number from being started twice in one document, since a repeat
		/// throws before any writer is created.
		/// </summary>
		private readonly HashSet<int> m_Revisions = new HashSet<int>();

		public XmlProjectHistoryWriter(string path, Uri server, string projectName)
		{
			if (path == null)
			{
				throw new ArgumentNullException(nameof(path));
			}

			if (server == null)
			{
				throw new ArgumentNullException(nameof(server));
			}

			if (string.IsNullOrWhiteSpace(path))
			{
				throw new ArgumentException("Value must not be empty or whitespace", nameof(path));
			}

			if (projectName == null)
			{
				throw new ArgumentNullException(nameof(projectName));
			}

			if (string.IsNullOrWhiteSpace(projectName))
			{
				throw new ArgumentException("Value must not be empty or whitespace", nameof(projectName));
			}

			m_Path = path;
			m_RootElement = new XElement("ProjectHistory");
			m_Document = new XDocument(
				new XDeclaration("1.0", "UTF-8", "yes"),
				m_RootElement);

			m_RootElement.Add(new XAttribute("version", s_Version));
			m_RootElement.Add(new XAttribute("server", server));
			m_RootElement.Add(new XAttribute("projectName", projectName));
		}

		public IRevisionWriter BeginRevision(int revision)
		{
			if (m_Revisions.Contains(revision))
			{
				throw new InvalidOperationException($"Revision {revision} was already added to the history");
			}

			m_Revisions.Add(revision);
			return new XmlRevisionWriter(m_RootElement, revision);
		}

		public void Dispose()
		{
			try
			{
				// A bare file name has an empty directory part, so no directory is created and the
				// file is saved relative to the current directory.
				string directory = Path.GetDirectoryName(m_Path);
				if (!string.IsNullOrEmpty(directory))
				{
					Directory.CreateDirectory(directory);
				}
				m_Document.Save(m_Path);
			}
			catch (IOException ex)
			{
				// Only IOException is wrapped. Other failures, such as
				// UnauthorizedAccessException, propagate unchanged.
				throw new HistoryExportFailedAdministrationException("History export failed due to an IO error", ex);
			}
		}
    }
}
