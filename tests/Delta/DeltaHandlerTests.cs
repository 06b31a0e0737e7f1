/*
 * Tests how the project delta service picks a handler for each folder and what it then sends. Each
 * test writes a source and a target project, takes fingerprints of the target and builds diff
 * commands from the source against them. It then applies the commands to the target, directly or
 * through DeltaTestProject.Apply. The cases cover object-frame files that only had data appended,
 * folders whose files are skipped on both sides, a backup sibling removed on a change, and two
 * handlers whose patterns match one folder.
 */
using System;
using System.Linq;
using Ninject;
using Siemens.Automation.CommonServices.ProjectDelta;
using Xunit;

namespace Siemens.Automation.Tests.Delta
{
    /// <summary>
    /// The handler of a folder is chosen by the folder patterns of the engine and of the plug-ins the
    /// engine loads from its own folder.
    /// </summary>
    public class DeltaHandlerTests
    {
        /// <summary>An object-frame index file: data, then a 38-byte close marker (type 0x70015, id at 12).</summary>
        private static byte[] Idx(byte[] data, byte id)
        {
            // The sixteen bytes run id, id+1 … id+15, so markers made with ids 1 and 2 differ;
            // bytes not set stay zero.
            var marker = new byte[38];
            BitConverter.GetBytes(0x70015).CopyTo(marker, 0);
            for (var i = 0; i < 16; i++) marker[12 + i] = (byte)(id + i);
            return data.Concat(marker).ToArray();
        }

        /// <summary>An object-frame log file: data, then a 133-byte commit marker (type at 4, id at 28, size 52 at 96).</summary>
        private static byte[] Plf(byte[] data, byte id)
        {
            // Same scheme as Idx: the counting bytes start from id, and all bytes not set stay
            // zero.
            var marker = new byte[133];
            BitConverter.GetBytes(0x70014).CopyTo(marker, 4);
            for (var i = 0; i < 16; i++) marker[28 + i] = (byte)(id + i);
            BitConverter.GetBytes(52).CopyTo(marker, 96);
            return data.Concat(marker).ToArray();
        }

        [Fact]
        public void ObjectFrameFilesInHandledFoldersSendOnlyTheAppendedData()
        {
            // 021 handles System\ and IPI\*\, 034 handles IM\HMI\C\ and IM\HMI\S\ with 021's generators.
            var appended = new[] { "System/a.idx", "IPI/x/b.plf", "IM/HMI/C/c.idx", "IM/HMI/S/d.plf", "plain/e.idx" };
            using (var kernel = DeltaTestProject.CreateKernel())
            using (var source = new DeltaTestProject())
            using (var target = new DeltaTestProject())
            {
                var extra = 0;
                foreach (var path in appended)
                {
                    var isIdx = path.EndsWith(".idx");
                    // The target holds one frame, and the source holds that same frame followed by
                    // a second one, so the source file is the target file with a tail appended.
                    var old = isIdx ? Idx(DeltaTestProject.Bytes(100, 1), 1) : Plf(DeltaTestProject.Bytes(100, 1), 1);
                    var tail = isIdx ? Idx(DeltaTestProject.Bytes(5000, 2), 2) : Plf(DeltaTestProject.Bytes(5000, 2), 2);
                    target.Write(path, old, 1);
                    source.Write(path, old.Concat(tail).ToArray(), 2);
                    // Handled folders should send just the tail: its data plus 38 marker bytes for
                    // .idx and 133 for .plf. plain/ matches no handler pattern, so the whole file
                    // is sent and both old and tail are counted.
                    extra += path.StartsWith("plain/") ? old.Length + tail.Length : tail.Length;
                }
                // A file missing on the target is sent whole, so its 5 bytes are added to the
                // expected total.
                source.Write("System/other.txt", "whole", 3);
                extra += 5;
                var delta = kernel.Get<IProjectDeltaAccess>().GetLatest();

                // Only the four handled folders get an aggregate fingerprint; plain/ does not.
                var fingerprints = delta.GetFingerprints(target.Root).ToList();
                var commands = delta.GetDiffs(fingerprints, source.Root).ToList();

                var folders = fingerprints.OfType<AggregateFingerprint>().Select(f => f.RelativePath.Replace('\\', '/'));
                // Backslashes are turned into slashes, and an ordinal sort gives a fixed order for
                // the comparison.
                Assert.Equal(new[] { "IM/HMI/C/", "IM/HMI/S/", "IPI/x/", "System/" }, folders.OrderBy(f => f, StringComparer.Ordinal));
                var opened = commands.OfType<OpenFileDiffCommand>().Select(c => c.RelativePath.Replace('\\', '/'));
                // An OpenFileDiffCommand appears for each of the first four paths, the ones in
                // handled folders.
                Assert.Equal(appended.Take(4).OrderBy(p => p), opened.OrderBy(p => p));
                // The bytes in all write commands must equal the computed total, which shows that
                // handled files send no old data.
                Assert.Equal(extra, commands.OfType<WriteDiffCommand>().Sum(c => c.GetData().Length));

                // ToList enumerates the result, so every command is applied before the snapshots
                // are compared.
                delta.ApplyDiffs(commands, target.Root).ToList();
                Assert.Equal(source.Snapshot(), target.Snapshot());
            }
        }

