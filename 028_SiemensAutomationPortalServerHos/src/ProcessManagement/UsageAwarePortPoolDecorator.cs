/*
 * Filters an inner pool's ports by whether something already listens on them.
 * PortHelper.IsPortFree is the default check, and the internal constructor accepts another
 * function.
 */
using System;
using System.Collections.Generic;
using log4net;

namespace Siemens.Automation.Portal.Server.Host.ProcessManagement
{
	internal class UsageAwarePortPoolDecorator : IPortPool
	{
		private readonly IPortPool m_InnerPool;
		private readonly Func<int, bool> m_IsPortFreeFunc;
		private readonly ILog m_Log;

		public UsageAwarePortPoolDecorator(IPortPool innerPool, ILog log) : this(innerPool, PortHelper.IsPortFree, log)
		{
		}

		internal UsageAwarePortPoolDecorator(IPortPool innerPool, Func<int, bool> isPortFreeFunc, ILog log)
		{
			m_InnerPool = innerPool;
			m_IsPortFreeFunc = isPortFreeFunc;
			m_Log = log;
		}

		public PortAllocation Allocate()
		{
			PortAllocation freePort;
			// Busy allocations are held until a free port is found, so the inner pool cannot hand
			// them out again within this loop; afterwards they are released. Example: a queue of
			// 5001 and 5002 with 5001 busy yields 5002, and 5001 goes back to the pool.
			var usedPortAllocations = new List<PortAllocation>();

			while (true)
			{
				PortAllocation port = GetNextPort();

				if (IsFree(port))
				{
					freePort = port;
					break;
				}
				else
				{
					m_Log.DebugFormat($"Port [{port.Port}] is already in use.");
					usedPortAllocations.Add(port);
				}
			};

			usedPortAllocations.ForEach(p => p.Dispose());
			return freePort;
		}

		private bool IsFree(PortAllocation portAllocation)
		{
			return m_IsPortFreeFunc(portAllocation.Port);
		}

		private PortAllocation GetNextPort()
		{
			return m_InnerPool.Allocate();
		}
	}
}
