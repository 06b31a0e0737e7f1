/*
 * Hosts a project server process and serves upload and download sessions of project revisions.
 * Main parses the command line, builds a Ninject kernel and runs Program, which opens the project
 * host, signals an optional cross-process start event, then blocks until the parent releases the
 * lifetime mutex or an inactivity timeout fires, and finally closes the host. DownloadServer and
 * UploadServer each create a delta job, register it in a DeltaJobs registry taken from the
 * revision manager, and start it; clients then pull or push chunks and call End or Cancel by
 * client workspace id. RevisionAccess performs the file system work on revision directories,
 * ordered by RevisionDirectoryNameComparer.
 */
using Siemens.Automation.CommonServices.ProjectDelta;
using Siemens.Automation.Multiuser.AccessControl;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract;
using Siemens.Automation.Multiuser.Communication.Common.Compression;
using Siemens.Automation.Multiuser.Communication.Common.Security;
using Siemens.Automation.Multiuser.Communication.Common.Timeout;
using Siemens.Automation.Multiuser.Server.Common;
using Siemens.Automation.Multiuser.Server.Common.Lifetime;
using Siemens.Automation.Multiuser.Server.Common.Logging;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Siemens.Automation.Portal.Project.Server.Configuration;
using Siemens.Automation.Portal.Project.Server.ErrorHandling;
using Siemens.Automation.Portal.Project.Server.Lifetime;
using Siemens.Automation.Portal.Project.Server.PerformanceMonitoring;
using Siemens.Automation.Portal.Project.Server.UploadDownload;
using Siemens.Automation.Portal.Project.Server.UploadDownload.Jobs;
using Siemens.Automation.Portal.Project.Server.UploadDownload.RevisionManagement;
using Siemens.Automation.Project.Server.ServiceContract;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text.RegularExpressions;
using System.Threading;
using Ninject;
using Ninject.Modules;

namespace Siemens.Automation.Portal.Project.Server
{
    internal static class ProjectServiceExtensions
    {
        /// <summary>
        /// Wraps the given service in a LoggingProjectService, so callers can chain this onto a
        /// service they already hold and get logging around it.
        /// </summary>
        public static IProjectService WithLogging(this IProjectService projectService, log4net.ILog log)
        {
            return new LoggingProjectService(projectService, log);
        }
    }

    /// <summary>
    /// Owns the process lifetime: the host box is opened in Run, kept open while
    /// WaitForPortalServerOrKeepAlive blocks, and closed in a finally block however that wait ends.
    /// </summary>
    internal class Program
    {
        #region [-----   Dependencies   ------------

        /// <summary>
        /// Host of the project services; Run opens it first, and the wait step looks up the
        /// keep-alive behavior in it, so it must already be open by then.
        /// </summary>
        private readonly ProjectHostBox m_ProjectBox;
        private readonly Siemens.Automation.Portal.Project.Server.Configuration.Options m_Options;
        /// <summary>
        /// Supplies the inactivity timeout used for the InactivityEvent that ends the process when
        /// no keep-alive arrives.
        /// </summary>
        private readonly Siemens.Automation.Multiuser.Communication.Common.Timeout.TimeOutConfig m_Timeouts;

        #endregion [-----   Dependencies   ------------

        #region [-----   Ninject attributes   ------------

        /// <summary>
        /// Inject logger.
        /// </summary>
        [Inject]
        public log4net.ILog Log { get; set; }

        #endregion [-----   Ninject attributes   ------------

        /// <summary>
        /// Returns int.MinValue when the command line cannot be parsed, 0 after a normal shutdown;
        /// an unhandled exception instead ends the process with exit code 1 through
        /// OnUnhandledException.
        /// </summary>
        private static int Main(string[] args)
        {
            var creationOptions = new Siemens.Automation.Portal.Project.Server.Configuration.Options();
            if (!CommandLine.Parser.Default.ParseArguments(args, creationOptions))
            {
                return int.MinValue;
            }

            // The project name is unescaped before any module is loaded, so every binding built
            // from these options sees the plain name.
            creationOptions.ProjectName = ProjectNameValidator.Unescape(creationOptions.ProjectName);

            using (StandardKernel kernel = new StandardKernel())
            {
                // Timeout settings come from the performance profile given on the command line and
                // are loaded first, so the later modules and Program can receive TimeOutConfig.
                kernel.Load(new TimeOutModule(creationOptions.PerformanceProfile));
                kernel.Load(new ProjectServerModule(creationOptions));
                kernel.Load(new ProjectDataAccessModule());
                kernel.Load(new DatabaseUpgradeModule());

                // Program is resolved from the kernel so its constructor dependencies and the
                // injected Log are filled; Run blocks until shutdown, and the kernel is disposed
                // only after it returns.
                kernel.Get<Program>().Run();
            }

            return 0;
        }

