/*
 * Disposes the file stream an earlier open or create command left in the execution state and
 * reports a Close result for that file's relative path.
 */
using System;
using System.IO;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Closes the file opened by the last open or create command.
    /// </summary>
    [PublicUse]
    [TypeKey("close")]
    public sealed class CloseFileDiffCommand : DiffCommand
    {
        public override DiffCommandType CommandType => DiffCommandType.Close;

        /// <exception cref="System.InvalidOperationException">Invalid state; call Close only after Open or Create.</exception>
        public override DeltaResult Execute(ExecutionState state)
        {
            if (state == null) throw new ArgumentNullException("state");

            // Context holds the open stream; null means no file is open.
            var stream = state.Context;
            if (stream == null)
                throw new InvalidOperationException("Invalid state; call Close only after Open or Create.");

            try
            {
                stream.Dispose();
            }
            catch (IOException x)
            {
                // The IOException is handed to IOExceptionHandler.DecodeIOException, and what that
                // returns is thrown instead.
                throw IOExceptionHandler.DecodeIOException(x);
            }
            finally
            {
                // Cleared even when disposing fails, so the state does not keep a stream that was
                // already being disposed.
                state.Context = null;
            }

            return new DeltaResult(state.RelativePath, DeltaAction.Close);
        }

        public override string ToString()
        {
            return $"CommandType='{CommandType}'";
        }
    }
}
