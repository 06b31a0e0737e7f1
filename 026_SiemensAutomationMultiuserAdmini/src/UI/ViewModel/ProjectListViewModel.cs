/*
 * Shows the projects of one server as a list of child view models that loads on first read and can
 * be reloaded on demand. Reading Projects the first time starts LoadAsync. LoadAsync clears the
 * list, fetches project names on a background task while holding a lock on this instance, then
 * rebuilds the child view models on the calling context and restores each project's previous
 * expansion state by name. A load counter lets only the newest load publish its result. The server
 * fetched by a load is kept in m_Server, and its ProjectDeleted event removes entries through the
 * scheduler captured at construction.
 */
namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using Siemens.Automation.Multiuser.Communication;
    using Siemens.Automation.UI.Common.ViewModel;

    /// <summary>
    /// View Model - project list
    /// </summary>
    public class ProjectListViewModel : HierarchicalViewModelBase<ProjectViewModel>, IReloadable
    {
        private readonly IViewModelFactory m_ViewModelFactory;
        private readonly IServerProvider m_ServerProvider;
        private readonly ServerAddress m_ServerAddress;
        private readonly Lazy<RelayCommand> m_ReloadCommand; 
        /// <summary>
        /// Keyed by each view model's Name, so RemoveByKey in the delete handler can find the entry
        /// from the project name alone.
        /// </summary>
        private readonly ObservableDictionary<string, ProjectViewModel> m_Projects = new ObservableDictionary<string, ProjectViewModel>(vm => vm.Name);

        /// <summary>
        /// LoadAsync also sets this flag, because it reads Projects itself and would otherwise
        /// start another load from inside the getter.
        /// </summary>
        private bool m_ProjectsLoaded;
        /// <summary>
        /// LoadAsync increments this and captures the new value. For example, if load 1 and load 2
        /// are both pending, load 1 finishes, sees 2 and discards its names, so only load 2 fills
        /// the list.
        /// </summary>
        private int m_LoadVersion;
        /// <summary>
        /// The server whose ProjectDeleted event is subscribed; each load unsubscribes the old one
        /// before storing the new one.
        /// </summary>
        private IServer m_Server;
        /// <summary>
        /// Captured on the thread that constructs the view model, so the delete handler can post
        /// list changes back to that context.
        /// </summary>
        private readonly TaskScheduler m_UiTaskScheduler;

        public ObservableDictionary<string, ProjectViewModel> Projects
        {
            get
            {
                if (!this.m_ProjectsLoaded)
                {
                    this.m_ProjectsLoaded = true;
                    // The returned task is not awaited, so the getter hands back the empty
                    // collection at once and the items appear when the load completes.
                    this.LoadAsync();
                }

                return this.m_Projects;
            }
        }

        public ICommand ReloadCommand
        {
            get
            {
                return this.m_ReloadCommand.Value;
            }
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectListViewModel"/> class.
        /// </summary>
        public ProjectListViewModel(
            IViewModelFactory viewModelFactory,
            IServerProvider serverProvider,
            ServerAddress serverAddress)
            : base(false)
        {
            if (viewModelFactory == null)
            {
                throw new ArgumentNullException("viewModelFactory");
            }

            if (serverProvider == null)
            {
                throw new ArgumentNullException("serverProvider");
            }

            if (serverAddress == null)
            {
                throw new ArgumentNullException("serverAddress");
            }

            this.m_ViewModelFactory = viewModelFactory;
            this.m_ServerProvider = serverProvider;
            this.m_ServerAddress = serverAddress;
            this.m_ReloadCommand = RelayCommand.Lazy(this.ReloadCommandExecute);
            this.m_UiTaskScheduler = SyncContextTaskScheduler.GetCurrent();
        }

        private void HandleProjectDeleted(object sender, ProjectChangedEventArgs e)
        {
            // The removal is queued on the captured UI scheduler rather than run on the thread
            // that raised the event.
            Task.Factory.StartNew(() =>
            {
                this.Projects.RemoveByKey(e.ProjectName);

            }, this.m_UiTaskScheduler);
        }

        private Task LoadAsync()
        {
            this.m_ProjectsLoaded = true;
            var loadVersion = ++this.m_LoadVersion;
            // Disposed by the using block in the continuation, so the busy state lasts through
            // both the fetch and the rebuild, even when the result is discarded.
            var loadingIndicator = this.CreateBusyIndicator();

            // Snapshot taken before Clear so that rebuilt projects keep their expanded state;
            // projects not seen before keep their default.
            var expandedStates = this.Projects.ToDictionary(p => p.Name, p => p.IsExpanded);
            this.Projects.Clear();
            this.UnregisterAllItems();
            this.ResetErrors();

            // The lock serializes the unsubscribe, fetch and resubscribe of concurrent loads, so
            // m_Server and its event subscription change together.
            return Task.Factory.StartNew(() =>
            {
                lock (this)
                {
                    if (this.m_Server != null)
                    {
                        this.m_Server.ProjectDeleted -= this.HandleProjectDeleted;
                    }

                    this.m_Server = this.m_ServerProvider.GetServer(this.m_ServerAddress);
                    this.m_Server.ProjectDeleted += this.HandleProjectDeleted;
                    // ToArray materializes the names on the background thread while the lock is
                    // still held.
                    return this.m_Server.Projects.ToArray();
                }
            }).ContinueInCurrentContext(
                t =>
                {
                    using (loadingIndicator)
                    {
                        if (loadVersion != this.m_LoadVersion)
                        {
                            return;
                        }
                        // When CheckTask returns false, the load ends and the list stays empty.
                        if (!this.CheckTask(t))
                        {
                            return;
                        }

                        foreach (var projectName in t.Result)
                        {
                            var projectViewModel = this.m_ViewModelFactory.CreateProjectViewModel(this.m_Server, projectName);

                            bool projectExpanded;
                            if (expandedStates.TryGetValue(projectName, out projectExpanded))
                            {
                                projectViewModel.IsExpanded = projectExpanded;
                            }

                            this.RegisterItem(projectViewModel);
                            this.Projects.Add(projectViewModel);
                        }   
                    }
                });
        }

        private void ReloadCommandExecute()
        {
            // The list is rebuilt first. Then each project that came back expanded is asked to
            // reload its own children, and collapsed projects are left untouched.
            this.LoadAsync().ContinueInCurrentContext(
                _ =>
                {
                    foreach (var projectViewModel in this.Projects)
                    {
                        if (projectViewModel.IsExpanded)
                        {
                            projectViewModel.ReloadCommand.ExecuteConditionally();
                        }
                    }
                });
        }
    }
}