        public Program(ProjectHostBox projectBox, Siemens.Automation.Portal.Project.Server.Configuration.Options options, Siemens.Automation.Multiuser.Communication.Common.Timeout.TimeOutConfig timeouts)
        {
            this.m_ProjectBox = projectBox;
            this.m_Options = options;
            this.m_Timeouts = timeouts;
        }

        private void Run()
        {
            // The handler is attached before the host opens, so a crash on any thread during
            // startup or serving is logged and ends the process.
            AppDomain.CurrentDomain.UnhandledException += this.OnUnhandledException;
            try
            {
                this.m_ProjectBox.Open();
                this.Log.Info("Project server [" + this.m_Options.ProjectName + "] started successfully.");

                // The start is acknowledged only after Open succeeded; if Open throws, the waiting
                // parent is never signalled and the finally block still closes the box.
                this.AcknowledgeStared();

                this.WaitForPortalServerOrKeepAlive();
            }
            finally
            {
                // Runs on every exit path, including a shutdown by the wait step or an exception
                // from Open.
                this.m_ProjectBox.Close();
            }
        }

        /// <summary>
        /// Sets the named cross-process event so the starting process knows the server is ready;
        /// with no event name configured nothing is signalled, and a failure to open the event is
        /// only logged, never thrown, so the server keeps running.
        /// </summary>
        private void AcknowledgeStared()
        {
            var acknowledgeEventName = this.m_Options.AcknowledgeEventName;
            if (string.IsNullOrEmpty(acknowledgeEventName))
            {
                return;
            }

            EventWaitHandle eventWaitHandle;
            if (!CrossProcessEvent.TryOpenExisting(acknowledgeEventName, out eventWaitHandle))
            {
                this.Log.Error($"Unable to acknowledge start. Event handle [{acknowledgeEventName}] cannot be opened.");
                return;
            }

            // The handle is disposed right after Set, so the event is signalled exactly once per
            // start.
            using (eventWaitHandle)
            {
                eventWaitHandle.Set();
            }
        }

        private void WaitForPortalServerOrKeepAlive()
        {
            Mutex mutex;
            // The lifetime mutex is how the parent process controls shutdown: once the parent
            // releases it, the wait below can acquire it and the server stops.
            MutexHelper.AccuireOrOpen(this.m_Options.LifetimeMutexName, out mutex);
            using (mutex)
            {
                using (var inactivityTimeoutPoke = new InactivityEvent(this.m_Timeouts))
                {
                    var keepAliveService = this.m_ProjectBox.FindBehavior<KeepAliveServiceBehavior>();
                    // Each keep-alive call received by the host pokes the inactivity event, so the
                    // process stays up as long as clients keep calling within the configured
                    // timeout.
                    keepAliveService.KeepAlive += (s, e) => inactivityTimeoutPoke.Poke();

                    // WaitAny returns the lowest index among signalled handles, so if inactivity
                    // and mutex release happen together the inactivity branch is logged.
                    var waitHandles = new WaitHandle[] { inactivityTimeoutPoke, mutex };
                    try
                    {
                        // Blocks with no timeout; the only ways out are the inactivity event,
                        // acquiring the mutex, or an AbandonedMutexException when the mutex owner
                        // ended without releasing it.
                        var handleIndex = WaitHandle.WaitAny(waitHandles);
                        var signalledHandle = waitHandles[handleIndex];

                        if (signalledHandle == mutex)
                        {
                            this.Log.Info("Shutdown was initiated by parent process.");
                        }
                        else if (signalledHandle == inactivityTimeoutPoke)
                        {
                            this.Log.Info(string.Format("Shutdown was initiated due to inactivity of [{0}].", inactivityTimeoutPoke.Timeout));
                        }
                    }
                    catch (AbandonedMutexException)
                    {
                        // An abandoned mutex is treated as a parent shutdown as well, so the
                        // server does not outlive a parent that exited without releasing the
                        // mutex.
                        this.Log.Info("Shutdown was initiated because the lifetime mutex was abandoned.");
                    }
                }
            }
        }

        /// <summary>
        /// Handler for exceptions nobody caught: a proper Exception is logged as fatal with its
        /// full details and the process exits with code 1.
        /// </summary>
        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = e.ExceptionObject as Exception;

            // ExceptionObject is not always an Exception; in that case no log entry is written and
            // an InvalidOperationException carrying its text is thrown from the handler instead.
            if (exception == null)
            {
                // Non CLS compliant exceptions
                throw new InvalidOperationException(string.Format("Unhandled exception (no details): {0}", e.ExceptionObject));
            }

            this.Log.FatalFormat("Unhandled error: {0}\r\nDetails: {1}", exception.Message, exception);
            Environment.Exit(1);
        }
    }
}


