/*
 * Edits the address of a server that is already configured. The fields are filled from the current
 * address, and the edit is carried out by removing the old server and adding the new address. The
 * view also closes itself if the server is removed from elsewhere while it is open.
 */
using System;
using System.Windows.Input;
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	public class EditServerViewModel : ModifyServerViewModel
	{
		public ICommand EditCommand
		{
			get
			{
				return m_EditCommand.Value;
			}
		}

		public EditServerViewModel(IServerProvider serverProvider, IServer server)
		{
			if (serverProvider == null)
			{
				throw new ArgumentNullException(nameof(serverProvider));
			}
			if (server == null)
			{
				throw new ArgumentNullException(nameof(server));
			}

			m_ServerProvider = serverProvider;
			m_Server = server;
			m_EditCommand = RelayCommand.Lazy(() =>
			{
				// Unsubscribing first keeps the server's own removal below from being handled as
				// an outside removal; the view is then closed once, explicitly.
				m_ServerProvider.ServerRemoved -= HandleServerRemoved;
				m_ServerProvider.RemoveServer(m_Server);
				m_ServerProvider.AddServer(ServerAddress);
				OnCloseViewRequested();
			},
			() =>
			{
				// The edit is allowed only for a changed address that the provider would accept.
				// Leaving the address unchanged keeps the button disabled.
				return !m_Server.Address.Equals(ServerAddress)
						&& m_ServerProvider.CanAddServer(ServerAddress);
			}, this, nameof(ServerAddress));
			m_ServerProvider.ServerRemoved += HandleServerRemoved;
			ServerUriOrName = m_Server.Address.Uri.Host;
			SelectedProtocol = m_Server.Address.Uri.Scheme;
			PortNumberText = m_Server.Address.Uri.Port.ToString();
		}
		
		private void HandleServerRemoved(object sender, ServerEventArgs e)
		{
			// The dialog closes only when the removed server is the one being edited.
			if (e.Address.Equals(m_Server.Address))
			{
				OnCloseViewRequested();
			}
		}

		private readonly IServerProvider m_ServerProvider;
		private readonly IServer m_Server;
		private readonly Lazy<RelayCommand> m_EditCommand;
	}
}
