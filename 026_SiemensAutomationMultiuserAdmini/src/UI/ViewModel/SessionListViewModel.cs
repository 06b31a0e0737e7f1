/*
 * Lists a project's sessions as child view models keyed by session id, and lets the user delete
 * the selected ones. The list loads lazily on the first read of Sessions, and ReloadCommand
 * repeats the load. Each load clears the list, reads the project's sessions in the background and
 * builds one registered SessionViewModel per session. Session removals reported by the project are
 * handed to the captured synchronization context before the matching view model is dropped.
 * DeleteSessionsCommand works only while SelectedSessions is non-empty, and it deletes each
 * selected session after the user confirms.
 */
using System;
using System.Collections.ObjectModel;

using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Siemens.Automation.Multiuser.Administration.Projects;
using Siemens.Automation.Multiuser.Administration.Sessions;
using Siemens.Automation.Portal.Server.Administration.ViewModel;
using Siemens.Automation.Portal.Server.Administration.ViewModel.Resources;
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    public class SessionListViewModel : HierarchicalViewModelBase<SessionViewModel>, IReloadable
    {
        #region Non-public members

        readonly IViewModelFactory m_ViewModelFactory;
        readonly IConfirmationProvider m_ConfirmationProvider;
        readonly IProject m_Project;
        /// <summary>
        /// Keyed by Session.Id, which is the same id HandleSessionDeleted looks up from the removal
        /// event.
        /// </summary>
        readonly ObservableDictionary<Int32, SessionViewModel> m_Sessions =
            new ObservableDictionary<Int32, SessionViewModel>(vm => vm.Session.Id);
        readonly Lazy<RelayCommand> m_ReloadCommand;
        /// <summary>
        /// Load-once flag, checked and set under a lock in the Sessions getter.
        /// </summary>
        Boolean m_SessionsLoaded;
        readonly Lazy<RelayCommand> m_DeleteSessionsCommand;
        #endregion Non-public members

        #region Constructors

        public SessionListViewModel(IViewModelFactory viewModelFactory, IConfirmationProvider confirmationProvider, IProject project)
            : base(true)
        {
            if (viewModelFactory == null)
                throw new ArgumentNullException(nameof(viewModelFactory));

            if (confirmationProvider == null)
                throw new ArgumentNullException(nameof(confirmationProvider));

            if (project == null)
                throw new ArgumentNullException(nameof(project));

            m_ViewModelFactory = viewModelFactory;
            m_Project = project;
            m_ConfirmationProvider = confirmationProvider;
            m_ReloadCommand = RelayCommand.Lazy(this.LoadSessionsAsync);

            // The scheduler is captured when the object is constructed, so each removal handler
            // runs in that context even if the project raises SessionRemoved on another thread.
            var scheduler = SyncContextTaskScheduler.GetCurrent();
            m_Project.SessionRemoved += (s, e) => Task.Factory.StartNew(() => HandleSessionDeleted(s, e), scheduler);

            // The can-execute state is tied to SelectedSessions and its Count property, which the
            // count-observing collection below reports changes for.
            m_DeleteSessionsCommand = RelayCommand.Lazy(DeleteSessionsCommandExecute
                , DeleteSessionsCommandCanExecute, SelectedSessions, nameof(SelectedSessions.Count));
        }

        private void HandleSessionDeleted(object sender, SessionEventArgs e)
        {
            // Ids that are not in the list, such as ones already cleared by a reload, are ignored.
            // Reading Sessions here can also start the first load.
            if (Sessions.ContainsKey(e.Id))
            {
                var sessionVM = Sessions[e.Id];
                UnregisterItem(sessionVM);
                Sessions.RemoveByKey(e.Id);
            }
        }

        #endregion Constructors

        void LoadSessionsAsync()
        {
            // The list is emptied at once, so the view shows no stale sessions while the read is
            // pending.
            UnregisterAllItems();
            Sessions.Clear();
            ResetErrors();

            this.RunBackgroundTask(
                // readFunc:
                () => m_Project.GetSessions(),

                // writeAction:
                sessions =>
                {
                    // A reload started while this one was pending has filled the list already.
                    UnregisterAllItems();
                    Sessions.Clear();
                    foreach (var session in sessions)
                    {
                        var viewModel = m_ViewModelFactory.CreateSessionViewModel(this, session);
                        RegisterItem(viewModel);
                        Sessions.Add(viewModel);
                    }
                },

                // cleanupAction:
                null);
        }

        private Boolean DeleteSessionsCommandCanExecute(object parameter)
        {
            // Disabled whenever nothing is selected.
            return SelectedSessions.Any();
        }

        private void DeleteSessionsCommandExecute(object parameter)
        {
            // The selection is checked again because it can change between the can-execute check
            // and execution.
            if (!SelectedSessions.Any())
                return;

            var confirmed = m_ConfirmationProvider.ConfirmAction(ConfirmationName.DeleteSession, UITexts.DeleteSession,
                    UITexts.DoYouReallyWantToDeleteTheSession);

            if (!confirmed)
                return;

            // The busy indicator is disposed in the continuation, after the deletion task has
            // finished and CheckTask has inspected it.
            var busyIndicator = CreateBusyIndicator();

            ResetErrors();
            // The selection is copied with ToArray, so the loop runs over a fixed snapshot even if
            // the selection changes while deletions proceed.
            Task.Run(() => { foreach (var selectedSessionVM in SelectedSessions.ToArray()) {
                    var session = selectedSessionVM.Session;
                    // Each deletion goes through the session's own project. The list itself is
                    // updated through the SessionRemoved handler, not here.
                    session.Project.DeleteSession(session);
                } }).ContinueInCurrentContext(t => { using (busyIndicator)
                    CheckTask(t); });
        }

        #region Non-public methods


        #endregion Non-public methods

        public ObservableDictionary<Int32, SessionViewModel> Sessions
        {
            get
            {
                // The first read starts LoadSessionsAsync and returns the still-empty dictionary,
                // which fills when the load's write step runs.
                var needsLoad = false;
                lock (this)
                {
                    needsLoad = !m_SessionsLoaded;
                    if (!m_SessionsLoaded)
                        m_SessionsLoaded = true;
                }

                if (needsLoad)
                    LoadSessionsAsync();

                return m_Sessions;
            }
        }

        public ObservableCollection<SessionViewModel> SelectedSessions { get; } = new ObservableCollectionWithObservableCount<SessionViewModel>();

        public ICommand ReloadCommand => m_ReloadCommand.Value;

        public ICommand DeleteSessionsCommand => m_DeleteSessionsCommand.Value;
    }
}