namespace Siemens.Automation.Portal.Project.Server.UploadDownload
{
    /// <summary>
    /// Registry of active upload or download jobs keyed by client workspace id; a client can hold
    /// at most one session per registry, and the session count is capped when a session is added.
    /// </summary>
    internal class DeltaJobs
    {
        /// <summary>
        /// Concurrent dictionary so lookups, removals and cancels from different service calls need
        /// no lock; only AddSession locks.
        /// </summary>
        private readonly ConcurrentDictionary<int, Jobs.RevisionDeltaJob> m_Jobs;
        /// <summary>
        /// Serializes AddSession so the count check and the insert happen as one step; without it
        /// two callers could both pass the limit check.
        /// </summary>
        private readonly object m_SyncObject = new object();

        public DeltaJobs()
        {
            this.m_Jobs = new ConcurrentDictionary<int, Jobs.RevisionDeltaJob>();
        }

        /// <summary>
        /// Scans all current sessions; true if any job was created for the given revision number.
        /// </summary>
        public bool IsRevisionInUse(int revision)
        {
            return this.m_Jobs.Any(job => job.Value.Revision == revision);
        }

        /// <summary>
        /// Throws SessionNotFoundException when the id is unknown, which covers sessions that were
        /// never started, already ended, or removed after a timeout or failure.
        /// </summary>
        public Jobs.RevisionDeltaJob GetSession(int clientWorkspaceId)
        {
            Jobs.RevisionDeltaJob session;
            if (this.m_Jobs.TryGetValue(clientWorkspaceId, out session))
            {
                return session;
            }
            
            throw new ErrorHandling.SessionNotFoundException(
                    string.Format("Upload or Download session with id [{0}] was not found. Session has expired due to timeout.", clientWorkspaceId));
        }

        /// <summary>
        /// Removes the session and disposes its job; an unknown id is ignored, so calling this
        /// twice is harmless.
        /// </summary>
        public void RemoveSession(int clientWorkspaceId)
        {
            Jobs.RevisionDeltaJob job;
            if (this.m_Jobs.TryRemove(clientWorkspaceId, out job))
            {
                job.Job.Dispose();
            }
        }

        /// <summary>
        /// Like RemoveSession but cancels the job before disposing it; an unknown id returns
        /// without doing anything.
        /// </summary>
        public void CancelSession(int clientWorkspaceId)
        {
            Jobs.RevisionDeltaJob job;
            if (!this.m_Jobs.TryRemove(clientWorkspaceId, out job))
            {
                return;
            }

            job.Job.Cancel();
            job.Job.Dispose();
        }

        /// <summary>
        /// Registers a job under the client workspace id. The limit check uses equality: with a
        /// maximum of 2 and two sessions already present, Count == 2 and the call throws
        /// OperationLimitReachedException.
        /// </summary>
        public void AddSession(int clientWorkspaceId, Jobs.RevisionDeltaJob session, int numberOfMaxConcurrentJob)
        {
            lock (this.m_SyncObject)
            {
                if (this.m_Jobs.Count == numberOfMaxConcurrentJob)
                {
                    //if added another job, session timeout won't occur the job and session will be never removed and released. 
                    CancelSession(clientWorkspaceId);
                    throw new OperationLimitReachedException(numberOfMaxConcurrentJob);
                }

                if (!this.m_Jobs.TryAdd(clientWorkspaceId, session))
                {
                    // TryAdd fails when the id already has a session; that existing session is
                    // removed and cancelled, and DuplicateSessionException is thrown, so the
                    // client must start again.
                    CancelSession(clientWorkspaceId);
                    throw new Exceptions.DuplicateSessionException(
                        string.Format("The client workspace with id [{0}] already has a active session.", clientWorkspaceId));
                }
            }
        }
    }
}


namespace Siemens.Automation.Portal.Project.Server.UploadDownload
{
    /// <summary>
    /// Represents downloads of project data to the client.
    /// </summary>
    internal class DownloadServer : IDownloadServer
    {
        #region [-----   Ninject attributes   ------------

        /// <summary>
        /// Inject logger.
        /// </summary>
        [Inject]
        public log4net.ILog Log
        {
            // Falls back to NullLog when nothing was injected, so logging calls never need a null
            // check.
            get { return this.m_Log ?? NullLog.Instance; }
            set { this.m_Log = value; }
        }
        #endregion [-----   Ninject attributes   ------------

        #region [-----   Dependencies   ------------

        private readonly int m_TimeOut;
        private readonly IProjectDeltaAccess m_ProjectDeltaAccess;
        private readonly RevisionManagement.IRevisionManager m_RevisionManager;
        /// <summary>
        /// The download session registry comes from the revision manager, so every DownloadServer
        /// built on the same manager shares one set of sessions and one concurrency limit count.
        /// </summary>
        private readonly DeltaJobs m_Sessions;

        #endregion [-----   Dependencies   ------------

