namespace Siemens.Automation.FileIO.Private.Utilities
{
    using System;
    using System.Collections.Generic;

    internal static class PathValidation
    {
        /// <summary>
        /// Only refuses rooted paths; segments like ".." are let through.
        /// </summary>
        internal static void CheckNotRooted(string path)
        {
            if (System.IO.Path.IsPathRooted(path))
            {
                throw new ArgumentException(string.Format("Path '{0}' is not a relative path.", path));
            }
        }

        internal static void CheckIsSimpleName(string name)
        {
            CheckNotRooted(name);

            if (name.Contains("\\") || name.Contains("/"))
            {
                throw new ArgumentException(string.Format("'{0}' is not a simple file or folder name.", name));
            }
        }

        /// <summary>
        /// Unlike CheckIsSimpleName this does not test for a rooted path, and a null name throws
        /// NullReferenceException.
        /// </summary>
        internal static bool IsSimpleName(string name)
        {
            if (name.Contains("\\") || name.Contains("/"))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Example: " a/./b/../c " gives "a\c" ("a/c" where '/' is the separator); a leading ".."
        /// throws instead of leaving the root.
        /// </summary>
        internal static string NormalizePath(string value)
        {
            value = value.Trim();
            value = value.Replace('/', '\\').Replace('\\', System.IO.Path.DirectorySeparatorChar);

            // Empty segments from "a\\b" or a trailing separator are kept, so "a\" gives "a\".
            string[] pathElements = value.Split(new char[] { System.IO.Path.DirectorySeparatorChar });

            List<string> normalizedPathElements = new List<string>(pathElements.Length);
            for (int i = 0; i < pathElements.Length; i++)
            {
                if (string.Equals(".", pathElements[i], StringComparison.InvariantCulture))
                {
                    // from an normal windos system ".\" means the current folder and can be ignoring
                    continue;
                }
                else if (string.Equals("..", pathElements[i], StringComparison.InvariantCulture))
                {
                    // from an normal windos system "..\" means the folder before and can be normalized to "folder1\folder2" -> "folder1"
                    if (normalizedPathElements.Count == 0)
                    {
                        throw new ArgumentException(string.Format("Invalid path '{0}': steps '..' lead out of path root.", value));
                    }
                    else
                    {
                        normalizedPathElements.RemoveAt(normalizedPathElements.Count - 1);
                    }   
                }
                else
                {
                    // normal path part "folder1" and can be added to the next normalized path 
                    normalizedPathElements.Add(pathElements[i]);
                }
               
            }

            return string.Join(System.IO.Path.DirectorySeparatorChar.ToString(), normalizedPathElements.ToArray());
        }

        /// <summary>
        /// Get relative path from absolute paths.
        /// absoluteBasePath and absolutePath can both have a trailing separator or not.
        /// If absoluteBasePath is an initial substring of absolutePath, then the remainder of absolutePath will be returned.
        /// (The path in the container will be returned. If goes throw nested containers and files in them,
        /// an relative path to the other mpk containers will be return. and the relative path will has the format like: "1.mpk\1.job".
        /// If no folder is found and just an path with length 0 was put in nothing will be deliverd by throw an error.)
        /// </summary>
        /// <param name="absoluteBasePath">
        /// </param>
        /// <param name="absolutePath">
        /// </param>
        /// <returns></returns>
        internal static string GetRelativePath(string absoluteBasePath, string absolutePath)
        {
            // Equal paths give an empty string, not ".".
            if (string.Equals(absoluteBasePath.TrimEnd('\\', '/'), absolutePath.TrimEnd('\\', '/'), StringComparison.InvariantCultureIgnoreCase))
            {
                return string.Empty;
            }

            if (!absoluteBasePath.EndsWith("/") && !absoluteBasePath.EndsWith("\\"))
            {
                absoluteBasePath += "\\";
            }

            // Assumes absolutePath starts with the base and does not check it; a shorter path
            // throws ArgumentOutOfRangeException. Example: "C:\a" and "C:\a\b\c.txt" give
            // "b\c.txt".
            return absolutePath.Substring(absoluteBasePath.Length);
        }
    }
}
