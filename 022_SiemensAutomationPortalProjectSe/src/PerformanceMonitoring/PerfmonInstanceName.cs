/*
 * Turns a project name into a performance-counter instance name that contains only ASCII letters,
 * digits and underscores. Every other character is replaced by the uppercase hexadecimal text of
 * its hash code.
 */
using System.Text;

namespace Siemens.Automation.Portal.Project.Server.PerformanceMonitoring
{
    static class PerfmonInstanceName
    {
        public static string Escape(string projectName)
        {
            // The capacity is only a starting size, because each escaped character appends several
            // characters.
            StringBuilder instanceName = new StringBuilder(projectName.Length);

            foreach (char ch in projectName)
            {
                instanceName.Append(Escape(ch));
            }

            return instanceName.ToString();
        }

        static string Escape(char ch)
        {
            // For the name "My Project", the letters are kept and the space becomes the
            // hexadecimal form of its hash code, so the output is longer than the input.
            return IsOk(ch) ? ch.ToString() : ch.GetHashCode().ToString("X");
        }

        static bool IsOk(char ch)
        {
            return (ch >= 'a' && ch <= 'z')
                || (ch >= 'A' && ch <= 'Z')
                || (ch >= '0' && ch <= '9')
                || ch == '_';
        }
    }
}
