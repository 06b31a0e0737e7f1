using System;
using System.Text;
using Xunit;

namespace Siemens.Automation.Tests.AccessControl
{
    /// <summary>
    /// The access-control server acknowledges its start once it listens, ends when its
    /// parent releases the lifetime mutex, and refuses bad arguments with exit code 1 and the usage.
    /// </summary>
    public class StartStopTests
    {
        [Fact]
        public void Acknowledged_server_answers_and_stops_when_the_lifetime_mutex_is_released()
        {
            using (var server = new AccessControlServerProcess())
            {
                Assert.Equal(new[] { "Manager", "Contributor", "Member" }, server.Open().GetAllRoles());

                server.ReleaseLifetimeMutex();

                Assert.True(server.WaitForExit(TimeSpan.FromSeconds(15)), "The server did not stop after the mutex was released.");
                Assert.Equal(0, server.Process.ExitCode);
            }
        }

        [Fact]
        public void Bad_arguments_exit_with_1_and_the_usage()
        {
            var output = new StringBuilder();
            using (var process = AccessControlServerProcess.Run("-r /tmp -p 1 -b NetTcp", output))
            {
                Assert.True(process.WaitForExit(30000), "The program did not end.");
                process.WaitForExit();
                Assert.Equal(1, process.ExitCode);
                var text = output.ToString();
                Assert.Contains("-l/--lifetime option is required", text);
                Assert.Contains("-a, --ack", text);
            }
        }
    }
}
