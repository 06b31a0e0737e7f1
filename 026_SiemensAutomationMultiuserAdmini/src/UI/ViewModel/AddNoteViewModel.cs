/*
 * Backs a dialog that collects the text of a note and closes with OK or Cancel. Both buttons set
 * Success and then raise CloseViewRequested, so the view closes itself and the caller reads
 * Success and Text afterwards. The view calls OnViewClosed once it has closed.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	public class AddNoteViewModel : ViewModelBase, ICloseable
	{
		public event EventHandler<HandledEventArgs> CloseViewRequested;

		/// <summary>
		/// The view may always be closed, including by the window's own close button.
		/// </summary>
		public bool CanClose { get { return true; } }

		public bool Success { get; private set; }

		public string Text
		{
			get { return m_Text; }
			set { UpdateProperty(ref m_Text, value); }
		}

		public ICommand OkCommand { get { return m_OkCommand.Value; } }

		public ICommand CancelCommand { get { return m_CancelCommand.Value; } }

		public AddNoteViewModel()
		{
			// Passing nameof(Text) makes the OK button re-check whether it is enabled each time
			// Text changes.
			m_OkCommand = RelayCommand.Lazy(() => OkCommandExecute(), () => OkCommandCanExecute(), this, nameof(Text));
			m_CancelCommand = RelayCommand.Lazy(() => CancelCommandExecute());
		}

		public event EventHandler<HandledEventArgs> ViewClosed;

		public void OnViewClosed()
		{
			var handler = ViewClosed;
			handler?.Invoke(this, new HandledEventArgs());
		}

		private void OkCommandExecute()
		{
			Success = true;
			// Copying the handler to a local first keeps a subscriber who unsubscribes on another
			// thread from leaving it null between the check and the call.
			var handler = CloseViewRequested;
			handler?.Invoke(this, new HandledEventArgs());
		}

		private bool OkCommandCanExecute()
		{
			// An empty or null note keeps OK disabled, while whitespace-only text is accepted.
			return !string.IsNullOrEmpty(Text);
		}

		private void CancelCommandExecute()
		{
			Success = false;
			var handler = CloseViewRequested;
			handler?.Invoke(this, new HandledEventArgs());
		}

		private string m_Text;
		private readonly Lazy<RelayCommand> m_OkCommand;
		private readonly Lazy<RelayCommand> m_CancelCommand;
	}
}
