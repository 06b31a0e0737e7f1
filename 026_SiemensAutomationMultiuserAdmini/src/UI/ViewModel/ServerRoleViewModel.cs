/*
 * Ties a role to server-level user view models: it builds its users through the factory and starts
 * loading the role's users from its constructor.
 */
namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    using System;

    using Siemens.Automation.Portal.Server.Administration.ViewModel;

    /// <summary>
    /// View Model - server role
    /// </summary>
    public sealed class ServerRoleViewModel : RoleViewModel<ServerRoleViewModel, IServerRole>
    {
        private readonly IViewModelFactory m_ViewModelFactory;

        public ServerRoleViewModel(
            IViewManager viewManager, 
            IConfirmationProvider confirmationProvider,
            IUserInfo userInfo,
            IServerRole role, 
            IViewModelFactory viewModelFactory,
            ServerUserManagementViewModel parentViewModel)
            : base(viewManager, confirmationProvider, userInfo, role, parentViewModel)
        {
            if (viewModelFactory == null)
            {
                throw new ArgumentNullException("viewModelFactory");
            }

            this.m_ViewModelFactory = viewModelFactory;

            // This must come after the factory field is set, because loading ends in
            // CreateUserViewModel, which uses that field.
            this.LoadUsersAsync();
        }

        protected override UserViewModel CreateUserViewModel(IUser user)
        {
            return this.m_ViewModelFactory.CreateServerUserViewModel(this, user);
        }
    }
}
