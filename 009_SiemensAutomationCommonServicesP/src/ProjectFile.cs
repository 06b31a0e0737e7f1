using System;
using System.IO;
using System.Runtime.CompilerServices;

using Siemens.Automation.ComponentContracts;

[assembly: InternalsVisibleTo("Siemens.Automation.ProjectDelta.PerfProfiling")]

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// A file under a project root, identified by root plus relative path, with size and last-write
    /// time read from disk.
    /// </summary>
    [PublicUse]
    public class ProjectFile
    {
        private readonly string m_ProjectRoot;
        private readonly string m_RelativePath;
        private readonly FileInfo m_FileInfo;

        public ProjectFile(string projectRoot, string relativePath)
        {
            this.m_ProjectRoot = projectRoot;
            this.m_RelativePath = relativePath;
            // FileInfo caches its data after the first access, so FileSize and LastWrite can show
            // a stale snapshot rather than the current disk state.
            this.m_FileInfo = new FileInfo(Path.Combine(projectRoot, relativePath));
        }

        /// <summary>
        /// identity / primary key
        /// </summary>
        public string ProjectRoot => this.m_ProjectRoot;

        /// <summary>
        /// identity / primary key
        /// </summary>
        public string RelativePath => this.m_RelativePath;

        /// <summary>
        /// identity / primary key
        /// </summary>
        public string FullPath => Path.Combine(this.m_ProjectRoot, this.m_RelativePath);

        /// <summary>
        /// Includes the leading dot, and is empty when the name has no extension.
        /// </summary>
        public string Extension => Path.GetExtension(this.FullPath);

        /// <summary>
        /// metadata
        /// </summary>
        public virtual long FileSize => this.m_FileInfo.Length;

        /// <summary>
        /// metadata, to the whole microsecond: the precision at which a file time can be set again
        /// </summary>
        public virtual DateTime LastWrite => new DateTime(this.m_FileInfo.LastWriteTimeUtc.Ticks / 10 * 10, DateTimeKind.Utc);

        public override string ToString()
        {
            return $"ProjectRoot='{this.ProjectRoot}', RelativePath={this.RelativePath}";
        }
    }
}
