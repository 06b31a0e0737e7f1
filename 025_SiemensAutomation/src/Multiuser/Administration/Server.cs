/*
 * Stands for one server, known by its address, and turns each property read into a new call
 * through the communication facade, with nothing cached. The reads and the delete go through Call,
 * which rethrows communication faults as administration exceptions. GetProject instead relies on
 * Project.Load and watches it for the not-found exception. Roles, projects and alert managers are
 * built here from the facade, resolution root and user factory this object holds. ProjectDeleted
 * fires both after a successful delete and when loading finds the project gone.
 */
namespace Siemens.Automation.Multiuser.Administration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Ninject.Syntax;

    using Siemens.Automation.Multiuser.Administration.Alerts;
    using Siemens.Automation.Multiuser.Administration.UserManagement;
    using Siemens.Automation.Multiuser.Communication;
    using Siemens.Automation.Portal.Server.Administration;

    /// <summary>
    /// One Multiuser Server as the administration sees it. Every member asks the server again;
    /// communication faults surface as administration exceptions.
    /// </summary>
    internal class Server : IServer
    {
        private readonly ICommunicationFacade m_CommunicationFacade;
        private readonly IResolutionRoot m_ResolutionRoot;
        private readonly IUserFactory m_UserFactory;

        /// <summary>
        /// ServerProvider makes each instance through the kernel and passes the address as a named
        /// constructor argument; the kernel injects the other three.
        /// </summary>
        public Server(ICommunicationFacade communicationFacade, IResolutionRoot resolutionRoot, IUserFactory userFactory, ServerAddress address)
        {
            if (communicationFacade == null)
            {
                throw new ArgumentNullException("communicationFacade");
            }
            if (resolutionRoot == null)
            {
                throw new ArgumentNullException("resolutionRoot");
            }
            if (userFactory == null)
            {
                throw new ArgumentNullException("userFactory");
            }
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            m_CommunicationFacade = communicationFacade;
            m_ResolutionRoot = resolutionRoot;
            m_UserFactory = userFactory;
            Address = address;
        }

        public event EventHandler<ProjectChangedEventArgs> ProjectDeleted;

        public ServerAddress Address { get; }

        public ServerInfo ServerInfo
        {
            get { return Call(() => m_CommunicationFacade.GetServerInfo(Address)); }
        }

        public IEnumerable<string> Projects
        {
            get { return Call(() => m_CommunicationFacade.GetProjects(Address)); }
        }

        public IEnumerable<IRole> Roles
        {
            get
            {
                // The server returns only role names. Each ServerRole is then loaded in turn, so a
                // list of N roles costs one call plus N Load calls. If any Load throws, the whole
                // read ends without a partial list.
                var roleNames = Call(() => m_CommunicationFacade.GetRoles(Address));
                // ToList fixes the role objects first, so the loop loads the same objects that are
                // returned. A lazy Select would build new, unloaded roles on every enumeration.
                var roles = roleNames.Select(name => new ServerRole(m_CommunicationFacade, m_UserFactory, Address, name)).ToList();
                foreach (var role in roles)
                {
                    role.Load();
                }
                return roles;
            }
        }

        /// <summary>
        /// The server offers its alerts to every caller it lets in.
        /// </summary>
        public bool CanGetAlertManager
        {
            get { return true; }
        }

        public IAlertManager GetAlertManager()
        {
            // Each call returns a new manager tied to this server object.
            return new ServerAlertManager(m_ResolutionRoot, m_CommunicationFacade, this);
        }

        /// <summary>
        /// Loads the project; a project the server no longer knows is reported through
        /// ProjectDeleted before the error is passed on.
        /// </summary>
        public IProject GetProject(string name)
        {
            // The project object is built without contacting the server. The server is only asked
            // in Load, so an unknown name shows up only there.
            var project = new Project(m_CommunicationFacade, m_ResolutionRoot, this, name);
            try
            {
                project.Load();
            }
            catch (ProjectNotFoundAdministrationException)
            {
                // The event fires before the rethrow, so listeners can drop the project from their
                // lists while the caller still gets the exception.
                ProjectDeleted?.Invoke(this, new ProjectChangedEventArgs(name));
                throw;
            }
            return project;
        }

        public void DeleteProject(IProject project)
        {
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }

            Call(() => m_CommunicationFacade.DeleteProject(project.Address));
            // This is reached only after the delete call returns. If Call throws, listeners are
            // not told and the exception goes to the caller.
            ProjectDeleted?.Invoke(this, new ProjectChangedEventArgs(project.Name));
        }

        private static T Call<T>(Func<T> call)
        {
            // Only CommunicationFaultException is converted; any other exception from the call
            // passes through unchanged.
            try
            {
                return call();
            }
            catch (CommunicationFaultException ex)
            {
                throw ExceptionConverter.ToAdministrationException(ex);
            }
        }
    }
}