        #region [-----   Fields   ------------

        /// <summary>
        /// Upper bound on concurrent download sessions, passed to DeltaJobs.AddSession on each
        /// start.
        /// </summary>
        private readonly int m_MaxDownloadCount;

        #endregion [-----   Fields   ------------

        #region [-----   Constructor   ------------

        private log4net.ILog m_Log;

        /// <summary>
        /// Pulls the download timeout and the concurrent download limit out of the configuration
        /// objects and forwards them to the main constructor.
        /// </summary>
        public DownloadServer(IProjectDeltaAccess projectDeltaAccess, RevisionManagement.IRevisionManager revisionManager, TimeOutConfig timeOutConfig, ResourceLimits resourceLimits)
            : this(projectDeltaAccess, revisionManager, timeOutConfig.ProjectDownloadTimeOut, resourceLimits.NumberOfAllowedConcurrentDownloads)
        {
        }

        public DownloadServer(IProjectDeltaAccess projectDeltaAccess, RevisionManagement.IRevisionManager revisionManager, int timeOut, int maxDownloadCount)
        {
            this.m_ProjectDeltaAccess = projectDeltaAccess;
            this.m_RevisionManager = revisionManager;
            this.m_TimeOut = timeOut;
            this.m_Sessions = revisionManager.DownloadJobs;
            this.m_MaxDownloadCount = maxDownloadCount;
        }

        #endregion [-----   Constructor   ------------

        #region [-----   IDownloadServer implementation   ------------

        /// <summary>
        /// Resolves the delta implementation matching the client's contract version and the named
        /// compression strategy, then starts the download.
        /// </summary>
        public void StartDownload(int clientWorkspaceId, byte[] fingerprints, int revision, int contractVersion, string compressionStrategyName)
        {
            IProjectDelta projectDelta = this.m_ProjectDeltaAccess.Get(contractVersion);
            CompressionStrategy compressionStrategy = CompressionStrategy.Get(compressionStrategyName);
            this.StartDownloadCore(clientWorkspaceId, fingerprints, revision, compressionStrategy, projectDelta);
        }

        /// <summary>
        /// Overload for clients that name no compression strategy: the download runs with
        /// NoCompression.
        /// </summary>
        public void StartDownload(int clientWorkspaceId, byte[] fingerprints, int revision, int contractVersion)
        {
            IProjectDelta projectDelta = this.m_ProjectDeltaAccess.Get(contractVersion);
            CompressionStrategy compressionStrategy = CompressionStrategy.NoCompression;
            this.StartDownloadCore(clientWorkspaceId, fingerprints, revision, compressionStrategy, projectDelta);
        }

        /// <summary>
        /// Returns the next chunk produced by the running download job; an unknown id throws
        /// SessionNotFoundException from GetSession.
        /// </summary>
        public byte[] GetChunk(int clientWorkspaceId)
        {
            RevisionDeltaJob session = this.m_Sessions.GetSession(clientWorkspaceId);
            var downloadJob = session.Job as Jobs.DownloadJob;
            return downloadJob.GetChunk();
        }

        /// <summary>
        /// Waits for the job to finish through End, then removes the session and returns the
        /// revision that was downloaded. If End throws, the session is not removed here.
        /// </summary>
        public int End(int clientWorkspaceId)
        {
            RevisionDeltaJob deltaJob = this.m_Sessions.GetSession(clientWorkspaceId);
            try
            {
                deltaJob.Job.End();
            }
            catch (AggregateException ex)
            {
                // The job reports failures wrapped in AggregateException; the innermost exception
                // is logged and rethrown so the caller sees the real failure type.
                Exception innerException = ex.GetBaseException();
                this.Log.ErrorFormat("Download failed with message: {0}", innerException.Message);
                this.Log.DebugFormat("Download failed. Details: {0}", innerException);
                throw innerException;
            }

            this.m_Sessions.RemoveSession(clientWorkspaceId);
            return deltaJob.Revision;
        }

        public void Cancel(int clientWorkspaceId)
        {
            this.m_Sessions.CancelSession(clientWorkspaceId);
        }

        public RevisionInfo[] GetRevisions()
        {
            return this.m_RevisionManager.GetRevisions();
        }

        /// <summary>
        /// Checks that the revision still exists before marking it, so a retention request for a
        /// deleted revision fails with RevisionNotFoundException instead of reaching the revision
        /// manager.
        /// </summary>
        public void SetRetainRevision(int revision, bool retain)
        {
            if (!this.m_RevisionManager.RevisionExists(revision))
            {
                throw new Exceptions.RevisionNotFoundException(string.Format("Revision [{0}] is not longer available on the server and cannot be retained.", revision));
            }

            this.m_RevisionManager.SetRetainRevision(revision, retain);
        }

