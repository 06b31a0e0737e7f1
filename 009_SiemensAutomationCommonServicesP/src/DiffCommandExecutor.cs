using System.Collections.Generic;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Applies diff commands in order to a project root, lazily: each result is yielded after its
    /// command ran.
    /// </summary>
    internal class DiffCommandExecutor
    {
        /// <exception cref="DeltaStreamInterruptedException">The commands ended while a file was still open.</exception>
        public IEnumerable<DeltaResult> Execute(IEnumerable<DiffCommand> commands, string projectRoot)
        {
            var state = new DiffCommand.ExecutionState(projectRoot);
            try
            {
                foreach (var command in commands)
                {
                    yield return command.Execute(state);
                }

                if (state.Context != null)
                {
                    throw new DeltaStreamInterruptedException($"The delta stream ended before the file [{state.RelativePath}] was closed.");
                }
            }
            finally
            {
                state.Context?.Dispose();
                state.Context = null;
            }
        }
    }
}
