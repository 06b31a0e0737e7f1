using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Ninject;
using Siemens.Automation.CommonServices.ProjectDelta;
using Xunit;

namespace Siemens.Automation.Tests.Delta
{
    /// <summary>
    /// Each test builds its own kernel and two temporary projects, all disposed when the using
    /// blocks end.
    /// </summary>
    public class ProjectDeltaTests
    {
        /// <summary>Source and target differing in every way a project can: the target must end up equal.</summary>
        private static void Prepare(DeltaTestProject source, DeltaTestProject target)
        {
            // This file is identical in both projects, so no result may name it.
            source.Write("same.txt", "unchanged", 1);
            target.Write("same.txt", "unchanged", 1);
            source.Write("changed.txt", "new content", 3);
            target.Write("changed.txt", "old content", 2);
            // The target copy is far longer (200000 bytes against 10), so applying must cut the
            // file short rather than only overwrite its start.
            source.Write("shortened.bin", DeltaTestProject.Bytes(10, 1), 5);
            target.Write("shortened.bin", DeltaTestProject.Bytes(200000, 1), 4);
            source.Write("added.txt", "added", 6);
            // Neither folder level exists in the target, so applying must create both.
            source.Write("newdir/deep/new.bin", DeltaTestProject.Bytes(150000, 9), 7);
            target.Write("deleted.txt", "deleted", 8);
            // This nested folder is absent from the source, so it must be deleted along with its
            // contents.
            target.Write("old/sub/gone.txt", "gone", 9);
            // A handler-owned folder is one item: it is removed whole.
            target.Write("XRef/x.db", "xref", 10);
            // Written now: the file system keeps a time finer than the microsecond an apply can set.
            File.WriteAllText(source.FullPath("written-now.txt"), "now");
        }

        [Fact]
        public void DiffAgainstFingerprintsAndApplyMakesTargetEqualSource()
        {
            using (var kernel = DeltaTestProject.CreateKernel())
            using (var source = new DeltaTestProject())
            using (var target = new DeltaTestProject())
            {
                Prepare(source, target);
                var delta = kernel.Get<IProjectDeltaAccess>().GetLatest();

                var results = DeltaTestProject.Apply(delta, source, target);

                // Snapshot equality is the main check; the asserts that follow pin individual
                // results.
                Assert.Equal(source.Snapshot(), target.Snapshot());
                Assert.False(target.Exists("XRef"));
                Assert.DoesNotContain(results, r => r.RelativePath == "same.txt");
                Assert.Contains(results, r => r.RelativePath == "deleted.txt" && r.Action == DeltaAction.Delete);
                // A second round finds nothing to do.
                var fingerprints = delta.GetFingerprints(target.Root).ToList();
                Assert.Empty(delta.GetDiffs(fingerprints, source.Root));
            }
        }

        [Fact]
        public void StreamsAsTheProjectServerUsesThemMakeTargetEqualSource()
        {
            using (var kernel = DeltaTestProject.CreateKernel())
            using (var source = new DeltaTestProject())
            using (var target = new DeltaTestProject())
            {
                Prepare(source, target);
                var delta = kernel.Get<IProjectDeltaAccess>().GetLatest();

                // Fingerprints and diffs travel as plain byte arrays between separate streams, the
                // way they would between two sides.
                byte[] fingerprints;
                using (var stream = new MemoryStream())
                {
                    delta.WriteFingerprints(target.Root, stream);
                    fingerprints = stream.ToArray();
                }

                var progress = new Progress();
                byte[] diffs;
                using (var fingerprintStream = new MemoryStream(fingerprints))
                using (var diffStream = new MemoryStream())
                {
                    // The progress sink here records every report, so the test can check that a
                    // path under newdir was reported.
                    delta.WriteDiffs(fingerprintStream, source.Root, diffStream, CancellationToken.None, progress);
                    diffs = diffStream.ToArray();
                }

                using (var diffStream = new MemoryStream(diffs))
                {
                    // ToList runs the whole sequence, so every command is applied before the
                    // snapshots are compared.
                    var results = delta.ApplyDiffs(diffStream, target.Root).ToList();
                    Assert.Contains(results, r => r.RelativePath == "added.txt" && r.Action == DeltaAction.Create);
                }

                Assert.Equal(source.Snapshot(), target.Snapshot());
                Assert.Contains(progress.Reports, r => r.Contains("newdir"));
            }
        }

        [Fact]
        public void SyncMakesTheDestinationRevisionEqualTheSource()
        {
            using (var kernel = DeltaTestProject.CreateKernel())
            using (var source = new DeltaTestProject())
            using (var target = new DeltaTestProject())
            {
                Prepare(source, target);

                // Sync works directly on the two folders, with no streams in between.
                kernel.Get<IProjectDeltaAccess>().GetLatest().Sync(source.Root, target.Root);

                Assert.Equal(source.Snapshot(), target.Snapshot());
            }
        }