        [Fact]
        public void SkippedFilesAreNeitherSentNorDeleted()
        {
            using (var kernel = DeltaTestProject.CreateKernel())
            using (var source = new DeltaTestProject())
            using (var target = new DeltaTestProject())
            {
                // 009 skips tmp\, .mu\ and .mudb\; 033 sends only .db files of XRef\; 035 skips its list in IM\HMI\R\.
                var skipped = new[] { "tmp/a.txt", ".mu/b.txt", ".mudb/c.txt", "XRef/cache.tmp", "IM/HMI/R/Alg.mdf", "IM/HMI/R/UA/u.txt", "IM/HMI/R/x.lck" };
                foreach (var path in skipped)
                {
                    source.Write(path, "source " + path, 1);
                    // Beside each path the source skips, the target gets its own file, named by
                    // Kept.
                    target.Write(Kept(path), "target " + path, 1);
                }
                source.Write("XRef/x.db", "new db", 2);
                target.Write("XRef/x.db", "old db", 1);
                source.Write("IM/HMI/R/plain.txt", "sent", 2);
                var delta = kernel.Get<IProjectDeltaAccess>().GetLatest();

                DeltaTestProject.Apply(delta, source, target);

                var after = target.Snapshot();
                Assert.Equal(source.Snapshot()["XRef/x.db"], after["XRef/x.db"]);
                Assert.Equal(source.Snapshot()["IM/HMI/R/plain.txt"], after["IM/HMI/R/plain.txt"]);
                foreach (var path in skipped)
                {
                    // The source's skipped file must not arrive, and the target's neighbouring
                    // file must not be removed.
                    Assert.False(after.ContainsKey(path), path + " was sent");
                    Assert.True(after.ContainsKey(Kept(path)), path + " was deleted");
                }
            }
        }

        /// <summary>The target's own file beside a skipped one.</summary>
        private static string Kept(string path)
        {
            // Splits at the last slash and prefixes the file name, so tmp/a.txt becomes
            // tmp/kept-a.txt; a path without a slash gets the prefix on the whole path, since
            // LastIndexOf returns -1.
            var slash = path.LastIndexOf('/');
            return path.Substring(0, slash + 1) + "kept-" + path.Substring(slash + 1);
        }

        [Fact]
        public void RdpChangeBelowDDeletesTheSiblingB()
        {
            using (var kernel = DeltaTestProject.CreateKernel())
            using (var source = new DeltaTestProject())
            using (var target = new DeltaTestProject())
            {
                // X/D differs between the projects, while Y/D is identical.
                source.Write("IM/HMI/R/X/D/f.txt", "new", 2);
                target.Write("IM/HMI/R/X/D/f.txt", "old", 1);
                target.Write("IM/HMI/R/X/B/backup.bin", "backup", 1);
                source.Write("IM/HMI/R/Y/D/g.txt", "same", 1);
                target.Write("IM/HMI/R/Y/D/g.txt", "same", 1);
                target.Write("IM/HMI/R/Y/B/backup.bin", "backup", 1);
                var delta = kernel.Get<IProjectDeltaAccess>().GetLatest();

                DeltaTestProject.Apply(delta, source, target);

                Assert.Equal(source.Snapshot()["IM/HMI/R/X/D/f.txt"], target.Snapshot()["IM/HMI/R/X/D/f.txt"]);
                // The change under X/D removes the whole X/B folder on the target.
                Assert.False(target.Exists("IM/HMI/R/X/B"));
                // Y/D did not change, so Y/B keeps its backup.
                Assert.True(target.Exists("IM/HMI/R/Y/B/backup.bin"));
            }
        }

        [Fact]
        public void TwoPatternsMatchingOneFolderFail()
        {
            using (var kernel = DeltaTestProject.CreateKernel())
            using (var project = new DeltaTestProject())
            {
                // With this module loaded, the folder IPI/xyz/ is matched by both IPI\*\ and
                // IPI\x*\.
                kernel.Load(new OverlappingPlugInModule());
                project.Write("IPI/xyz/a.txt", "a");
                var delta = kernel.Get<IProjectDeltaAccess>().GetLatest();

                // The error surfaces while the fingerprints are enumerated, and its message names
                // both matching handlers.
                var e = Assert.Throws<InvalidOperationException>(() => delta.GetFingerprints(project.Root).ToList());

                Assert.Contains("More than one handlers match", e.Message);
                Assert.Contains("PeDataHandler", e.Message);
                Assert.Contains("OverlapHandler", e.Message);
            }
        }
    }

    /// <summary>A plug-in whose folder pattern overlaps 021's IPI\*\.</summary>
    public class OverlappingPlugInModule : DeltaPlugInModule
    {
    }

    /// <summary>
    /// The key OverlapHandler is the name the error message shows, and the pattern takes any folder
    /// under IPI whose name starts with x.
    /// </summary>
    [TypeKey("OverlapHandler")]
    [DeltaHandlerPattern(@"IPI\x*\")]
    internal class OverlapHandler : DeltaPlugInSimpleFileHandler
    {
        public OverlapHandler(DiffGeneratorFactory diffGeneratorFactory) : base(diffGeneratorFactory)
        {
        }

        /// <summary>
        /// Every file gets DefaultDiffGen, whatever its type.
        /// </summary>
        protected override IDiffGenerator GetDiffGeneratorByFile(ProjectFile file)
        {
            return DefaultDiffGen;
        }
    }
}
