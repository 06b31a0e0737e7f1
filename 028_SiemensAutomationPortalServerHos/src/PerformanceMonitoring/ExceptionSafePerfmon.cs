/*
 * Wraps the real Perfmon so that failures in performance counters never reach callers. Every call,
 * including construction of the inner monitor, runs through SafeCall. When one of four exception
 * types is caught, the exception is logged and the inner monitor is replaced by a NullPerfmon for
 * good, so all later calls do nothing. The failing call itself is not retried.
 */
namespace Siemens.Automation.Portal.Server.Host.PerformanceMonitoring
{
    using System;
    using System.ComponentModel;
    using log4net;

    internal class ExceptionSafePerfmon : IPerfmon
    {
        private readonly ILog m_Log;
        /// <summary>
        /// Not readonly because Fallback swaps it for a NullPerfmon.
        /// </summary>
        private IPerfmon m_Inner;

        public ExceptionSafePerfmon(ILog log)
        {
            m_Log = log;
            // If the Perfmon constructor throws one of the caught types, m_Inner ends up as a
            // NullPerfmon instead of staying null, so the forwarding methods still have a target.
            SafeCall(() => m_Inner = new Perfmon(log));
        }

        /// <summary>
        /// Only these four exception types are handled; any other exception propagates to the
        /// caller unchanged.
        /// </summary>
        private void SafeCall(Action action)
        {
            try
            {
                action();
            }
            catch (InvalidOperationException ex)
            {
                Fallback(ex);
            }
            catch (Win32Exception ex)
            {
                Fallback(ex);
            }
            catch (PlatformNotSupportedException ex)
            {
                Fallback(ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                Fallback(ex);
            }
        }

        private void Fallback(Exception ex)
        {
            m_Log.Error(ex.Message);
            m_Log.Debug(ex);
            // The NullPerfmon constructor also logs an info message, so a fallback produces an
            // error, a debug dump, an info and a warning entry.
            m_Inner = new NullPerfmon(m_Log);
            m_Log.Warn("Performance monitoring is disabled.");
        }

        public void SetNrOfProjects(long nrOfProjects)
        {
            SafeCall(() => m_Inner.SetNrOfProjects(nrOfProjects));
        }

        public void IncNrOfProjects()
        {
            SafeCall(() => m_Inner.IncNrOfProjects());
        }

        public void DecNrOfProjects()
        {
            SafeCall(() => m_Inner.DecNrOfProjects());
        }

        public void SetNrOfActiveProjects(long nrOfActiveProjects)
        {
            SafeCall(() => m_Inner.SetNrOfActiveProjects(nrOfActiveProjects));
        }

        public void IncNrOfActiveProjects()
        {
            SafeCall(() => m_Inner.IncNrOfActiveProjects());
        }

        public void DecNrOfActiveProjects()
        {
            SafeCall(() => m_Inner.DecNrOfActiveProjects());
        }

        public void RemoveProjectCounters(string projectName)
        {
            SafeCall(() => m_Inner.RemoveProjectCounters(projectName));
        }
    }
}
