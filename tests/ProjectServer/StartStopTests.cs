using System;
using System.Threading;
using Siemens.Automation.Project.Server.ServiceContract;
using Xunit;

namespace Siemens.Automation.Tests.ProjectServer
{
    /// <summary>
    /// The project server acknowledges its start once its endpoints answer, ends when its
    /// parent releases the lifetime mutex, and ends by itself after a time without keep-alive calls.
    /// </summary>
    public class StartStopTests
    {
        [Fact]
        public void Acknowledged_server_answers_and_stops_when_the_lifetime_mutex_is_released()
        {
            using (var server = new ProjectServerProcess())
            {
                var client = server.OpenV30();
                client.Ping();
                Assert.Equal(0, client.GetProjectState().LastRevision);
                ProjectServerProcess.CloseChannel(client);

                server.ReleaseLifetimeMutex();

                Assert.True(server.WaitForExit(TimeSpan.FromSeconds(15)), "The server did not stop after the mutex was released.");
                Assert.Equal(0, server.Process.ExitCode);
            }
        }

        [Fact]
        public void Inactivity_stops_the_server_and_keep_alive_calls_put_it_off()
        {
            using (var server = new ProjectServerProcess("{ \"SelfTerminateProcessTimeOut\": 4000 }"))
            {
                var client = server.OpenV30();
                // GetProjectState is a [KeepAlive] operation: calls every second keep the server up
                // well past its 4 s inactivity time.
                for (int i = 0; i < 6; i++)
                {
                    client.GetProjectState();
                    Thread.Sleep(1000);
                }
                Assert.False(server.Process.HasExited, "The server stopped although keep-alive calls came in.");
                ProjectServerProcess.CloseChannel(client);

                Assert.True(server.WaitForExit(TimeSpan.FromSeconds(15)), "The server did not stop after being inactive.");
                Assert.Equal(0, server.Process.ExitCode);
            }
        }
    }
}
