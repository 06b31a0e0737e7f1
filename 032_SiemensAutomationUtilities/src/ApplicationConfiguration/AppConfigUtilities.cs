using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Siemens.Automation.Utilities.ApplicationConfiguration
{
    internal static class AppConfigUtilities
    {
        /// <summary>
        /// The installation root: the parent of the folder that holds this assembly, for example
        /// "C:\Tool" for "C:\Tool\bin\Siemens.Automation.Utilities.dll".
        /// </summary>
        internal static string GetBasePath()
        {
            // '#' is escaped so that a folder name holding it is not read as a URI fragment.
            var assemblyUri = new Uri(typeof(AppConfigUtilities).Assembly.CodeBase.Replace("#", "%23"));
            return Path.GetDirectoryName(Path.GetDirectoryName(assemblyUri.LocalPath));
        }

        internal static IList<string> HashSetToList(HashSet<string> set)
        {
            return new List<string>(set);
        }

        /// <summary>
        /// One case-insensitive regular expression per wildcard in the pattern; several wildcards
        /// are separated by ';'. '*' stands for any characters and '?' for one. A null or empty
        /// pattern gives "*".
        /// </summary>
        internal static IList<Regex> WildcardsToRegexes(string pattern)
        {
            if (string.IsNullOrEmpty(pattern))
            {
                pattern = "*";
            }

            return pattern.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                          .Select(x => x.Trim())
                          .Where(x => x.Length > 0)
                          .Select(x => new Regex("^" + Regex.Escape(x).Replace(@"\*", ".*").Replace(@"\?", ".") + "$",
                                                 RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))
                          .ToList();
        }

        /// <summary>
        /// Turns '\' and '/' into the separator of this system and drops trailing separators, so
        /// "Meta\Features\" and "Meta/Features" name the same path.
        /// </summary>
        internal static string ToSystemPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            string result = path.Replace('\\', Path.DirectorySeparatorChar)
                                .Replace('/', Path.DirectorySeparatorChar)
                                .TrimEnd(Path.DirectorySeparatorChar);
            return result.Length == 0 ? path : result;
        }
    }
}
