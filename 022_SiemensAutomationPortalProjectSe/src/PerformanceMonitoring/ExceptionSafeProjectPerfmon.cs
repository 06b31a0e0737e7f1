/*
 * Wraps a ProjectPerfmon so that failures in the performance-counter machinery never reach the
 * server. Every call goes through SafeCall. When one of the handled exception types is thrown,
 * whether while the counters are being created or during a later update, the wrapper logs it and
 * replaces its inner monitor with a NullProjectPerfmon. From then on, every call does nothing.
 */
using System;
using System.ComponentModel;
using log4net;
using Siemens.Automation.Portal.Project.Server.Configuration;

namespace Siemens.Automation.Portal.Project.Server.PerformanceMonitoring
{
    class ExceptionSafeProjectPerfmon : IProjectPerfmon
    {
        readonly ILog m_Log;
        /// <summary>
        /// Not readonly, because Fallback replaces it with a no-op monitor after the first failure.
        /// </summary>
        IProjectPerfmon m_Inner;

        readonly Options m_Options;

        public ExceptionSafeProjectPerfmon(Options options, ILog log)
        {
            m_Options = options;
            m_Log = log;

            // If creating the counters fails, Fallback runs here, so m_Inner is never left null
            // once the constructor has returned.
            SafeCall(() => { m_Inner = new ProjectPerfmon(options, log); });
        }

        /// <summary>
        /// Only these four exception types are caught; any other exception still propagates to the
        /// caller.
        /// </summary>
        void SafeCall(Action action)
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

        /// <summary>
        /// Logs the message at error level and the full exception at debug level before swapping in
        /// the null monitor, which also logs its own message when it is created.
        /// </summary>
        void Fallback(Exception ex)
        {
            m_Log.Error(ex.Message);
            m_Log.Debug(ex);
            m_Inner = new NullProjectPerfmon(m_Options, m_Log);
            m_Log.WarnFormat("Performance monitoring is disabled for project server [{0}].", m_Options.ProjectName);
        }

        public void SetNrOfWorkspaces(long nrOfWorkspaces)
        {
            SafeCall(() => m_Inner.SetNrOfWorkspaces(nrOfWorkspaces));
        }

        public void IncNrOfWorkspaces()
        {
            SafeCall(() => m_Inner.IncNrOfWorkspaces());
        }

        public void DecNrOfWorkspaces()
        {
            SafeCall(() => m_Inner.DecNrOfWorkspaces());
        }

        public void SetIsProjectLocked(bool isLocked)
        {
            SafeCall(() => m_Inner.SetIsProjectLocked(isLocked));
        }

        public void SetJournalSize(long nrOfRecords)
        {
            SafeCall(() => m_Inner.SetJournalSize(nrOfRecords));
        }

        public void IncJournalSize(long nrOfRecords)
        {
            SafeCall(() => m_Inner.IncJournalSize(nrOfRecords));
        }

        public void SetBytesUploaded(long nrOfBytes)
        {
            SafeCall(() => m_Inner.SetBytesUploaded(nrOfBytes));
        }

        public void SetUploadSizeBytes(long nrOfBytes)
        {
            SafeCall(() => m_Inner.SetUploadSizeBytes(nrOfBytes));
        }

        public void SetProjectSizeBytes(long nrOfBytes)
        {
            SafeCall(() => m_Inner.SetProjectSizeBytes(nrOfBytes));
        }

        public void IncNrOfCalls()
        {
            SafeCall(() => m_Inner.IncNrOfCalls());
        }
    }
}
