/*
 * Read-only handle to one file, giving its name, diagnostics path, size, last modification time
 * and a stream for reading its content.
 */
using System;
using System.IO;

using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.FileIO {
    [PublicUse]
    public interface IFile : IDisposable {
        string Name {
            get;
        }
        string DiagnosticsPath {
            get;
        }
        long Size {
            get;
        }
        DateTime ModifiedTime {
            get;
        }
        Stream OpenRead();
    }
}
