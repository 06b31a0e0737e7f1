/*
 * Two named flush modes: NoFlush as 0 and Finish as 4.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using Siemens.Automation.Archiving;

namespace Siemens.Automation.Compression.Private
{
    internal enum CompressionFlush
    {
        NoFlush = 0,
        Finish = 4
    }
}
