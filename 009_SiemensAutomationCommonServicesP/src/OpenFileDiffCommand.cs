using System.IO;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Opens an existing file in the target project for delta updates. <seealso cref="Siemens.Automation.CommonServices.ProjectDelta.DeltaStreamWriter.WriteOpenDiffCommand"/>
    /// </summary>
    [PublicUse]
    [TypeKey("open")]
    public sealed class OpenFileDiffCommand : PathDiffCommand
    {
        #region Overrides of DiffCommand

        /// <summary>
        /// Returns an underlying type of this command.
        /// </summary>
        public override DiffCommandType CommandType
        {
            get
            {
                return DiffCommandType.Open;
            }
        }

        /// <summary>
        /// Creates a new instance of <see cref="OpenFileDiffCommand"/> class.
        /// </summary>
        /// <param name="factory">The stream factory to use.</param>
        public OpenFileDiffCommand(StreamFactory factory) : base(factory){}

        /// <summary>
        /// Creates a new instance of open file diff command object.
        /// </summary>
        /// <param name="factory">The stream factory used when opening file.</param>
        /// <param name="relativePath">The path to open, working area relative path.</param>
        public OpenFileDiffCommand(StreamFactory factory, string relativePath) : base(factory, relativePath){}

        /// <summary>
        /// Sets the <see cref="Siemens.Automation.CommonServices.ProjectDelta.DiffCommand.ExecutionState.Context"/>
        /// </summary>
        /// <param name="state">The current execution state</param>
        /// <exception cref="DeltaPathTooLongException">Thrown when path part of state is too long and given state is not null</exception>
        /// <exception cref="DeltaFileAccessException">Thrown when an underlying platform file exception was caught while performing delta stream parsing.</exception>
        /// <returns>The delta command result</returns>
        public override DeltaResult ExecuteCore(ExecutionState state)
        {
            if (state == null) 
            {
                throw new System.ArgumentNullException("state");
            }
            Stream stream = state.Context;
            // A stream from an earlier create or open must be closed first; otherwise it would be
            // replaced without ever being closed.
            if (stream != null) 
            {
                throw new System.InvalidOperationException("Invalid state; call Open only after Close.");
            }
            // Execute already assigns this path. Repeating it keeps GetFullPath correct when
            // ExecuteCore is called directly.
            state.RelativePath = RelativePath;
            stream = this.StreamFactory.OpenFileToWrite(state.GetFullPath());
            // Positioned at the end so that following write commands append to the existing
            // content instead of overwriting it.
            stream.Seek(0, SeekOrigin.End);
            state.Context = stream;
            return new DeltaResult(RelativePath, DeltaAction.Open);
        }

        #endregion
    }
}
