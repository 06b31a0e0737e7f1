/*
 * Represents one configured server as a tree node. Its Items hold a single shared placeholder
 * while collapsed. When expanded, they hold the user management view model, the alert list view
 * model and every project view model. While expanded, Items follows the project list's
 * CollectionChanged events, and the subscription is removed on collapse. The project count and
 * server info are each fetched once in the background on first read, with flags set before the
 * fetch so repeated reads do not start more loads. The delete, reload and edit commands act on the
 * server that the provider resolves from ServerAddress.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Siemens.Automation.UI.Common.ViewModel;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Portal.Server.Administration.ViewModel.Resources;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    public class ServerViewModel : HierarchicalViewModelBase<ViewModelBase>, IDeleteable, IReloadable
    {
        private readonly IViewModelFactory m_ViewModelFactory;
        private readonly IViewManager m_ViewManager;
        private readonly IServerProvider m_ServerProvider;
        private readonly IConfirmationProvider m_ConfirmationProvider;
        private readonly Lazy<RelayCommand> m_DeleteCommand;
        private readonly Lazy<RelayCommand> m_ReloadCommand;
        private readonly Lazy<RelayCommand> m_BeginEditCommand;
        /// <summary>
        /// These three children are created in LoadAsync and registered as child items, and they
        /// are shown in Items only while expanded.
        /// </summary>
        private ServerUserManagementViewModel m_UserManagementViewModel;
        private ProjectListViewModel m_ProjectListViewModel;
        private AlertListViewModelBase m_AlertListViewModel;
        private bool m_IsExpanded;
        private int m_ProjectCount;
        /// <summary>
        /// Set to true before the background count starts, so each further read of ProjectCount
        /// returns the cached value (0 until loaded) without starting another load.
        /// </summary>
        private bool m_ProjectCountLoaded;
        /// <summary>
        /// Set to true before the fetch starts. Name reads this flag, not ServerInfo, so reading
        /// Name alone never starts a load.
        /// </summary>
        private bool m_ServerInfoLoaded;
        private ServerInfo m_ServerInfo;
        /// <summary>
        /// A single instance shared by all servers. Items.Remove removes this exact object when the
        /// node expands.
        /// </summary>
        private static readonly EmptyViewModel s_EmptyViewModel = new EmptyViewModel();


        public ServerAddress ServerAddress { get; }

        private ServerInfo ServerInfo
        {
            get
            {
                // Reading this property starts the load on first use. It returns null until the
                // background fetch sets the value, which then raises ServerInfo and, through
                // DependsOn, Name and Description.
                this.TriggerLoadServerInfo();
                return this.m_ServerInfo;
            }
            set
            {
                this.UpdateProperty(ref this.m_ServerInfo, value, "ServerInfo");
            }
        }

        [DependsOn("ServerAddress", "ServerInfo")]
        public string Name
        {
            get
            {
                // For example, "Server1" becomes "Server1 [Lab]" once info with the short
                // description "Lab" is loaded. Before that, or when the description is null, only
                // the display name is returned.
                string text = this.ServerAddress.GetDisplayName();
                if (this.m_ServerInfoLoaded)
                {
                    string shortDescription = this.ServerInfo?.ShortDescription;
                    if (shortDescription != null)
                    {
                        text = text + " [" + shortDescription + "]";
                    }
                }
                return text;
            }
        }

        [DependsOn("ServerInfo")]
        public string Description => this.ServerInfo?.Description;

        public ObservableCollection<ViewModelBase> Items { get; } = new ObservableCollection<ViewModelBase>();

        public ServerUserManagementViewModel UserManagementViewModel
        {
            get
            {
                return this.m_UserManagementViewModel;
            }
            private set
            {
                this.UpdateProperty(ref this.m_UserManagementViewModel, value, "UserManagementViewModel");
            }
        }

        public ProjectListViewModel ProjectListViewModel
        {
            get
            {
                return this.m_ProjectListViewModel;
            }
            private set
            {
                this.UpdateProperty(ref this.m_ProjectListViewModel, value, "ProjectListViewModel");
            }
        }

        public AlertListViewModelBase AlertListViewModel
        {
            get
            {
                return this.m_AlertListViewModel;
            }
            private set
            {
                this.UpdateProperty(ref this.m_AlertListViewModel, value, "AlertListViewModel");
            }
        }

        public ICommand DeleteCommand => this.m_DeleteCommand.Value;

        public ICommand ReloadCommand => this.m_ReloadCommand.Value;

        public ICommand BeginEditCommand => this.m_BeginEditCommand.Value;

        public int ProjectCount
        {
            get
            {
                if (!this.m_ProjectCountLoaded)
                {
                    this.m_ProjectCountLoaded = true;
                    // The getter returns the current value (0 at first) and starts the count. The
                    // setter later raises ProjectCount when the result arrives.
                    this.LoadProjectCountAsync();
                }
                return this.m_ProjectCount;
            }
            set
            {
                this.UpdateProperty(ref this.m_ProjectCount, value, "ProjectCount");
            }
        }

        public bool IsExpanded
        {
            get
            {
                return this.m_IsExpanded;
            }
            set
            {
                // UpdateProperty's result gates the rebuild, so Items changes only on a real
                // change. Expand and collapse therefore alternate, and at most one project handler
                // is attached at a time.
                if (this.UpdateProperty(ref this.m_IsExpanded, value, "IsExpanded"))
                {
                    this.HandleIsExpandedChanged();
                    this.TriggerLoadServerInfo();
                }
            }
        }

        public ServerViewModel(IViewModelFactory viewModelFactory, IViewManager viewManager, IServerProvider serverProvider, IConfirmationProvider confirmationProvider, ServerAddress serverAddress)
            : base(false)
        {
            if (viewModelFactory == null)
            {
                throw new ArgumentNullException("viewModelFactory");
            }
            if (viewManager == null)
            {
                throw new ArgumentNullException("viewManager");
            }
            if (serverProvider == null)
            {
                throw new ArgumentNullException("serverProvider");
            }
            if (confirmationProvider == null)
            {
                throw new ArgumentNullException("confirmationProvider");
            }
            if (serverAddress == null)
            {
                throw new ArgumentNullException("serverAddress");
            }
            this.m_ViewModelFactory = viewModelFactory;
            this.m_ViewManager = viewManager;
            this.m_ServerProvider = serverProvider;
            this.m_ConfirmationProvider = confirmationProvider;
            this.ServerAddress = serverAddress;
            this.m_DeleteCommand = RelayCommand.Lazy(this.DeleteCommandExecute);
            this.m_ReloadCommand = RelayCommand.Lazy(this.ReloadCommandExecute);
            this.m_BeginEditCommand = RelayCommand.Lazy(this.BeginEditCommandExecute);
            // Builds the children synchronously during construction. IsExpanded is still false at
            // that point, so Items holds only the placeholder.
            this.LoadAsync();
        }

        private void LoadAsync()
        {
            this.ResetErrors();
            this.Items.Clear();
            this.Items.Add(s_EmptyViewModel);
            // User management receives a delegate and resolves the server whenever it calls it.
            // The alert list receives the server resolved here.
            this.UserManagementViewModel = this.m_ViewModelFactory.CreateServerUserManagementViewModel(this.ServerAddress, () => this.m_ServerProvider.GetServer(this.ServerAddress));
            this.ProjectListViewModel = this.m_ViewModelFactory.CreateProjectListViewModel(this.m_ServerProvider, this.ServerAddress);
            this.RegisterItem(this.UserManagementViewModel);
            this.RegisterItem(this.ProjectListViewModel);
            this.AlertListViewModel = this.m_ViewModelFactory.CreateServerAlertListViewModel(this.m_ServerProvider.GetServer(this.ServerAddress));
            this.RegisterItem(this.AlertListViewModel);
            if (this.IsExpanded)
            {
                this.Items.Remove(s_EmptyViewModel);
                this.Items.Add(this.UserManagementViewModel);
                this.Items.Add(this.AlertListViewModel);
                foreach (ProjectViewModel project in this.ProjectListViewModel.Projects)
                {
                    this.Items.Add(project);
                }
            }
        }

        private void LoadProjectCountAsync()
        {
            // The count is computed on a background task by enumerating the server's projects, and
            // it is stored through the ProjectCount setter when the task completes.
            this.RunBackgroundTask(() => this.m_ServerProvider.GetServer(this.ServerAddress).Projects.Count(), delegate (int projectCount)
            {
                this.ProjectCount = projectCount;
            });
        }

        private void LoadServerInfoAsync()
        {
            this.RunBackgroundTask(() => this.m_ServerProvider.GetServer(this.ServerAddress).ServerInfo, delegate (ServerInfo serverInfo)
            {
                this.ServerInfo = serverInfo;
            });
        }

        /// <summary>
        /// Mirrors project list changes into Items, where projects come after the two fixed
        /// children. Replace adds the new items before removing the old ones. Reset leaves only
        /// user management and alerts, so projects come back only through later Add events. Move is
        /// ignored because Items does not track project order. Any other action throws.
        /// </summary>
        private void HandleProjectCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        foreach (object newItem in e.NewItems)
                        {
                            this.Items.Add((ViewModelBase)newItem);
                        }
                        break;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        foreach (object oldItem in e.OldItems)
                        {
                            this.Items.Remove((ViewModelBase)oldItem);
                        }
                        break;
                    }
                case NotifyCollectionChangedAction.Replace:
                    {
                        foreach (object newItem in e.NewItems)
                        {
                            this.Items.Add((ViewModelBase)newItem);
                        }
                        foreach (object oldItem in e.OldItems)
                        {
                            this.Items.Remove((ViewModelBase)oldItem);
                        }
                        break;
                    }
                case NotifyCollectionChangedAction.Reset:
                    this.Items.Clear();
                    this.Items.Add(this.UserManagementViewModel);
                    this.Items.Add(this.AlertListViewModel);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("e");
                case NotifyCollectionChangedAction.Move:
                    break;
            }
        }

        private void DeleteCommandExecute()
        {
            // The server is removed only after the user confirms. It is resolved from the provider
            // at that moment.
            if (this.m_ConfirmationProvider.ConfirmAction(ConfirmationName.RemoveServer, UITexts.RemoveServer, UITexts.DoYouReallyWantToRemoveTheServer))
            {
                IServer server = this.m_ServerProvider.GetServer(this.ServerAddress);
                this.m_ServerProvider.RemoveServer(server);
            }
        }

        private void HandleIsExpandedChanged()
        {
            if (this.IsExpanded)
            {
                // Swaps the placeholder for the real children and copies the current projects.
                // Then it subscribes, so later changes are mirrored.
                this.Items.Remove(s_EmptyViewModel);
                this.Items.Add(this.UserManagementViewModel);
                this.Items.Add(this.AlertListViewModel);
                foreach (ProjectViewModel project in this.ProjectListViewModel.Projects)
                {
                    this.Items.Add(project);
                }
                this.ProjectListViewModel.Projects.CollectionChanged += this.HandleProjectCollectionChanged;
            }
            else
            {
                // Unsubscribes before clearing, so no project events reach Items while the node is
                // collapsed.
                this.ProjectListViewModel.Projects.CollectionChanged -= this.HandleProjectCollectionChanged;
                this.Items.Clear();
                this.Items.Add(s_EmptyViewModel);
            }
        }

        private void ReloadCommandExecute()
        {
            // The project count and server info are always refetched, even if they have never been
            // read. The child lists are reloaded only while expanded, since they are not shown
            // otherwise.
            this.ResetErrors();
            this.LoadProjectCountAsync();
            this.LoadServerInfoAsync();
            if (this.IsExpanded)
            {
                this.ProjectListViewModel.ReloadCommand.ExecuteConditionally();
                this.UserManagementViewModel.ReloadCommand.ExecuteConditionally();
                this.AlertListViewModel.ReloadCommand.ExecuteConditionally();
            }
        }

        private void BeginEditCommandExecute()
        {
            // The edit dialog works on the server resolved from the provider at the time of the
            // command.
            IServer server = this.m_ServerProvider.GetServer(this.ServerAddress);
            EditServerViewModel viewModel = this.m_ViewModelFactory.CreateEditServerViewModel(server);
            this.m_ViewManager.ShowView(viewModel);
        }

        private void TriggerLoadServerInfo()
        {
            if (!this.m_ServerInfoLoaded)
            {
                this.m_ServerInfoLoaded = true;
                this.LoadServerInfoAsync();
            }
        }
    }
}
