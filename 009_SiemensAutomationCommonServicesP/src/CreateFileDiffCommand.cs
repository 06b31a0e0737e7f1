using System.IO;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Creates or replaces a file in the target project using the diff streams.
    /// </summary>
    [PublicUse]
    [TypeKey("create")]
    public sealed class CreateFileDiffCommand : PathDiffCommand
    {
        #region Overrides of DiffCommand

        /// <summary>
        /// Returns an underlying type of this command.
        /// </summary>
        public override DiffCommandType CommandType
        {
            get
            {
                return DiffCommandType.Create;
            }
        }

        /// <summary>
        /// Creates a new instance of CreateFileDiffCommand
        /// </summary>
        /// <param name="factory">The factory class to use.</param>
        public CreateFileDiffCommand(StreamFactory factory)
            : base(factory)
        {
        }

        /// <summary>
        /// Creates a new instance of create file diff command object.
        /// </summary>
        /// <param name="factory">The stream factory to use.</param>
        /// <param name="relativePath">The path where file should be either created or replaced.</param>
        public CreateFileDiffCommand(StreamFactory factory, string relativePath)
            : base(factory, relativePath)
        {
        }
        
        /// <summary>
        /// Creates the <see cref="Siemens.Automation.CommonServices.ProjectDelta.DiffCommand.ExecutionState.Context"/>, which is expected to be always a <see cref="Stream"/>.
        /// </summary>
        /// <remarks>
        /// <para>
        /// It also creates the directory structure leading to file path, if it does not exist.</para>
        /// <para>Delta stream is expected to be a broken down sequence of commands of the following sequence kind, for each and every file:</para>
        /// <list type="bullet">
        ///     <item>
        ///         <term>One command to create/replace a file</term>
        ///         <description>Sets the <see cref="Siemens.Automation.CommonServices.ProjectDelta.DiffCommand.ExecutionState.Context"/> stream, which must be unassigned before. Of <see cref="CreateFileDiffCommand"/> type</description>
        ///     </item>
        ///     <item>
        ///         <term>Zero or more commands</term>
        ///         <description>Appends things to file, using the same <see cref="Siemens.Automation.CommonServices.ProjectDelta.DiffCommand.ExecutionState.Context"/> stream as the previous result. These are of type <see cref="WriteDiffCommand"/> type.</description>
        ///</item>
        /// <item>
        ///     <term>One command to close to the file.</term>
        ///     <description>Clears the <see cref="Siemens.Automation.CommonServices.ProjectDelta.DiffCommand.ExecutionState.Context"/> stream. This is of type <see cref="CloseDiffCommand"/></description>
        ///</item>
        ///</list>
        /// <para>
        /// For instance, in order to create a file with 10 bytes and then append a string of one character, the following
        /// sequence of commands is used:</para></remarks>
        ///<code>
        /// create "foo/bar"
        /// write 10 bytes
        /// write 1 byte (utf8 string encoding), 
        /// close
        /// </code>
        ///
        /// <param name="state">The current execution state</param>
        /// <exception cref="DeltaPathTooLongException">Thrown when path part of state is too long and given state is not null</exception>
        /// <exception cref="DeltaFileAccessException">Thrown when an underlying platform file exception was caught while creating the directory structure.</exception>
        /// <returns>The delta command result</returns>
        public override DeltaResult ExecuteCore(ExecutionState state)
        {
            // Checked here as well as in Execute, because ExecuteCore is public and can be called
            // directly.
            if (state == null) 
            {
                throw new System.ArgumentNullException("state");
            }
            Stream stream = state.Context;
            // A non-null context means an earlier create or open was not followed by close.
            // Opening a second stream here would abandon the first one without closing it.
            if( stream != null ) 
            {
                throw new System.InvalidOperationException("Invalid state; call Create only after Close.");
            }
            var fullPath = state.GetFullPath();
            var directory = string.Empty;
            try
            {
                // For "root/foo/bar" this yields "root/foo". It is null for a root path and empty
                // for a bare file name, and either case throws. That InvalidOperationException is
                // not translated by the catches below.
                directory = System.IO.Path.GetDirectoryName(fullPath);
                if (string.IsNullOrEmpty(directory)) 
                {
                    throw new System.InvalidOperationException("Path [" + fullPath + "] does not contain directory information"); 
                }
                // Creates every missing level of the path; directories that already exist are left
                // untouched.
                System.IO.Directory.CreateDirectory(directory);
            }
            catch (System.IO.PathTooLongException e)
            {
                // This catch must stay ahead of the IOException catch. PathTooLongException
                // derives from IOException and would otherwise be reported as a file access error.
                throw new DeltaPathTooLongException(fullPath, e);
            }
            catch (System.IO.IOException e) 
            {
                // The directory is still empty here if GetDirectoryName itself failed.
                throw new DeltaFileAccessException(directory, e);
            }
            catch (System.UnauthorizedAccessException e)
            {
                throw new DeltaFileAccessException(directory, e);
            }
            // The stream stays in the state until a close command clears it; the write commands in
            // between append to it.
            stream = this.StreamFactory.CreateFile(fullPath);
            state.Context = stream;
            return new DeltaResult(RelativePath, DeltaAction.Create);
        }

        #endregion
    }
}
