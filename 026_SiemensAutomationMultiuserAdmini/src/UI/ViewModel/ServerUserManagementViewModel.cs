/*
 * Provides the server-wide user management view. It adds a display name taken from the server
 * address and creates each role's view model through the factory, with this instance as the
 * parent. Loading the server is passed to the base class through serverLoader.
 */
namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    using System;

    using Siemens.Automation.Multiuser.Communication;
    using Siemens.Automation.Portal.Server.Administration.ViewModel;

    /// <summary>
    /// A user management is responsible for displaying and managing all roles of a user management entity.
    /// </summary>
    public class ServerUserManagementViewModel : UserManagementViewModel<ServerRoleViewModel, IServerRole>
    {
        private readonly IViewModelFactory m_ViewModelFactory;
        private readonly ServerAddress m_ServerAddress;

        public string ServerName
        {
            get { return this.m_ServerAddress.GetDisplayName(); }
        }

        public ServerUserManagementViewModel(
            IViewModelFactory viewModelFactory,
            ServerAddress serverAddress,
            Func<IServer> serverLoader)
            : base(serverLoader)
        {
            if (viewModelFactory == null)
            {
                throw new ArgumentNullException("viewModelFactory");
            }

            if (serverAddress == null)
            {
                throw new ArgumentNullException("serverAddress");
            }

            this.m_ViewModelFactory = viewModelFactory;
            this.m_ServerAddress = serverAddress;
        }

        protected override ServerRoleViewModel CreateRoleViewModel(IRole role)
        {
            // Passing this instance as the parent gives each role the shared selected user and the
            // reload command that runs after its changes.
            return this.m_ViewModelFactory.CreateServerRoleViewModel(role, this);
        }
    }
}
