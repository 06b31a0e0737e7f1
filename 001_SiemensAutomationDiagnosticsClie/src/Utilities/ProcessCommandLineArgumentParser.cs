using System;
using System.ComponentModel;
using System.Linq;
using System.Management;

namespace Siemens.Automation.Diagnostics.Client.Utilities
{
    /// <summary>
    /// Parser for command line arguments.
    /// </summary>
    internal static class ProcessCommandLineArgumentParser
    {
        /// <summary>
        /// Tries to parse command line argument for an existing process.
        /// </summary>
        /// <param name="processId">The unique id of the existing process</param>
        /// <param name="argumentName">The desired argument name.</param>
        /// <param name="parsedValue">The parsed value of the argument or null</param>
        /// <returns>true if argument was parsed successfully</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Siemens.Usage", "USA1028:EmptyCatchBlockIsNotAllowed")]
        internal static bool TryParse(int processId, string argumentName, ref string parsedValue)
        {
            // The id is an int, so interpolating it into the WQL text cannot inject anything
            // beyond a number.
            string wmiQuery = $"select CommandLine from Win32_Process where ProcessId='{processId}'";

            try
            {
                using (var searcher = new ManagementObjectSearcher(wmiQuery))
                using (var retObjectCollection = searcher.Get())
                {
                    // SingleOrDefault throws InvalidOperationException if more than one row comes
                    // back, and that is caught below as not found. A null CommandLine value, e.g.
                    // when access to the process is denied, yields null here.
                    string commandLine = retObjectCollection
                        .Cast<ManagementBaseObject>()
                        .SingleOrDefault()?["CommandLine"]?
                        .ToString();

                    if (commandLine != null)
                    {
                        return TryGetArgumentFromCommandLine(commandLine, argumentName, ref parsedValue);
                    }
                }
            }
            catch (Win32Exception)
            {
                // process does not exist anymore, e.g. JIT debugger did not attach
            }
            catch (InvalidOperationException)
            {
                // we did not find our process
            }

            // Reached when the process is gone, has no readable command line, or the query failed
            // with one of the caught exceptions.
            return false;
        }

        /// <summary>
        /// Tries to get the value from a given command line string.
        /// </summary>
        /// <param name="commandLine">The <see cref="string"/> containing the command line</param>
        /// <param name="argumentName">The name of the argument that is searched for</param>
        /// <param name="value">The value of the desired command or null</param>
        /// <returns>true if the argument could be found in the command line, otherwise false</returns>
        private static bool TryGetArgumentFromCommandLine(string commandLine, string argumentName, ref string value)
        {
            // Splitting on spaces alone breaks quoted arguments that contain spaces. The match is
            // a prefix test, so "/st" also matches "/start". The first match wins.
            string argument = commandLine.Split(' ')
                .ToList()
                .FirstOrDefault(commandLineArgument =>
            commandLineArgument.StartsWith(argumentName, StringComparison.InvariantCultureIgnoreCase));

            // StartsWith with an empty argumentName matches any token, so an empty name returns
            // the first token.
            if (!string.IsNullOrEmpty(argument))
            {
                value = ExtractArgumentFromCommandLine(argument);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Extracts argument from commandline
        /// </summary>
        /// <param name="argument">The argument that should be extracted</param>
        /// <returns>The value of the argument</returns>
        private static string ExtractArgumentFromCommandLine(string argument)
        {
            // The text after the last '='; a token with no '=' is returned whole, and "a=b=c"
            // yields "c".
            return argument.Split('=').LastOrDefault();
        }
    }
}
