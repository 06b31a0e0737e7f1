/*
 * Represents one revision of a project's history, built from a HistoryData record. The constructor
 * decodes the record's custom JSON and then runs Load, which makes three facade calls: workspace
 * data, retention state and note support. Display properties prefer the decoded custom data and
 * fall back to workspace data or defaults. Retain, release and note operations address the owning
 * project, and communication faults surface as administration exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ninject.Syntax;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Portal.Server.Administration;
using Siemens.Automation.Portal.Server.Administration.History;

namespace Siemens.Automation.Multiuser.Administration.History
{
    internal class HistoryEntry : IHistoryEntry
    {
        private readonly IResolutionRoot m_ResolutionRoot;
        private readonly ICommunicationFacade m_CommunicationFacade;
        private readonly HistoryData m_HistoryData;
        private readonly CustomHistoryData m_CustomHistoryData;
        /// <summary>
        /// Not readonly, because LoadWorkspaceData assigns it from a method rather than the
        /// constructor. It is null when the workspace is not found.
        /// </summary>
        private WorkspaceData m_WorkspaceData;

        public HistoryEntry(IResolutionRoot resolutionRoot, ICommunicationFacade communicationFacade, IProjectHistory projectHistory, HistoryData historyData)
        {
            if (resolutionRoot == null)
            {
                throw new ArgumentNullException("resolutionRoot");
            }
            if (communicationFacade == null)
            {
                throw new ArgumentNullException("communicationFacade");
            }
            if (projectHistory == null)
            {
                throw new ArgumentNullException("projectHistory");
            }
            if (historyData == null)
            {
                throw new ArgumentNullException("historyData");
            }

            m_ResolutionRoot = resolutionRoot;
            m_CommunicationFacade = communicationFacade;
            ProjectHistory = projectHistory;
            m_HistoryData = historyData;
            // Null when CustomData is empty or does not map, so every property that reads it
            // checks for null.
            m_CustomHistoryData = CustomHistoryData.FromHistoryData(historyData);
            // Runs last, because the loaders read ProjectHistory and m_HistoryData, which must
            // already be set.
            Load();
        }

        public IChangeSet GetChangeSet()
        {
            // Each call creates a new change set; the entry does not cache one.
            return m_ResolutionRoot.CreateChangeSet(ProjectHistory.Project.Address, Revision);
        }

        public IProjectHistory ProjectHistory
        {
            get;
            private set;
        }

        public int Revision
        {
            get { return m_HistoryData.Revision; }
        }

        public string ComputerName
        {
            get
            {
                // Without custom data, the computer recorded for the workspace is used; the result
                // is null when neither source exists.
                return m_CustomHistoryData != null ? m_CustomHistoryData.ComputerName : m_WorkspaceData?.InitData?.ComputerName;
            }
        }

        public string UserName
        {
            get
            {
                return m_CustomHistoryData != null ? m_CustomHistoryData.UserName : null;
            }
        }

        public DateTime DateTime
        {
            get
            {
                // Without custom data, this is default(DateTime), which is DateTime.MinValue.
                return m_CustomHistoryData?.DateTime ?? new DateTime();
            }
        }

        public string Comment
        {
            get
            {
                return m_CustomHistoryData?.Text;
            }
        }

        public string ProjectVersion
        {
            get
            {
                return m_CustomHistoryData?.ProjectVersion;
            }
        }

        public void RetainRevision()
        {
            // The lock owner returned by AcquireLock is passed to the server. The finally block
            // releases the lock even when the facade call fails.
            var lockOwner = ProjectHistory.Project.AcquireLock();
            try
            {
                m_CommunicationFacade.RetainRevision(lockOwner, Revision);
            }
            catch (CommunicationFaultException ex)
            {
                throw ExceptionConverter.ToAdministrationException(ex);
            }
            finally
            {
                ProjectHistory.Project.ReleaseLock();
            }
            // Refreshing after the lock is released means Availability reflects the server's
            // IsRetained flag. On a fault, this line is skipped and the old value stays.
            LoadAvailability();
        }

        public void ReleaseRevision()
        {
            // Unlike RetainRevision, the value returned by AcquireLock is not used. The request is
            // addressed with a WorkspaceAddress built from a fixed id and the project address.
            ProjectHistory.Project.AcquireLock();
            try
            {
                var serverAccess = new WorkspaceAddress(0, ProjectHistory.Project.Address);
                m_CommunicationFacade.ReleaseRevision(serverAccess, Revision);
            }
            catch (CommunicationFaultException ex)
            {
                throw ExceptionConverter.ToAdministrationException(ex);
            }
            finally
            {
                ProjectHistory.Project.ReleaseLock();
            }
            LoadAvailability();
        }

        public Availability Availability
        {
            get;
            private set;
        }

        public bool CanAddNote
        {
            get;
            private set;
        }

        public void AddNote(string text)
        {
            try
            {
                // The note is stored under the user name of the account running this process and
                // the current UTC time. CanAddNote is not checked first.
                m_CommunicationFacade.AddRevisionNote(ProjectHistory.Project.Address, Revision, Environment.UserName, DateTime.UtcNow, text);
            }
            catch (CommunicationFaultException ex)
            {
                throw ExceptionConverter.ToAdministrationException(ex);
            }
        }

        /// <summary>
        /// Reads the notes of this revision page by page until the server has no more.
        /// </summary>
        public IEnumerable<INote> GetNotes()
        {
            try
            {
                var notes = new List<INote>();
                long syncPosition = 0;
                while (true)
                {
                    var page = m_CommunicationFacade.GetRevisionNotes(ProjectHistory.Project.Address, Revision, syncPosition);
                    notes.AddRange(page.Notes.Select(note => new Note(note)));
                    // Every page is collected before anything is returned, so a fault part way
                    // through gives no partial list. For example, two pages return once the second
                    // reports HasMore false.
                    if (!page.HasMore)
                    {
                        return notes;
                    }
                    syncPosition = page.LastSyncPosition;
                }
            }
            catch (CommunicationFaultException ex)
            {
                throw ExceptionConverter.ToAdministrationException(ex);
            }
        }

        private void Load()
        {
            LoadWorkspaceData();
            LoadAvailability();
            LoadCanAddNote();
        }

        private void LoadWorkspaceData()
        {
            try
            {
                m_WorkspaceData = m_CommunicationFacade.GetWorkspaceData(new WorkspaceAddress(m_HistoryData.WorkspaceId, ProjectHistory.Project.Address));
            }
            catch (WorkspaceNotFoundException)
            {
                // A workspace the server cannot find is not an error; ComputerName then relies on
                // custom data alone.
                m_WorkspaceData = null;
            }
            catch (CommunicationFaultException ex)
            {
                throw ExceptionConverter.ToAdministrationException(ex);
            }
        }

        private void LoadAvailability()
        {
            try
            {
                // Fetches the whole revision list and picks this revision. If the revision is
                // missing, the result is Unavailable; if it is present with IsRetained true,
                // Retained; otherwise, Available.
                var revisionInfo = m_CommunicationFacade.GetRevisionInfos(ProjectHistory.Project.Address)
                    .FirstOrDefault(rev => rev.Number == Revision);
                if (revisionInfo == null)
                {
                    Availability = Availability.Unavailable;
                }
                else
                {
                    Availability = revisionInfo.IsRetained ? Availability.Retained : Availability.Available;
                }
            }
            catch (CommunicationFaultException ex)
            {
                throw ExceptionConverter.ToAdministrationException(ex);
            }
        }

        private void LoadCanAddNote()
        {
            try
            {
                // Note support is read once, at construction, and is not refreshed later.
                CanAddNote = m_CommunicationFacade.CanGetOrAddRevisionNotes(ProjectHistory.Project.Address);
            }
            catch (CommunicationFaultException ex)
            {
                throw ExceptionConverter.ToAdministrationException(ex);
            }
        }
    }
}
