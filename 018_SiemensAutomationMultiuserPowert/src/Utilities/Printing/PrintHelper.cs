/*
 * Writes one header or row string to the console in the given foreground color, which is gray by
 * default. It then resets the console colors, so later output is not tinted by the last call.
 */
using System;

namespace Siemens.Automation.Multiuser.Powertools.Utilities.Printing
{
    internal class PrintHelper
    {
        internal void PrintHeader(string header, ConsoleColor foregroundColor = ConsoleColor.Gray)
        {
            Console.ForegroundColor = foregroundColor;
            Console.WriteLine(header);
            Console.ResetColor();
        }

        internal void PrintRow(string row, ConsoleColor foregroundColor = ConsoleColor.Gray)
        {
            Console.ForegroundColor = foregroundColor;
            Console.WriteLine(row);
            Console.ResetColor();
        }
    }
}
