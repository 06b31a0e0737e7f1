/*
 * Event data carrying the address of the server concerned; the constructor rejects a null address
 * with ArgumentNullException.
 */
namespace Siemens.Automation.Multiuser.Administration
{
    using System;

    using Siemens.Automation.Multiuser.Communication;

    public class ServerEventArgs : EventArgs
    {
        public ServerAddress Address { get; }

        public ServerEventArgs(ServerAddress address)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            this.Address = address;
        }
    }
}
