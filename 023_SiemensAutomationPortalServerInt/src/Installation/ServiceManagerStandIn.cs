using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Siemens.Automation.Multiuser.Server.Common;
using Siemens.Automation.Portal.Server.Host.Configuration;

namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    /// <summary>
    /// Stands in for the Windows service control manager where the runtime has none (Mono on
    /// Linux), for ServiceInstallHelper: installing registers the program in a file
    /// "&lt;service name&gt;.service" in the configuration folder; the service runs under
    /// mono-service, whose lock file "&lt;service name&gt;.lock" there holds its process id;
    /// stopping sends it SIGTERM, on which mono-service stops the service (OnStop) and ends.
    /// </summary>
    internal static class ServiceManagerStandIn
    {
        private static readonly TimeSpan s_PollInterval = TimeSpan.FromMilliseconds(100);

        public static bool IsUsed => Type.GetType("Mono.Runtime") != null && Environment.OSVersion.Platform != PlatformID.Win32NT;

        private static string RegistrationFile => Path.Combine(ServerFolders.GetDefaultConfigFolder(), ProductInfo.ServiceName + ".service");

        private static string LockFile => Path.Combine(ServerFolders.GetDefaultConfigFolder(), ProductInfo.ServiceName + ".lock");

        public static bool IsInstalled()
        {
            return File.Exists(RegistrationFile);
        }

        public static void Install(string assemblyPath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(RegistrationFile));
            File.WriteAllText(RegistrationFile, assemblyPath);
        }

        public static void Uninstall()
        {
            File.Delete(RegistrationFile);
        }

        public static bool IsRunning()
        {
            return TryGetServiceProcessId(out _);
        }

        /// <summary>
        /// Starts the registered program under mono-service, from its own folder, and waits up to
        /// the timeout until it runs. Returns false when it did not.
        /// </summary>
        public static bool Start(TimeSpan timeout)
        {
            var assemblyPath = File.ReadAllText(RegistrationFile).Trim();
            // A lock file whose process has ended (the service was killed) would keep mono-service
            // from starting.
            if (File.Exists(LockFile) && !IsRunning())
            {
                File.Delete(LockFile);
            }

            var arguments = $"-d:{Path.GetDirectoryName(assemblyPath)} -l:{LockFile} -m:{ProductInfo.ServiceName} {assemblyPath}";
            using (var starter = Process.Start(new ProcessStartInfo("mono-service", arguments) { UseShellExecute = false }))
            {
                starter.WaitForExit();
            }

            return WaitUntil(IsRunning, timeout);
        }

        /// <summary>
        /// Asks the service to stop and waits up to the timeout until it has ended. Returns false
        /// when it still runs.
        /// </summary>
        public static bool Stop(TimeSpan timeout)
        {
            if (!TryGetServiceProcessId(out var processId))
            {
                return true;
            }

            using (var kill = Process.Start(new ProcessStartInfo("kill", "-TERM " + processId) { UseShellExecute = false }))
            {
                kill.WaitForExit();
            }

            return WaitUntil(() => !IsRunning(), timeout);
        }

        private static bool TryGetServiceProcessId(out int processId)
        {
            processId = 0;
            string text;
            try
            {
                text = File.ReadAllText(LockFile).Trim();
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }

            if (!int.TryParse(text, out processId))
            {
                return false;
            }

            try
            {
                using (var process = Process.GetProcessById(processId))
                {
                    return !process.HasExited;
                }
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        private static bool WaitUntil(Func<bool> condition, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                {
                    return false;
                }
                Thread.Sleep(s_PollInterval);
            }
            return true;
        }
    }
}
