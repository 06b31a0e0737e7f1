/*
 * Creates view models by resolving them from a Ninject kernel and passing caller values as named
 * constructor arguments. Each method resolves one type. The string in each ConstructorArgument is
 * matched against the target constructor's parameter name, so renaming such a parameter breaks the
 * match when the call runs rather than at compile time. Parameters not passed by name are filled
 * from the kernel's bindings, and methods without arguments rely on those bindings entirely.
 */
namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    using System;
    using Siemens.Automation.UI.Common.ViewModel;

    using Ninject;
    using Ninject.Parameters;
    using Ninject.Syntax;
    using Siemens.Automation.Multiuser.Administration.History;
    using Siemens.Automation.Multiuser.Administration.Sessions;
    using Siemens.Automation.Multiuser.Communication;
    using Siemens.Automation.Portal.Server.Administration;
    using Siemens.Automation.Portal.Server.Administration.History;

    /// <summary>
    /// View Model - factory
    /// </summary>
    class ViewModelFactory : IViewModelFactory
    {
        /// <summary>
        /// Only the resolving side of the kernel is needed; this class never registers bindings.
        /// </summary>
        private readonly IResolutionRoot m_Kernel;

        public ViewModelFactory(IResolutionRoot kernel)
        {
            if (kernel == null)
            {
                throw new ArgumentNullException("kernel");
            }

            this.m_Kernel = kernel;
        }

        public MainViewModel CreateMainViewModel()
        {
            // Whether each call returns a new instance or a shared one depends on the kernel's
            // binding scope for the type.
            return this.m_Kernel.Get<MainViewModel>();
        }

        public ServerViewModel CreateServerViewModel(ServerAddress serverAddress)
        {
            return this.m_Kernel.Get<ServerViewModel>(
                new ConstructorArgument("serverAddress", serverAddress));
        }

        public ServerUserManagementViewModel CreateServerUserManagementViewModel(
            ServerAddress serverAddress, 
            Func<IServer> serverLoader)
        {
            // ServerUserManagementViewModel declares serverAddress and serverLoader by these
            // names; its viewModelFactory parameter comes from the kernel.
            return this.m_Kernel.Get<ServerUserManagementViewModel>(
                new ConstructorArgument("serverAddress", serverAddress),
                new ConstructorArgument("serverLoader", serverLoader));
        }

        public ProjectUserManagementViewModel CreateProjectUserManagementViewModel(
            string projectName, 
            Func<IProject> projectLoader)
        {
            return this.m_Kernel.Get<ProjectUserManagementViewModel>(
                new ConstructorArgument("projectName", projectName),
                new ConstructorArgument("projectLoader", projectLoader));
        }

        public ProjectListViewModel CreateProjectListViewModel(
            IServerProvider serverProvider, 
            ServerAddress serverAddress)
        {
            // The names match ProjectListViewModel's serverProvider and serverAddress parameters,
            // and its factory parameter is resolved from the kernel.
            return this.m_Kernel.Get<ProjectListViewModel>(
                new ConstructorArgument("serverProvider", serverProvider),
                new ConstructorArgument("serverAddress", serverAddress));
        }

        public ProjectViewModel CreateProjectViewModel(IServer server, string projectName)
        {
            // ProjectListViewModel calls this once per project name during a load, passing the
            // server that load fetched.
            return this.m_Kernel.Get<ProjectViewModel>(
                new ConstructorArgument("server", server),
                new ConstructorArgument("projectName", projectName));
        }

        public SessionListViewModel CreateSessionListViewModel(IProject project)
        {
            return this.m_Kernel.Get<SessionListViewModel>(
                new ConstructorArgument("project", project));
        }

        public HistoryViewModel CreateHistoryViewModel(IProject project)
        {
            return this.m_Kernel.Get<HistoryViewModel>(
                new ConstructorArgument("project", project));
        }

        public ServerUserViewModel CreateServerUserViewModel(ServerRoleViewModel parentViewModel, IUser user)
        {
            // ServerRoleViewModel.CreateUserViewModel passes itself here. Argument order does not
            // matter, because matching is done by name.
            return this.m_Kernel.Get<ServerUserViewModel>(
                new ConstructorArgument("user", user),
                new ConstructorArgument("parentViewModel", parentViewModel));
        }

        public ProjectUserViewModel CreateProjectUserViewModel(
            ProjectRoleViewModel parentViewModel, IUser user, IProject project)
        {
            return this.m_Kernel.Get<ProjectUserViewModel>(
                new ConstructorArgument("user", user), 
                new ConstructorArgument("project", project), 
                new ConstructorArgument("parentViewModel", parentViewModel));
        }

        public ServerRoleViewModel CreateServerRoleViewModel(
            IRole role,
            ServerUserManagementViewModel parentViewModel)
        {
            // These names bind ServerRoleViewModel's role and parentViewModel parameters, and
            // viewManager, confirmationProvider, userInfo and viewModelFactory come from the
            // kernel. That constructor takes an IServerRole, so the role passed here must be one.
            return this.m_Kernel.Get<ServerRoleViewModel>(
                new ConstructorArgument("role", role),
                new ConstructorArgument("parentViewModel", parentViewModel));
        }

        public ProjectRoleViewModel CreateProjectRoleViewModel(
            ProjectUserManagementViewModel parentViewModel, 
            IRole role)
        {
            // The argument order differs from CreateServerRoleViewModel, which has no effect
            // because each value is matched by its name.
            return this.m_Kernel.Get<ProjectRoleViewModel>(
                new ConstructorArgument("parentViewModel", parentViewModel), 
                new ConstructorArgument("role", role));
        }

        public HistoryEntryViewModel CreateHistoryEntryViewModel(
            HistoryViewModel parentViewModel, 
            IHistoryEntry historyEntry)
        {
            return this.m_Kernel.Get<HistoryEntryViewModel>(
                new ConstructorArgument("parentViewModel", parentViewModel),
                new ConstructorArgument("historyEntry", historyEntry));
        }

        public ChangeSetViewModel CreateChangeSetViewModel(IHistoryEntry historyEntry)
        {
            return this.m_Kernel.Get<ChangeSetViewModel>(
                new ConstructorArgument("historyEntry", historyEntry));
        }
        
        public ChangeViewModel CreateChangeViewModel(IChange change)
        {
            return this.m_Kernel.Get<ChangeViewModel>(
                new ConstructorArgument("change", change));
        }

        public SessionViewModel CreateSessionViewModel(SessionListViewModel parentViewModel, ISession session)
        {
            return this.m_Kernel.Get<SessionViewModel>(
                new ConstructorArgument("parentViewModel", parentViewModel),
                new ConstructorArgument("session", session));
        }

        public AddServerViewModel CreateAddServerViewModel()
        {
            return this.m_Kernel.Get<AddServerViewModel>();
        }

        public MoveSessionArgumentsViewModel CreateMoveSessionArgumentsViewModel()
        {
            return this.m_Kernel.Get<MoveSessionArgumentsViewModel>();
        }

        public LoginDialogViewModel CreateLoginDialogViewModel()
        {
            return this.m_Kernel.Get<LoginDialogViewModel>();
        }
        
        public EditServerViewModel CreateEditServerViewModel(IServer server)
        {
            // The server is the only value passed; every other dependency of the edit view model
            // is resolved by the kernel.
            return this.m_Kernel.Get<EditServerViewModel>(new ConstructorArgument("server", server));
        }

        public MessageBoxViewModel CreateMessageBoxViewModel()
        {
            return this.m_Kernel.Get<MessageBoxViewModel>();
        }
        
        public ServerAlertListViewModel CreateServerAlertListViewModel(IServer server)
        {
            return this.m_Kernel.Get<ServerAlertListViewModel>(new ConstructorArgument("server", server));
        }

        public ProjectAlertListViewModel CreateProjectAlertListViewModel(IProject project)
        {
            return this.m_Kernel.Get<ProjectAlertListViewModel>(new ConstructorArgument("project", project));
        }

        public AlertViewModel CreateAlertViewModel(
            AlertListViewModelBase parentViewModel,
            IAlert alert)
        {
            return this.m_Kernel.Get<AlertViewModel>(
                new ConstructorArgument("parentViewModel", parentViewModel),
                new ConstructorArgument("alert", alert));
        }
        
        public CertificateViewModel CreateCertificateViewModel(CertificateSettingsViewModel parentViewModel, CertificateInfo certificate)
        {
            return this.m_Kernel.Get<CertificateViewModel>(
                new ConstructorArgument("parentViewModel", parentViewModel),
                new ConstructorArgument("certificate", certificate));
        }

        public ConfirmationViewModel CreateConfirmationViewModel(ConfirmationName confirmationName)
        {
            // The confirmation name is passed through so the resolved view model is tied to that
            // one confirmation.
            return this.m_Kernel.Get<ConfirmationViewModel>(
                new ConstructorArgument("confirmationName", confirmationName));
        }


        public AddNoteViewModel CreateAddNoteViewModel()
        {
            return this.m_Kernel.Get<AddNoteViewModel>();
        }
        public NoteViewModel CreateNoteViewModel(INote note)
        {
            return this.m_Kernel.Get<NoteViewModel>(new ConstructorArgument("note", note));
        }

        public RetainRevisionViewModel CreateRetainRevisionViewModel()
        {
            return this.m_Kernel.Get<RetainRevisionViewModel>();
        }
    }
}
