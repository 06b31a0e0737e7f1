/*
 * Backs a dialog that takes a note text and closes with OK or Cancel. Each button sets Success and
 * raises CloseViewRequested, and the caller reads Success and NoteText once the view has closed.
 * The view calls OnViewClosed after it has closed.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	public class RetainRevisionViewModel : ViewModelBase, ICloseable
	{
		public event EventHandler<HandledEventArgs> CloseViewRequested;

		public bool CanClose { get { return true; } }

		public string NoteText
		{
			get { return m_NoteText; }
			set { UpdateProperty(ref m_NoteText, value); }
		}
		public bool Success { get; private set; }

		public ICommand OkCommand { get { return m_OkCommand.Value; } }

	    public ICommand CancelCommand { get { return m_CancelCommand.Value; }}

        public RetainRevisionViewModel()
		{
			// Unlike the add-note dialog, OK has no enabling condition, so an empty or null note
			// text is accepted.
			m_OkCommand = RelayCommand.Lazy(() => OkCommandExecute());
			m_CancelCommand = RelayCommand.Lazy(() => CancelCommandExecute());
		}
        public event EventHandler<HandledEventArgs> ViewClosed;

	    public void OnViewClosed()
		{
			// Copying the handler to a local keeps it from becoming null between the check and the
			// call.
			var handler = ViewClosed;
			handler?.Invoke(this, new HandledEventArgs());
		}

		private void OkCommandExecute()
		{
			// Success is set before the close request, so anything reacting to the close already
			// sees the outcome.
			Success = true;
			var handler = CloseViewRequested;
			handler?.Invoke(this, new HandledEventArgs());
		}

        private void CancelCommandExecute()
	    {
	        // Cancel records false even when OK was pressed earlier.
	        Success = false;
	        var handler = CloseViewRequested;
	        handler?.Invoke(this, new HandledEventArgs());
	    }

	    private string m_NoteText;
		private readonly Lazy<RelayCommand> m_OkCommand;
	    private readonly Lazy<RelayCommand> m_CancelCommand;
    }
}
