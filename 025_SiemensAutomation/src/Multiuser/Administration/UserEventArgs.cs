/*
 * Event data carrying a user; the constructor stores it without a null check.
 */
namespace Siemens.Automation.Multiuser.Administration
{
    using System;

    public class UserEventArgs : EventArgs
    {
        public IUser User { get; }

        public UserEventArgs(IUser user)
        {
            this.User = user;
        }
    }
}
