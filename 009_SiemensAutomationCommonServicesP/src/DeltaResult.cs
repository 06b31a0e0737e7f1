/*
 * Pairs a relative path with the DeltaAction one command performed; DiffCommand.Execute returns it
 * and DiffCommandExecutor yields it once per applied command.
 */
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// What one applied command did, and to which path.
    /// </summary>
    [PublicUse]
    public class DeltaResult
    {
        /// <summary>
        /// Neither argument is checked; both are stored as given.
        /// </summary>
        public DeltaResult(string relativePath, DeltaAction action)
        {
            RelativePath = relativePath;
            Action = action;
        }

        public string RelativePath { get; }

        public DeltaAction Action { get; }

        public override string ToString()
        {
            return $"Action='{Action}', RelativePath='{RelativePath}'";
        }
    }
}
