using System;
using System.ComponentModel;
using System.Windows.Input;
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	/// <summary>
	/// Dialog that asks where a session moves to (computer and local folder, as ISession.Move
	/// takes them); callers read Success after the view closes.
	/// </summary>
	public class MoveSessionArgumentsViewModel : ViewModelBase, ICloseable
	{
		public event EventHandler<HandledEventArgs> CloseViewRequested;

		public event EventHandler<HandledEventArgs> ViewClosed;

		public bool CanClose { get { return true; } }

		public bool Success { get; private set; }

		public string ComputerName
		{
			get { return m_ComputerName; }
			set { UpdateProperty(ref m_ComputerName, value); }
		}

		public string LocalPath
		{
			get { return m_LocalPath; }
			set { UpdateProperty(ref m_LocalPath, value); }
		}

		public ICommand OkCommand { get { return m_OkCommand.Value; } }

		public ICommand CancelCommand { get { return m_CancelCommand.Value; } }

		public MoveSessionArgumentsViewModel()
		{
			// OK needs both the computer and the folder.
			m_OkCommand = RelayCommand.Lazy(() => CloseView(true), () => !string.IsNullOrEmpty(ComputerName) && !string.IsNullOrEmpty(LocalPath),
				this, nameof(ComputerName), nameof(LocalPath));
			m_CancelCommand = RelayCommand.Lazy(() => CloseView(false));
		}

		public void OnViewClosed()
		{
			ViewClosed?.Invoke(this, new HandledEventArgs());
		}

		private void CloseView(bool success)
		{
			Success = success;
			CloseViewRequested?.Invoke(this, new HandledEventArgs());
		}

		private string m_ComputerName;
		private string m_LocalPath;
		private readonly Lazy<RelayCommand> m_OkCommand;
		private readonly Lazy<RelayCommand> m_CancelCommand;
	}
}
