/*
 * Moves project folders between a local directory and a project server with the delta engine, and
 * builds project and session export and import on top of that. Upload and download first ping the
 * project through OnProject, so the project connection exists and the project server is running.
 * They then run the chunked transfer inside Run, which translates failures. Each transfer agrees
 * its TransferOptions with the server, retrying the start a bounded number of times. A failure in
 * the middle of a transfer cancels the server-side operation before the error is rethrown. Export
 * downloads the last revision, every kept revision and the database into a fixed folder layout.
 * Import replays that layout into a new project while holding the lock of workspace 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Siemens.Automation.CommonServices.ProjectDelta;
using Siemens.Automation.Multiuser.Communication.Common.Compression;
using Siemens.Automation.Multiuser.Communication.Facade.Project;
using Siemens.Automation.Multiuser.Communication.Utilities;
using Siemens.Automation.Project.Server.ServiceContract;

namespace Siemens.Automation.Multiuser.Communication.Facade
{
    /// <summary>
    /// Up- and download of a project folder through the delta engine, in the protocol of the
    /// project server: an upload starts with the fingerprints of the last revision, the client
    /// sends the diffs of its folder against them in chunks, then ends the upload with its changes
    /// and comment; a download sends the fingerprints of the local folder and receives the diffs
    /// that make it equal to the revision, chunk by chunk until an empty one.
    /// </summary>
    public sealed partial class CommunicationFacade
    {
        /// <summary>
        /// These names form the export layout. ImportProject treats a folder as an export only when
        /// the info file is present.
        /// </summary>
        private const string c_ExportInfoFileName = "ProjectInfo.json";
        private const string c_ExportRevisionFolderName = "Project";
        private const string c_ExportRevisionsFolderName = "Revisions";
        private const string c_ExportDatabaseFileName = "Database.zip";
        /// <summary>
        /// Matches the files ExportSessions writes as Session&lt;id&gt;.json, for example
        /// Session3.json.
        /// </summary>
        private const string c_SessionFilePattern = "Session*.json";

        /// <summary>
        /// Asks the server for the project's last revision and downloads it. The return value is
        /// the revision number that EndDownload reports.
        /// </summary>
        public int Download(WorkspaceAddress workspaceAddress, DirectoryInfo localDirectory, CancellationToken cancellationToken, IProgress<string> progress)
        {
            var lastRevision = GetProjectState(workspaceAddress.Project).LastRevision;
            return DownloadRevision(workspaceAddress, localDirectory, lastRevision, cancellationToken, progress);
        }

        public int DownloadRevision(WorkspaceAddress workspaceAddress, DirectoryInfo localDirectory, int revision, CancellationToken cancellationToken, IProgress<string> progress)
        {
            if (localDirectory == null)
            {
                throw new ArgumentNullException(nameof(localDirectory));
            }
            if (!localDirectory.Exists)
            {
                throw new DirectoryNotFoundException($"The folder '{localDirectory.FullName}' does not exist.");
            }

            // Reaches (and if need be starts) the project server before the transfer begins.
            var connection = OnProject(workspaceAddress.Project, p =>
            {
                p.Channel.Ping();
                return p;
            });
            // The fingerprints describe what the local folder already holds, so the server sends
            // only the diffs needed to reach the revision.
            var delta = m_ProjectDeltaAccess.Value.GetLatest();
            byte[] fingerprints;
            using (var stream = new MemoryStream())
            {
                delta.WriteFingerprints(localDirectory.FullName, stream);
                fingerprints = stream.ToArray();
            }

            // The diffs are buffered in a temporary file and applied only after Run has returned.
            // A failure while receiving therefore leaves the folder untouched.
            var tempFile = Path.GetTempFileName();
            try
            {
                int downloadedRevision;
                using (var diffs = new FileStream(tempFile, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                {
                    downloadedRevision = Run(workspaceAddress.Project.ServerAddress, () =>
                        ReceiveDiffs(connection.Channel, workspaceAddress.WorkspaceId, fingerprints, revision, delta, diffs, cancellationToken));

                    // The stream is rewound so ApplyDiffs reads from the start of what
                    // ReceiveDiffs wrote.
                    diffs.Position = 0;
                    foreach (var result in delta.ApplyDiffs(diffs, localDirectory.FullName))
                    {
                        // Cancellation is checked between applied results. Stopping here can leave
                        // the folder with only some of the diffs applied.
                        cancellationToken.ThrowIfCancellationRequested();
                        progress?.Report($"{result.Action} {result.RelativePath}");
                    }
                }
                return downloadedRevision;
            }
            finally
            {
                // Runs on success and on failure. The FileStream has already been disposed by
                // then, so the file can be deleted.
                File.Delete(tempFile);
            }
        }

        /// <summary>
        /// A null changes array is treated as no changes. Change types are cast through int, so the
        /// two ChangeType enums must share numeric values. Returns the revision number that
        /// EndUpload reports.
        /// </summary>
        public int Upload(WorkspaceAddress workspaceAddress, DirectoryInfo localDirectory, ChangeData[] changes, string commentJson, CancellationToken cancellationToken, IProgress<string> progress)
        {
            if (localDirectory == null)
            {
                throw new ArgumentNullException(nameof(localDirectory));
            }
            if (!localDirectory.Exists)
            {
                throw new DirectoryNotFoundException($"The folder '{localDirectory.FullName}' does not exist.");
            }

            var changeData = (changes ?? new ChangeData[0])
                .Select(x => new ChangeDataDo { ObjectId = x.ObjectId, ChangeType = (Siemens.Automation.Project.Server.ServiceContract.ChangeType)(int)x.ChangeType, ObjectName = x.ObjectName, ObjectType = x.ObjectType })
                .ToArray();
            // The ping goes through OnProject, so a stopped project server is restarted and a
            // refused connection replaced before the upload. The channel is then used directly
            // inside Run, so later refusals are not retried.
            var connection = OnProject(workspaceAddress.Project, p =>
            {
                p.Channel.Ping();
                return p;
            });
            var delta = m_ProjectDeltaAccess.Value.GetLatest();
            return Run(workspaceAddress.Project.ServerAddress, () =>
                SendDiffs(connection.Channel, workspaceAddress.WorkspaceId, localDirectory.FullName, changeData, commentJson, cancellationToken, progress));
        }

        [Obsolete("Use the Upload() overload that accepts an array of ChangeData objects instead")]
        public int Upload(WorkspaceAddress workspaceAddress, DirectoryInfo localDirectory, Guid[] modifiedGuids, string commentJson, CancellationToken cancellationToken, IProgress<string> progress)
        {
            // Each Guid becomes an Edit change without a name or type, then goes through the
            // current overload.
            var changes = (modifiedGuids ?? new Guid[0]).Select(x => new ChangeData(x, ChangeType.Edit, null, null)).ToArray();
            return Upload(workspaceAddress, localDirectory, changes, commentJson, cancellationToken, progress);
        }

        /// <summary>
        /// Writes into the folder the project's info (ProjectInfo.json), its last revision
        /// (folder Project), each revision the server keeps (folder Revisions/&lt;number&gt;) and
        /// its database with the history (Database.zip), the form ImportProject takes back.
        /// </summary>
        public void ExportProject(ProjectAddress projectAddress, DirectoryInfo localDirectory, CancellationToken cancellationToken, IProgress<string> progress)
        {
            if (localDirectory == null)
            {
                throw new ArgumentNullException(nameof(localDirectory));
            }

            // A null project info is written as an empty ProjectInfo.json.
            var info = GetProjectInfo(projectAddress);
            var revisionDirectory = FileSystemExceptionHandler.TryFunction(() =>
            {
                localDirectory.Create();
                File.WriteAllText(Path.Combine(localDirectory.FullName, c_ExportInfoFileName), info ?? string.Empty);
                return localDirectory.CreateSubdirectory(c_ExportRevisionFolderName);
            });
            // Workspace 0 is also the workspace ImportProject uploads through.
            var workspace = new WorkspaceAddress(0, projectAddress);
            Download(workspace, revisionDirectory, cancellationToken, progress);
            foreach (var revision in GetRevisionInfos(projectAddress))
            {
                // For example, revision 7 goes into Revisions/7. An existing folder is reused, and
                // its contents become the fingerprints the download starts from.
                var directory = FileSystemExceptionHandler.TryFunction(() => localDirectory.CreateSubdirectory(Path.Combine(c_ExportRevisionsFolderName, revision.Number.ToString())));
                DownloadRevision(workspace, directory, revision.Number, cancellationToken, progress);
            }
            // The whole database is collected in memory before it is written to Database.zip.
            var database = OnProject(projectAddress, p => ExportDatabase(p.Channel));
            FileSystemExceptionHandler.TryAction(() => File.WriteAllBytes(Path.Combine(localDirectory.FullName, c_ExportDatabaseFileName), database));
        }

        /// <summary>
        /// Makes a new project of the folder: creates it, gives it the comment as its info and
        /// uploads the folder as its first revision through workspace 0. A folder written by
        /// ExportProject is taken in its form: its Project folder is uploaded, or, where it holds
        /// Revisions, each revision under its own number (numbers the server no longer kept are
        /// made and deleted again), and then its database brings back the history.
        /// </summary>
        public void ImportProject(ProjectAddress projectAddress, string localDirectoryPath, string commentJson, CancellationToken cancellationToken, IProgress<string> progress)
        {
            if (projectAddress == null)
            {
                throw new ArgumentNullException(nameof(projectAddress));
            }
            if (!Directory.Exists(localDirectoryPath))
            {
                throw new DirectoryNotFoundException($"The folder '{localDirectoryPath}' does not exist.");
            }
            // The name is checked before any file is read or anything is created on the server.
            ThrowIfInvalidProjectName(projectAddress.Name);

            var sourceDirectory = new DirectoryInfo(localDirectoryPath);
            var infoFile = Path.Combine(localDirectoryPath, c_ExportInfoFileName);
            // The info file only has to parse as JSON, and its content is otherwise unused. The
            // new project's info comes from commentJson.
            if (File.Exists(infoFile))
            {
                var infoText = FileSystemExceptionHandler.TryFunction(() => File.ReadAllText(infoFile));
                try
                {
                    JObject.Parse(infoText);
                }
                catch (JsonReaderException e)
                {
                    throw new ProjectInformationFileException($"The project information file '{infoFile}' is not valid: {e.Message}", e);
                }

                // In an exported folder, the upload source becomes its Project subfolder instead
                // of the folder itself.
                sourceDirectory = new DirectoryInfo(Path.Combine(localDirectoryPath, c_ExportRevisionFolderName));
                if (!sourceDirectory.Exists)
                {
                    throw new ProjectRevisionNotFoundException($"The exported project in '{localDirectoryPath}' holds no revision (folder '{c_ExportRevisionFolderName}').");
                }
            }
            var revisionsPath = Path.Combine(localDirectoryPath, c_ExportRevisionsFolderName);
            var revisions = new SortedDictionary<int, DirectoryInfo>();
            byte[] database = null;
            // Revisions are honoured only in an exported folder, and then the database file is
            // required as well.
            if (File.Exists(infoFile) && Directory.Exists(revisionsPath))
            {
                // Revision 0 is the empty one every new project starts with.
                foreach (var directory in new DirectoryInfo(revisionsPath).GetDirectories())
                {
                    // Names that are not integers, or are 0 or below, are skipped, for example
                    // "0", "-2" or "abc". The SortedDictionary orders the rest numerically, so 10
                    // comes after 9.
                    if (int.TryParse(directory.Name, out var number) && number > 0)
                    {
                        revisions[number] = directory;
                    }
                }
                if (revisions.Count == 0)
                {
                    throw new ProjectRevisionNotFoundException($"The exported project in '{localDirectoryPath}' holds no revision (folder '{c_ExportRevisionsFolderName}').");
                }
                var databaseFile = Path.Combine(localDirectoryPath, c_ExportDatabaseFileName);
                if (!File.Exists(databaseFile))
                {
                    throw new ProjectFileNotFoundException($"The exported project in '{localDirectoryPath}' holds no database (file '{c_ExportDatabaseFileName}').");
                }
                database = FileSystemExceptionHandler.TryFunction(() => File.ReadAllBytes(databaseFile));
            }
            // A plain folder, or an export without Revisions, becomes a single revision 1 taken
            // from the source folder.
            if (revisions.Count == 0)
            {
                revisions.Add(1, sourceDirectory);
            }

            // A failure after this point leaves the created project on the server.
            CreateProject(projectAddress.ServerAddress, projectAddress.Name);
            UpdateProjectInfo(projectAddress, commentJson);

            var workspace = new WorkspaceAddress(0, projectAddress);
            // The lock of workspace 0 is held across every upload and released in finally, even if
            // an upload throws.
            if (!TryAcquireProjectLock(workspace))
            {
                throw new ProjectLockRequiredException($"The lock of the new project '{projectAddress.Name}' could not be taken.");
            }
            var missing = new List<int>();
            try
            {
                // Holds the revision number the server last returned. A new project is at revision
                // 0, so the next upload yields 1.
                var last = 0;
                foreach (var revision in revisions)
                {
                    // Filler uploads repeat the next kept folder until the numbers line up.
                    // Example: keys {2, 5} give filler 1, then 2, fillers 3 and 4, then 5, so
                    // missing ends as [1, 3, 4]. This relies on each upload returning the next
                    // number.
                    while (last + 1 < revision.Key)
                    {
                        missing.Add(last = Upload(workspace, revision.Value, new ChangeData[0], commentJson, cancellationToken, progress));
                    }
                    last = Upload(workspace, revision.Value, new ChangeData[0], commentJson, cancellationToken, progress);
                }
            }
            finally
            {
                ReleaseProjectLock(workspace);
            }
            // The filler revisions are deleted only after the lock is released.
            if (missing.Count > 0)
            {
                DeleteRevisions(projectAddress, missing);
            }
            if (database != null)
            {
                // The database is imported after every revision has been uploaded.
                OnProject(projectAddress, p => ImportDatabase(p.Channel, database));
            }
        }

        /// <summary>
        /// Writes each session (workspace) of the project, or the one given, into a file
        /// Session&lt;id&gt;.json of the target folder: where it lives, its custom data and
        /// revision.
        /// </summary>
        public void ExportSessions(ProjectAddress projectAddress, string targetLocalPath, int? sessionId = null)
        {
            // Workspace 0 is left out. Transfers use it without a session, so it is never exported
            // as one.
            var sessions = GetProjectWorkspaceData(projectAddress)
                .Where(x => x.Address.WorkspaceId != 0 && (sessionId == null || x.Address.WorkspaceId == sessionId.Value))
                .ToArray();
            // An unknown sessionId throws. Without a sessionId, a project with no sessions still
            // gets the folder created, with no files in it.
            if (sessionId != null && sessions.Length == 0)
            {
                throw new WorkspaceNotFoundException($"The session {sessionId} does not exist.");
            }

            FileSystemExceptionHandler.TryAction(() =>
            {
                Directory.CreateDirectory(targetLocalPath);
                foreach (var session in sessions)
                {
                    var file = new SessionFile
                    {
                        WorkspaceId = session.Address.WorkspaceId,
                        ComputerName = session.InitData?.ComputerName,
                        LocalDirectoryPath = session.InitData?.LocalDirectoryPath,
                        CustomData = session.CustomData,
                        Revision = session.Revision
                    };
                    // An existing file with the same name is overwritten. WorkspaceId and Revision
                    // are written, but ImportSessions does not restore them.
                    File.WriteAllText(Path.Combine(targetLocalPath, $"Session{file.WorkspaceId}.json"), JsonConvert.SerializeObject(file, Formatting.Indented));
                }
            });
        }

        /// <summary>
        /// Creates a session of the project for each session file of the folder (as ExportSessions
        /// writes them), with its location and custom data; returns how many were created.
        /// </summary>
        public int ImportSessions(ProjectAddress projectAddress, string sourceDirectoryPath, string alias)
        {
            // Ordinal ordering makes the import order fixed, with Session10.json sorting before
            // Session2.json.
            var files = FileSystemExceptionHandler.TryFunction(() => Directory.GetFiles(sourceDirectoryPath, c_SessionFilePattern).OrderBy(x => x, StringComparer.Ordinal).ToArray());
            var count = 0;
            foreach (var path in files)
            {
                var text = FileSystemExceptionHandler.TryFunction(() => File.ReadAllText(path));
                SessionFile session;
                try
                {
                    session = JsonConvert.DeserializeObject<SessionFile>(text);
                }
                catch (JsonException e)
                {
                    throw new FileAccessException($"The session file '{path}' is not valid: {e.Message}", e);
                }
                // A file holding JSON null deserializes to null; it is skipped and not counted.
                if (session == null)
                {
                    continue;
                }

                // The server assigns a new workspace, so the exported id and revision are not
                // carried over.
                var workspace = CreateWorkspace(projectAddress, new WorkspaceInitData(session.ComputerName, session.LocalDirectoryPath));
                if (session.CustomData != null)
                {
                    // The custom data update needs the change ticket of the freshly created
                    // workspace, read just before the update.
                    var ticket = GetWorkspaceData(workspace).CustomdataChangeTicket;
                    UpdateWorkspaceCustomData(workspace, session.CustomData, ticket);
                }
                count++;
            }
            return count;
        }

        /// <summary>
        /// Json.NET serializes these properties under their own names. Renaming one breaks reading
        /// files written earlier.
        /// </summary>
        private sealed class SessionFile
        {
            public int WorkspaceId { get; set; }

            public string ComputerName { get; set; }

            public string LocalDirectoryPath { get; set; }

            public string CustomData { get; set; }

            public int Revision { get; set; }
        }

        #region Delta transfer

        /// <summary>
        /// The call order is StartUpload, then PutChunk for every chunk, then EndUpload.
        /// StartUpload returns the fingerprints of the last revision. The delta is chosen by the
        /// agreed version, so the diffs are in the format the server accepted.
        /// </summary>
        private int SendDiffs(ProjectChannel channel, int workspaceId, string root, ChangeDataDo[] changes, string commentJson, CancellationToken cancellationToken, IProgress<string> progress)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var options = CreateTransferOptions(channel);
            var fingerprints = WithAgreedOptions(channel, options, () => channel.StartUpload(workspaceId, options));
            var delta = m_ProjectDeltaAccess.Value.Get(options.DeltaVersion);
            var compression = CompressionStrategy.Get(options.CompressionStrategy);
            try
            {
                // Null fingerprints are read as an empty stream.
                using (var fingerprintStream = new MemoryStream(fingerprints ?? new byte[0]))
                using (var chunks = new ChunkWriteStream(compression, chunk =>
                {
                    // Cancellation is checked before each chunk is sent.
                    cancellationToken.ThrowIfCancellationRequested();
                    channel.PutChunk(workspaceId, chunk);
                }))
                {
                    delta.WriteDiffs(fingerprintStream, root, chunks, cancellationToken, progress);
                    // Flush sends the last partial chunk. ChunkWriteStream sends nothing on
                    // dispose, so without this call the tail would be lost.
                    chunks.Flush();
                }
                cancellationToken.ThrowIfCancellationRequested();
                return channel.EndUpload(workspaceId, changes, commentJson);
            }
            catch (Exception e) when (!(e is FaultException<OperationNotRunningFault>))
            {
                CancelQuietly(() => channel.CancelUpload(workspaceId));
                throw;
            }
        }

        private int ReceiveDiffs(ProjectChannel channel, int workspaceId, byte[] fingerprints, int revision, IProjectDelta localDelta, Stream target, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var options = CreateTransferOptions(channel);
            // StartDownload returns nothing useful, so the lambda returns true only to fit
            // WithAgreedOptions.
            WithAgreedOptions(channel, options, () =>
            {
                channel.StartDownload(workspaceId, fingerprints, revision, options);
                return true;
            });
            var compression = CompressionStrategy.Get(options.CompressionStrategy);
            try
            {
                while (true)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // Each chunk is decompressed with the agreed strategy. A null chunk counts as
                    // empty, and an empty decompressed chunk ends the stream.
                    var data = compression.Decompress(channel.GetChunk(workspaceId) ?? new byte[0]);
                    if (data.Length == 0)
                    {
                        break;
                    }
                    target.Write(data, 0, data.Length);
                }
                // EndDownload is called only after the empty chunk, and it returns the revision
                // number the download produced.
                return channel.EndDownload(workspaceId);
            }
            catch (Exception e) when (!(e is FaultException<OperationNotRunningFault>))
            {
                CancelQuietly(() => channel.CancelDownload(workspaceId));
                throw;
            }
        }

        /// <summary>
        /// The newest delta version and the facade's chunk compression; contracts before V30 send
        /// chunks uncompressed.
        /// </summary>
        private TransferOptions CreateTransferOptions(ProjectChannel channel)
        {
            // Servers without transfer options get NoCompression whatever the facade was
            // configured with.
            return new TransferOptions
            {
                DeltaVersion = m_ProjectDeltaAccess.Value.LatestVersion,
                CompressionStrategy = channel.HasTransferOptions ? m_CompressionStrategy.Name : CompressionStrategy.NoCompression.Name
            };
        }

        /// <summary>
        /// Starts a transfer; when the server refuses the options, the options both sides support
        /// are chosen from its answer and the start is repeated.
        /// </summary>
        private T WithAgreedOptions<T>(ProjectChannel channel, TransferOptions options, Func<T> start)
        {
            // A renegotiation is allowed only while attempt is below 2, so start runs at most
            // three times. Afterwards, or when no agreement is possible, the fault propagates
            // unchanged.
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    return start();
                }
                catch (FaultException<IncompatibleTransferOptionsFault> fault) when (attempt < 2 && AgreeOptions(options, fault.Detail))
                {
                }
                catch (FaultException<UnsupportedTransferContractVersionFault> fault) when (attempt < 2 && AgreeDeltaVersion(options, fault.Detail?.SupportedVersions))
                {
                }
            }
        }

        private bool AgreeOptions(TransferOptions options, IncompatibleTransferOptionsFault fault)
        {
            if (fault == null)
            {
                return false;
            }
            // Only a pure delta-version incompatibility goes to version agreement. Any other value
            // is handled as a compression mismatch.
            if (fault.Incompatibilities == TransferOptionIncompatibilities.DeltaVersion)
            {
                return AgreeDeltaVersion(options, fault.SupportedDeltaVersions);
            }

            var supported = fault.SupportedCompressionStrategies ?? new string[0];
            // Takes the first of Deflate or NoCompression that the server lists and that differs
            // from the current choice. For example, current Deflate with server [Deflate,
            // NoCompression] gives NoCompression. Excluding the current choice stops the same
            // options from being retried.
            var known = new[] { CompressionStrategy.Deflate.Name, CompressionStrategy.NoCompression.Name }
                .FirstOrDefault(x => supported.Contains(x, StringComparer.OrdinalIgnoreCase) && !string.Equals(x, options.CompressionStrategy, StringComparison.OrdinalIgnoreCase));
            if (known == null)
            {
                return false;
            }
            options.CompressionStrategy = known;
            return true;
        }

        private bool AgreeDeltaVersion(TransferOptions options, IEnumerable<int> serverVersions)
        {
            // Example: client {1, 2, 3}, server {2, 3}, current 3 gives common {2}, so 2 is
            // chosen. Excluding the current version makes each retry change something.
            var common = m_ProjectDeltaAccess.Value.SupportedVersions.Intersect(serverVersions ?? new int[0]).Where(x => x != options.DeltaVersion).ToArray();
            if (common.Length == 0)
            {
                return false;
            }
            options.DeltaVersion = common.Max();
            return true;
        }

        private static byte[] ExportDatabase(ProjectChannel channel)
        {
            // The call order is Start, chunks until an empty one, then End. A null chunk counts as
            // empty and ends the loop.
            channel.StartExportProjectDatabase();
            try
            {
                using (var database = new MemoryStream())
                {
                    byte[] chunk;
                    while ((chunk = channel.GetExportProjectDatabaseChunk() ?? new byte[0]).Length > 0)
                    {
                        database.Write(chunk, 0, chunk.Length);
                    }
                    channel.EndExportProjectDatabase();
                    return database.ToArray();
                }
            }
            catch (Exception e) when (!(e is FaultException<OperationNotRunningFault>))
            {
                CancelQuietly(() => channel.CancelExportProjectDatabase());
                throw;
            }
        }

        private void ImportDatabase(ProjectChannel channel, byte[] database)
        {
            channel.StartImportProjectDatabase();
            try
            {
                // The database is cut into uncompressed slices of MaximumChunkSize. For example,
                // 10000 bytes at size 4096 gives 4096, 4096 and 1808. An empty database sends no
                // chunk before End.
                for (var offset = 0; offset < database.Length; offset += m_CompressionStrategy.MaximumChunkSize)
                {
                    var chunk = new byte[Math.Min(m_CompressionStrategy.MaximumChunkSize, database.Length - offset)];
                    Buffer.BlockCopy(database, offset, chunk, 0, chunk.Length);
                    channel.PutImportProjectDatabaseChunk(chunk);
                }
                channel.EndImportProjectDatabase();
            }
            catch (Exception e) when (!(e is FaultException<OperationNotRunningFault>))
            {
                CancelQuietly(() => channel.CancelImportProjectDatabase());
                throw;
            }
        }

        /// <summary>
        /// Only communication and timeout errors from the cancel are swallowed. Any other exception
        /// thrown by cancel replaces the original one.
        /// </summary>
        private static void CancelQuietly(Action cancel)
        {
            try
            {
                cancel();
            }
            catch (CommunicationException)
            {
                // The transfer failed already; its own error is reported.
            }
            catch (TimeoutException)
            {
                // As above.
            }
        }

        /// <summary>
        /// Cuts what is written into chunks of the strategy's size and hands each on compressed.
        /// </summary>
        private sealed class ChunkWriteStream : Stream
        {
            private readonly CompressionStrategy m_Compression;
            private readonly Action<byte[]> m_Send;
            private readonly byte[] m_Buffer;
            /// <summary>
            /// m_Count is the number of bytes buffered and not yet sent. m_Length is the total
            /// written, reported as both Length and Position.
            /// </summary>
            private int m_Count;
            private long m_Length;

            public ChunkWriteStream(CompressionStrategy compression, Action<byte[]> send)
            {
                m_Compression = compression;
                m_Send = send;
                // Because the buffer is one chunk long, every chunk handed on holds at most
                // MaximumChunkSize bytes before compression.
                m_Buffer = new byte[compression.MaximumChunkSize];
            }

            public override bool CanRead => false;

            public override bool CanSeek => false;

            public override bool CanWrite => true;

            public override long Length => m_Length;

            public override long Position
            {
                get => m_Length;
                set => throw new NotSupportedException();
            }

            /// <summary>
            /// Writes spill across chunk boundaries. For example, with a 4096-byte buffer already
            /// holding 4000, a 200-byte write fills 96, sends the chunk, then buffers the other
            /// 104.
            /// </summary>
            public override void Write(byte[] buffer, int offset, int count)
            {
                while (count > 0)
                {
                    var part = Math.Min(count, m_Buffer.Length - m_Count);
                    Buffer.BlockCopy(buffer, offset, m_Buffer, m_Count, part);
                    m_Count += part;
                    m_Length += part;
                    offset += part;
                    count -= part;
                    if (m_Count == m_Buffer.Length)
                    {
                        Send();
                    }
                }
            }

            public override void Flush()
            {
                if (m_Count > 0)
                {
                    Send();
                }
            }

            /// <summary>
            /// The count is reset before the chunk is handed on. If the send throws, the bytes of
            /// that chunk are already gone from the buffer.
            /// </summary>
            private void Send()
            {
                var chunk = m_Compression.Compress(m_Buffer, 0, m_Count);
                m_Count = 0;
                m_Send(chunk);
            }

            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();

            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

            public override void SetLength(long value) => throw new NotSupportedException();
        }

        #endregion
    }
}
