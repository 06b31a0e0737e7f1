/*
 * Builds the port pool the container hands out from the server settings and resource limits. With
 * a binding other than NetTcp, every allocation is the server port itself. With NetTcp, ports come
 * from a range above the server port, filtered so that ports already listened on are skipped.
 */
using System;
using Ninject;
using Ninject.Activation;
using Siemens.Automation.Multiuser.Communication.Common.Binding;
using Siemens.Automation.Portal.Server.Host.Configuration;

namespace Siemens.Automation.Portal.Server.Host.ProcessManagement
{
	internal class PortPoolProvider : Provider<IPortPool>
	{
		private readonly bool m_IsNetTcp;
		private readonly int m_ServerPortNumber;
		private readonly int m_MaxRunningProjectLimit;

		public PortPoolProvider(ServerSettings settings, ResourceLimits limits)
			: this(IsNetTcp(settings), settings.ServerPortNumber, limits.MaxRunningProjects)
		{
		}

		private PortPoolProvider(bool isNetTcp, int serverPortNumber, int maxRunningProjectLimit)
		{
			m_IsNetTcp = isNetTcp;
			m_ServerPortNumber = serverPortNumber;
			m_MaxRunningProjectLimit = maxRunningProjectLimit;
		}

		private static bool IsNetTcp(ServerSettings settings)
		{
			return settings.BindingType == BindingType.NetTcp;
		}

		protected sealed override IPortPool CreateInstance(IContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}

			// The log is resolved from the kernel when the pool is created, not injected through
			// the constructor.
			var log = context.Kernel.Get<log4net.ILog>();

			if (!m_IsNetTcp)
			{
				// Non-NetTcp bindings all share the one server port, so no range is reserved.
				return new SingePortPool(m_ServerPortNumber);
			}

			// Why + 20? Because we initialize with max projects and in some cases (queue table tests) we
			// allocate one port more than max projects.
			var portRangePool = new PortRangePool(
				startPort: m_ServerPortNumber + 1,
				count: m_MaxRunningProjectLimit + 20,
				log: log);
			return new UsageAwarePortPoolDecorator(portRangePool, log);
		}
	}
}
