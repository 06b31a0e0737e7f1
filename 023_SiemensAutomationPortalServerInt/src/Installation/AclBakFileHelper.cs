using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    /// <summary>
    /// Finds the ACL backups ("serverAcl_v&lt;version&gt;.bak") that installations of the server
    /// wrote into a repository, with the product version each names.
    /// </summary>
    internal static class AclBakFileHelper
    {
        /// <summary>
        /// A product version as ProductInfo.Version writes it: "15", "15.1" or "15SP1".
        /// </summary>
        private static readonly Regex s_BackupFileName = new Regex(@"^serverAcl_v(?<major>\d+)(\.(?<minor>\d+))?(SP(?<sp>\d+))?\.bak$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Each backup file of the repository folder with its version (major, minor, service pack),
        /// e.g. "serverAcl_v15SP1.bak" gives 15.0.1; other files are left out.
        /// </summary>
        public static IEnumerable<Tuple<string, Version>> GetAvailableAclBakFilesWithVersion(string repositoryPath)
        {
            if (!Directory.Exists(repositoryPath))
            {
                return Enumerable.Empty<Tuple<string, Version>>();
            }

            var result = new List<Tuple<string, Version>>();
            foreach (var file in Directory.GetFiles(repositoryPath, "serverAcl_v*.bak"))
            {
                var match = s_BackupFileName.Match(Path.GetFileName(file));
                if (!match.Success)
                {
                    continue;
                }

                var version = new Version(
                    int.Parse(match.Groups["major"].Value),
                    match.Groups["minor"].Success ? int.Parse(match.Groups["minor"].Value) : 0,
                    match.Groups["sp"].Success ? int.Parse(match.Groups["sp"].Value) : 0);
                result.Add(Tuple.Create(file, version));
            }

            return result;
        }
    }
}
