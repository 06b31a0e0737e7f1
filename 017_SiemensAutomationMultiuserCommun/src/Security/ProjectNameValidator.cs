using System;

namespace Siemens.Automation.Multiuser.Communication.Common.Security
{
    /// <summary>
    /// A project name becomes a folder name on the server and an argument on the command line of
    /// its project server process.
    /// </summary>
    public static class ProjectNameValidator
    {
        /// <summary>
        /// The characters no Windows file name may hold (besides the control characters), fixed
        /// here so that the check is the same on every platform.
        /// </summary>
        private static readonly char[] s_InvalidChars = { '<', '>', ':', '"', '/', '\\', '|', '?', '*' };

        /// <summary>
        /// Checks the characters of a project name. On failure error says which character is not
        /// allowed.
        /// </summary>
        public static bool ValidateChars(string projectName, out string error)
        {
            if (string.IsNullOrEmpty(projectName))
            {
                error = "The project name is empty.";
                return false;
            }

            foreach (char c in projectName)
            {
                if (c < ' ')
                {
                    error = $"The project name \"{projectName}\" contains the control character 0x{(int)c:X2}, which is not allowed.";
                    return false;
                }
                if (Array.IndexOf(s_InvalidChars, c) >= 0)
                {
                    error = $"The project name \"{projectName}\" contains the character '{c}', which is not allowed. A project name must not contain any of {string.Join(" ", s_InvalidChars)}.";
                    return false;
                }
            }

            error = null;
            return true;
        }

        /// <summary>
        /// Makes a project name safe to pass as one command-line argument: every character that
        /// is not an unreserved URI character is percent-encoded, and so is a leading '-', which
        /// the argument parser would take for an option.
        /// </summary>
        public static string Escape(string projectName)
        {
            if (projectName == null)
            {
                throw new ArgumentNullException(nameof(projectName));
            }

            var escaped = Uri.EscapeDataString(projectName);
            return escaped.StartsWith("-", StringComparison.Ordinal) ? "%2D" + escaped.Substring(1) : escaped;
        }

        /// <summary>
        /// Reverses Escape.
        /// </summary>
        public static string Unescape(string escapedProjectName)
        {
            if (escapedProjectName == null)
            {
                throw new ArgumentNullException(nameof(escapedProjectName));
            }

            return Uri.UnescapeDataString(escapedProjectName);
        }
    }
}
