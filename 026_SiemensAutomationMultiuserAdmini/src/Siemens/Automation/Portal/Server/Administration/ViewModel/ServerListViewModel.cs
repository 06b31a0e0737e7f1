/*
 * Keeps an observable, address-keyed collection of server view models in step with a server
 * provider, and offers a command that opens the add-server view. The constructor checks its
 * dependencies, subscribes to the provider's add and remove events, and then starts a background
 * load of the provider's current servers. Each address, whether it comes from the load or from an
 * add event, goes through the view model factory into Servers. SelectedItem holds whatever tree
 * item is selected, and SelectedServer exposes it only when it is a ServerViewModel.
 */
#region Used namespaces

using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Input;

using Siemens.Automation.Multiuser.Administration;
using Siemens.Automation.Multiuser.Administration.Sessions;
using Siemens.Automation.Multiuser.Administration.UI.ViewModel;

using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Portal.Server.Administration.ViewModel.Resources;
using Siemens.Automation.UI.Common.ViewModel;

#endregion Used namespaces

namespace Siemens.Automation.Portal.Server.Administration.ViewModel
{
    /// <summary>
    /// ViewModel for a list of servers.
    /// </summary>
    public class ServerListViewModel : ViewModelBase
    {
        #region Non-public members

        private readonly IServerProvider m_ServerProvider;
        private readonly IViewModelFactory m_ViewModelFactory;
        private readonly IViewManager m_ViewManager;
        private readonly Lazy<RelayCommand> m_BeginAddServerCommand;
        private ViewModelBase m_SelectedItem;

        #endregion Non-public members

        #region Constructors

        public ServerListViewModel(IServerProvider serverProvider, IViewModelFactory viewModelFactory, IViewManager viewManager)
        {
            if (serverProvider == null)
                throw new ArgumentNullException(nameof(serverProvider));

            if (viewModelFactory == null)
                throw new ArgumentNullException(nameof(viewModelFactory));

            if (viewManager == null)
                throw new ArgumentNullException(nameof(viewManager));

            m_ServerProvider = serverProvider;
            m_ViewModelFactory = viewModelFactory;
            m_ViewManager = viewManager;
            // The command object is built only when BeginAddServerCommand is first read.
            m_BeginAddServerCommand = RelayCommand.Lazy(BeginAddServerCommandExecute);

            // Subscribing before the load starts means a server added while the initial read is
            // still running is not missed.
            RegisterEventHandlers();
            LoadServersAsync();
        }

        #endregion Constructors

        #region Non-public methods

        void LoadServersAsync()
        {
            // The read step calls ToList, so the provider's server enumeration is consumed there
            // and the write step gets a finished list. The write step then adds one factory-built
            // view model per address.
            RunBackgroundTask(// readFunc:
                              () => m_ServerProvider.Servers.ToList(),

                              // writeAction:
                              serverAddreses =>
                              {
                                  serverAddreses.ForEach(address => { Servers.Add(m_ViewModelFactory.CreateServerViewModel(address)); });
                              },

                              // cleanupAction:
                              null);
        }

        void RegisterEventHandlers()
        {
            m_ServerProvider.ServerAdded +=
                (s, e) =>
                {
                    var viewModel = m_ViewModelFactory.CreateServerViewModel(e.Address);
                    Servers.Add(viewModel);
                };

            // Removal finds the entry by the event's address, which works because Servers is keyed
            // by each view model's ServerAddress.
            m_ServerProvider.ServerRemoved += (s, e) => Servers.RemoveByKey(e.Address);
        }

        void BeginAddServerCommandExecute()
        {
            var viewModel = m_ViewModelFactory.CreateAddServerViewModel();
            m_ViewManager.ShowView(viewModel);
        }

        #endregion Non-public methods

        /// <summary>
        /// This is null whenever the selected item is anything other than a ServerViewModel.
        /// </summary>
        [DependsOn(nameof(SelectedItem))]
        public ServerViewModel SelectedServer => SelectedItem as ServerViewModel;

        public ViewModelBase SelectedItem
        {
            get => m_SelectedItem;
            set => UpdateProperty(ref m_SelectedItem, value);
        }

        /// <summary>
        /// The key selector ties each entry to its view model's ServerAddress, which is the key
        /// RemoveByKey uses when a server is removed.
        /// </summary>
        public ObservableDictionary<ServerAddress, ServerViewModel> Servers { get; } =
            new ObservableDictionary<ServerAddress, ServerViewModel>(vm => vm.ServerAddress);

        public ICommand BeginAddServerCommand => m_BeginAddServerCommand.Value;
    }
}