        bool IDownloadServer.DeleteRevisions(IEnumerable<int> revisionNumbers)
        {
            return this.m_RevisionManager.DeleteRevisions(revisionNumbers);
        }

        #endregion [-----   IDownloadServer implementation   ------------

        /// <summary>
        /// Validates the revision, creates a download job whose chunk size comes from the
        /// compression strategy, registers it, and only then starts it; if registration throws, the
        /// job is never started.
        /// </summary>
        private void StartDownloadCore(int clientWorkspaceId, byte[] fingerprints, int revision, CompressionStrategy compressionStrategy, IProjectDelta projectDelta)
        {
            if (!this.m_RevisionManager.RevisionExists(revision))
            {
                throw new Exceptions.RevisionNotFoundException(string.Format("The requested revision [{0}] is not longer available on the server.", revision));
            }

            string revisionPath = this.m_RevisionManager.GetRevisionDownloadPath(revision);
            // The maximum chunk size is taken from the compression strategy, so each strategy
            // controls how large a single GetChunk result can be.
            var downloadJob = new Jobs.DownloadJob(compressionStrategy.MaximumChunkSize, this.m_TimeOut, this.Log, compressionStrategy);
            
            this.m_Sessions.AddSession(clientWorkspaceId, new RevisionDeltaJob(revision, downloadJob), this.m_MaxDownloadCount);

            downloadJob.Start(
                projectDelta,
                fingerprints,
                revisionPath,
                t =>
                {
                    // When the job faults, its session is cancelled and removed so the slot is
                    // freed for other clients, then the exception is rethrown inside the
                    // continuation.
                    if (t.IsFaulted)
                    {
                        this.Cancel(clientWorkspaceId);

                        if (t.Exception != null)
                        {
                            throw t.Exception;
                        }
                    }
                });
        }
    }
}



namespace Siemens.Automation.Portal.Project.Server.UploadDownload
{
    /// <summary>
    /// Represents uploads of project data from the client.
    /// </summary>
    internal class UploadServer : IUploadServer
    {
        #region [-----   Ninject attributes   ------------

        /// <summary>
        /// Inject logger.
        /// </summary>
        [Inject]
        public log4net.ILog Log { get; set; } = NullLog.Instance;

        /// <summary>
        /// Injects performance monitoring.
        /// </summary>
        [Inject]
        public IProjectPerfmon Perfmon { get; set; } = NullProjectPerfmon.Instance;

        #endregion [-----   Ninject attributes   ------------

        #region [-----   Dependencies   ------------

        /// <summary>
        /// Upload timeout taken from TimeOutConfig and given to every UploadJob this server
        /// creates.
        /// </summary>
        private readonly int m_TimeOut;
        private readonly IProjectDeltaAccess m_ProjectDeltaAccess;
        private readonly RevisionManagement.IRevisionManager m_RevisionManager;
        /// <summary>
        /// Upload session registry from the revision manager, shared by every UploadServer built on
        /// the same manager.
        /// </summary>
        private readonly DeltaJobs m_Sessions;
        
        #endregion [-----   Dependencies   ------------

        #region [-----   Fields   ------------

        /// <summary>
        /// Defaults to 1 through the constructor parameter, so unless configured otherwise only one
        /// upload session may run at a time.
        /// </summary>
        private readonly int m_MaxUploadCount;
        
        #endregion [-----   Fields   ------------

        #region [-----   Constructor   ------------

        public UploadServer(IProjectDeltaAccess projectDeltaAccess, RevisionManagement.IRevisionManager revisionManager, TimeOutConfig timeOutConfig, int maxUploadCount = 1)
        {
            this.m_ProjectDeltaAccess = projectDeltaAccess;
            this.m_RevisionManager = revisionManager;
            this.m_TimeOut = timeOutConfig.ProjectUploadTimeOut;
            this.m_Sessions = revisionManager.UploadJobs;
            this.m_MaxUploadCount = maxUploadCount;
        }

        #endregion [-----   Constructor   ------------

        #region [-----   IUploadServer implementation   ------------

        /// <summary>
        /// Resolves compression and delta implementation for the client, starts the upload and
        /// returns the fingerprints of the current last revision.
        /// </summary>
        public byte[] StartUpload(int clientWorkspaceId, int contractVersion, string compressionStrategyName)
        {
            CompressionStrategy compressionStrategy = CompressionStrategy.Get(compressionStrategyName);
            IProjectDelta projectDelta = this.m_ProjectDeltaAccess.Get(contractVersion);
            return this.StartUploadCore(clientWorkspaceId, compressionStrategy, projectDelta);
        }

        /// <summary>
        /// Overload without a strategy name: the upload runs with NoCompression.
        /// </summary>
        public byte[] StartUpload(int clientWorkspaceId, int contractVersion)
        {
            CompressionStrategy compressionStrategy = CompressionStrategy.NoCompression;
            IProjectDelta projectDelta = this.m_ProjectDeltaAccess.Get(contractVersion);
            return this.StartUploadCore(clientWorkspaceId, compressionStrategy, projectDelta);
        }

