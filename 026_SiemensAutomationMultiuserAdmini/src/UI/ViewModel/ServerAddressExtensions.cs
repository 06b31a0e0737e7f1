/*
 * Formats a server address for display as its URI's host and port. For example, host "srv01" with
 * port 8080 gives "srv01:8080".
 */
#region Used namespaces

using System;

using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Portal.Server.Administration.ViewModel;

#endregion Used namespaces

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    internal static class ServerAddressExtensions
    {
        public static String GetDisplayName(this ServerAddress address)
        {
            return $"{address.Uri.Host}:{address.Uri.Port}";
        }
    }
}
