/*
 * Serves as the abstract base for a user shown under a role, holding the user and the parent role
 * view model, which are both checked for null. By default, IsRoleInherited is false and its setter
 * does nothing, and ReloadCommand is NullCommand.Instance. Subclasses can override both.
 */
using System;
using System.Windows.Input;
using Siemens.Automation.UI.Common.ViewModel;
using Siemens.Automation.Portal.Server.Administration.ViewModel.Resources;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    public abstract class UserViewModel : ViewModelBase, IReloadable
    {
        public IUser User { get; }

        public string Name => User.Name;

        public virtual bool IsRoleInherited
        {
            get
            {
                return false;
            }
            // The setter does nothing, so assignments have no effect unless a subclass overrides
            // the property.
            protected set
            {
            }
        }

        public virtual ICommand ReloadCommand { get; } = NullCommand.Instance;

        public RoleViewModel RoleViewModel { get; }

        protected UserViewModel(RoleViewModel parentViewModel, IUser user)
        {
            if (parentViewModel == null)
            {
                throw new ArgumentNullException("parentViewModel");
            }
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            this.RoleViewModel = parentViewModel;
            this.User = user;
        }
    }
}
