/*
 * Holds shared string keys, a plain name and version holder for exported project info, and a check
 * that throws when a project name can't be used as a file name.
 */
using System;
using System.IO;
using Siemens.Automation.Multiuser.Powertools.Exceptions;

namespace Siemens.Automation.Multiuser.Powertools.Utilities.Common
{
    internal static class Constants
    {
        internal static string Session = "Session";
        internal static string Project = "Project";

        internal static string Version = "Version";
        internal static string Rev = "rev";
        internal static string Db = "db";
    }

    internal class ExportProjectInfo
    {
        public string ProjectVersion { get; set; }
        public string Name { get; set; }
    }

    internal static class Validator
    {
        /// <summary>
        /// Never returns false: a name containing any character from Path.GetInvalidFileNameChars,
        /// such as "A/B", throws ProjectNameInvalidCharsException instead, and a null name throws
        /// from IndexOfAny.
        /// </summary>
        internal static bool ValidateProjectName(string projectName)
        {
            if (projectName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                throw new ProjectNameInvalidCharsException(projectName, null, ErrorCode.ProjectNameHasInvalidChars);
            }

            return true;
        }
    }
}
