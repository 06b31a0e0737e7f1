/*
 * Presents one revision of a project's history as a bindable view model, passing through the
 * values of the wrapped IHistoryEntry and turning its availability into a HistoryEntryStatus. The
 * notes list is filled in the background when the view model is built, and again after each note
 * is added. The change set child is created on first access and registered as a child item. The
 * retain toggle either releases a retained revision after confirmation or reports a locked
 * project, and it re-raises Status so bindings show the real state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Siemens.Automation.UI.Common.ViewModel;
using Siemens.Automation.Portal.Server.Administration;
using Siemens.Automation.Portal.Server.Administration.ViewModel.Resources;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    public partial class HistoryEntryViewModel : HierarchicalViewModelBase<ViewModelBase>
    {
        private readonly IViewModelFactory m_ViewModelFactory;
        private readonly IViewManager m_ViewManager;
        private readonly IConfirmationProvider m_ConfirmationProvider;
        private readonly IHistoryEntry m_HistoryEntry;
        /// <summary>
        /// Cleared and refilled by LoadNotesAsync. Bindings should keep this one instance, because
        /// it is never replaced.
        /// </summary>
        private readonly ObservableCollection<NoteViewModel> m_Notes = new ObservableCollectionWithObservableCount<NoteViewModel>();
        private readonly Lazy<ChangeSetViewModel> m_ChangeSetViewModel;
        private readonly Lazy<RelayCommand> m_AddNoteCommand;
        private readonly Lazy<RelayCommand> m_ToggleRetainRevisionCommand;

        public HistoryViewModel ParentViewModel { get; }

        public int Revision => this.m_HistoryEntry.Revision;

        public string ComputerName => this.m_HistoryEntry.ComputerName;

        public string UserName => this.m_HistoryEntry.UserName;

        /// <summary>
        /// The entry's time is converted to local time on every read. The TimeChanged handler in
        /// the constructor raises this property again so the shown value is recomputed.
        /// </summary>
        public DateTime DateTime => this.m_HistoryEntry.DateTime.ToLocalTime();

        public string Comment => this.m_HistoryEntry.Comment;

        public string Version => this.m_HistoryEntry.ProjectVersion;

        public ObservableCollection<NoteViewModel> Notes => this.m_Notes;

        public HistoryEntryStatus Status
        {
            get
            {
                // Available splits by whether the project can retain. Any value not listed here is
                // shown as Unavailable, the same as Unavailable itself.
                switch (this.m_HistoryEntry.Availability)
                {
                case Availability.Unavailable:
                    return HistoryEntryStatus.Unavailable;
                case Availability.Available:
                    if (this.IsRetainAvailable)
                    {
                        return HistoryEntryStatus.Available;
                    }
                    return HistoryEntryStatus.AvailableNoRetain;
                case Availability.Retained:
                    return HistoryEntryStatus.Retained;
                default:
                    return HistoryEntryStatus.Unavailable;
                }
            }
        }

        public ChangeSetViewModel ChangeSet => this.m_ChangeSetViewModel.Value;

        public ICommand AddNoteCommand => this.m_AddNoteCommand.Value;

        public ICommand ToggleRetainRevisionCommand => this.m_ToggleRetainRevisionCommand.Value;

        public bool IsRetainAvailable => this.m_HistoryEntry.ProjectHistory.Project.CanRetain;

        [DependsOn("Status")]
        public bool IsRetained => this.Status == HistoryEntryStatus.Retained;

        public bool IsRevisionDataAvailable => this.m_HistoryEntry.Availability != Availability.Unavailable;

        public bool IsNotesAvailable => this.m_HistoryEntry.CanAddNote;

        /// <summary>
        /// The answer comes from the parent view model. The DependsOn attribute links its change
        /// notice to Status.
        /// </summary>
        [DependsOn("Status")]
        public bool EnableDeleteRevisionData => this.ParentViewModel.CanDeleteRevisionDataExecute();

        public HistoryEntryViewModel(ISystemTimeWatcher timeWatcher, IViewModelFactory viewModelFactory, IViewManager viewManager, IConfirmationProvider confirmationProvider, HistoryViewModel parentViewModel, IHistoryEntry historyEntry)
            : base(true)
        {
            this.ParentViewModel = parentViewModel;
            if (timeWatcher == null)
            {
                throw new ArgumentNullException("timeWatcher");
            }
            if (viewModelFactory == null)
            {
                throw new ArgumentNullException("viewModelFactory");
            }
            if (viewManager == null)
            {
                throw new ArgumentNullException("viewManager");
            }
            if (confirmationProvider == null)
            {
                throw new ArgumentNullException("confirmationProvider");
            }
            if (parentViewModel == null)
            {
                throw new ArgumentNullException("parentViewModel");
            }
            if (historyEntry == null)
            {
                throw new ArgumentNullException("historyEntry");
            }
            this.m_ViewModelFactory = viewModelFactory;
            this.m_ViewManager = viewManager;
            this.m_ConfirmationProvider = confirmationProvider;
            this.m_HistoryEntry = historyEntry;
            // The command can only run while the entry allows notes (IsNotesAvailable).
            this.m_AddNoteCommand = RelayCommand.Lazy(this.AddNoteCommandExecute, () => this.IsNotesAvailable, this, "IsNotesAvailable");
            // The change set view model is built only on first read of ChangeSet. It is then
            // registered as a child of this view model.
            this.m_ChangeSetViewModel = new Lazy<ChangeSetViewModel>(delegate
            {
                ChangeSetViewModel changeSetViewModel = viewModelFactory.CreateChangeSetViewModel(historyEntry);
                this.RegisterItem(changeSetViewModel);
                return changeSetViewModel;
            });
            timeWatcher.TimeChanged += delegate
            {
                this.OnPropertyChanged("DateTime");
            };
            this.m_ToggleRetainRevisionCommand = RelayCommand.Lazy(this.ToggleRetainRevisionCommandExecute, this.ToggleRetainRevisionCommandCanExecute, this, "IsRevisionDataAvailable");
            // The first load starts as soon as the entry is built, so Notes starts out empty and
            // fills when the background read completes.
            this.LoadNotesAsync();
        }

        private void AddNoteCommandExecute()
        {
            AddNoteViewModel addNoteViewModel = this.m_ViewModelFactory.CreateAddNoteViewModel();
            this.m_ViewManager.ShowView(addNoteViewModel);
            // Success is read right after ShowView returns. The note text is sent only when the
            // dialog reports success.
            if (addNoteViewModel.Success)
            {
                // The note is written on a background task, and the list is then reloaded so the
                // new note appears with the others.
                this.RunBackgroundTask(delegate
                {
                    this.m_HistoryEntry.AddNote(addNoteViewModel.Text);
                }, LoadNotesAsync);
            }
        }

        private bool ToggleRetainRevisionCommandCanExecute()
        {
            return this.IsRevisionDataAvailable;
        }

        private void ToggleRetainRevisionCommandExecute()
        {
            if (this.IsRetained)
            {
                this.ReleaseRevision();
                return;
            }
            // For a revision that is not retained, a locked project is reported through
            // HandleException instead of retaining. Status is re-raised so a control the user
            // clicked goes back to the unchanged state.
            if (this.m_HistoryEntry.ProjectHistory.Project.IsLocked)
            {
                base.HandleException(new ProjectLockedAdministrationException("Project is already locked"));
                this.OnPropertyChanged("Status");
            }
            else
            {
                this.RetainRevision();
            }
        }

        private void ReleaseRevision()
        {
            // If the user declines, Status is raised without any change, which resets a bound
            // toggle. If the user confirms, the release runs in the background and Status is
            // raised once it completes.
            if (!this.m_ConfirmationProvider.ConfirmAction(ConfirmationName.ReleaseRevision, UITexts.ReleaseRevision, UITexts.DoYouReallyWantToReleaseRevision))
            {
                this.OnPropertyChanged("Status");
            }
            else
            {
                this.RunBackgroundTask(delegate
                {
                    this.m_HistoryEntry.ReleaseRevision();
                }, delegate
                {
                    this.OnPropertyChanged("Status");
                });
            }
        }

        private void LoadNotesAsync()
        {
            // The list is emptied at once so stale notes vanish while loading.
            this.Notes.Clear();
            this.RunBackgroundTask(() => this.m_HistoryEntry.GetNotes(), delegate (IEnumerable<INote> notes)
            {
                // The list is cleared again in the continuation. If two loads overlap (for
                // example, a reload after adding a note while the first load is still running),
                // each completion replaces the list instead of appending to it, so the last one to
                // finish wins.
                this.Notes.Clear();
                foreach (INote note in notes)
                {
                    NoteViewModel item = this.m_ViewModelFactory.CreateNoteViewModel(note);
                    this.Notes.Add(item);
                }
            });
        }

        private void RefreshStatusAndNotes()
        {
            this.OnPropertyChanged("Status");
            this.LoadNotesAsync();
        }
    }
}