        /// <summary>
        /// Hands one chunk of client data to the running upload job; an unknown id throws
        /// SessionNotFoundException.
        /// </summary>
        public void PutChunk(int clientWorkspaceId, byte[] data)
        {
            RevisionDeltaJob session = this.m_Sessions.GetSession(clientWorkspaceId);
            var uploadJob = session.Job as Jobs.UploadJob;
            uploadJob.PutChunk(data);
        }

        /// <summary>
        /// Waits for the upload job to finish, removes the session and returns the new revision
        /// number, one above the revision the upload was based on.
        /// </summary>
        public int End(int clientWorkspaceId)
        {
            RevisionDeltaJob uploadJob = this.m_Sessions.GetSession(clientWorkspaceId);
            try
            {
                uploadJob.Job.End();
            }
            catch (AggregateException ex)
            {
                Exception innerException = ex.GetBaseException();
                this.Log.ErrorFormat("Upload failed with message: {0}", innerException.Message);
                this.Log.DebugFormat("Upload failed. Details: {0}", innerException);
                throw innerException;
            }

            this.m_Sessions.RemoveSession(clientWorkspaceId);
            // The job was registered with the last revision seen at start; for example, if that
            // was 7, the finished upload is reported as revision 8.
            return uploadJob.Revision + 1;
        }

        public void Cancel(int clientWorkspaceId)
        {
            this.m_Sessions.CancelSession(clientWorkspaceId);
        }

        public int GetLastRevision()
        {
            return this.m_RevisionManager.GetLastRevision();
        }

        #endregion [-----   IUploadServer implementation   ------------

        #region [-----   TEST - IUploadServer implementation   ------------

        /// <summary>
        /// Serializes the fingerprints of the given revision's directory into a byte array; the
        /// stream is in memory, so the whole result is held at once.
        /// </summary>
        internal byte[] GetFingerprints(IProjectDelta projectDelta, int revision)
        {
            string revisionPath = this.m_RevisionManager.GetRevisionDownloadPath(revision);
            using (var stream = new MemoryStream())
            {
                projectDelta.WriteFingerprints(revisionPath, stream);
                return stream.ToArray();
            }
        }

        #endregion [-----   TEST - IUploadServer implementation   ------------

        #region [-----   Private methods   ------------

        /// <summary>
        /// Records the last revision, gets the upload directory, registers an UploadJob based on
        /// that revision and starts it. The returned fingerprints describe that same revision, so
        /// the client can send only what differs.
        /// </summary>
        private byte[] StartUploadCore(int clientWorkspaceId, CompressionStrategy compressionStrategy, IProjectDelta projectDelta)
        {
            int lastRevision = this.m_RevisionManager.GetLastRevision();
            string uploadPath = this.m_RevisionManager.GetRevisionUploadPath();
            UploadJob uploadJob = new UploadJob(this.m_TimeOut, this.Log, this.Perfmon, compressionStrategy);
            
            this.m_Sessions.AddSession(clientWorkspaceId, new RevisionDeltaJob(lastRevision, uploadJob), this.m_MaxUploadCount);

            uploadJob.Start(
                projectDelta,
                uploadPath,
                t =>
                {
                    // A failed or cancelled upload discards its upload directory through
                    // CancelUpload and frees the session; a successful one hands the directory to
                    // EndUpload.
                    if (t.IsFaulted || t.IsCanceled)
                    {
                        this.m_RevisionManager.CancelUpload(uploadPath);
                        this.Cancel(clientWorkspaceId);
                        
                        if (t.Exception != null)
                        {
                            throw t.Exception;
                        }
                    }
                    else
                    {
                        this.m_RevisionManager.EndUpload(uploadPath);
                    }
                });

            // Fingerprints are computed after the job has started, from the revision captured at
            // the beginning of this method.
            return this.GetFingerprints(projectDelta, lastRevision);
        }

        #endregion [-----   Private methods   ------------
    }
}


namespace Siemens.Automation.Portal.Project.Server.UploadDownload.RevisionManagement
{
    /// <summary>
    /// Provides access to a revision of project data on a shared place.
    /// </summary>
    internal class RevisionAccess : IRevisionAccess
    {
        #region [-----   Ninject attributes   ------------

        /// <summary>
        /// Inject logger.
        /// </summary>
        [Inject]
        public log4net.ILog Log
        {
            get { return this.m_Log ?? NullLog.Instance; }
            set { this.m_Log = value; }
        }

        #endregion [-----   Ninject attributes   ------------

        #region [-----   Dependencies   ------------

