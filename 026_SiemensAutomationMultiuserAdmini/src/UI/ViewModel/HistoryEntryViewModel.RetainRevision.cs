namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    public partial class HistoryEntryViewModel
    {
        /// <summary>
        /// Asks for an optional note, retains the revision and adds the note (where notes can be
        /// added); status and notes are then read again. Cancelling, or a failure, raises Status so
        /// a bound toggle snaps back.
        /// </summary>
        private void RetainRevision()
        {
            RetainRevisionViewModel retainRevisionViewModel = this.m_ViewModelFactory.CreateRetainRevisionViewModel();
            this.m_ViewManager.ShowView(retainRevisionViewModel);
            if (!retainRevisionViewModel.Success)
            {
                this.OnPropertyChanged("Status");
                return;
            }

            string noteText = retainRevisionViewModel.NoteText;
            this.RunBackgroundTask(delegate
            {
                this.m_HistoryEntry.RetainRevision();
                if (!string.IsNullOrEmpty(noteText) && this.m_HistoryEntry.CanAddNote)
                {
                    this.m_HistoryEntry.AddNote(noteText);
                }
            }, this.RefreshStatusAndNotes, delegate
            {
                this.OnPropertyChanged("Status");
            });
        }
    }
}
