using System;
using Siemens.Automation.Multiuser.Administration.Sessions;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Portal.Server.Administration;
using Siemens.Automation.Portal.Server.Administration.History;
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    /// <summary>
    /// Interface for creation of different ViewModels.
    /// </summary>
    public interface IViewModelFactory
    {
        /// <summary>
        /// Creates a main ViewModel.
        /// </summary>
        /// <returns>Returns a main ViewModel.</returns>
        MainViewModel CreateMainViewModel();

        /// <summary>
        /// Creates a ServerView ViewModel for a given ServerAddress.
        /// </summary>
        /// <param name="serverAddress">ServerAddress for that a ServerView ViewModel should be created.</param>
        /// <returns>Returns a ServerView ViewView for a given ServerAddress.</returns>
        ServerViewModel CreateServerViewModel(ServerAddress serverAddress);

        /// <summary>
        /// Creates a ServerUserManagement ViewModel for a given ServerAddress and a ServerLoader.
        /// </summary>
        /// <param name="serverAddress">ServerAddress for that a ServerUserManagementView is used.</param>
        /// <param name="serverLoader">Function to get a Server object with which the user management is managing the users.</param>
        /// <returns>Returns a ServerUserManagement ViewModel for a given ServerAddress and a ServerLoader.</returns>
        ServerUserManagementViewModel CreateServerUserManagementViewModel(ServerAddress serverAddress, Func<IServer> serverLoader);

        /// <summary>
        /// Creates a ProjectUserManagement ViewModel for a given project name.
        /// </summary>
        /// <param name="projectName">Name of the project for that a ProjectUserManagementView is used.</param>
        /// <param name="projectLoader">Function to get a Project object to the ProjectUserManagement is managing the users of.</param>
        /// <returns>Returns a ProjectUserManagement ViewModel for a given project name.</returns>
        ProjectUserManagementViewModel CreateProjectUserManagementViewModel(string projectName, Func<IProject> projectLoader);

        /// <summary>
        /// Creates a ProjectList ViewModel for a given serveres ServerProvider and ServerAddress.
        /// </summary>
        /// <param name="serverProvider">ServerProvider of which the ProjectList ViewModel gets the projects.</param>
        /// <param name="serverAddress">ServerAddress of the server of which the projects are listed.</param>
        /// <returns>Returns a ProjectList ViewModel for a given Server.</returns>
        ProjectListViewModel CreateProjectListViewModel(IServerProvider serverProvider, ServerAddress serverAddress);

        /// <summary>
        /// Creates a Project ViewModel for a given ProjectExtendedInformation.
        /// </summary>
        /// <param name="server">Server containing the project.</param>
        /// <param name="projectName">Name of the Project of which the project ViewModel is created.</param>
        /// <returns>Returns a Project ViewModel for a given ProjectExtendedInformation.</returns>
        ProjectViewModel CreateProjectViewModel(IServer server, string projectName);

        /// <summary>
        /// Creates a SessionList ViewModel for a given Project.
        /// </summary>
        /// <param name="project">Project of of which the SessionList ViewModel gets the sessions.</param>
        /// <returns>Returns a SessionList ViewModel for a given Project.</returns>
        SessionListViewModel CreateSessionListViewModel(IProject project);

        /// <summary>
        /// Creates a History ViewModel for a given Project.
        /// </summary>
        /// <param name="project">Project of of which the History ViewModel gets the entries.</param>
        /// <returns>Returns a History ViewModel for a given Project.</returns>
        HistoryViewModel CreateHistoryViewModel(IProject project);

        /// <summary>
        /// Creates a ServerUser ViewModel for a given ServerRoleViewModel and a User.
        /// </summary>
        /// <param name="parentViewModel">ServerRoleViewModel containing the ServerUser ViewModel.</param>
        /// <param name="user">User of which the ServerUser ViewModel gets the data.</param>
        /// <returns>Returns a ServerUser ViewModel for a given ServerRoleViewModel and a User.</returns>
        ServerUserViewModel CreateServerUserViewModel(ServerRoleViewModel parentViewModel, IUser user);

        /// <summary>
        /// Creates a ProjectUser ViewModel for a given ProjectRoleViewModel, a User and a project.
        /// </summary>
        /// <param name="parentViewModel">ProjectRoleViewModel containing the ProjectUser ViewModel.</param>
        /// <param name="user">User of which the ProjectUser ViewModel gets the data.</param>
        /// <param name="project">Project of which the ProjectUser ViewModel gets its permission.</param>
        /// <returns>Returns a ProjectUser ViewModel for a given ProjectRoleViewModel, a User and a project.</returns>
        ProjectUserViewModel CreateProjectUserViewModel(ProjectRoleViewModel parentViewModel, IUser user, IProject project);

        /// <summary>
        /// Creates a ServerRole ViewModel for a given Role and a Server.
        /// </summary>
        /// <param name="role">Role of which the ServerRole ViewModel gets the data.</param>
        /// <param name="userManagementViewModel">ServerUserManagementViewModel containing the ServerRole ViewModel.</param>
        /// <returns></returns>
        ServerRoleViewModel CreateServerRoleViewModel(IRole role, ServerUserManagementViewModel userManagementViewModel);

        /// <summary>
        /// Creates a ProjectRole ViewModel for a given Role and a parent container.
        /// </summary>
        /// <param name="parentViewModel">ProjectUserManagement ViewModel containing the ProjectRole ViewModel.</param>
        /// <param name="role">Role of which the ProjectRole ViewModel gets the data.</param>
        /// <returns>Returns a ProjectRole ViewModel for a given Role and a parent container.</returns>
        ProjectRoleViewModel CreateProjectRoleViewModel(ProjectUserManagementViewModel parentViewModel, IRole role);

        /// <summary>
        /// Creates a History-Entry ViewModel for a given parent container and Role.
        /// </summary>
        /// <param name="parentViewModel">History ViewModel </param>
        /// <param name="historyEntry">History-Entry.</param>
        /// <returns>Returns a History-Entry ViewModel for a given parent container and Role.</returns>
        HistoryEntryViewModel CreateHistoryEntryViewModel(HistoryViewModel parentViewModel, IHistoryEntry historyEntry);

        /// <summary>
        /// Creates a ChangeSet ViewModel for a given History Entry.
        /// </summary>
        /// <param name="historyEntry">HistoryEntry containing the ChangeSet.</param>
        /// <returns>Returns a ChangeSet ViewModel for a given Server.</returns>
        ChangeSetViewModel CreateChangeSetViewModel(IHistoryEntry historyEntry);
        
        /// <summary>
        /// Creates a Change ViewModel for a given Change.
        /// </summary>
        /// <param name="change">Change the ViewModel is showing.</param>
        /// <returns>Returns a Change ViewModel for a given Change.</returns>
        ChangeViewModel CreateChangeViewModel(IChange change);

        /// <summary>
        /// Creates a session ViewModel for a given Session.
        /// </summary>        
        /// <param name="parentViewModel">The parent - list of the session. Necessary to access shared information e.g. server.</param>
        /// <param name="session">Session of which its data and session arguments gets displayed.</param>
        /// <returns>Returns SessionViewModel for a given Session.</returns>
        SessionViewModel CreateSessionViewModel(SessionListViewModel parentViewModel, ISession session);

        /// <summary>
        /// Creates an AddServerView ViewModel
        /// </summary>
        /// <returns>Returns an AddServerView ViewModel</returns>
        AddServerViewModel CreateAddServerViewModel();

        /// <summary>
        /// Creates an MoveSessionArgumentsView ViewModel.
        /// </summary>
        /// <returns>Returns an MoveSessionArgumentsView ViewModel</returns>
        MoveSessionArgumentsViewModel CreateMoveSessionArgumentsViewModel();

        /// <summary>
        /// Creates an LoginDialogView ViewModel.
        /// </summary>
        /// <returns>Returns an LoginDialogView ViewModel</returns>
        LoginDialogViewModel CreateLoginDialogViewModel();

        /// <summary>
        /// Creates an EditServerView ViewModel
        /// </summary>
        /// <param name="server">Server to edit.</param>
        /// <returns>Returns an EditServerView ViewModel</returns>
        EditServerViewModel CreateEditServerViewModel(IServer server);
        
        /// <summary>
        /// Creates a MessageBoxView ViewModel
        /// </summary>
        /// <returns>Returns an MessageBoxView ViewModel</returns>
        MessageBoxViewModel CreateMessageBoxViewModel();

        /// <summary>
        /// Creates a ServerAlertList ViewModel for a given server.
        /// </summary>
        /// <param name="server">Server to show alerts from.</param>
        /// <returns>Returns a ServerAlertList ViewModel for a given Server.</returns>
        ServerAlertListViewModel CreateServerAlertListViewModel(IServer server);

        /// <summary>
        /// Creates a ProjectAlertList ViewModel for a given project.
        /// </summary>
        /// <param name="project">Project to show alerts from.</param>
        /// <returns>Returns a ProjectAlertList ViewModel for a given Project.</returns>
        ProjectAlertListViewModel CreateProjectAlertListViewModel(IProject project);

        /// <summary>
        /// Creates an Alert ViewModel for a given Alert.
        /// </summary>
        /// <param name="parentViewModel">Parent ViewModel containing the given Alert.</param>
        /// <param name="alert">Alert to show.</param>
        /// <returns></returns>
        AlertViewModel CreateAlertViewModel(AlertListViewModelBase parentViewModel, IAlert alert);

        /// <summary>
        /// Creates a certificate View Model for a given certificate.
        /// </summary>        
        /// <param name="parentViewModel">Parent ViewModel.</param>
        /// <param name="certificate">Certificate.</param>
        /// <returns></returns>
        CertificateViewModel CreateCertificateViewModel(CertificateSettingsViewModel parentViewModel, CertificateInfo certificate);

        /// <summary>
        /// Create a view model for the given confirmation name
        /// </summary>
        /// <param name="confirmationName">Confirmation name to get the view model for</param>
        /// <returns>The corresponding view model</returns>
        ConfirmationViewModel CreateConfirmationViewModel(ConfirmationName confirmationName);

        /// <summary>
        /// Create a view model for the add note view
        /// </summary>
        /// <returns>The add note view model</returns>
        AddNoteViewModel CreateAddNoteViewModel();

        /// <summary>
        /// Create a view model for a given backend note
        /// </summary>
        /// <param name="note">The backend note</param>
        /// <returns>The corresponding view model</returns>
        NoteViewModel CreateNoteViewModel(INote note);

        /// <summary>
        /// Create a view model for the retain revision view
        /// </summary>
        /// <returns>The retain revision view model</returns>
        RetainRevisionViewModel CreateRetainRevisionViewModel();
    }
}
