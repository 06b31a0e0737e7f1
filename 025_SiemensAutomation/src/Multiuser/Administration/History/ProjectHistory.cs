/*
 * Gives on-demand access to a project's revision history. The constructor reads the last revision
 * number once. Entries are loaded lazily from the server in blocks of s_RangeSize revisions,
 * wrapped by the resolution root and cached for the life of this object. Revisions in a fetched
 * block that the server did not return get placeholder entries, so each number from the block
 * start up to LastRevision resolves to an entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ninject.Syntax;
using Siemens.Automation.Multiuser.Communication;

namespace Siemens.Automation.Multiuser.Administration.History
{
    internal class ProjectHistory : IProjectHistory
    {
        private const int s_RangeSize = 100;
        /// <summary>
        /// Cache of loaded entries keyed by revision number. It is only accessed under lock(this)
        /// and is never cleared.
        /// </summary>
        private readonly Dictionary<int, IHistoryEntry> m_LoadedEntries = new Dictionary<int, IHistoryEntry>();
        private readonly ICommunicationFacade m_CommunicationFacade;
        private readonly IResolutionRoot m_ResolutionRoot;

        public ProjectHistory(ICommunicationFacade communicationFacade, IResolutionRoot resolutionRoot, IProject project)
        {
            if (communicationFacade == null)
            {
                throw new ArgumentNullException("communicationFacade");
            }
            if (resolutionRoot == null)
            {
                throw new ArgumentNullException("resolutionRoot");
            }
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }
            m_CommunicationFacade = communicationFacade;
            m_ResolutionRoot = resolutionRoot;
            Project = project;
            // LastRevision is fixed here, so revisions checked in later are neither enumerated nor
            // reachable through GetEntry on this instance.
            LastRevision = LoadLastRevision();
        }

        public IProject Project
        {
            get;
            private set;
        }

        public IEnumerable<IHistoryEntry> Entries
        {
            get
            {
                // Lazy and newest first. For example, with LastRevision 250 it yields 250 down to
                // 1, and reading the first item already fetches the block starting at 200.
                // Revision 0 is never enumerated.
                for (var revision = LastRevision; revision > 0; revision--)
                {
                    yield return LoadHistoryEntry(revision);
                }
            }
        }

        public IHistoryEntry GetEntry(int revision)
        {
            // Only numbers above LastRevision are rejected here; lower numbers go straight to the
            // loader.
            if (revision > LastRevision)
            {
                throw new RevisionUnavailableException(string.Format("Could not find revision {0}", revision));
            }
            return LoadHistoryEntry(revision);
        }

        public void ExportToFile(string path, IEnumerable<int> revisions = null)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            // The export uses a separately created exporter and does not read the cached entries.
            var exporter = m_ResolutionRoot.CreateProjectHistoryExporter(Project.Address);
            exporter.ExportToFile(path, revisions);
        }

        public int LastRevision { get; private set; }

        private int LoadLastRevision()
        {
            try
            {
                // Only the last revision number is kept from the project state.
                return m_CommunicationFacade.GetProjectState(Project.Address).LastRevision;
            }
            catch (CommunicationFaultException ex)
            {
                throw ExceptionConverter.ToAdministrationException(ex);
            }
        }

        private IHistoryEntry LoadHistoryEntry(int revision)
        {
            // The first check reads the dictionary under the lock; the second check inside the
            // lock prevents a duplicate load.
            bool loaded;
            lock (this)
            {
                loaded = m_LoadedEntries.ContainsKey(revision);
            }
            if (!loaded)
            {
                lock (this)
                {
                    if (!m_LoadedEntries.ContainsKey(revision))
                    {
                        //This will increase the number of historyEntries by s_RangeSize, use 100 as default
                        var start = (revision / s_RangeSize) * s_RangeSize;
                        // Integer division rounds down to the block start; for example, revision
                        // 257 gives start 200 and end 300.
                        var end = start + s_RangeSize;
                        try
                        {
                            // Whether end is inclusive depends on GetHistory. An entry already
                            // present that comes back again, for example revision 300 after the
                            // block from 200 to 300 added it, is replaced.
                            var history = m_CommunicationFacade.GetHistory(Project.Address, start, end);
                            foreach (var item in history)
                            {
                                m_LoadedEntries[item.Revision] = m_ResolutionRoot.CreateHistoryEntry(this, item);
                            }
                        }
                        catch (CommunicationFaultException ex)
                        {
                            // Entries the loop added before the fault stay cached, and no
                            // placeholders are created for this block.
                            throw ExceptionConverter.ToAdministrationException(ex);
                        }
                        // Adds placeholders from start to end minus 1 without passing
                        // LastRevision. For example, block 200 with LastRevision 250 only
                        // considers 200 to 250 and fills the numbers the server did not return.
                        for (var transEnd = start; transEnd < end && transEnd <= LastRevision; transEnd++)
                        {
                            if (!m_LoadedEntries.ContainsKey(transEnd))
                            {
                                m_LoadedEntries.Add(transEnd, new DummyHistoryEntry(this, transEnd));
                            }
                        }
                    }
                }
            }
            lock (this)
            {
                // Read under the lock again, because another thread may be adding to the
                // dictionary at the same time.
                return m_LoadedEntries[revision];
            }
        }
    }
}
