/*
 * Turns an ArchiveInfo into a StreamFunctions wrapper for the native zip library. GetStream
 * accepts one of two inputs. A caller-supplied stream is checked by CheckStreamAccess and wrapped
 * as it is. A file path is validated, resolved and opened through CreateStream, then wrapped in
 * StreamFunctionsClosingStream. Subclasses supply the access check, the stream factory, OpenStream
 * and ActionName.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;


namespace Siemens.Automation.Archiving.Private
{
    internal abstract class StreamHelper
    {
        public abstract void CheckStreamAccess(Stream stream);

        public abstract IntPtr OpenStream(ArchiveInfo archiveInfo, string filename, out StreamFunctions streamFunctions);

        public abstract Stream CreateStream(string fullPath);

        public abstract string ActionName { get; }

        internal StreamFunctions GetStream(ArchiveInfo archiveInfo)
        {
            StreamFunctions result;
            // Dispatch is on the runtime type. A null archiveInfo fails both casts and reaches the
            // final else, where archiveInfo.GetType() throws NullReferenceException.
            StreamBasedArchiveInfo streamInfo = archiveInfo as StreamBasedArchiveInfo;
            if (streamInfo != null)
            {
                Stream stream = streamInfo.Stream;
                CheckStreamAccess(stream);
                result = new StreamFunctions(stream);
            }
            else
            {
                FileBasedArchiveInfo fileInfo = archiveInfo as FileBasedArchiveInfo;
                if (fileInfo != null)
                {
                    string path = fileInfo.Path;
                    if (path == null)
                    {
                        throw new ArgumentException("ArchiveInfo's property Path is null", "archiveInfo");
                    }
                    if (path.Length == 0)
                    {
                        throw new ArgumentException("The path should not be empty.", "archiveInfo");
                    }
                    // The device-prefix check below runs on the resolved path, so relative input
                    // is judged by where it points after resolution.
                    string fullPath = Path.GetFullPath(path);

                    // We need to check this to avoid .Net-Exceptions later like
                    // IOException: The process cannot access the file '\\.\PHYSICALDRIVE0' 
                    if (fullPath.StartsWith(@"\\.\", StringComparison.Ordinal))
                    {
                        throw new ArgumentException(@"Cannot open Win32 devices such as disk partitions and tape devices. Avoid use of ""\\.\""");
                    }
                    // The file branch wraps the stream it created itself in
                    // StreamFunctionsClosingStream, while the stream branch uses plain
                    // StreamFunctions on the caller's stream.
                    result = new StreamFunctionsClosingStream(CreateStream(fullPath));
                }
                else
                {
                    throw new ArgumentException(string.Format("Unexpected type of archive info: {0}", archiveInfo.GetType().FullName), "archiveInfo");
                }
            }
            return result;
        }
    }
}
