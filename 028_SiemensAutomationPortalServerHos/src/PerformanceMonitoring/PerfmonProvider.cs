/*
 * Chooses the IPerfmon the container hands out. It returns NullPerfmon when debug logging is off,
 * or when the repository server counter category is not installed (with a warning). Otherwise it
 * returns ExceptionSafePerfmon.
 */
using System.Diagnostics;
using log4net;
using Ninject.Activation;
using Ninject.Parameters;
using Ninject.Syntax;
using Siemens.Automation.Portal.Server.Host.Configuration;

namespace Siemens.Automation.Portal.Server.Host.PerformanceMonitoring
{
	internal class PerfmonProvider : Provider<IPerfmon>
	{
		private readonly ServerSettings m_Settings;
		private readonly ILog m_Log;

		public PerfmonProvider(ServerSettings settings, ILog log)
		{
			m_Settings = settings;
			m_Log = log;
		}

		protected override IPerfmon CreateInstance(IContext context)
		{
			if (!m_Settings.EnableDebugLog)
			{
				return new NullPerfmon(m_Log);
			}

			if (!PerformanceCounterCategory.Exists("TIA-Portal Repository Server"))
			{
				m_Log.Warn("Performance monitoring is not installed.");
				return new NullPerfmon(m_Log);
			}

			return new ExceptionSafePerfmon(m_Log);
		}
	}
}
