/*
 * Every Allocate returns the same allocation for one fixed port. Its release callback does
 * nothing, so disposing an allocation never takes the port out of use.
 */
using System;
using Siemens.Automation.Portal.Server.Host.ProcessManagement;

namespace Siemens.Automation.Portal.Server.Host.ProcessManagement
{
	internal class SingePortPool : IPortPool, IDisposable
	{
		private readonly PortAllocation m_Allocation;

		public SingePortPool(int port)
		{
			m_Allocation = new PortAllocation(port, _ => { });
		}

		public PortAllocation Allocate()
		{
			return m_Allocation;
		}

		public void Dispose()
		{
			m_Allocation.Dispose();
		}
	}
}