        /// <summary>
        /// Delta implementation fixed at construction to the latest available version, used by
        /// DeltaRevision.
        /// </summary>
        private readonly IProjectDelta m_ProjectDelta;

        #endregion [-----   Dependencies   ------------

        #region [-----   Retry   ------------

        /// <summary>
        /// Together with the 500 ms interval this allows up to 120 attempts, about one minute of
        /// waiting, before a rename gives up.
        /// </summary>
        private const int s_MaxNumberOfRetries = 120;
        private log4net.ILog m_Log;

        #endregion [-----   Retry   ------------

        #region [-----   Fields   ------------

        /// <summary>
        /// Orders revision directory names numerically; used by GetRevisions.
        /// </summary>
        private readonly IComparer<string> m_RevisionNameComparer = new RevisionDirectoryNameComparer();
        private readonly int m_RetryIntervalInMilliseconds = 500;
        
        #endregion [-----   Fields   ------------
        
        #region [-----   Constructor   ------------

        public RevisionAccess(IProjectDeltaAccess projectDeltaAccess)
        {
            this.m_ProjectDelta = projectDeltaAccess.GetLatest();
        }

        #endregion [-----   Constructor   ------------

        #region [-----   IRevisionAccess implementation   ------------

        /// <summary>
        /// Copies a directory tree recursively, creating destination directories as needed.
        /// Existing destination files are not overwritten, so copying onto a file that already
        /// exists throws an IOException from CopyTo.
        /// </summary>
        public void CopyRevision(string sourcePath, string destinationPath)
        {
            DirectoryInfo source = new DirectoryInfo(sourcePath);

            if (!Directory.Exists(destinationPath))
            {
                Directory.CreateDirectory(destinationPath);
            }

            foreach (FileInfo file in source.GetFiles())
            {
                string destinationFile = Path.Combine(destinationPath, file.Name);
                file.CopyTo(destinationFile, overwrite: false);
            }

            foreach (DirectoryInfo subDirectory in source.GetDirectories())
            {
                string destinationDirectory = Path.Combine(destinationPath, subDirectory.Name);
                this.CopyRevision(subDirectory.FullName, destinationDirectory);
            }
        }

        /// <summary>
        /// Brings the destination directory in line with the source using the delta implementation
        /// chosen in the constructor.
        /// </summary>
        public void DeltaRevision(string sourcePath, string destinationPath)
        {
            this.m_ProjectDelta.Sync(sourcePath, destinationPath);
        }

        /// <summary>
        /// Renames the revision directory.
        /// </summary>
        /// <param name="oldName">The old name of the deleted revision directory.</param>
        /// <param name="newName">The new name of the revision directory.</param>
        /// <exception cref="RevisionAccessException">A revision cannot be renamed because a sharing violation occurs or the source file does not exist or the file already exists or the source directory obtained from path is a root directory or the destination directory exists or the path is not valid or the source and destination are not of the same type or the source directory cannot be moved to the destination directory (e.g. when moving a folder to a volume with a different file system) or the source directory is a root directory or the destination directory is a root directory.
        /// or
        /// Access to path path is denied.</exception>
        public void RenameRevision(string oldName, string newName)
        {
            // Loop state: lastException is cleared on success, so after the loop a non-null value
            // means every attempt failed.
            Win32Exception lastException = null;
            uint numberOfRetries = 0;
            do
            {
                try
                {
                    this.RenameRevisionWithoutRetry(oldName, newName);
                    lastException = null;
                }
                catch (Win32Exception e)
                {
                    // Waits before the next attempt so a short-lived lock on the directory can be
                    // released.
                    Thread.Sleep(this.m_RetryIntervalInMilliseconds);
                    lastException = e;
                    numberOfRetries++;
                    this.Log.Error("Renaming Revison Caught Exception : " + lastException.Message, lastException);
                    this.Log.DebugFormat(string.Format("Retrying Rename Revision, Attempt Number : {0}", numberOfRetries));
                    // In a do-while, continue jumps to the loop condition, so failures keep
                    // retrying until the count reaches the limit; a success falls through to
                    // break.
                    continue;
                }

                break;
            }
            while (numberOfRetries < s_MaxNumberOfRetries);

            // Only Win32Exception is retried; after the last failed attempt it is wrapped in
            // RevisionAccessException with the old name.
            if (lastException != null)
            {
                throw new Exceptions.RevisionAccessException(oldName, lastException);
            }
        }

