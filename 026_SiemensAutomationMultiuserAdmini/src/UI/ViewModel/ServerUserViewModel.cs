namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    /// <summary>
    /// A user shown under a server role; on a server nothing is inherited, so the base behaviour
    /// stands.
    /// </summary>
    public class ServerUserViewModel : UserViewModel
    {
        public ServerUserViewModel(ServerRoleViewModel parentViewModel, IUser user)
            : base(parentViewModel, user)
        {
        }
    }
}
