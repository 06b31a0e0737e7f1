/*
 * Path helpers: a trailing-separator normaliser, conversion of an absolute file path into a path
 * relative to a Uri root, and wildcard-to-regex conversion.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    static class PathUtils
    {
        public static string Normalize(string folder)
        {
            // As a Uri root, a folder without a trailing separator is treated as a file, so its
            // last segment would appear in relative paths.
            if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                folder = folder + Path.DirectorySeparatorChar;
            return folder;
        }

        public static string GetRelativePath(string file, Uri root)
        {
            var uriFile = new Uri(file);
            var relativeUri = root.MakeRelativeUri(uriFile);
            var relativePath = relativeUri.ToString().Replace('/', Path.DirectorySeparatorChar);
            // MakeRelativeUri escapes characters such as spaces ("%20"); this restores them.
            return Uri.UnescapeDataString(relativePath);
        }

        public static Regex WildcardToRegex(this string pattern)
        {
            // "*" becomes ".*" and "?" becomes ".", and the anchors require a whole-string match.
            // For example, "*.log" becomes "^.*\.log$".
            return new Regex("^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$");
        }
    }
}
