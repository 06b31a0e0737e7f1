/*
 * Shows a project's revision history in pages of 100 entries and offers commands to reload it,
 * roll back to a revision, export one revision or the history file, and delete revision data. Work
 * goes to RunBackgroundTask, whose second delegate receives the result. Rollback and delete both
 * end in LoadAsync, which fetches the history again and rebuilds the list from scratch. LoadAsync
 * then calls LoadEntries, which adds each entry whose revision is not yet present. SelectedEntries
 * holds the selection, and several commands depend on SelectedEntry, which is set only when
 * exactly one entry is selected.
 */
using Siemens.Automation.Multiuser.Administration.History;
using Siemens.Automation.UI.Common.ViewModel;
using Siemens.Automation.Portal.Server.Administration.ViewModel.Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    public class HistoryViewModel : HierarchicalViewModelBase<HistoryEntryViewModel>, IReloadable
    {
        /// <summary>
        /// Size of the first page and of each extra page loaded by LoadMoreEntriesCommand.
        /// </summary>
        private const int s_EntryLoadRangeSize = 100;
        private readonly IProject m_Project;
        private readonly IConfirmationProvider m_ConfirmationProvider;
        /// <summary>
        /// Keyed by each entry's Revision, so LoadEntries can skip revisions that are already shown
        /// by testing ContainsKey.
        /// </summary>
        private readonly ObservableDictionary<int, HistoryEntryViewModel> m_Entries
            = new ObservableDictionary<int, HistoryEntryViewModel>(vm => vm.Revision);
        private int m_NumberOfEntriesToLoad = s_EntryLoadRangeSize;
        private bool m_CanLoadMoreEntries = true;
        private IProjectHistory m_ProjectHistory;
        private readonly IViewModelFactory m_ViewModelFactory;
        private readonly IViewManager m_ViewManager;
        private IProjectHistory ProjectHistory
        {
            get { return m_ProjectHistory; }
            set { UpdateProperty(ref m_ProjectHistory, value); }
        }
        private readonly System.Lazy<RelayCommand> m_ReloadCommand;
        private readonly System.Lazy<RelayCommand> m_RollbackCommand;
        private readonly System.Lazy<RelayCommand> m_ExportRevisionCommand;
        private readonly System.Lazy<RelayCommand> m_DeleteRevisionData;
        private readonly System.Lazy<RelayCommand> m_LoadMoreEntriesCommand;
        private readonly System.Lazy<RelayCommand> m_ExportHistoryCommand;
        /// <summary>
        /// Set by the first read of Entries, so the history loads on first use and not in the
        /// constructor.
        /// </summary>
        private bool m_EntriesLoaded;
        private int NumberOfEntriesToLoad
        {
            get { return m_NumberOfEntriesToLoad; }
            set { UpdateProperty(ref m_NumberOfEntriesToLoad, value); }
        }

        private IEnumerable<IHistoryEntry> m_HistoryEntryEnumerable;
        private IEnumerable<IHistoryEntry> HistoryEntryEnumerable
        {
            get { return m_HistoryEntryEnumerable; }
            set { UpdateProperty(ref m_HistoryEntryEnumerable, value); }
        }

        public ObservableDictionary<int, HistoryEntryViewModel> Entries
        {
            get
            {
                bool reload;
                // The check and the set happen under one lock, so only one reader starts the load.
                // LoadAsync itself reads Entries, but the flag is already true by then, so it does
                // not start the load again.
                lock (this)
                {
                    reload = m_EntriesLoaded;
                    m_EntriesLoaded = true;
                }
                if (!reload)
                    LoadAsync();

                return m_Entries;
            }
        }

        [DependsOn(nameof(IsBusy))]
        private bool CanLoadMoreEntries
        {
            // Reports false while a background task is busy, even when more entries remain to be
            // loaded.
            get { return m_CanLoadMoreEntries && !IsBusy; }
            set { UpdateProperty(ref m_CanLoadMoreEntries, value); }
        }

        public ObservableHashSet<HistoryEntryViewModel> SelectedEntries { get; } = new ObservableHashSet<HistoryEntryViewModel>();

        /// <summary>
        /// Null when no entry or several entries are selected.
        /// </summary>
        public HistoryEntryViewModel SelectedEntry => SelectedEntries.Count == 1 ? SelectedEntries.Single() : null;

        public ICommand ReloadCommand => m_ReloadCommand.Value;

        public ICommand RollbackCommand => m_RollbackCommand.Value;

        public ICommand ExportRevisionCommand => m_ExportRevisionCommand.Value;

        public ICommand DeleteRevisionData => m_DeleteRevisionData.Value;

        public ICommand LoadMoreEntriesCommand => m_LoadMoreEntriesCommand.Value;

        [DependsOn(nameof(SelectedEntry))]
        public ICommand ToggleRetainRevisionCommand => SelectedEntry?.ToggleRetainRevisionCommand ?? NullCommand.Instance;

        public ICommand ExportHistoryCommand => m_ExportHistoryCommand.Value;

        private IInformationProvider m_InformationProvider;

        public bool IsShowDetailsChecked
        {
            get { return m_IsShowDetailsChecked; }
            set { UpdateProperty(ref m_IsShowDetailsChecked, value); }
        }

        [DependsOn(nameof(IsShowDetailsChecked), nameof(SelectedEntry))]
        public bool ShowDetails => IsShowDetailsChecked && SelectedEntry != null;

        public bool IsRetainAvailable
        {
            get { return this.m_Project.CanRetain; }
        }

        public bool IsNotesAvailable
        {
            get { return this.m_Project.CanAddNotes; }
        }


        private bool m_IsShowDetailsChecked;
        /// <summary>
        /// The commands are created lazily. Each one is given this instance and the names of the
        /// properties its can-execute check reads.
        /// </summary>
        public HistoryViewModel(IViewModelFactory viewModelFactory, IViewManager viewManager, IProject project, IConfirmationProvider confirmationProvider, IInformationProvider informationProvider)
            : base(true)
        {
            if (viewManager == null)
                throw new ArgumentNullException(nameof(viewManager));
            if (project == null)
                throw new ArgumentNullException(nameof(project));
            if (confirmationProvider == null)
                throw new ArgumentNullException(nameof(confirmationProvider));

            this.m_Project = project;
            this.m_ConfirmationProvider = confirmationProvider;
            this.m_ViewModelFactory = viewModelFactory;
            this.m_ViewManager = viewManager;

            m_ReloadCommand = RelayCommand.Lazy(LoadAsync);
            m_RollbackCommand = RelayCommand.Lazy(
                RollbackCommandExecute, RollbackCommandCanExecute,
                this, nameof(SelectedEntry), nameof(ProjectHistory));
            m_ExportRevisionCommand = RelayCommand.Lazy(
                ExportRevisionCommandExecute, ExportRevisionCommandCanExecute,
                this, nameof(SelectedEntry), nameof(ProjectHistory));
            m_LoadMoreEntriesCommand = RelayCommand.Lazy(LoadMoreEntriesCommandExecute, () => CanLoadMoreEntries,
                this, nameof(CanLoadMoreEntries));
            m_ExportHistoryCommand = RelayCommand.Lazy(
                ExportHistoryCommandExecute, ExportHistoryCommandCanExecute, this, nameof(ProjectHistory));
            m_DeleteRevisionData = RelayCommand.Lazy(
                DeleteRevisionDataCommandExecute, CanDeleteRevisionDataExecute, this, nameof(SelectedEntry), nameof(ProjectHistory));

            m_InformationProvider = informationProvider;
            // SelectedEntry is computed and has no setter, so any change to the selection raises
            // its change notice here.
            SelectedEntries.CollectionChanged += (s, e) => OnPropertyChanged(nameof(SelectedEntry));
        }

        private void LoadAsync()
        {
            // Writes the field directly, which resets the page size to 100 without raising a
            // change notice.
            m_NumberOfEntriesToLoad = s_EntryLoadRangeSize;
            Entries.Clear();
            ResetErrors();
            // The callback clears the selection, the entries and the registered items again, so
            // the new history replaces whatever the list holds when the fetch completes.
            this.RunBackgroundTask(
                () => m_Project.GetHistory(),
                projectHistory =>
                {
                    ProjectHistory = projectHistory;
                    SelectedEntries.Clear();
                    Entries.Clear();
                    UnregisterAllItems();
                    // Kept so that LoadEntries can enumerate it again with a larger Take count
                    // each time more entries are requested.
                    HistoryEntryEnumerable = ProjectHistory.Entries;
                    LoadEntries();

                });
        }

        private bool RollbackCommandCanExecute()
        {
            // Rollback needs an unlocked project and a single selected entry with revision data,
            // and that entry must not be the last revision.
            return ProjectHistory != null && !ProjectHistory.Project.IsLocked
                && SelectedEntry != null && SelectedEntry.IsRevisionDataAvailable
                && SelectedEntry.Revision != ProjectHistory.LastRevision;
        }

        private void RollbackCommandExecute()
        {
            ResetErrors();
            // SelectedEntry is read before the task starts, so a selection change after the
            // command started does not change which revision is rolled back.
            int revision = SelectedEntry.Revision;
            this.RunBackgroundTask(
                () =>
                {
                    ProjectHistory.Project.Rollback(revision);
                },
                LoadAsync);
        }

        private bool ExportRevisionCommandCanExecute()
        {
            return ProjectHistory != null
                && SelectedEntries.Count == 1
                && SelectedEntries.Single().IsRevisionDataAvailable;
        }

        private void ExportRevisionCommandExecute()
        {
            var selectedPath = string.Empty;
            // After the user picks a folder, the folder must exist, its contents must be readable,
            // and a non-empty folder needs the user's confirmation before anything is exported.
            if (m_ViewManager.ShowFolderBrowserDialog(null, out selectedPath))
            {
                if (!Directory.Exists(selectedPath))
                {
                    var message = string.Format(UITexts.Directory0CouldNotBeFound, selectedPath ?? string.Empty);
                    var header = UITexts.DirectoryNotFound;

                    m_InformationProvider.InformationOnAction(message, header);
                    return;
                }

                bool isTargetFolderEmpty;

                try
                {
                    isTargetFolderEmpty = !Directory.EnumerateFileSystemEntries(selectedPath).Any();
                }
                catch (UnauthorizedAccessException ex)
                {
                    // A folder whose contents cannot be listed is reported as an administration
                    // error, and nothing is exported.
                    HandleException(new AccessDeniedToTargetPathAdministrationException(string.Empty, ex));
                    return;
                }

                if (!isTargetFolderEmpty)
                {
                    if (!m_ConfirmationProvider.ConfirmAction(ConfirmationName.DeleteOrOverwriteFile, UITexts.ExportRevision, UITexts.DoYouReallyWantToExportToANonEmptyFolder))
                        return;
                }

                ResetErrors();
                // The revision is read before the task starts, so a selection change during the
                // export does not change which revision is written.
                int revision = SelectedEntry.Revision;
                this.RunBackgroundTask(
                    () =>
                    {
                        m_ProjectHistory.Project.ExportAsSingleUserProject(revision, selectedPath);
                    });
            }
        }

        private void LoadMoreEntriesCommandExecute()
        {
            // For example, 100 becomes 200. LoadEntries then takes the first 200 entries again and
            // adds only the 100 whose revisions are not present yet.
            NumberOfEntriesToLoad += s_EntryLoadRangeSize;
            LoadEntries();
        }

        private void LoadEntries()
        {
            ResetErrors();
            this.RunBackgroundTask(
                () => HistoryEntryEnumerable.Take(NumberOfEntriesToLoad).ToArray(),
                historyEntries =>
                {
                    foreach (var historyEntry in historyEntries)
                    {
                        if (!Entries.ContainsKey(historyEntry.Revision))
                        {
                            var viewModel = m_ViewModelFactory.CreateHistoryEntryViewModel(this, historyEntry);
                            Entries.Add(viewModel);
                            RegisterItem(viewModel);
                        }
                    }
                    // Loading more stays enabled until an entry with revision 1 is in Entries.
                    CanLoadMoreEntries = !Entries.ContainsKey(1);
                });
        }

        private bool ExportHistoryCommandCanExecute()
        {
            return ProjectHistory != null;
        }

        private void ExportHistoryCommandExecute()
        {
            string filePath;
            if (m_ViewManager.ShowSaveFileDialog(null, "xml", "XML Files (*.xml)|*.xml|All Files|*.*", out filePath))
            {
                // With nothing selected the filter is null. Otherwise it holds the selected
                // revisions, for example 5 and 7 become an array of those two numbers in hash-set
                // order.
                int[] filter = SelectedEntries.Count == 0
                    ? null
                    : SelectedEntries.Select(e => e.Revision).ToArray();
                this.RunBackgroundTask(
                    () => ProjectHistory.ExportToFile(filePath, filter));
            }
        }

        public bool CanDeleteRevisionDataExecute()
        {
                // Enabled when the project allows deletion and at least one selected entry is
                // deletable: not the last revision, not retained, and with revision data
                // available.
                return m_Project.CanDeleteRevision && IsListContainsDeletableEntry();
     
        }

        private void DeleteRevisionDataCommandExecute()
        {
            ExecuteDeleteRevisionData();
        }

        private bool IsListContainsDeletableEntry()
        {
            return SelectedEntries.Any(selectedEntry => selectedEntry.Revision != ProjectHistory.LastRevision && !selectedEntry.IsRetained && selectedEntry.IsRevisionDataAvailable);
        }

        private bool IsListContainsNonDeletableEntry()
        {
            // True when any selected entry fails one of the three deletable conditions.
            return SelectedEntries.Any(selectedEntry => selectedEntry.Revision == ProjectHistory.LastRevision || selectedEntry.IsRetained || !selectedEntry.IsRevisionDataAvailable);
        }

        private void ExecuteDeleteRevisionData()
        {
            // The user confirms first. If the selection mixes deletable and non-deletable entries,
            // a second information prompt can still cancel.
            if (!m_ConfirmationProvider.ConfirmAction(ConfirmationName.HistoryDelete, UITexts.DeleteRevision, UITexts.DeleteRevisionConfirmationMessage))
                return;

            if (IsListContainsNonDeletableEntry())
                if (!m_InformationProvider.InformationOnAction(UITexts.DeleteRevision, UITexts.DeleteRevisionsInformationMessage))
                    return;

            // Every selected revision number is passed on, including non-deletable ones. For
            // example, selecting retained revision 3 and revision 4 shows the information prompt
            // and then passes 3 and 4. ToArray takes the numbers now, because the LoadAsync that
            // follows clears SelectedEntries.
            var selectedRevisions = GetSelectedRevisionsNumbers().ToArray();
            this.RunBackgroundTask(
                () => m_Project.DeleteRevisions(selectedRevisions),
                LoadAsync);
        }

        private IEnumerable<int> GetSelectedRevisionsNumbers()
        {
            // Deferred, so the numbers are read from SelectedEntries only when the result is
            // enumerated.
            return SelectedEntries.Select(entry => entry.Revision);
        }
    }
}
