/*
 * Carries a session id; Project raises SessionRemoved with the deleted session's id.
 */
namespace Siemens.Automation.Multiuser.Administration
{
    using System;

    public class SessionEventArgs : EventArgs
    {
        public int Id { get; }

        public SessionEventArgs(int id)
        {
            this.Id = id;
        }
    }
}
