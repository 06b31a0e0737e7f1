/*
 * Holds the editing state for entering a server address, given either as a full absolute URI or as
 * a host name with a chosen protocol and port. Each change to the host text, port or protocol is
 * checked in OnPropertyChanged, and the results are stored as messages in m_DataErrors.
 * IDataErrorInfo then reports those messages per property. ServerAddress stays null while any
 * message is stored; otherwise it builds the address from the URI text or from protocol, host and
 * port. CanEditDetails tells which of these two modes applies. Cancel and derived commands close
 * the view by raising CloseViewRequested.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Windows.Input;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	public abstract class ModifyServerViewModel : ViewModelBase, IDataErrorInfo, ICloseable
	{
		private const string s_NetTcp = "net.tcp";
		private const string s_Localhost = "localhost";

		/// <summary>
		/// Compares without regard to case, so "HTTPS" matches; SelectedProtocol keeps the spelling
		/// stored here.
		/// </summary>
		private static readonly ISet<string> s_AvailableProtocols = new HashSet<string>( StringComparer.InvariantCultureIgnoreCase )
		                                                            {
			                                                            "Https",
			                                                            "Http",
			                                                            "net.tcp"
		                                                            };

		private readonly Lazy<RelayCommand> m_CancelCommand;

		/// <summary>
		/// Maps a property name to its current validation message. Any entry makes ServerAddress
		/// null and Error non-null.
		/// </summary>
		private readonly Dictionary<string, string> m_DataErrors = new Dictionary<string, string>();

		private bool m_CanEditDetails;

		/// <summary>
		/// Parsed value of PortNumberText, or -1 while that text is invalid.
		/// </summary>
		private int m_PortNumber;
		private string m_PortNumberText;
		private string m_SelectedProtocol;
		private string m_ServerUriOrName;

		protected ModifyServerViewModel()
		{
			m_CancelCommand = RelayCommand.Lazy( OnCloseViewRequested );

			ServerUriOrName = "";
			SelectedProtocol = s_AvailableProtocols.First();
			PortNumberText = 8735.ToString();
		}

		public event EventHandler<HandledEventArgs> CloseViewRequested;
		public event EventHandler<HandledEventArgs> ViewClosed;

		public bool CanClose => true;
		public ICommand CancelCommand => m_CancelCommand.Value;

		public bool CanEditDetails
		{
			get => m_CanEditDetails;
			set => UpdateProperty( ref m_CanEditDetails, value );
		}

		public string ServerUriOrName
		{
			get => m_ServerUriOrName;
			set => UpdateProperty( ref m_ServerUriOrName, value );
		}

		public string PortNumberText
		{
			get => m_PortNumberText;
			set => UpdateProperty( ref m_PortNumberText, value );
		}

		public string SelectedProtocol
		{
			get => m_SelectedProtocol;
			set
			{
				// Swaps in the set's own spelling, so "http" becomes "Http". An unknown value
				// becomes null, which ValidateSelectedProtocol then flags as invalid.
				value = s_AvailableProtocols.FirstOrDefault( p => p.Equals( value, StringComparison.InvariantCultureIgnoreCase ) );
				UpdateProperty( ref m_SelectedProtocol, value );
			}
		}

		[DependsOn( nameof( ServerUriOrName ), nameof( PortNumberText ), nameof( SelectedProtocol ), nameof( CanEditDetails ) )]
		public ServerAddress ServerAddress
		{
			get
			{
				if ( m_DataErrors.Any() )
				{
					return null;
				}

				if ( CanEditDetails )
				{
					var uriBuilder = new UriBuilder(SelectedProtocol, ServerUriOrName, m_PortNumber);
					try
					{
						return new ServerAddress( uriBuilder.Uri, null );
					}
					catch ( UriFormatException )
					{
						return null;
					}
				}
				// URI mode uses the typed text itself as the address, but only if it parses as an
				// absolute URI.
				if ( Uri.IsWellFormedUriString( ServerUriOrName, UriKind.Absolute ) )
				{
					return new ServerAddress( new Uri( ServerUriOrName, UriKind.Absolute ), null );
				}
				return null;
			}
		}

		public IEnumerable<string> AvailableProtocols => s_AvailableProtocols;

		/// <summary>
		/// A null result means the named property currently has no error.
		/// </summary>
		public string this[ string columnName ] => m_DataErrors.ContainsKey( columnName ) ? m_DataErrors[ columnName ] : null;

		public string Error => m_DataErrors.Any() ? "Invalid Data" : null;

		public void OnViewClosed()
		{
			ViewClosed?.Invoke( this, new HandledEventArgs( false ) );
		}

		protected void OnCloseViewRequested()
		{
			CloseViewRequested?.Invoke( this, new HandledEventArgs( false ) );
		}

		protected override void OnPropertyChanged( string propertyName )
		{
			// For each property, its check runs before base.OnPropertyChanged is called for that
			// same property.
			if ( propertyName == nameof( PortNumberText ) )
			{
				ValidatePortNumberText();
			}
			else if ( propertyName == nameof( SelectedProtocol ) )
			{
				ValidateSelectedProtocol();
				// Switching to net.tcp with an empty host fills in localhost, one of the few hosts
				// net.tcp accepts.
				if ( SelectedProtocol == s_NetTcp && string.IsNullOrEmpty( ServerUriOrName ) )
				{
					ServerUriOrName = s_Localhost;
				}
				ValidateServerUriOrName();
				// Raised explicitly because the host's validity depends on the protocol. A remote
				// host becomes invalid under net.tcp even though its text did not change.
				base.OnPropertyChanged( nameof(ServerUriOrName) );
			}
			else if ( propertyName == nameof( ServerUriOrName ) )
			{
				ValidateServerUriOrName();
			}

			base.OnPropertyChanged( propertyName );
		}

		private void ValidateSelectedProtocol()
		{
			if ( !s_AvailableProtocols.Contains( SelectedProtocol ) )
			{
				m_DataErrors[ nameof( SelectedProtocol ) ] = "Invalid protocol";
				return;
			}
			m_DataErrors.Remove( nameof( SelectedProtocol ) );
		}

		private void ValidatePortNumberText()
		{
			int portNumber;

			// Only 1 to 65535 is accepted; "0", "70000" or "abc" all record "Invalid port".
			if ( !int.TryParse( PortNumberText, out portNumber ) || portNumber <= 0 || portNumber > 65535 )
			{
				m_DataErrors[ nameof( PortNumberText ) ] = "Invalid port";
				m_PortNumber = -1;
				return;
			}
			m_PortNumber = portNumber;
			m_DataErrors.Remove( nameof( PortNumberText ) );
		}

		private void ValidateServerUriOrName()
		{
			// The old message is dropped first, so every branch below starts with no error for
			// this property.
			m_DataErrors.Remove( nameof(ServerUriOrName) );

			if ( string.IsNullOrWhiteSpace( ServerUriOrName ) )
			{
				// Empty text switches to host-name mode, so protocol and port become editable
				// while the error is shown.
				CanEditDetails = true;
				m_DataErrors[ nameof( ServerUriOrName ) ] = "Server uri or name must not be empty";
				return;
			}
			if ( Uri.IsWellFormedUriString( ServerUriOrName, UriKind.Absolute ) )
			{
				CanEditDetails = false;

				var uri = new Uri( ServerUriOrName, UriKind.Absolute );
				PortNumberText = uri.Port.ToString();
				SelectedProtocol = uri.Scheme;
				if ( this[ nameof(PortNumberText) ] != null || this[ nameof(SelectedProtocol) ] != null )
				{
					m_DataErrors[ nameof( ServerUriOrName ) ] = "Invalid Addresss";
					return;
				}

				if ( SelectedProtocol == s_NetTcp && !IsValidNetTcpHostName( uri.Host ) )
				{
					m_DataErrors[ nameof( ServerUriOrName ) ] = "Protocol net.tcp can only be used for localhost or the loopback address";
				}
			}
			else
			{
				// CheckHostName returns Unknown for text that is neither a DNS name nor an IP
				// address, such as "my server" with a space.
				if ( Uri.CheckHostName( ServerUriOrName ) == UriHostNameType.Unknown )
				{
					CanEditDetails = false;
					m_DataErrors[ nameof( ServerUriOrName ) ] = "Invalid host name";
				}
				else
				{
					CanEditDetails = true;
					if ( SelectedProtocol == s_NetTcp && !IsValidNetTcpHostName( ServerUriOrName ) )
					{
						m_DataErrors[ nameof( ServerUriOrName ) ] = "Protocol net.tcp can only be used for localhost or the loopback address";
					}
				}
			}
		}

		private bool IsValidNetTcpHostName( string name )
		{
			// When metro runs on Windows 10 localhost does not get resolved to the loopback adresses on the case of net.tcp connections, 
			//  even if the hosts files states 'localhost : 127.0.0.1'. We need to allow this special case.
			if ( StringComparer.InvariantCultureIgnoreCase.Equals( s_Localhost, name ) )
			{
				return true;
			}

			IPAddress ipAddr;

			return IPAddress.TryParse( name, out ipAddr )
			       && ( ipAddr.Equals( IPAddress.Loopback ) || ipAddr.Equals( IPAddress.IPv6Loopback ) );
		}
	}
}
