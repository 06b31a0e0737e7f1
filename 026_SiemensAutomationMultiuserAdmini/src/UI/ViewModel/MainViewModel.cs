/*
 * Drives a two-page administration shell in which the server list page and the settings list page
 * sit in Items, one of them is selected, and a breadcrumb trail is rebuilt from scratch whenever
 * the page selection or the inner selection of either page changes. The rebuild walks the selected
 * page's tree through a family of FindSelectedItem overloads chosen at runtime by each node's
 * type; each returns the path from that node down to the selected object, or null. Every
 * breadcrumb carries an action that reselects its page and then sets that page's inner selection,
 * so clicking a crumb navigates back to that node.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Siemens.Automation.Portal.Server.Administration.ViewModel;
using Siemens.Automation.Portal.Server.Administration.ViewModel.Contracts;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    [SuppressMessage("Siemens.Usage", "USA1030:RemoveEmptyMethods")]
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for SelectedItem; holds whichever page from Items is currently shown.
        /// </summary>
        private ViewModelBase m_SelectedItem;

        public MainViewModel(
            ServerListViewModel serverListViewModel,
            SettingsListViewModel settingsListViewModel)
        {
            // Both child view models are required; the checks run before anything is assigned, so
            // a failed construction leaves no handlers wired.
            if (serverListViewModel == null)
                throw new ArgumentNullException(nameof(serverListViewModel));

            if (settingsListViewModel == null)
                throw new ArgumentNullException(nameof(settingsListViewModel));

            ServerListViewModel = serverListViewModel;
            SettingsListViewModel = settingsListViewModel;


            // Handlers are wired before SelectedItem is first assigned so that the change
            // notification from that assignment can reach the breadcrumb rebuild.
            RegisterEventHandlers();

            // Insertion order fixes the page order: the server list comes first and so becomes the
            // initial selection.
            Items.Add(ServerListViewModel);
            Items.Add(SettingsListViewModel);

            SelectedItem = Items.FirstOrDefault();
        }

        public SettingsListViewModel SettingsListViewModel { get; }
        public ServerListViewModel ServerListViewModel { get; }
        /// <summary>
        /// Cleared and refilled on every rebuild; when a page is selected its first entry is that
        /// page, followed by the path from outermost to innermost node.
        /// </summary>
        public ObservableCollection<BreadCrumbBarItemViewModel> BreadCrumbBarItems { get; } = new ObservableCollection<BreadCrumbBarItemViewModel>();

        public ObservableCollection<ViewModelBase> Items { get; } = new ObservableCollection<ViewModelBase>();

        public ViewModelBase SelectedItem
        {
            get => m_SelectedItem;
            set => UpdateProperty(ref m_SelectedItem, value, nameof(SelectedItem));
        }


        /// <summary>
        /// Register the general event handlers
        /// </summary>
        private void RegisterEventHandlers()
        {
            // Three subscriptions share one rebuild: switching pages, and changing the inner
            // selection of either list. A change in the list that is not on screen still triggers
            // a rebuild, which only ever reflects the current page.
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(SelectedItem))
                {
                    UpdateBreadCrumbBarItems();
                }
            };

            ServerListViewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(ServerListViewModel.SelectedItem))
                {
                    UpdateBreadCrumbBarItems();
                }
            };

            SettingsListViewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(SettingsListViewModel.SelectedItem))
                {
                    UpdateBreadCrumbBarItems();
                }
            };
        }

        private void UpdateBreadCrumbBarItems()
        {
            BreadCrumbBarItems.Clear();

            // Reference comparison against the two held pages; if SelectedItem is neither, the
            // trail stays empty after the Clear above.
            if (SelectedItem == ServerListViewModel)
            {
                var selectedItem = ServerListViewModel.SelectedItem;

                BreadCrumbBarItems.Add(
                    new BreadCrumbBarItemViewModel(
                        ServerListViewModel,
                        () =>
                        {
                            // The page is reselected before its inner selection is cleared, so the
                            // root crumb returns to the page with nothing selected inside it.
                            SelectedItem = ServerListViewModel;
                            ServerListViewModel.SelectedItem = null;
                        }));


                // Servers are searched in order and the method returns after the first one whose
                // subtree holds the selection. If none does, for example when the inner selection
                // is null, only the root crumb remains.
                foreach (var serverViewModel in ServerListViewModel.Servers)
                {
                    var selectedItems = FindSelectedItem(selectedItem, serverViewModel);

                    if (selectedItems != null)
                    {
                        foreach (var item in selectedItems)
                        {
                            BreadCrumbBarItems.Add(
                                new BreadCrumbBarItemViewModel(
                                    item,
                                    () =>
                                    {
                                        // The foreach variable is scoped per iteration, so each
                                        // closure captures its own node and the crumb reselects
                                        // exactly that node.
                                        SelectedItem = ServerListViewModel;
                                        ServerListViewModel.SelectedItem = item;
                                    }));
                        }
                        return;
                    }
                }
            }
            else if (SelectedItem == SettingsListViewModel)
            {
                BreadCrumbBarItems.Add(
                    new BreadCrumbBarItemViewModel(
                        SettingsListViewModel,
                        () =>
                        {
                            SelectedItem = SettingsListViewModel;
                            SettingsListViewModel.SelectedItem = null;
                        }));

                var selectedItem = SettingsListViewModel.SelectedItem;

                foreach (var item in SettingsListViewModel.Items)
                {
                    // Casting to dynamic defers overload choice to runtime, so the
                    // FindSelectedItem overload matching the item's actual type is called. An item
                    // type with no matching overload makes this call fail at runtime.
                    var selectedItems = FindSelectedItem(selectedItem, (dynamic)item);

                    if (selectedItems != null)
                    {
                        // The result of a dynamic call is itself dynamic, so the element type is
                        // named here to give each crumb a ViewModelBase.
                        foreach (ViewModelBase current in selectedItems)
                        {
                            BreadCrumbBarItems.Add(
                                new BreadCrumbBarItemViewModel(
                                    current,
                                    () =>
                                    {
                                        SelectedItem = SettingsListViewModel;
                                        SettingsListViewModel.SelectedItem = current;
                                    }));
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search returning the path from this server to the selected object. Example:
        /// selecting project user management U inside project P on server S gives [U] from U's
        /// overload, P prepends itself to make [P, U], and S prepends itself to make [S, P, U].
        /// </summary>
        private List<ViewModelBase> FindSelectedItem(object selectedItem, ServerViewModel viewModel)
        {
            if (viewModel == selectedItem)
            {
                return new List<ViewModelBase> {viewModel};
            }

            foreach (var projectViewModel in viewModel.Items)
            {
                // Children are dispatched dynamically by their runtime type; the dynamic result is
                // converted back with as, so a null result stays null.
                var list = FindSelectedItem(selectedItem, (dynamic)projectViewModel) as List<ViewModelBase>;

                if (list != null)
                {
                    // Prepending keeps the list ordered from outermost to innermost node as the
                    // recursion unwinds.
                    list.Insert(0, viewModel);
                    return list;
                }
            }
            return null;
        }

        /// <summary>
        /// Leaf overload: it matches only by reference and searches no children.
        /// </summary>
        private List<ViewModelBase> FindSelectedItem(object selectedItem, ServerUserManagementViewModel viewModel)
        {
            if (viewModel == selectedItem)
            {
                return new List<ViewModelBase> {viewModel};
            }

            return null;
        }

        /// <summary>
        /// Only forwards to its projects and never adds itself, so a project list node never
        /// appears as a breadcrumb even when a project beneath it is on the path.
        /// </summary>
        private List<ViewModelBase> FindSelectedItem(object selectedItem, ProjectListViewModel viewModel)
        {
            foreach (var serverViewModel in viewModel.Projects)
            {
                var list = FindSelectedItem(selectedItem, serverViewModel);
                if (list != null)
                {
                    return list;
                }
            }
            return null;
        }

        /// <summary>
        /// Same shape as the server overload: a project that is itself selected yields a
        /// one-element path, otherwise it prepends itself to the first child path found.
        /// </summary>
        private List<ViewModelBase> FindSelectedItem(object selectedItem, ProjectViewModel viewModel)
        {
            if (viewModel == selectedItem)
            {
                return new List<ViewModelBase> {viewModel};
            }

            foreach (var projectViewModel in viewModel.Items)
            {
                var list = FindSelectedItem(selectedItem, (dynamic)projectViewModel) as List<ViewModelBase>;

                if (list != null)
                {
                    list.Insert(0, viewModel);
                    return list;
                }
            }
            return null;
        }


        private List<ViewModelBase> FindSelectedItem(object selectedItem, ProjectUserManagementViewModel viewModel)
        {
            if (viewModel == selectedItem)
            {
                return new List<ViewModelBase> {viewModel};
            }

            return null;
        }

        private List<ViewModelBase> FindSelectedItem(object selectedItem, AlertListViewModelBase viewModel)
        {
            if (viewModel == selectedItem)
            {
                return new List<ViewModelBase> {viewModel};
            }

            return null;
        }


        private List<ViewModelBase> FindSelectedItem(object selectedItem, SessionListViewModel viewModel)
        {
            if (viewModel == selectedItem)
            {
                return new List<ViewModelBase> {viewModel};
            }

            return null;
        }

        private List<ViewModelBase> FindSelectedItem(object selectedItem, HistoryViewModel viewModel)
        {
            if (viewModel == selectedItem)
            {
                return new List<ViewModelBase> {viewModel};
            }

            return null;
        }

        /// <summary>
        /// Gives dynamic dispatch a match for EmptyViewModel; such a node never lies on a path, so
        /// both parameters are ignored.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "selectedItem")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "viewModel")]
        private List<ViewModelBase> FindSelectedItem(object selectedItem, EmptyViewModel viewModel)
        {
            return null;
        }

        /// <summary>
        /// Settings pages are leaves, so the settings trail is at most the root crumb plus the one
        /// selected page.
        /// </summary>
        private List<ViewModelBase> FindSelectedItem(object selectedItem, GeneralSettingsViewModel viewModel)
        {
            if (viewModel == selectedItem)
            {
                return new List<ViewModelBase> {viewModel};
            }

            return null;
        }

        private List<ViewModelBase> FindSelectedItem(object selectedItem, CertificateSettingsViewModel viewModel)
        {
            if (viewModel == selectedItem)
            {
                return new List<ViewModelBase> {viewModel};
            }

            return null;
        }
    }
}
