/*
 * Checks the start handshake the servers use across processes: a child program, built once per
 * test class from embedded source against the Lifetime library, sets a named start event and then
 * blocks on a named lifetime mutex until the parent lets it go. ChildProgram is the xUnit class
 * fixture that builds the child in its own temp folder, starts it under mono and deletes the
 * folder at the end. Each test creates the event and takes the mutex before starting the child,
 * then reads the child's exit code to learn what it saw. A last test checks that FolderLock admits
 * one holder per folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using Siemens.Automation.Multiuser.Server.Common.Lifetime;
using Xunit;

namespace Siemens.Automation.Tests.ServerCommon
{
    /// <summary>
    /// A child program that does at start what the project server (022) and the access-control
    /// server (015) do: it acknowledges its start through the named event and then waits on the
    /// lifetime mutex. Exit code 0: released by the parent, 3: abandoned, 2: event not found.
    /// Built with mcs when the tests start.
    /// </summary>
    public sealed class ChildProgram : IDisposable
    {
        /// <summary>
        /// args[0] is the event name and args[1] the mutex name, the order Start passes them in;
        /// WaitAny throws AbandonedMutexException when the mutex owner ended without releasing it,
        /// which the catch turns into exit code 3.
        /// </summary>
        private const string s_Source = @"
using System;
using System.Threading;
using Siemens.Automation.Multiuser.Server.Common.Lifetime;

static class Child
{
    static int Main(string[] args)
    {
        EventWaitHandle handle;
        if (!CrossProcessEvent.TryOpenExisting(args[0], out handle))
        {
            return 2;
        }
        using (handle)
        {
            handle.Set();
        }

        Mutex lifetimeMutex;
        MutexHelper.AccuireOrOpen(args[1], out lifetimeMutex);
        using (lifetimeMutex)
        {
            try
            {
                WaitHandle.WaitAny(new WaitHandle[] { lifetimeMutex });
                return 0;
            }
            catch (AbandonedMutexException)
            {
                return 3;
            }
        }
    }
}";

        /// <summary>
        /// Unique per fixture through a GUID; holds child.cs and child.exe and is removed in
        /// Dispose.
        /// </summary>
        private readonly string m_Folder;

        public ChildProgram()
        {
            m_Folder = Path.Combine(Path.GetTempPath(), "ServerCommonChild-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_Folder);
            var source = Path.Combine(m_Folder, "child.cs");
            File.WriteAllText(source, s_Source);
            Exe = Path.Combine(m_Folder, "child.exe");
            // The child is compiled against the library holding MutexHelper so it can use
            // CrossProcessEvent and MutexHelper.
            var library = typeof(MutexHelper).Assembly.Location;
            using (var mcs = Process.Start(new ProcessStartInfo("mcs", $"-nologo -out:\"{Exe}\" -r:\"{library}\" \"{source}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            }))
            {
                // Output of both streams is kept so a failed build reports what mcs printed.
                var output = mcs.StandardOutput.ReadToEnd() + mcs.StandardError.ReadToEnd();
                mcs.WaitForExit();
                // Throwing here fails the fixture's construction, and with it every test of the
                // class.
                if (mcs.ExitCode != 0)
                {
                    throw new InvalidOperationException("The child program does not compile: " + output);
                }
            }
        }

        public string Exe { get; }

        public Process Start(string eventName, string mutexName)
        {
            // Each argument is quoted so paths and names with spaces reach the child as one
            // argument.
            var startInfo = new ProcessStartInfo("mono", $"\"{Exe}\" \"{eventName}\" \"{mutexName}\"") { UseShellExecute = false };
            // child.exe sits in the temp folder without the library, so MONO_PATH points mono at
            // the library's own folder.
            startInfo.EnvironmentVariables["MONO_PATH"] = Path.GetDirectoryName(typeof(MutexHelper).Assembly.Location);
            return Process.Start(startInfo);
        }

        public void Dispose()
        {
            try
            {
                // An IOException, such as a file still in use, is swallowed so teardown does not
                // fail the run.
                Directory.Delete(m_Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }

    public class LifetimeTests : IClassFixture<ChildProgram>
    {
        private static readonly TimeSpan s_Timeout = TimeSpan.FromSeconds(30);
        private readonly ChildProgram m_Child;

        public LifetimeTests(ChildProgram child)
        {
            m_Child = child;
        }

        /// <summary>
        /// The parent side as 028's SubprocessFactory and Subprocess run it.
        /// </summary>
        [Fact]
        public void ChildAcknowledgesItsStartAndStopsWhenTheParentReleasesTheMutex()
        {
            // Fresh GUID names keep tests and runs from sharing named objects.
            var eventName = Guid.NewGuid().ToString();
            var mutexName = $"Global\\PROJECT_SERVER_{Guid.NewGuid()}";
            // The event must exist before the child starts, or its TryOpenExisting fails and it
            // exits with 2, as the second test shows.
            using (var started = new CrossProcessEvent(eventName))
            using (var mutex = ThreadSafeMutex.Acquire(mutexName))
            {
                // Ownership is confirmed before the child starts, so the child cannot take the
                // mutex first and exit at once.
                Assert.True(mutex.WaitForAcquired(s_Timeout));
                using (var child = m_Child.Start(eventName, mutexName))
                {
                    try
                    {
                        Assert.True(started.WaitOne(s_Timeout), "The child did not acknowledge its start.");
                        // The child still running after 500 ms shows it is blocked on the held
                        // mutex.
                        Assert.False(child.WaitForExit(500), "The child must run while the mutex is held.");

                        // Release lets the child's wait succeed, so it exits with 0.
                        mutex.Release();

                        Assert.True(child.WaitForExit((int)s_Timeout.TotalMilliseconds), "The child did not stop.");
                        Assert.Equal(0, child.ExitCode);
                    }
                    finally
                    {
                        // A child still running after a failed assertion is killed so no process
                        // outlives the test.
                        if (!child.HasExited)
                        {
                            child.Kill();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A parent that drops the mutex without releasing it (its Dispose, or its end) leaves the
        /// child an abandoned mutex; a start event nobody created cannot be acknowledged.
        /// </summary>
        [Fact]
        public void ChildSeesAnAbandonedMutexAndAMissingEvent()
        {
            var eventName = Guid.NewGuid().ToString();
            var mutexName = $"Global\\ACCESS_CONTROL_SERVER_{Guid.NewGuid()}";
            using (var started = new CrossProcessEvent(eventName))
            {
                // No using here, because disposing without releasing is the step under test.
                var mutex = ThreadSafeMutex.Acquire(mutexName);
                Assert.True(mutex.WaitForAcquired(s_Timeout));
                using (var child = m_Child.Start(eventName, mutexName))
                {
                    Assert.True(started.WaitOne(s_Timeout));
                    // Comes after the start acknowledgement, so the child has reached or is about
                    // to reach its wait when the mutex is abandoned.
                    mutex.Dispose();
                    Assert.True(child.WaitForExit((int)s_Timeout.TotalMilliseconds));
                    Assert.Equal(3, child.ExitCode);
                }
            }

            // A new GUID names an event nobody created, so the child exits before it touches the
            // mutex.
            using (var child = m_Child.Start(Guid.NewGuid().ToString(), mutexName))
            {
                Assert.True(child.WaitForExit((int)s_Timeout.TotalMilliseconds));
                Assert.Equal(2, child.ExitCode);
            }
        }

        [Fact]
        public void SecondFolderLockOnTheSameFolderFails()
        {
            var folder = Path.Combine(Path.GetTempPath(), "FolderLock-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (FolderLock.Acquire(folder))
                {
                    // While the first lock is held, a second Acquire on the same folder throws
                    // MultipleInstancesException.
                    Assert.Throws<MultipleInstancesException>(() => FolderLock.Acquire(folder));
                }

                // Released with Dispose, so the folder can be locked again.
                FolderLock.Acquire(folder).Dispose();
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
