using System.IO;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Deletes an existing file or directory in the target project to complete the source-target mirroring.
    /// </summary>
    [PublicUse]
    [TypeKey("delete")]
    public sealed class DeleteDiffCommand : PathDiffCommand
    {
        #region Overrides of DiffCommand

        /// <summary>
        /// Returns an underlying type of this command.
        /// </summary>
        public override DiffCommandType CommandType
        {
            get
            {
                return DiffCommandType.Delete;
            }
        }

        /// <summary>
        /// Creates a new instance of DeleteDiffCommand
        /// </summary>
        /// <param name="factory">The factory class.</param>
        public DeleteDiffCommand(StreamFactory factory)
            : base(factory)
        {
        }

        /// <summary>
        /// Creates a new instance of delete diff command object.
        /// </summary>
        /// <param name="factory">The factory class.</param>
        /// <param name="relativePath">The path of the file or directory to delete.</param>
        public DeleteDiffCommand(StreamFactory factory, string relativePath)
            : base(factory, relativePath)
        {
        }
        
        /// <summary>
        /// Deletes the target specified in given state. Requires the state to contain unassigned <see cref="Siemens.Automation.CommonServices.ProjectDelta.DiffCommand.ExecutionState.Context"/>
        /// </summary>
        /// <param name="state">The current execution state</param>
        /// <exception cref="DeltaPathTooLongException">Thrown when path part of state is too long and given state is not null</exception>
        /// <exception cref="DeltaFileAccessException">Thrown when an underlying platform file exception was caught while performing delta stream parsing.</exception>
        /// <returns>The delta command result</returns>
        public override DeltaResult ExecuteCore(ExecutionState state)
        {
            // Checked here as well as in Execute, because ExecuteCore can be called directly.
            if( state == null) {
                throw new System.ArgumentNullException("state");
            }
            // Deleting while a file stream is still open is refused; the preceding file sequence
            // must be closed first.
            if(state.Context != null) {
                throw new System.InvalidOperationException("Invalid state; call Delete only after Close.");
            }
            var fullPath = state.GetFullPath();
            try 
            {
                // The directory test comes first. A directory is removed recursively together with
                // all of its contents.
                if (System.IO.Directory.Exists(fullPath))
                {
                    System.IO.Directory.Delete(fullPath, true);
                }
                else if (System.IO.File.Exists(fullPath))
                {
                    System.IO.File.Delete(fullPath);
                }
                else
                {
                    // A missing target is not an error. It is reported as None, so applying the
                    // same delete twice still succeeds.
                    return new DeltaResult(RelativePath, DeltaAction.None);
                }
            } catch (System.IO.PathTooLongException e) {
                // Ordered before the IOException catch because PathTooLongException is a subclass
                // of it.
                throw new DeltaPathTooLongException(fullPath, e);
            } catch( System.IO.IOException e) {
                // Unlike create, failures here report the relative path instead of the directory.
                throw new DeltaFileAccessException(state.RelativePath, e);
            } catch (System.UnauthorizedAccessException e) {
                throw new DeltaFileAccessException(state.RelativePath, e);
            }
            return new DeltaResult(RelativePath, DeltaAction.Delete);
        }

        #endregion
    }
}
