/*
 * Common base of archive files and directories: a name, a path used for diagnostics, and disposal.
 */
using System;

namespace Siemens.Automation.Archiving
{
    public interface IDirectoryElement : IDisposable
    {
        string Name { get; }
        string DiagnosticsPath { get; }
    }
}