        [Fact]
        public void UnsupportedVersionFailsNamingTheSupportedOnes()
        {
            using (var kernel = DeltaTestProject.CreateKernel())
            {
                var access = kernel.Get<IProjectDeltaAccess>();
                // The latest version must be among the supported ones and must be what GetLatest
                // returns.
                Assert.Contains(access.LatestVersion, access.SupportedVersions);
                Assert.Equal(access.LatestVersion, access.GetLatest().Version);

                // The version one past the latest is the unsupported one probed here.
                var e = Assert.Throws<UnsupportedProjectDeltaVersionException>(() => access.Get(access.LatestVersion + 1));

                Assert.Equal(access.SupportedVersions, e.SupportedVersions.ToArray());
                // The message lists the supported versions in brackets, separated by commas;
                // versions 1 and 2 would read "[1, 2]".
                Assert.Contains($"[{string.Join(", ", access.SupportedVersions)}]", e.Message);
            }
        }

        [Fact]
        public void StreamCutShortFailsAsInterrupted()
        {
            using (var kernel = DeltaTestProject.CreateKernel())
            using (var source = new DeltaTestProject())
            using (var target = new DeltaTestProject())
            {
                source.Write("a.bin", DeltaTestProject.Bytes(100000, 3), 1);
                source.Write("b.txt", "b", 2);
                var delta = kernel.Get<IProjectDeltaAccess>().GetLatest();
                byte[] diffs;
                // The target is empty, so the diffs consist only of creating both source files.
                using (var empty = new MemoryStream())
                using (var diffStream = new MemoryStream())
                {
                    delta.WriteFingerprints(target.Root, empty);
                    // Rewound so that WriteDiffs reads the fingerprints from the start.
                    empty.Position = 0;
                    delta.WriteDiffs(empty, source.Root, diffStream, CancellationToken.None, null);
                    diffs = diffStream.ToArray();
                }

                // Cut inside the data of a write command, and just before the end marker.
                foreach (var length in new[] { diffs.Length / 2, diffs.Length - 1 })
                {
                    // Each pass sees only the first length bytes of the diffs.
                    using (var cut = new MemoryStream(diffs, 0, length))
                    {
                        // ToList sits inside the lambda, so a failure raised while enumerating is
                        // thrown where Assert.Throws can catch it.
                        Assert.Throws<DeltaStreamInterruptedException>(() => delta.ApplyDiffs(cut, target.Root).ToList());
                    }
                }

                // A cut fingerprint stream fails the same way when the diffs are written.
                using (var fingerprints = new MemoryStream(new byte[] { 4, (byte)'a' }))
                {
                    Assert.Throws<DeltaStreamInterruptedException>(() => delta.WriteDiffs(fingerprints, source.Root, new MemoryStream(), CancellationToken.None, null));
                }
            }
        }

        [Fact]
        public void UnknownObjectOrPathOutsideTheProjectFailsAsInvalidStream()
        {
            using (var kernel = DeltaTestProject.CreateKernel())
            using (var target = new DeltaTestProject())
            using (var outside = new DeltaTestProject())
            {
                var delta = kernel.Get<IProjectDeltaAccess>().GetLatest();
                outside.Write("keep.txt", "keep");
                // Relative to the target root, this names the other project's file only if both
                // roots share a parent folder.
                var escape = Path.Combine("..", Path.GetFileName(outside.Root), "keep.txt");

                Assert.Throws<InvalidDeltaStreamException>(() => delta.ApplyDiffs(Stream("bogus", "x"), target.Root).ToList());
                // The delete must be rejected before it acts; the check below confirms the file
                // outside is still there.
                Assert.Throws<InvalidDeltaStreamException>(() => delta.ApplyDiffs(Stream("delete", escape, "eos"), target.Root).ToList());
                Assert.True(outside.Exists("keep.txt"));
            }
        }

        /// <summary>
        /// BinaryWriter writes each string length-prefixed, UTF-8 without a BOM; the stream is left
        /// open and rewound, so it reads as a command stream.
        /// </summary>
        private static MemoryStream Stream(params string[] strings)
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream, new UTF8Encoding(false), true))
            {
                foreach (var s in strings)
                {
                    writer.Write(s);
                }
            }
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Adds each report synchronously on the calling thread, so the list is complete as soon as
        /// WriteDiffs returns.
        /// </summary>
        private sealed class Progress : IProgress<string>
        {
            public System.Collections.Generic.List<string> Reports { get; } = new System.Collections.Generic.List<string>();

            public void Report(string value)
            {
                Reports.Add(value);
            }
        }
    }
}
