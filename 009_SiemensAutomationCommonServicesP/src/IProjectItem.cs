using System.Collections.Generic;

using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    [PublicUse]
    public interface IProjectItem : IProjectFile
    {
        /// <summary>
        /// <para>Either File or Folder may be represented.</para>
        /// <para>Identity / primary key of both fingerprint and diff commands. Together with project root..</para>
        /// </summary>
        bool IsFile { get; }

        /// <summary>
        /// <para>Either File or Folder may be represented.</para>
        /// <para>Identity / primary key of both fingerprint and diff commands. Together with project root..</para>
        /// </summary>
        bool IsFolder { get; }

        string HandlerTypeKey { get; }

        /// <summary>
        /// A folder returns all nested files, with paths relative to ProjectRoot.
        /// </summary>
        IEnumerable<ProjectFile> GetFiles();
    }
}
