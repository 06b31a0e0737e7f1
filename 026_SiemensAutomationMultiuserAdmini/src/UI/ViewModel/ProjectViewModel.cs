/*
 * Presents one server project as an expandable tree node. Its children are the user management,
 * session list and history view models, plus an alert list when the project supports one. Loading
 * is lazy: the first read of Project, or the first expansion, calls EnsureIsLoaded, which starts
 * LoadAsync once. LoadAsync fetches the project by name in the background, sets Project, copies
 * the commissioning and divergent-data flags, subscribes to their change events and builds the
 * child view models. While the node is collapsed, Items holds only a shared placeholder. The
 * delete, lock, commissioning and divergent-data commands need a non-null Project, and the two
 * toggles reload the project after their server call.
 */
#region Used namespaces

using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

using Siemens.Automation.Multiuser.Administration.History;
using Siemens.Automation.Multiuser.Administration.Sessions;
using Siemens.Automation.Portal.Server.Administration;
using Siemens.Automation.Portal.Server.Administration.ViewModel;
using Siemens.Automation.Portal.Server.Administration.ViewModel.Resources;
using Siemens.Automation.UI.Common.ViewModel;

#endregion Used namespaces

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    public partial class ProjectViewModel : HierarchicalViewModelBase<ViewModelBase>, IDeleteable, IReloadable
    {
        #region Non-public members

        readonly IServer m_Server;
        readonly Lazy<RelayCommand> m_DeleteCommand;
        readonly IViewModelFactory m_ViewModelFactory;
        readonly Lazy<RelayCommand> m_RemoveLockCommand;
        readonly IConfirmationProvider m_ConfirmationProvider;
        ProjectUserManagementViewModel m_UserManagementViewModel;
        SessionListViewModel m_SessionListViewModel;
        HistoryViewModel m_HistoryViewModel;
        ProjectAlertListViewModel m_AlertListViewModel;
        IProject m_Project;
        /// <summary>
        /// Load-once flag, checked and set under a lock in EnsureIsLoaded.
        /// </summary>
        bool m_Loaded;
        bool m_IsExpanded;
        SessionViewModel m_ProjectLockOwner;
        readonly Lazy<RelayCommand> m_ToggleComissioningModeCommand;
        /// <summary>
        /// Backing value for EnableCommissioning. The getter overwrites it from m_Project on every
        /// read.
        /// </summary>
        bool m_EnableCommissioning;
        /// <summary>
        /// Backing value for DivergentDataCheck. It is likewise recomputed from m_Project on every
        /// read.
        /// </summary>
        bool m_EnableDivergentData;
        readonly Lazy<RelayCommand> m_DivergentDataCheckCommand;
        /// <summary>
        /// One placeholder instance shared by all project nodes. It stands in for the children
        /// while a node is collapsed.
        /// </summary>
        private static readonly EmptyViewModel s_EmptyViewModel = new EmptyViewModel();

        #endregion Non-public members

        #region Constructors

        public ProjectViewModel(ISystemTimeWatcher timeWatcher, IViewModelFactory viewModelFactory, IConfirmationProvider confirmationProvider,
                                IServer server, String projectName)
            : base(false)
        {
            if (timeWatcher == null)
                throw new ArgumentNullException(nameof(timeWatcher));
            if (viewModelFactory == null)
                throw new ArgumentNullException(nameof(viewModelFactory));
            if (confirmationProvider == null)
                throw new ArgumentNullException(nameof(confirmationProvider));
            if (server == null)
                throw new ArgumentNullException(nameof(server));
            if (projectName == null)
                throw new ArgumentNullException(nameof(projectName));

            m_Server = server;
            Name = projectName;
            m_ConfirmationProvider = confirmationProvider;
            m_ViewModelFactory = viewModelFactory;

            // Each can-execute predicate reads Project, and that getter calls EnsureIsLoaded, so
            // evaluating a command's state can by itself start the first load.
            m_DeleteCommand = RelayCommand.Lazy(DeleteProjectCommandExecute, () => Project != null, this, nameof(Project));
            m_RemoveLockCommand = RelayCommand.Lazy(RemoveLockCommandExecute, () => Project != null && IsLocked, this, nameof(Project), nameof(IsLocked));
            m_ToggleComissioningModeCommand = RelayCommand.Lazy(ToggleComissioningModeExecute, () => Project != null, this, nameof(Project));
            m_DivergentDataCheckCommand = RelayCommand.Lazy(DivergentDataCheckExecute, () => Project != null, this, nameof(Project));
            // ReloadCommand calls LoadAsync directly and bypasses the m_Loaded check, so every
            // execution fetches the project again.
            ReloadCommand = new RelayCommand(this.LoadAsync);

            // The node starts collapsed and unloaded, with only the placeholder as its child.
            Items.Add(s_EmptyViewModel);

            // LastModifiedTime and CreationTime convert to local time on each read. Raising their
            // change notifications after a clock or zone change makes bound views read them again.
            timeWatcher.TimeChanged += (s, e) =>
                                       {   // Update displayed local times
                                           OnPropertyChanged(nameof(LastModifiedTime));
                                           OnPropertyChanged(nameof(CreationTime));
                                       };
        }

        #endregion Constructors

        #region Non-public methods

        /// <summary>
        /// The read step looks the project up by Name on the server. The write step applies it and
        /// builds the children. The reset step clears Project. The cleanup step drops every
        /// registered child and restores the placeholder when the node is collapsed.
        /// </summary>
        void LoadAsync()
        {
            RunBackgroundTask(
                // readFunc:
                () => m_Server.GetProject(Name),

                // writeAction:
                project =>
                {   // update properties related to m_Project
                    Project = project;
                    // These assignments mainly raise change notifications, because both getters
                    // recompute their values from m_Project.
                    EnableCommissioning = Project.IsCommissioningEnabled;
                    DivergentDataCheck = Project.IsDivergentDataEnabled;

                    // Server-side flag changes reach the node through these handlers, which
                    // re-read the flags from Project.
                    Project.ComissioningUpdated += OnComissioningUpdated;
                    Project.DivergentDataEnabled += OnDivergentDataUpdated;

                    // create child ViewModels
                    var sessionListViewModel = m_ViewModelFactory.CreateSessionListViewModel(Project);
                    // The lock owner's SessionViewModel needs a parent list. It gets the list
                    // created on the line above, not the one registered as a child below. When
                    // there is no lock owner, the property becomes null.
                    this.ProjectLockOwner = (project.ProjectLockOwner != null) ? m_ViewModelFactory.CreateSessionViewModel(sessionListViewModel, project.ProjectLockOwner) : null;
                    // User management gets a delegate that fetches the project by Name again on
                    // each call, instead of the loaded instance.
                    UserManagementViewModel = m_ViewModelFactory.CreateProjectUserManagementViewModel(Name, () => m_Server.GetProject(Name));
                    // Assigning the child property first swaps it into Items if the node is
                    // expanded, and RegisterItem then registers it with the base class.
                    RegisterItem(UserManagementViewModel);
                    // create SessionListViewModel
                    SessionListViewModel = m_ViewModelFactory.CreateSessionListViewModel(Project);
                    RegisterItem(SessionListViewModel);

                    HistoryViewModel = m_ViewModelFactory.CreateHistoryViewModel(Project);
                    RegisterItem(HistoryViewModel);

                    // When the project has no alert manager, AlertListViewModel is left at
                    // whatever value it held before.
                    if (Project.CanGetAlertManager)
                    {
                        AlertListViewModel = m_ViewModelFactory.CreateProjectAlertListViewModel(Project);
                        RegisterItem(AlertListViewModel);
                    }
                },

                // resetUIAction:
                () =>
                {
                    // With Project null, the Project-gated commands turn off and the display
                    // properties fall back to MinValue, null or false.
                    Project = null;
                },

                // cleanupAction:
                () =>
                {
                    UnregisterAllItems();
                    Items.Clear();
                    // An expanded node gets its real children from the child property setters, so
                    // it gets the placeholder only when collapsed.
                    if (!IsExpanded)
                        Items.Add(s_EmptyViewModel);
                    ResetErrors();
                });
        }

        void OnComissioningUpdated(Object sender, EventArgs e)
        {
            // If Project is null, the flag falls back to false.
            this.EnableCommissioning = Project?.IsCommissioningEnabled ?? false;
        }

        void OnDivergentDataUpdated(Object sende, EventArgs e)
        {
            this.DivergentDataCheck = Project?.IsDivergentDataEnabled ?? false;
        }

        /// <summary>
        /// The requested state is the negation of EnableCommissioning. Because that getter re-reads
        /// m_Project, this flips the project's current flag, for example true becomes a request for
        /// false. The second delegate then reloads the project.
        /// </summary>
        void ToggleComissioningModeExecute(Object state)
        {
            ResetErrors();

            this.RunBackgroundTask(
                () =>
                {
                    m_Project.UpdateCommissioning(!this.EnableCommissioning);
                },
                () => ReloadCommand.ExecuteConditionally());
        }

        /// <summary>
        /// Same pattern as the commissioning toggle: it negates the project's current
        /// divergent-data flag and then reloads.
        /// </summary>
        void DivergentDataCheckExecute()
        {
            ResetErrors();

            this.RunBackgroundTask(
                () =>
                {
                    m_Project.UpdateDivergentData(!this.DivergentDataCheck);
                }, () => ReloadCommand.ExecuteConditionally());
        }

        /// <summary>
        /// Nothing is sent unless the user confirms. The background deletion passes no follow-up
        /// actions.
        /// </summary>
        void DeleteProjectCommandExecute()
        {
            Boolean confirmed = m_ConfirmationProvider.ConfirmAction
            (
                ConfirmationName.DeleteProject,
                UITexts.DeleteProject,
                UITexts.DoYouReallyWantToDeleteTheProject
            );

            if (!confirmed)
                return;

            ResetErrors();
            RunBackgroundTask(() => m_Server.DeleteProject(m_Project), null, null);
        }

        /// <summary>
        /// Expanding starts the load if needed and then rebuilds Items from the child properties.
        /// Any child that is still null is skipped here. It is added later by its property setter,
        /// because IsExpanded is already true by then. Collapsing puts the placeholder back.
        /// </summary>
        void HandleIsExpandedChanged()
        {
            if (IsExpanded)
            {
                // ensure that current server information are displayed in any case
                // (once it has been expanded)
                EnsureIsLoaded();

                Items.Clear();
                UpdateViewModelInstanceInItems(null, UserManagementViewModel);
                UpdateViewModelInstanceInItems(null, SessionListViewModel);
                UpdateViewModelInstanceInItems(null, HistoryViewModel);
                if (Project?.CanGetAlertManager ?? false)
                {
                    UpdateViewModelInstanceInItems(null, AlertListViewModel);
                }
            }
            else
            {
                Items.Clear();
                Items.Add(s_EmptyViewModel);
            }
        }

        /// <summary>
        /// A null newItem leaves Items untouched. Otherwise the previous item is removed, which
        /// does nothing if it is null or not present, and newItem is added only while the node is
        /// expanded.
        /// </summary>
        void UpdateViewModelInstanceInItems(ViewModelBase previousItem, ViewModelBase newItem)
        {
            if (newItem == null)
                return;

            Items.Remove(previousItem);

            if (IsExpanded)
                Items.Add(newItem);
        }

        /// <summary>
        /// The check and the set happen together under the lock, so concurrent callers start at
        /// most one load. LoadAsync itself is called outside the lock.
        /// </summary>
        void EnsureIsLoaded()
        {
            Boolean needsLoad;
            lock (this)
            {
                needsLoad = !m_Loaded;
                if (!m_Loaded)
                    m_Loaded = true;
            }

            if (needsLoad)
                LoadAsync();
        }

        #endregion Non-public methods

        public IProject Project
        {
            get
            {
                // The first read triggers loading, and Project stays null until the load's write
                // step assigns it.
                EnsureIsLoaded();
                return m_Project;
            }
            private set => UpdateProperty(ref m_Project, value);
        }

        public String Name { get; }

        [DependsOn(nameof(Project))]
        public DateTime LastModifiedTime => (Project?.LastModifiedTime ?? DateTime.MinValue).ToLocalTime();

        [DependsOn(nameof(Project))]
        public DateTime CreationTime => (Project?.CreationTime ?? DateTime.MinValue).ToLocalTime();

        [DependsOn(nameof(Project))]
        public Boolean IsLocked => Project?.IsLocked ?? false;

        [DependsOn(nameof(Project))]
        public string Version
        {
            get { return Project?.Version; }
        }

        public SessionViewModel ProjectLockOwner
        {
            get => m_ProjectLockOwner;
            set => UpdateProperty(ref m_ProjectLockOwner, value);
        }

        [DependsOn(nameof(Project))]
        public string Comment => Project?.Comment;

        [DependsOn(nameof(Project))]
        public String CreatedBy => Project?.CreatedBy;

        [DependsOn(nameof(Project))]
        public String LastModifiedBy => Project?.LastModifiedBy;


        /// <summary>
        /// The getter recomputes the value from m_Project each time, so a value assigned through
        /// the setter lasts only until the next read. The setter's lasting effect is the change
        /// notification.
        /// </summary>
        public Boolean EnableCommissioning
        {
            get
            {
                m_EnableCommissioning = m_Project != null && m_Project.IsCommissioningEnabled;
                return m_EnableCommissioning;
            }
            set
            {
                m_EnableCommissioning = value;
                OnPropertyChanged(nameof(EnableCommissioning));
            }
        }

        public Boolean DivergentDataCheck
        {
            get
            {
                m_EnableDivergentData = m_Project != null && m_Project.IsDivergentDataEnabled;
                return m_EnableDivergentData;
            }
            set
            {
                m_EnableDivergentData = value;
                OnPropertyChanged(nameof(DivergentDataCheck));
            }
        }


        /// <summary>
        /// The setter swaps the old child for the new one in Items only when the value actually
        /// changed. SessionListViewModel, HistoryViewModel and AlertListViewModel below follow the
        /// same rule.
        /// </summary>
        public ProjectUserManagementViewModel UserManagementViewModel
        {
            get => m_UserManagementViewModel;
            set
            {
                ProjectUserManagementViewModel previousUserManagementViewModel = m_UserManagementViewModel;
                if (UpdateProperty(ref m_UserManagementViewModel, value))
                    UpdateViewModelInstanceInItems(previousUserManagementViewModel, value);
            }
        }

        public SessionListViewModel SessionListViewModel
        {
            get => m_SessionListViewModel;
            set
            {
                SessionListViewModel previousSessionListViewModel = m_SessionListViewModel;
                if (UpdateProperty(ref m_SessionListViewModel, value))
                    UpdateViewModelInstanceInItems(previousSessionListViewModel, value);
            }
        }

        public HistoryViewModel HistoryViewModel
        {
            get => m_HistoryViewModel;
            set
            {
                HistoryViewModel oldValue = m_HistoryViewModel;
                if (UpdateProperty(ref m_HistoryViewModel, value))
                    UpdateViewModelInstanceInItems(oldValue, value);
            }
        }

        public ProjectAlertListViewModel AlertListViewModel
        {
            get => m_AlertListViewModel;
            set
            {
                ProjectAlertListViewModel previousViewModel = m_AlertListViewModel;
                if (UpdateProperty(ref m_AlertListViewModel, value))
                    UpdateViewModelInstanceInItems(previousViewModel, value);
            }
        }

        public ObservableCollection<ViewModelBase> Items { get; } = new ObservableCollection<ViewModelBase>();

        public ICommand DeleteCommand => m_DeleteCommand.Value;

        public ICommand RemoveLockCommand => m_RemoveLockCommand.Value;

        public ICommand ToggleCommmisioningModeCommand => m_ToggleComissioningModeCommand.Value;

        public ICommand DivergentDataCheckCommand => m_DivergentDataCheckCommand.Value;

        public ICommand ReloadCommand { get; }

        /// <summary>
        /// HandleIsExpandedChanged runs only on a real change, so setting the same value twice does
        /// not rebuild Items.
        /// </summary>
        public Boolean IsExpanded
        {
            get => m_IsExpanded;
            set
            {
                if (UpdateProperty(ref m_IsExpanded, value))
                    HandleIsExpandedChanged();
            }
        }

        public string DivergentDataCheckText => UITexts.DivergentDataCheckText;
    }
}
