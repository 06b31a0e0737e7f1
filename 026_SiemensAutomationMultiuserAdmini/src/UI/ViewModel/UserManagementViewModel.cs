/*
 * Serves as the abstract base for listing the roles of a rights management source. Roles load on
 * the first read of Roles and again on each ReloadCommand. The load clears the list, child
 * registrations, errors and the selected user, fetches roles on a background task, and rebuilds
 * the list in the current context. A subclass creates each role view model through
 * CreateRoleViewModel, and neighbouring roles are linked both ways so each one knows its previous
 * and next role.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    public abstract class UserManagementViewModel<TViewModel, TModel> : HierarchicalViewModelBase<TViewModel>, IReloadable
        where TViewModel : RoleViewModel<TViewModel, TModel>
        where TModel : IRole
    {
        private readonly ObservableCollection<TViewModel> m_Roles = new ObservableCollection<TViewModel>();
        /// <summary>
        /// Called on a background thread each time roles load, so it must allow calls from outside
        /// the UI thread.
        /// </summary>
        private readonly Func<IRightsManagement> m_RightsManagementLoader;
        private readonly Lazy<RelayCommand> m_ReloadCommand;
        private bool m_RolesLoaded;
        private UserViewModel m_SelectedUser;

        public ICommand ReloadCommand => this.m_ReloadCommand.Value;

        public ObservableCollection<TViewModel> Roles
        {
            get
            {
                bool rolesLoaded;
                // The flag is read and set under a lock so that only one caller sees false and
                // starts the first load. The load runs outside the lock. The flag is already true
                // when LoadRolesAsync reads Roles, so that read does not start a second load.
                lock (this)
                {
                    rolesLoaded = this.m_RolesLoaded;
                    if (!this.m_RolesLoaded)
                    {
                        this.m_RolesLoaded = true;
                    }
                }
                if (!rolesLoaded)
                {
                    this.LoadRolesAsync();
                }
                return this.m_Roles;
            }
        }

        public UserViewModel SelectedUser
        {
            get
            {
                return this.m_SelectedUser;
            }
            set
            {
                this.UpdateProperty(ref this.m_SelectedUser, value, "SelectedUser");
            }
        }

        protected UserManagementViewModel(Func<IRightsManagement> rightsManagementLoader)
            : base(true)
        {
            if (rightsManagementLoader == null)
            {
                throw new ArgumentNullException("rightsManagementLoader");
            }
            this.m_RightsManagementLoader = rightsManagementLoader;
            this.m_ReloadCommand = RelayCommand.Lazy(this.LoadRolesAsync);
        }

        private void LoadRolesAsync()
        {
            // The busy indicator stays active until the continuation disposes it with its using
            // block, whether the task succeeded or failed.
            IDisposable loadingIndicator = this.CreateBusyIndicator();
            this.Roles.Clear();
            this.UnregisterAllItems();
            this.ResetErrors();
            this.SelectedUser = null;
            Task.Factory.StartNew<IEnumerable<IRole>>(() => this.m_RightsManagementLoader().Roles).ContinueInCurrentContext(delegate (Task<IEnumerable<IRole>> t)
            {
                using (loadingIndicator)
                {
                    // The list is cleared again here, so a load that overlaps another replaces the
                    // list instead of adding to it. Roles are added only if CheckTask accepts the
                    // task.
                    this.Roles.Clear();
                    this.UnregisterAllItems();
                    if (this.CheckTask(t))
                    {
                        IEnumerable<IRole> result = t.Result;
                        TViewModel previousRoleViewModel = default(TViewModel);
                        foreach (IRole role in result)
                        {
                            TViewModel roleViewModel = this.CreateRoleViewModel(role);
                            this.RegisterItem(roleViewModel);
                            this.Roles.Add(roleViewModel);
                            // For roles A, B and C, the links become A.Next=B, B.Prev=A, B.Next=C
                            // and C.Prev=B. The Previous link of the first role and the Next link
                            // of the last role are not set.
                            if (previousRoleViewModel != null)
                            {
                                previousRoleViewModel.NextRoleViewModel = roleViewModel;
                                roleViewModel.PreviousRoleViewModel = previousRoleViewModel;
                            }
                            previousRoleViewModel = roleViewModel;
                        }
                    }
                }
            });
        }

        protected abstract TViewModel CreateRoleViewModel(IRole role);
    }
}
