using System;
using System.IO;
using System.Linq;
using Ninject;
using Siemens.Automation.CommonServices.ProjectDelta;
using Siemens.Automation.Multiuser.Communication.Common.Compression;
using Siemens.Automation.Project.Server.ServiceContract;
using Xunit;

namespace Siemens.Automation.Tests.ProjectServer
{
    /// <summary>
    /// The client side of uploads and downloads, as a client does it with the project delta (009):
    /// diffs against the server's fingerprints go up in compressed chunks; fingerprints of the
    /// local folder go up and the diffs that come down are applied to it.
    /// </summary>
    internal static class ProjectTransfer
    {
        private static readonly Lazy<IProjectDelta> s_Delta = new Lazy<IProjectDelta>(() =>
            new ProjectDeltaAccess(new StandardKernel(new ProjectDeltaModule())).GetLatest());

        public static IProjectDelta Delta => s_Delta.Value;

        public static CompressionStrategy Compression => CompressionStrategy.Deflate;

        public static TransferOptions Options => new TransferOptions { DeltaVersion = Delta.Version, CompressionStrategy = Compression.Name };

        /// <summary>
        /// The diffs that turn the revision of the fingerprints into the folder.
        /// </summary>
        public static byte[] GetDiffs(byte[] fingerprints, string folder)
        {
            using (var fingerprintStream = new MemoryStream(fingerprints))
            using (var diffStream = new MemoryStream())
            {
                Delta.WriteDiffs(fingerprintStream, folder, diffStream);
                return diffStream.ToArray();
            }
        }

        /// <summary>
        /// Sends diffs after StartUpload, in chunks of at most chunkSize bytes.
        /// </summary>
        public static void PutDiffs(IProjectContractV30 client, int workspaceId, byte[] diffs, int chunkSize = CompressionStrategy.DefaultMaximumChunkSize)
        {
            for (int offset = 0; offset < diffs.Length; offset += chunkSize)
            {
                client.PutChunk(workspaceId, Compression.Compress(diffs, offset, Math.Min(chunkSize, diffs.Length - offset)));
            }
        }

        /// <summary>
        /// A whole upload of the folder; the workspace must hold the project lock. Returns the new
        /// revision.
        /// </summary>
        public static int Upload(IProjectContractV30 client, int workspaceId, string folder, string commentJson = "{}", params ChangeDataDo[] changes)
        {
            var fingerprints = client.StartUpload(workspaceId, Options);
            PutDiffs(client, workspaceId, GetDiffs(fingerprints, folder));
            if (changes.Length > 0)
            {
                client.PutChangeData(workspaceId, changes);
            }
            return client.EndUpload(workspaceId, commentJson);
        }

        public static byte[] GetFingerprints(string folder)
        {
            using (var stream = new MemoryStream())
            {
                Delta.WriteFingerprints(folder, stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Downloads a revision into the folder. Returns the revision the server says it sent.
        /// </summary>
        public static int Download(IProjectContractV30 client, int workspaceId, int revision, string folder)
        {
            Directory.CreateDirectory(folder);
            client.StartDownload(workspaceId, GetFingerprints(folder), revision, Options);
            using (var diffs = new MemoryStream())
            {
                while (true)
                {
                    var data = Compression.Decompress(client.GetChunk(workspaceId));
                    if (data.Length == 0)
                    {
                        break;
                    }
                    diffs.Write(data, 0, data.Length);
                }
                var downloaded = client.EndDownload(workspaceId);
                diffs.Position = 0;
                foreach (var result in Delta.ApplyDiffs(diffs, folder))
                {
                }
                return downloaded;
            }
        }

        public static void AssertSameFiles(string expectedFolder, string actualFolder)
        {
            string[] List(string folder) => Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Select(file => file.Substring(folder.Length + 1)).OrderBy(x => x, StringComparer.Ordinal).ToArray();

            var expected = List(expectedFolder);
            Assert.Equal(expected, List(actualFolder));
            foreach (var file in expected)
            {
                Assert.True(File.ReadAllBytes(Path.Combine(expectedFolder, file)).SequenceEqual(File.ReadAllBytes(Path.Combine(actualFolder, file))), file + " differs.");
            }
        }
    }
}
