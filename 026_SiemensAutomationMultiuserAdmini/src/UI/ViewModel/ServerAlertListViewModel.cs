using Siemens.Automation.Multiuser.Communication.Facade.Project;
using Siemens.Automation.Multiuser.Communication.Facade.Server;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    /// <summary>
    /// Represents a view model for a server <see cref="IServer"/>'s alert list.
    /// </summary>
    public class ServerAlertListViewModel : AlertListViewModelBase
    {
        /// <summary>
        /// The server is passed to the base class, so the list covers the whole server rather than
        /// one project.
        /// </summary>
        public ServerAlertListViewModel(IViewModelFactory viewModelFactory, IConfirmationProvider confirmationProvider, IServer server)
            : base(viewModelFactory, confirmationProvider, server)
        {
        }
    }
}
