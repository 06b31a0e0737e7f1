/*
 * Adds a server through an injected IServerProvider, reusing the address entry and validation of
 * ModifyServerViewModel. The add command passes the current ServerAddress to the provider and then
 * raises CloseViewRequested. Whether the command can run is left to the provider's CanAddServer
 * for that same address.
 */
using System;
using System.Windows.Input;
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	public class AddServerViewModel : ModifyServerViewModel
	{
		private readonly IServerProvider           m_ServerProvider;
		private readonly Lazy<RelayCommand>        m_AddServerCommand;

		public AddServerViewModel( IServerProvider serverProvider )
		{
			if ( serverProvider == null )
			{
				throw new ArgumentNullException( "serverProvider" );
			}

			m_ServerProvider = serverProvider;
			
			// ServerAddress is null while any field has a validation error, so both the action and
			// the check can receive null.
			m_AddServerCommand = RelayCommand.Lazy( () =>
			                                        {
				                                        m_ServerProvider.AddServer( ServerAddress );
				                                        OnCloseViewRequested();
			                                        },
			                                        () => m_ServerProvider.CanAddServer( ServerAddress ),
			                                        this, nameof(ServerAddress) );
		}

		public ICommand     AddServerCommand    => m_AddServerCommand.Value;
	}
}
