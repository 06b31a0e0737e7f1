/*
 * Picks the progress indicator for a style. Redirected output and unknown styles get NullProgress,
 * whose Dispose does nothing, so callers can always dispose whatever is returned.
 */
using System;
namespace Siemens.Automation.Multiuser.Powertools.Utilities.Progress
{
    internal static class ConsoleProgress
    {
        public static IConsoleProgress Start(ProgressStyle style)
        {
            // Animated indicators move the console cursor, which redirected output does not
            // support, so no animation is started.
            if (System.Console.IsOutputRedirected)
                return new NullProgress();

            switch (style)
            {
                case ProgressStyle.Spin:
                    return new SpinProgress();
                case ProgressStyle.Bar:
                    return new BarProgress();
                case ProgressStyle.Column:
                    return new ColumnProgress();
                default:
                    return new NullProgress();
            }
        }
    }

    internal class NullProgress : IConsoleProgress
    {
        public void Dispose()
        {}
    }
}