        private void RenameRevisionWithoutRetry(string oldName, string newName)
        {
            // MoveFileEx reports failure by returning false; the Win32 error code is then read and
            // raised as Win32Exception, which RenameRevision catches to retry.
            if (!NativeMethods.MoveFileEx(oldName, newName, 8))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        public void CreateRevision(string path)
        {
            // Directory.CreateDirectory does nothing if the directory already exists, so this call
            // is repeatable.
            Directory.CreateDirectory(path);
        }

        public void DeleteRevision(string path)
        {
            // Removes the revision directory with all its files and subdirectories.
            Directory.Delete(path, recursive: true);
        }

        /// <summary>
        /// Lists only the immediate subdirectory names of the project root, sorted in descending
        /// order by the revision comparer so the highest revision comes first.
        /// </summary>
        public string[] GetRevisions(string projectRoot)
        {
            DirectoryInfo info = new DirectoryInfo(projectRoot);
            return info.GetDirectories()
                  .Select(dir => dir.Name)
                  .OrderByDescending(dir => dir, this.m_RevisionNameComparer)
                  .ToArray();
        }

        /// <summary>
        /// Returns the total size in bytes of all files below the directory, or 0 if the directory
        /// does not exist; an empty directory also gives 0.
        /// </summary>
        public long GetRevisionSize(string name)
        {
            DirectoryInfo info = new DirectoryInfo(name);

            if (!info.Exists)
            {
                return 0;
            }

            return info.EnumerateFiles("*.*", SearchOption.AllDirectories)
                       .Select(fi => fi.Length)
                       .Aggregate(0L, (sum, length) => sum + length);
        }

        /// <summary>
        /// A retention marker is a plain file: its presence alone marks the revision as retained.
        /// </summary>
        public bool RetentionFileExists(string path)
        {
            return File.Exists(path);
        }

        public void CreateRetentionFile(string path)
        {
            // Creates or truncates the marker file with no content; only its existence matters.
            File.WriteAllText(path, string.Empty);
        }

        public void DeleteRetentionFile(string path)
        {
            File.Delete(path);
        }
        #endregion [-----   IRevisionAccess implementation   ------------
    }
}


namespace Siemens.Automation.Portal.Project.Server.UploadDownload.RevisionManagement
{
    /// <summary>
    /// Compares two directories according to the project revision directory naming convention.
    /// </summary>
    /// <remarks>
    /// Instances of this type are thread-safe.
    /// </remarks>
    internal class RevisionDirectoryNameComparer : IComparer<string>
    {
        /// <summary>
        /// Compares two revision directory names and returns a value indicating whether one is less than, equal to, or greater than the other.
        /// </summary>
        /// <param name="x">The first directory name.</param>
        /// <param name="y">The second directory name.</param>
        /// <returns>
        /// Signed number indicating the relative values of x and y.
        /// </returns>
        public int Compare(string x, string y)
        {
            // Names not following the revision pattern on either side fall back to
            // case-insensitive invariant text comparison, so they still sort consistently among
            // themselves.
            if (!s_RevisionNamePattern.IsMatch(x) || !s_RevisionNamePattern.IsMatch(y))
            {
                return StringComparer.InvariantCultureIgnoreCase.Compare(x, y);
            }

            int xRevision, xVersion, yRevision, yVersion;
            this.ParseRevisionName(x, out xRevision, out xVersion);
            this.ParseRevisionName(y, out yRevision, out yVersion);

            // Revision number decides first, then version. For example, "_12.3" against "12":
            // revision 12 equals 12, version 3 is greater than 0, so "_12.3" sorts after "12".
            int result = xRevision.CompareTo(yRevision);
            if (result != 0)
            {
                return result;
            }

            result = xVersion.CompareTo(yVersion);
            if (result != 0)
            {
                return result;
            }

            // Same revision and version but different prefix, such as "#5" and "_5", are ordered
            // by their text so the result stays deterministic.
            return StringComparer.InvariantCultureIgnoreCase.Compare(x, y);
        }

        private void ParseRevisionName(string name, out int revision, out int version)
        {
            // The prefix characters are stripped so only digits and an optional dot remain; the
            // regex check in Compare guarantees this shape before parsing.
            name = name.Replace('#'.ToString(), string.Empty).Replace('_'.ToString(), string.Empty);

            if (name.Contains('.'))
            {
                var parts = name.Split('.');
                // The pattern allows any number of digits, so a digit run beyond the int range
                // makes int.Parse throw OverflowException.
                revision = int.Parse(parts[0]);
                version = int.Parse(parts[1]);
            }
            else
            {
                revision = int.Parse(name);
                // A name without a dot counts as version 0, so "12" and "12.0" compare equal on
                // numbers and fall to text comparison.
                version = 0;
            }
        }

        /// <summary>
        /// Matches an optional underscore or hash prefix, one or more digits, and an optional dot
        /// followed by digits, such as "12", "_12", "#12.3"; anything else is compared as plain
        /// text.
        /// </summary>
        private static readonly Regex s_RevisionNamePattern = new Regex(string.Format("^({0}|{1})?[0-9]+({2}[0-9]+)?$", Regex.Escape('_'.ToString()), Regex.Escape('#'.ToString()), Regex.Escape('.'.ToString())));
    }
}
