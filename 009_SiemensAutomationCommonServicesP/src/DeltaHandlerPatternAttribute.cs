using System;
using System.IO;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Names a folder (relative to the project root, wildcards * and ?) whose items the handler
    /// takes. Patterns are written with '\' and matched against paths built with the platform
    /// separator.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    [PublicUse]
    public sealed class DeltaHandlerPatternAttribute : Attribute
    {
        public DeltaHandlerPatternAttribute(string pattern)
        {
            Pattern = pattern.Replace('\\', Path.DirectorySeparatorChar);
        }

        public string Pattern { get; }
    }
}
