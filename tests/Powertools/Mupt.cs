using System;
using System.IO;
using System.Reflection;
using CommandLine;
using Siemens.Automation.Multiuser.Powertools;

namespace Siemens.Automation.Tests.Powertools
{
    /// <summary>
    /// Runs the power tools `mupt` in this process through their Main (which builds the command
    /// factory over a communication facade and calls Program.Run), with the console (and the
    /// parser's help writer) captured.
    /// </summary>
    internal static class Mupt
    {
        private static readonly object s_Lock = new object();

        private static readonly UnhandledExceptionEventHandler s_ProgramUnhandledExceptionHandler =
            (UnhandledExceptionEventHandler)Delegate.CreateDelegate(
                typeof(UnhandledExceptionEventHandler),
                typeof(Program).GetMethod("OnUnhandledException", BindingFlags.NonPublic | BindingFlags.Static));

        public static int Run(out string output, params string[] args)
        {
            lock (s_Lock)
            {
                var writer = new StringWriter();
                var previousOut = Console.Out;
                var previousError = Console.Error;
                var previousHelpWriter = Parser.Default.Settings.HelpWriter;
                Console.SetOut(writer);
                Console.SetError(writer);
                Parser.Default.Settings.HelpWriter = writer;
                try
                {
                    return Program.Main(args);
                }
                finally
                {
                    // Run hooks the domain's unhandled exceptions to end the process with its
                    // exit code; in the test runner's process that hook is taken off again.
                    AppDomain.CurrentDomain.UnhandledException -= s_ProgramUnhandledExceptionHandler;
                    Parser.Default.Settings.HelpWriter = previousHelpWriter;
                    Console.SetOut(previousOut);
                    Console.SetError(previousError);
                    output = writer.ToString();
                }
            }
        }
    }
}
