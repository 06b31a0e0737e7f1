using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Ninject;
using Siemens.Automation.CommonServices.ProjectDelta;

namespace Siemens.Automation.Tests.Delta
{
    /// <summary>
    /// A project folder under the temp folder, deleted on dispose; paths are written with '/'.
    /// </summary>
    internal sealed class DeltaTestProject : IDisposable
    {
        /// <summary>A fixed time with whole microseconds (Mono sets file times to the microsecond).</summary>
        public static readonly DateTime BaseTime = new DateTime(2021, 3, 4, 5, 6, 7, DateTimeKind.Utc).AddTicks(1234560);

        public DeltaTestProject()
        {
            // A fresh folder per instance, so tests never share files.
            Root = Path.Combine(Path.GetTempPath(), "delta-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
        }

        public string Root { get; }

        public string FullPath(string relativePath)
        {
            return Path.Combine(Root, relativePath.Replace('/', Path.DirectorySeparatorChar));
        }

        public void Write(string relativePath, byte[] data, int minutes = 0)
        {
            var path = FullPath(relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
            // Times are set explicitly: equal minutes give equal times, a larger value a newer
            // file.
            File.SetLastWriteTimeUtc(path, BaseTime.AddMinutes(minutes));
        }

        public void Write(string relativePath, string text, int minutes = 0)
        {
            Write(relativePath, System.Text.Encoding.UTF8.GetBytes(text), minutes);
        }

        public bool Exists(string relativePath)
        {
            var path = FullPath(relativePath);
            return File.Exists(path) || Directory.Exists(path);
        }

        /// <summary>Every file: relative path ('/') to a hash of its content and its last write time in microseconds.</summary>
        public SortedDictionary<string, string> Snapshot()
        {
            var result = new SortedDictionary<string, string>(StringComparer.Ordinal);
            using (var sha = SHA1.Create())
            {
                foreach (var file in Directory.GetFiles(Root, "*", SearchOption.AllDirectories))
                {
                    // Root.Length + 1 also drops the separator after the root.
                    var relative = file.Substring(Root.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
                    var hash = BitConverter.ToString(sha.ComputeHash(File.ReadAllBytes(file)));
                    // Ticks / 10 gives microseconds, e.g. the 1234560 extra ticks of BaseTime
                    // become 123456.
                    result[relative] = hash + "|" + File.GetLastWriteTimeUtc(file).Ticks / 10;
                }
            }
            return result;
        }

        public void Dispose()
        {
            // Dispose stays harmless if the folder is already gone.
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
        }

        public static byte[] Bytes(int length, byte seed)
        {
            // The cast wraps around: seed 1 at i = 37 gives 260, stored as 4.
            return Enumerable.Range(0, length).Select(i => (byte)(seed + i * 7)).ToArray();
        }

        /// <summary>The engine as a program joins it: its module in the kernel, the access bound to it.</summary>
        public static StandardKernel CreateKernel()
        {
            var kernel = new StandardKernel(new ProjectDeltaModule());
            kernel.Bind<IProjectDeltaAccess>().To<ProjectDeltaAccess>();
            return kernel;
        }

        public static IEnumerable<DeltaResult> Apply(IProjectDelta delta, DeltaTestProject source, DeltaTestProject target)
        {
            // Fingerprints come from the target and diffs from the source, then they are applied
            // to the target; ToList runs the lazy steps at once.
            var fingerprints = delta.GetFingerprints(target.Root).ToList();
            var commands = delta.GetDiffs(fingerprints, source.Root);
            return delta.ApplyDiffs(commands, target.Root).ToList();
        }
    }
}
