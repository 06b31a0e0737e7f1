using System;
using System.IO;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// A command that changes one item of the target project. Commands are applied in stream order
    /// and share one <see cref="ExecutionState"/>: an open or create command sets its
    /// <see cref="ExecutionState.Context"/>, the close command clears it.
    /// </summary>
    [PublicImplements]
    public abstract class DiffCommand : ISerializableObject
    {
        /// <summary>
        /// Gets the type of the command.
        /// </summary>
        public abstract DiffCommandType CommandType { get; }

        /// <summary>
        /// Executes this command in the given state.
        /// </summary>
        /// <param name="state">The execution state shared by the commands of one stream.</param>
        /// <returns>The delta command result</returns>
        public abstract DeltaResult Execute(ExecutionState state);

        /// <summary>
        /// Writes itself into the stream; the type key is written by the serializer.
        /// </summary>
        /// <param name="writer">Binary writer.</param>
        public virtual void Write(BinaryWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");
        }

        /// <summary>
        /// Reads itself from the stream.
        /// </summary>
        /// <param name="reader">Binary reader.</param>
        public virtual void Read(BinaryReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");
        }

        /// <summary>
        /// Commands of the same type and command type are equal at this level.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && ((DiffCommand)obj).CommandType == CommandType;
        }

        public override int GetHashCode()
        {
            return (int)CommandType;
        }

        /// <summary>
        /// The state shared by the commands applied to one project root.
        /// </summary>
        public class ExecutionState
        {
            private readonly string m_ProjectRoot;

            /// <summary>
            /// Creates the state for applying commands below the given project root.
            /// </summary>
            /// <param name="projectRoot">The project root.</param>
            public ExecutionState(string projectRoot)
            {
                m_ProjectRoot = projectRoot;
            }

            /// <summary>
            /// The stream of the file opened or created by the last open or create command; null
            /// after a close.
            /// </summary>
            public Stream Context { get; set; }

            /// <summary>
            /// The path, relative to the project root, of the item the last path command named.
            /// </summary>
            public string RelativePath { get; set; }

            /// <summary>
            /// The full path of <see cref="RelativePath"/>; a path from a Windows peer is read with
            /// the platform separator.
            /// </summary>
            public string GetFullPath()
            {
                return Path.Combine(m_ProjectRoot, RelativePath.Replace('\\', Path.DirectorySeparatorChar));
            }
        }
    }
}
