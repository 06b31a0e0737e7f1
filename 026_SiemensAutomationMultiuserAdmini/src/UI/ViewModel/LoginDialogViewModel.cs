/*
 * Backs the login dialog, which chooses between the current Windows login and an explicit user
 * name and password. Changing a property re-runs its validation before notifying the view, so the
 * error texts shown through IDataErrorInfo are current. Login stores the credential, sets Success
 * and asks the view to close.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Principal;
using System.Windows.Input;
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	public class LoginDialogViewModel : DialogViewModel, IDataErrorInfo
	{
		/// <summary>
		/// Read once, when the view model is created.
		/// </summary>
		public string WindowsUserName { get; } = WindowsIdentity.GetCurrent()?.Name;
		
		public bool UseCurrentWindowsLogin
		{
			get
			{
				return m_UseCurrentWindowsLogin;
			}
			set
			{
				UpdateProperty(ref m_UseCurrentWindowsLogin, value);
			}
		}

		public ICommand LoginCommand
		{
			get
			{
				return m_LoginCommand.Value;
			}
		}

		public bool Success { get; private set; }

		public NetworkCredential Credential { get; private set; }
		
		public string UserName
		{
			get
			{
				return m_UserName;
			}
			set
			{
				UpdateProperty(ref m_UserName, value);
			}
		}

		public SecureString Password
		{
			get
			{
				return m_Password;
			}
			set
			{
				UpdateProperty(ref m_Password, value);
			}
		}

		/// <summary>
		/// Returns the stored error for the named property, or null when that property has none.
		/// </summary>
		public string this[string columnName]
		{
			get
			{
				return m_DataErrors.ContainsKey(columnName) ? m_DataErrors[columnName] : null;
			}
		}

		public string Error
		{
			get
			{
				// A single summary text whenever any field has an error.
				return m_DataErrors.Any() ? "Errors found" : null;
			}
		}
		
		public LoginDialogViewModel()
		{
			// The login button is re-checked whenever the mode, the user name or the password
			// changes.
			m_LoginCommand = RelayCommand.Lazy(() => LoginCommandExecute(),
				() => LoginCommandCanExecute(), this, nameof(UseCurrentWindowsLogin), nameof(UserName), nameof(Password));

			// Running validation up front builds the initial error map; with the Windows login
			// chosen by default, it stays empty.
			ValidateUserName();
			ValidatePassword();
		}

		private bool LoginCommandCanExecute()
		{
			// Logging in by name needs a non-empty user name and a password of at least one
			// character. A null password disables login even though it raises no validation error.
			return UseCurrentWindowsLogin ||
				(!string.IsNullOrEmpty(UserName) &&
				(Password?.Length > 0));
		}

		private void LoginCommandExecute()
		{
			// With the Windows login chosen, Credential is left null.
			Credential = (UseCurrentWindowsLogin ? null : new NetworkCredential(UserName, Password));
			Success = true;

			OnCloseViewRequested();
		}

		protected override void OnPropertyChanged(string propertyName)
		{
			if (propertyName == nameof(UserName))
			{
				ValidateUserName();
			}
			else if (propertyName == nameof(Password))
			{
				ValidatePassword();
			}
			else if (propertyName == nameof(UseCurrentWindowsLogin))
			{
				// A change of mode re-validates both fields, so their errors appear or disappear
				// together with it.
				ValidateUserName();
				ValidatePassword();
			}

			base.OnPropertyChanged(propertyName);
		}

		private void ValidateUserName()
		{
			if ((UseCurrentWindowsLogin == false) && (string.IsNullOrWhiteSpace(UserName)))
			{
				m_DataErrors[nameof(UserName)] = "Username must not be empty";
			}
			else
			{
				m_DataErrors.Remove(nameof(UserName));
			}
		}
		
		private void ValidatePassword()
		{
			// Only a password that is set but empty is flagged, because Length on a null password
			// gives null, which is not 0.
			if ((UseCurrentWindowsLogin == false) && (Password?.Length == 0))
			{
				m_DataErrors[nameof(Password)] = "Password must not be empty";
			}
			else
			{
				m_DataErrors.Remove(nameof(Password));
			}
		}

		private readonly Lazy<RelayCommand> m_LoginCommand;

		private bool m_UseCurrentWindowsLogin = true;
		private string m_UserName;
		private SecureString m_Password;
		private readonly Dictionary<string, string> m_DataErrors = new Dictionary<string, string>();
	}
}
