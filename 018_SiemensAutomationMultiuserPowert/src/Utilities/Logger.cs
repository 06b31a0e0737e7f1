/*
 * Writes errors in red to standard error and information in green to standard output, resetting
 * the console colour after each line.
 */
using System;

namespace Siemens.Automation.Multiuser.Powertools.Utilities
{
	class Logger : ILogger
	{
		public void Error(string text)
		{
			Console.ForegroundColor = ConsoleColor.Red;
			Console.Error.WriteLine(text);
			Console.ResetColor();
		}

		public void Info(string text)
		{
			Console.ForegroundColor = ConsoleColor.Green;
			Console.WriteLine(text);
			Console.ResetColor();
		}
	}
}
