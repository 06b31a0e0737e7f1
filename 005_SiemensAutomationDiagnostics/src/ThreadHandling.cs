using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Siemens.Automation.Diagnostics.Common.Diagnostics;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Helper class for multi-threading handling used by the reporting applications.
    /// </summary>
    static internal class ThreadHandling
    {
        /// <summary>
        /// Because the reporting application threads use TrySet functions
        /// these threads need the CurrentCulture set according to the CurrentUICulture
        /// of the parent application that was probably set by Globalization API.      
        /// </summary>
        internal static void SetCurrentThreadCultureToCurrentUICulture()
        {
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentUICulture.Name);
        }

        /// <summary>
        /// Suspends all threads of a process to freeze the process.
        /// </summary>
        /// <param name="processId">The id of the process the threads reside in.</param>
        [SuppressMessage("Siemens.Usage", "USA1013:AssemblySystemForbidddenParts")]
        [SuppressMessage("Siemens.Usage", "USA1026", Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        [SuppressMessage("Siemens.Usage", "USA1028", Justification = "The BCL does not provide a exception-less way to check if a process ID is valid.")]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Siemens.Automation.Diagnostics.UnsafeNativeMethods.SuspendThread(System.IntPtr)", Justification = "The application is crashing anyway, so we can safely ignore this.")]
        internal static void SuspendAllThreads(int processId)
        {
            try
            {
                Process process = Process.GetProcessById(processId);
                for (int i = 0; i < process.Threads.Count; i++)
                {
                    ProcessThread pt = process.Threads[i];
                    IntPtr pOpenThread = UnsafeNativeMethods.OpenThread(Common.Diagnostics.ThreadAccess.SUSPEND_RESUME, false, (uint)pt.Id);

                    // Handle can be zero if you don't have the correct permissions
                    if (pOpenThread != IntPtr.Zero)
                    {
                        UnsafeNativeMethods.SuspendThread(pOpenThread);
                        UnsafeNativeMethods.CloseHandle(pOpenThread);
                    }
                }
            }
            catch (ArgumentException)
            {
            }
        }

        /// <summary>
        ///  Resumes all threads of a process.
        /// <remarks>
        /// Used as companion for <see cref="SuspendAllThreads"/>.
        /// </remarks>
        /// </summary>
        /// <param name="processId">The id of the process the threads reside in.</param>
        [SuppressMessage("Siemens.Usage", "USA1013:AssemblySystemForbidddenParts")]
        [SuppressMessage("Siemens.Usage", "USA1026", Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        [SuppressMessage("Siemens.Usage", "USA1028", Justification = "The BCL does not provide a exception-less way to check if a process ID is valid.")]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Siemens.Automation.Diagnostics.UnsafeNativeMethods.ResumeThread(System.IntPtr)", Justification = "The application is crashing anyway, so we can safely ignore this.")]
        internal static void ResumeAllThreads(int processId)
        {
            try
            {
                Process process = Process.GetProcessById(processId);
                for (int i = 0; i < process.Threads.Count; i++)
                {
                    ProcessThread pt = process.Threads[i];
                    IntPtr pOpenThread = UnsafeNativeMethods.OpenThread(Common.Diagnostics.ThreadAccess.SUSPEND_RESUME, false, (uint)pt.Id);

                    // Handle can be zero if you don't have the correct permissions
                    if (pOpenThread != IntPtr.Zero)
                    {
                        UnsafeNativeMethods.ResumeThread(pOpenThread);
                        UnsafeNativeMethods.CloseHandle(pOpenThread);
                    }
                }
            }
            catch (ArgumentException)
            {
            }
        }
    }
}
