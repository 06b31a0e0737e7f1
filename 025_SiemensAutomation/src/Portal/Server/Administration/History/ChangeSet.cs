/*
 * Represents one project revision. Its change list is fetched from the server through the
 * communication facade only when Changes is first read. The fetched ChangeData items are wrapped
 * as Change adapters and kept in a Lazy list, so later reads reuse the same list.
 */
using System.Collections.Generic;
using System.Linq;

using Siemens.Automation.Multiuser.Administration;
using Siemens.Automation.Multiuser.Communication;

namespace Siemens.Automation.Portal.Server.Administration.History
{
    internal class ChangeSet : IChangeSet
    {
        private readonly ICommunicationFacade m_CommunicationFacade;
        private readonly ProjectAddress m_ProjectAddress;
        private readonly System.Lazy<List<IChange>> m_Changes;

        public int Revision { get; }

        public IEnumerable<IChange> Changes
        {
            get { return m_Changes.Value; }
        }

        public ChangeSet(ICommunicationFacade communicationFacade, ProjectAddress projectAddress, int revision)
        {
            if (communicationFacade == null)
            {
                throw new System.ArgumentNullException("communicationFacade");
            }

            if (projectAddress == null)
            {
                throw new System.ArgumentNullException("projectAddress");
            }

            Revision = revision;
            m_CommunicationFacade = communicationFacade;
            m_ProjectAddress = projectAddress;
            // Lazy defers the server call. With the default thread-safety mode, the load runs at
            // most once even under concurrent reads, and an exception from it is cached and
            // rethrown on later reads.
            m_Changes = new System.Lazy<List<IChange>>(LoadChanges);
        }

        private List<IChange> LoadChanges()
        {
            try
            {
                return
                    m_CommunicationFacade
                    .GetFullChangeData(m_ProjectAddress, Revision)
                    .Select(c => new Siemens.Automation.Portal.Server.Administration.History.Change(c))
                    .Cast<IChange>()
                    .ToList();
            }
            catch (CommunicationFaultException ex)
            {
                // Callers never see the communication fault; the converted administration
                // exception is thrown in its place.
                throw ExceptionConverter.ToAdministrationException(ex);
            }
        }
    }
}
