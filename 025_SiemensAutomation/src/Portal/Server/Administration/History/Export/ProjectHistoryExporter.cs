/*
 * Writes a project's revision history to a file. ExportToFile opens a writer from the factory and
 * works out which revisions to include from the server's last revision and an optional filter. For
 * each revision it pulls the history entry, change data and workspace data from the communication
 * facade, then writes them through nested revision and change set writers. Workspace data is
 * cached for the length of one export, so revisions from the same workspace share a single lookup.
 * Communication faults are converted to administration exceptions at each server call.
 */
using System.Collections.Generic;
using System.Linq;

using Siemens.Automation.Portal.Server.Administration.BL;
using Siemens.Automation.Multiuser.Administration;
using Siemens.Automation.Multiuser.Administration.History;
using Siemens.Automation.Multiuser.Communication;

namespace Siemens.Automation.Portal.Server.Administration.History.Export
{
	internal class ProjectHistoryExporter : IProjectHistoryExporter
	{
		private readonly IProjectHistoryWriterFactory m_WriterFactory;
		private readonly ICommunicationFacade m_CommunicationFacade;
		private readonly ProjectAddress m_ProjectAddress;

		public ProjectHistoryExporter(IProjectHistoryWriterFactory writerFactory, ICommunicationFacade communicationFacade, ProjectAddress projectAddress)
		{
			if (writerFactory == null)
			{
				throw new System.ArgumentNullException("writerFactory");
			}

			if (communicationFacade == null)
			{
				throw new System.ArgumentNullException("communicationFacade");
			}

			if (projectAddress == null)
			{
				throw new System.ArgumentNullException("projectAddress");
			}

			m_WriterFactory = writerFactory;
			m_CommunicationFacade = communicationFacade;
			m_ProjectAddress = projectAddress;
		}

		public void ExportToFile(string path, IEnumerable<int> revisions = null)
		{
			// The cache lives only for this call, so each export starts with fresh workspace data.
			var workspaceDataCache = new Dictionary<int, WorkspaceData>();

			// The using block disposes the writer even when a revision fails midway. For the XML
			// writer, disposal is the step that saves the file.
			using (IProjectHistoryWriter historyWriter = m_WriterFactory.CreateWriter(path, m_ProjectAddress.ServerAddress.Uri, m_ProjectAddress.Name))
			{
				IEnumerable<int> revisionsToExport = GetRevisionsToExport(revisions);
				foreach (int revision in revisionsToExport)
				{
					ExportRevision(workspaceDataCache, historyWriter, revision);
				}
			}
		}

		private IEnumerable<int> GetRevisionsToExport(IEnumerable<int> revisionFilter)
		{
			int lastRevision = GetLastRevision();
			// Revisions are numbered from 1 to lastRevision inclusive. A lastRevision of 0 yields
			// no revisions.
			IEnumerable<int> allRevisions = Enumerable.Range(1, lastRevision);

			if (revisionFilter == null)
			{
				return allRevisions;
			}

			// Filtering the server range keeps the output ascending and drops duplicates and
			// unknown numbers. For example, last revision 5 with filter {7, 3, 3} exports only 3.
			// An empty filter exports nothing, whereas a null filter exports everything.
			var revisionsToExport = new HashSet<int>(revisionFilter);
			return allRevisions.Where(revisionsToExport.Contains);
		}

		private int GetLastRevision()
		{
			try
			{
				ProjectState state = m_CommunicationFacade.GetProjectState(m_ProjectAddress);
				return state.LastRevision;
			}
			catch (CommunicationFaultException ex)
			{
				throw ExceptionConverter.ToAdministrationException(ex);
			}
		}

		private void ExportRevision(IDictionary<int, WorkspaceData> workspaceDataCache, IProjectHistoryWriter historyWriter, int revision)
		{
			WorkspaceData workspaceData;
			ChangeData[] changeData;
			CustomHistoryData historyData;
			try
			{
				// Single throws unless the history query for this one-revision span returns
				// exactly one entry.
				var history = m_CommunicationFacade.GetHistory(m_ProjectAddress, revision, revision + 1).Single();
				workspaceData = GetWorkspaceData(workspaceDataCache, history.WorkspaceId);
				changeData = GetChangeData(revision);
				historyData = CustomHistoryData.FromHistoryData(history);
			}
			catch (CommunicationFaultException ex)
			{
				throw ExceptionConverter.ToAdministrationException(ex);
			}

			// All server data is fetched before BeginRevision, so a communication failure never
			// leaves a half-written revision.
			using (IRevisionWriter revisionWriter = historyWriter.BeginRevision(revision))
			{
				revisionWriter.WriteCreationDate(historyData?.DateTime);
				revisionWriter.WriteCreatedBy(historyData?.UserName);
				// The history entry's computer name wins; otherwise the workspace's init data
				// supplies it. A null history entry, workspace or init data makes the value null,
				// and nothing is written.
				revisionWriter.WriteComputerName(historyData?.ComputerName ?? workspaceData?.InitData?.ComputerName);
				revisionWriter.WriteComment(historyData?.Text);
				revisionWriter.WriteProjectVersion(historyData?.ProjectVersion);
				using (IChangeSetWriter changeSetWriter = revisionWriter.BeginChangeSet())
				{
					foreach (ChangeData change in changeData)
					{
						changeSetWriter.AddChange(change.ObjectId, change.ObjectName, change.ChangeType.ToString(), change.ObjectType);
					}
				}
			}
		}

		private WorkspaceData GetWorkspaceData(IDictionary<int, WorkspaceData> cache, int workspaceId)
		{
			try
			{
				// The server may report a workspace as not found. It is then cached as null, so
				// later revisions do not request it again and the computer name fallback yields
				// null.
				return cache.GetOrAdd(
					workspaceId,
					id =>
					{
						try
						{
							return m_CommunicationFacade.GetWorkspaceData(new WorkspaceAddress(workspaceId, m_ProjectAddress));
						}
						catch (WorkspaceNotFoundException)
						{
							return null;
						}
					});
			}
			catch (CommunicationFaultException ex)
			{
				throw ExceptionConverter.ToAdministrationException(ex);
			}
		}

		private ChangeData[] GetChangeData(int revision)
		{
			try
			{
				return m_CommunicationFacade.GetFullChangeData(m_ProjectAddress, revision);
			}
			catch (CommunicationFaultException ex)
			{
				throw ExceptionConverter.ToAdministrationException(ex);
			}
		}
	}
}
