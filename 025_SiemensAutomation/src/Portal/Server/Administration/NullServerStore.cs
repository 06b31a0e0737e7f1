/*
 * Server store that keeps nothing: saved addresses are discarded, and loading always yields an
 * empty sequence with no file access.
 */
using System.Collections.Generic;
using Siemens.Automation.Multiuser.Administration;
using System.Linq;

namespace Siemens.Automation.Portal.Server.Administration
{
    public class NullServerStore : IServerStore
    {
        public void SaveServerAddresses(IEnumerable<Multiuser.Communication.ServerAddress> addresses)
        {
            
        }

        public IEnumerable<Multiuser.Communication.ServerAddress> LoadServerAddresses()
        {
            return Enumerable.Empty<Multiuser.Communication.ServerAddress>();
        }
    }
}
