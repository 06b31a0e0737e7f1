/*
 * Ninject provider that chooses which IProjectPerfmon the server receives each time one is
 * requested. Real counters are used only when debug logging is enabled and the counter category
 * exists on the machine. Otherwise the provider returns a monitor that does nothing.
 */
using System.Diagnostics;
using log4net;
using Ninject.Activation;
using Siemens.Automation.Portal.Project.Server.Configuration;

namespace Siemens.Automation.Portal.Project.Server.PerformanceMonitoring
{
    class PerfmonProvider : Provider<IProjectPerfmon>
    {
        readonly Options m_Options;
        readonly ILog m_Log;

        public PerfmonProvider(Options options, ILog log)
        {
            m_Options = options;
            m_Log = log;
        }

        protected override IProjectPerfmon CreateInstance(IContext context)
        {
            // Performance monitoring follows the debug switch, so without debug logging no counter
            // access is attempted at all.
            if (!m_Options.EnableDebugLog)
                return new NullProjectPerfmon(m_Options, m_Log);

            // Checks the category before any counter is created, so a machine without the
            // installed counters falls back quietly with one warning.
            if (!PerformanceCounterCategory.Exists("TIA-Portal Project Server"))
            {
                m_Log.Warn("Performance monitoring is not installed.");
                return new NullProjectPerfmon(m_Options, m_Log);
            }

            // Even when the category exists, creating the counters can still fail, so the
            // exception-safe wrapper is returned instead of a bare ProjectPerfmon.
            return new ExceptionSafeProjectPerfmon(m_Options, m_Log);
        }
    }
}
