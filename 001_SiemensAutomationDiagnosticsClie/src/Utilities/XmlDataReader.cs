using Siemens.Automation.Basics.Xml;
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Siemens.Automation.Diagnostics.Client.Utilities
{
    internal static class XmlDataReader
    {
        /// <summary>
        /// Reads the exception type and message from   adiag xml
        /// </summary>
        /// <param name="commandLine"> Command line string to be parsed which has the path to Adiag report</param>
        /// <returns> ExceptionInfo object which has the type and message of the Adiag xml </returns>
        internal static ExceptionInfo ReadExceptionTypeAndMessage(string commandLine)
        {
            // Only FileNotFoundException is caught; XML parse errors and access errors reach the
            // caller.
            try
            {
                if (commandLine != null)
                {
                    string adiagReportFilePath = GetFilePath(commandLine);

                    // Exists also returns false for a path the caller may not read. The file can
                    // still vanish before Load, hence the catch.
                    if (string.IsNullOrEmpty(adiagReportFilePath) || !File.Exists(adiagReportFilePath))
                    {
                        return null;
                    }

                    var xDoc = SecureXDocument.Load(adiagReportFilePath);

                    // The first element with that name anywhere in the document; nested exceptions
                    // deeper in the tree are ignored.
                    var exceptionType = GetFirstOccurence(xDoc, "Type");

                    var exceptionMsg = GetFirstOccurence(xDoc, "Message");

                    return new ExceptionInfo(exceptionType, exceptionMsg);
                }

                return null;
            }
            catch (FileNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// Retrieves the /st: from command line arguments
        /// </summary>
        /// <param name="commandLine"> commandline arguments </param>
        /// <returns> filepath </returns>
        private static string GetFilePath(string commandLine)
        {
            string subString = "/st:";
            if (commandLine.Contains(subString))
            {
                // Only the first "/st:" is used. The path ends at the next space, so a path
                // containing spaces is cut short. For example, "x /st:C:\r.xml y" yields
                // "C:\r.xml".
                int startindex = commandLine.IndexOf(subString) + subString.Length;

                int endIndex = commandLine.IndexOf(" ", startindex);

                if (endIndex == -1)
                {
                    endIndex = commandLine.Length;
                }

                return commandLine.Substring(startindex, endIndex - startindex);
            }

            // An empty result makes the caller return null without touching the file system.
            return string.Empty;
        }

        /// <summary>
        /// Returns the value of First occurrence of any element
        /// </summary>
        /// <param name="xDoc"></param>
        /// <param name="elementName"></param>
        /// <returns>first occurence </returns>
        private static string GetFirstOccurence(XDocument xDoc, string elementName)
        {
            return xDoc
                   .Descendants(elementName)
                   .FirstOrDefault()?
                   .Value;
        }
    }
}
