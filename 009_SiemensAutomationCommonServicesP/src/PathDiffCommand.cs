using System;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// The base class for diff commands taking path as the main parameter. Used by <see cref="Siemens.Automation.CommonServices.ProjectDelta.CreateFileDiffCommand"/>,<see cref="Siemens.Automation.CommonServices.ProjectDelta.DeleteDiffCommand"/> and <see cref="Siemens.Automation.CommonServices.ProjectDelta.OpenFileDiffCommand"/> types.
    /// </summary>
    [PublicImplements]
    public abstract class PathDiffCommand : DiffCommand
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of file diff command.
        /// <note>Using empty <see cref="RelativePath"/></note>
        /// </summary>
        /// <param name="factory">The factory implementation to use.</param>
        protected PathDiffCommand(StreamFactory factory) : this(factory, string.Empty) { }
        /// <summary>
        /// Creates a new instance of file diff command.
        /// </summary>
        /// <param name="factory">The factory implementation to use.</param>
        /// <param name="relativePath">The path used by this command.</param>
        protected PathDiffCommand(StreamFactory factory, string relativePath)
        {
            // The factory is stored as given, without a null check.
            StreamFactory = factory;
            RelativePath = relativePath;
        }

        #endregion
        #region Overrides of DiffCommand

        /// <summary>
        /// Executes a command using given state and StreamFactory.
        /// </summary>
        /// <param name="state">The current execution state</param>
        /// <returns>The command result</returns>
        /// <exception cref="ArgumentNullException">thrown when state is null</exception>
        /// <exception cref="InvalidDeltaStreamException">thrown when the path does not stay inside the working area</exception>
        public sealed override DeltaResult Execute(ExecutionState state)
        {
            if (state == null)
            {
                throw new System.ArgumentNullException("state");
            }
            // Validated before any state change, so a rejected path leaves the state's
            // RelativePath untouched.
            if (!IsInsideWorkingArea(this.RelativePath))
            {
                throw new InvalidDeltaStreamException("Path [" + this.RelativePath + "] is not inside the working area.");
            }
            // Set before ExecuteCore so that GetFullPath and the error reporting in subclasses use
            // this command's path.
            state.RelativePath = this.RelativePath;
            return ExecuteCore(state);
        }

        private static bool IsInsideWorkingArea(string relativePath)
        {
            // An empty path, as set by the single-argument constructor, refers to the working area
            // itself and is accepted.
            if (string.IsNullOrEmpty(relativePath))
            {
                return true;
            }
            // Rooted paths such as "C:\x" or "\x" would leave the working area whatever their
            // segments contain.
            if (System.IO.Path.IsPathRooted(relativePath))
            {
                return false;
            }
            // Both separators are split on, so "a/../b" and "a\..\b" are treated alike.
            foreach (var segment in relativePath.Split('\\', '/'))
            {
                // Rejects segments made only of dots and spaces that contain "..", for example
                // "..", "..." or ".. ". A single "." or the empty segment in "a//b" passes.
                if (segment.TrimEnd('.', ' ').Length == 0 && segment.IndexOf("..", StringComparison.Ordinal) >= 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Execute implementation.
        /// </summary>
        /// <param name="state">The current execution state</param>
        /// <returns>The command result</returns>
        public abstract DeltaResult ExecuteCore(ExecutionState state);


        /// <summary>
        /// Reads the binary object relative path filed from given reader.
        /// </summary>
        /// <param name="reader">The reader</param>
        public override void Read(System.IO.BinaryReader reader)
        {
            if (reader == null)
            {
                throw new System.ArgumentNullException("reader");
            }
            // Base fields come first. This order must match Write exactly, or the path would be
            // read from the wrong bytes.
            base.Read(reader);
            // ReadString reads the length-prefixed string written by BinaryWriter.Write(string).
            this.RelativePath = reader.ReadString();
        }

        /// <summary>
        /// Writes binary representation of diff command to stream.
        /// </summary>
        /// <param name="writer">The writer</param>
        public override void Write(System.IO.BinaryWriter writer)
        {
            if (writer == null) { throw new System.ArgumentNullException("writer"); }
            base.Write(writer);
            writer.Write(RelativePath);
        }

        /// <summary>
        /// Returns true if both commands have the same path.
        /// </summary>
        /// <param name="other">The other object</param>
        /// <returns>True if both paths are equal.</returns>
        protected bool Equals(PathDiffCommand other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }
            // Ordinal, case-sensitive comparison, so "Foo" and "foo" count as different commands.
            return string.Equals(RelativePath, other.RelativePath);
        }

        /// <summary>
        /// Returns true if both commands are similar change, that means they have same command type, same stream factory implementation and same path.
        /// </summary>
        /// <remarks>Stream factory implementation type, path and command type should be the same for second object for equality test to pass.</remarks>
        /// <param name="obj">The other object</param>
        /// <returns>True if both objects are equal.</returns>
        public override bool Equals(object obj)
        {
            // The base comparison runs first and covers what DiffCommand itself compares.
            if (!base.Equals(obj))
            {
                return false;
            }
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((PathDiffCommand)obj);
        }

        /// <summary>
        /// Gets hash code for this command type. 
        /// </summary>
        /// <remarks>Based on underlying type, command type, stream factory implementation type and path.</remarks>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // 397 is an odd prime. It spreads the base hash before it is combined with the path
            // hash, so equal commands hash alike.
            return (base.GetHashCode() * 397) ^ RelativePath.GetHashCode();
        }

        /// <summary>
        /// Returns a string representation of this command.
        /// </summary>
        public override string ToString()
        {
            return $"CommandType='{CommandType}', RelativePath='{RelativePath}'";
        }

        #endregion

        /// <summary>
        /// Provides the stream factory implementation to use when written path is a file.
        /// </summary>
        public StreamFactory StreamFactory { get; private set; }

        /// <summary>
        /// Provides the working area relative path for the command.
        /// </summary>
        public string RelativePath { get; set; }
    }
}
