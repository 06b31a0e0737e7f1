 /*
  * Static helpers for validating relative path names, reducing "." and ".." segments in backslash
  * form, cutting a base prefix off an absolute path, and copying one stream into another. The path
  * helpers are independent of each other, except that CheckIsSimpleName runs CheckNotRooted first.
  */
 using System;
 using System.Collections.Generic;
 using System.IO;
 using Siemens.Automation.ComponentContracts;

 namespace Siemens.Automation.Utilities.IO
{
    [PublicUse]
    /// <summary>
    /// A collection of utilities to manipulate/popolate/use streams and files.
    /// </summary>
    public static class IOUtilities
    {
        /// <summary>
        /// Chunk size for StreamCopy: a 10,000-byte source takes reads of at most 4096, 4096 and
        /// 1808 bytes, then one read that returns 0.
        /// </summary>
        const int CopyBufferSize = 4096;

        internal static void CheckNotRooted(string path)
        {
            if (Path.IsPathRooted(path)) throw new ArgumentException(string.Format("Path '{0}' is not a relative path.", path));
        }

        internal static void CheckIsSimpleName(string name)
        {
            CheckNotRooted(name);

            // After the root check, a separator of either kind is refused, so "a.txt" passes and
            // "sub/a.txt" throws.
            if (name.Contains("\\") || name.Contains("/")) throw new ArgumentException(string.Format("'{0}' is not a simple file or folder name.", name));
        }

        internal static string NormalizePath(string value)
        {
            value = value.Trim();
            value = value.Replace('/', '\\');
            if (!value.Contains(@".\")) return value;

            // Trace: "a/./b/../c" becomes "a\.\b\..\c" and splits into a . b .. c. The loop keeps
            // a, skips ".", adds b, removes b on "..", adds c, and the join gives "a\c". A ".."
            // with nothing left to remove throws.
            var parts = value.Split('\\');
            var result = new List<string>(parts.Length);
            for (var i = 0; i < parts.Length; i++)
            {
                if (String.Equals(".", parts[i], StringComparison.InvariantCulture))
                    continue;
                if (String.Equals("..", parts[i], StringComparison.InvariantCulture))
                {
                    if (result.Count == 0) throw new ArgumentException(string.Format("Invalid path '{0}': steps '..' lead out of path root.", value));
                    result.RemoveAt(result.Count - 1);
                }

                else
                    result.Add(parts[i]);
            }

            return String.Join(@"\", result.ToArray());
        }

        internal static string GetRelativePath(string absoluteBasePath, string absolutePath)
        {
            // The comparison ignores case and trailing separators, so "C:\p\" and "c:\P" give an
            // empty relative path.
            if (String.Equals(absoluteBasePath.TrimEnd('\\', '/'), absolutePath.TrimEnd('\\', '/'), StringComparison.InvariantCultureIgnoreCase))
                return string.Empty;
            if (!absoluteBasePath.EndsWith("/") && !absoluteBasePath.EndsWith("\\"))
                absoluteBasePath += @"\";
            // Only the length of the separator-terminated base is used and its characters are not
            // compared, so absolutePath must start with the base. Example: "C:\p" becomes "C:\p\"
            // (5 chars), and "C:\p\sub\f.txt" yields "sub\f.txt".
            return absolutePath.Substring(absoluteBasePath.Length);
        }

        /// <summary>
        /// A helper method to copy the bits of a stream as a whole into another stream.
        /// </summary>
        /// <param name="source">The source stream.</param>
        /// <param name="target">The target stream.</param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="source"/> or target is null.</exception>  
        public static void StreamCopy(Stream source, Stream target)
        {
            if (source == null) throw new ArgumentNullException("source", "The argument 'source' is null");
            if (target == null) throw new ArgumentNullException("target", "The argument 'target' is null");

            var buffer = new byte[CopyBufferSize];
            // Copying starts at the current position of source and runs until Read returns 0.
            // Neither stream is rewound or closed, and target is flushed once at the end.
            var numRead = source.Read(buffer, 0, buffer.Length);
            while (numRead > 0)
            {
                target.Write(buffer, 0, numRead);
                numRead = source.Read(buffer, 0, buffer.Length);
            }
            target.Flush();
        }
    }
}
