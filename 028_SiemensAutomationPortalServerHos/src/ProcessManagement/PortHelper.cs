/*
 * A port counts as free when no active TCP listener on this machine uses that number. Established
 * connections and UDP are not checked.
 */
using System.Linq;
using System.Net.NetworkInformation;

namespace Siemens.Automation.Portal.Server.Host.ProcessManagement
{
	internal static class PortHelper
	{
		internal static bool IsPortFree(int portNumber)
		{
		    return IPGlobalProperties.GetIPGlobalProperties()
		                                .GetActiveTcpListeners()
		                                .All(tcp => tcp.Port != portNumber);
		}
	}
}
