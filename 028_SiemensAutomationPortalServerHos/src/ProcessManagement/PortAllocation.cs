/*
 * Pairs a reserved port with the callback that gives it back. Dispose runs that callback,
 * returning the port to the pool that issued it.
 */
using System;

namespace Siemens.Automation.Portal.Server.Host.ProcessManagement
{
	internal class PortAllocation : IDisposable
	{
		readonly int m_Port;
		readonly Action<int> m_Deallocate;

		public PortAllocation(int port, Action<int> deallocate)
		{
			m_Port = port;
			m_Deallocate = deallocate;
		}

		public int Port => m_Port;

		public void Dispose()
		{
			m_Deallocate.Invoke(Port);
		}
	}
}
