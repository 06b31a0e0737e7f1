 /*
  * Asks the Windows Restart Manager (rstrtmgr.dll) which processes hold a file and maps them to
  * System.Diagnostics.Process objects. TryGetLockingProcesses opens a session and registers the
  * single path. It then queries the list once to learn the needed size and a second time to fill
  * an array. A finally block ends the session, so every exit after a successful start closes it.
  * UnsafeNativeMethods holds the P/Invoke declarations and the sequential structs that RmGetList
  * fills.
  */
 using System;
 using System.Collections.Generic;
 using System.Linq;
 using System.Runtime.InteropServices;
 using Siemens.Automation.ComponentContracts;

 namespace Siemens.Automation.Utilities.IO
{
    [PublicUse]
    /// <summary>
    /// A collection of utilities to detect locked resources from other processes.
    /// </summary>
    public static class LockingProcessDetector
    {
        /// <summary>
        /// Gets the list of locking processes for the given file <paramref name="path" />.
        /// </summary>
        /// <param name="path">Absolute path to file.</param>
        /// <param name="processes">Enumeration of access locking processes.</param>
        /// <returns>True if it's possible to detect the locking processes.</returns>
        public static bool TryGetLockingProcesses(string path, out IEnumerable<System.Diagnostics.Process> processes)
        {
            // Stays null on every false return. A true return always sets it, possibly to an empty
            // sequence.
            processes = null;

            uint handle;
            // A fresh GUID string serves as the session key. A nonzero result means no session was
            // started, so there is nothing to end.
            var res = UnsafeNativeMethods.RmStartSession(out handle, 0, Guid.NewGuid().ToString());
            if (res != 0) return false;

            try
            {
                uint pnProcInfo = 0;
                uint lpdwRebootReasons = 0;
                uint pnProcInfoNeeded;

                var resources = new[] {path};
                res = UnsafeNativeMethods.RmRegisterResources(handle, (uint) resources.Length, resources, 0, null, 0, null);
                if (res != 0) return false;

                // Sizing call with no array and pnProcInfo set to 0; a 0 result here is taken to
                // mean that no process holds the file.
                res = UnsafeNativeMethods.RmGetList(handle, out pnProcInfoNeeded, ref pnProcInfo, null, ref lpdwRebootReasons);
                if (0 == res)
                {
                    processes = Enumerable.Empty<System.Diagnostics.Process>();
                    return true;
                }
                // For result 234 an array of pnProcInfoNeeded entries is allocated and the query
                // is repeated. Any other nonzero result returns false, and finally still ends the
                // session.
                if (234 == res)
                {
                    var processInfo = new UnsafeNativeMethods.RM_PROCESS_INFO[pnProcInfoNeeded];
                    pnProcInfo = pnProcInfoNeeded;
                    
                    res = UnsafeNativeMethods.RmGetList(handle, out pnProcInfoNeeded, ref pnProcInfo, processInfo, ref lpdwRebootReasons);
                    if (res != 0) return false;

                    var ps = new List<System.Diagnostics.Process>((int) pnProcInfo);
                    // pnProcInfo is passed by ref, so the loop is bounded by the count the second
                    // call left in it. Processes that can't be found by id are skipped, so the
                    // list may hold fewer entries than that count.
                    for (var i = 0; i < pnProcInfo; i++ )
                    {
                        try
                        {
                            ps.Add(System.Diagnostics.Process.GetProcessById(processInfo[i].Process.dwProcessId));
                        }
                        // catch the error -- in case the process is no longer running
                        catch (ArgumentException) { }
                    }

                    processes = ps;
                }
                else 
                    return false;
            }
            finally
            {
                UnsafeNativeMethods.RmEndSession(handle);
            }

            return true;
        }

        /// <summary>
        /// P/Invoke surface for rstrtmgr.dll. The struct layouts are sequential with Unicode
        /// strings, so the native records that RmGetList writes marshal into the managed array.
        /// </summary>
        internal static class UnsafeNativeMethods {
            internal const int RmRebootReasonNone = 0;

            internal const int CCH_RM_MAX_APP_NAME = 255;
            internal const int CCH_RM_MAX_SVC_NAME = 63;

            internal enum RM_APP_TYPE{
              RmUnknownApp  = 0,
              RmMainWindow  = 1,
              RmOtherWindow = 2,
              RmService     = 3,
              RmExplorer    = 4,
              RmConsole     = 5,
              RmCritical    = 1000
            }

            [StructLayout(LayoutKind.Sequential)]
            internal struct RM_UNIQUE_PROCESS
            {
                public int dwProcessId;
                public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
            }

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            internal struct RM_PROCESS_INFO
            {
                public RM_UNIQUE_PROCESS Process;
                /// <summary>
                /// Fixed inline character buffers of 256 and 64 chars: each name maximum plus one
                /// for the terminator.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_APP_NAME + 1)]
                public string strAppName;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_SVC_NAME + 1)]
                public string strServiceShortName;
                public RM_APP_TYPE ApplicationType;
                public uint AppStatus;
                public uint TSSessionId;
                /// <summary>
                /// Marshalled as a 4-byte Win32 BOOL, not as a 1-byte value.
                /// </summary>
                [MarshalAs(UnmanagedType.Bool)]
                public bool bRestartable;
            }

            [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
            internal static extern int RmRegisterResources(uint pSessionHandle,
                                                       uint nFiles,
                                                       string[] rgsFilenames,
                                                       uint nApplications,
                                                       [In] RM_UNIQUE_PROCESS[] rgApplications,
                                                       uint nServices,
                                                       string[] rgsServiceNames);
            [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
            internal static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

            [DllImport("rstrtmgr.dll")]
            internal static extern int RmEndSession(uint pSessionHandle);

            [DllImport("rstrtmgr.dll")]
            internal static extern int RmGetList(uint dwSessionHandle,
                                                 out uint pnProcInfoNeeded,
                                                 ref uint pnProcInfo,
                                                 [In, Out] RM_PROCESS_INFO[] rgAffectedApps,
                                                 ref uint lpdwRebootReasons);
        }
    }
}
