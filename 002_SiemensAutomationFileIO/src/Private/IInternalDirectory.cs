/*
 * Internal contract for adding a file to a directory from a stream's content.
 */
using System.IO;

namespace Siemens.Automation.FileIO.Private {
    interface IInternalDirectory {
        void AddFile(string filename, Stream stream);
    }
}
