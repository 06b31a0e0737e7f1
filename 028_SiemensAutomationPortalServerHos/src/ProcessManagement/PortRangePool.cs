/*
 * Hands out ports from a fixed contiguous range in first-in, first-out order, and throws
 * InvalidOperationException once the range is empty. A released port goes to the back of the
 * queue, so it is reused only after the others.
 */
using System;
using System.Collections.Concurrent;
using log4net;
using System.Linq;

namespace Siemens.Automation.Portal.Server.Host.ProcessManagement
{
	internal class PortRangePool : IPortPool
	{
		private readonly ILog m_Log;
		private readonly ConcurrentQueue<int> m_AvailablePorts;

		public PortRangePool(int startPort, int count, ILog log)
		{
			m_Log = log;
			m_AvailablePorts = new ConcurrentQueue<int>(Enumerable.Range(startPort, count));
		}

		public PortAllocation Allocate()
		{
			if (!m_AvailablePorts.TryDequeue(out int port))
			{
				throw new InvalidOperationException("Unable to allocate port number.");
			}

			m_Log.DebugFormat($"Port [{port}] was allocated.");

			return new PortAllocation(port, Deallocate);
		}

		private void Deallocate(int port)
		{
			m_AvailablePorts.Enqueue(port);
			m_Log.DebugFormat($"Port [{port}] was deallocated.");
		}
	}
}
