using System;
using System.IO.MemoryMappedFiles;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// The kernel32 functions and constants used for the named shared memory (SharedMemoryStream)
    /// and for the connection to the diagnostics service (ClientCommunication).
    /// <para>
    /// On Windows each method calls kernel32. Elsewhere (Mono on Linux) there is no kernel32: the
    /// named file mappings are served by System.IO.MemoryMappedFiles, whose named maps the runtime
    /// shares inside one process only, and the service's named mutex and events do not exist, so
    /// their handles are invalid.
    /// </para>
    /// </summary>
    internal static class UnsafeNativeMethods
    {
        #region Constants
        internal const int FILE_MAP_WRITE = 0x0002;
        internal const int FILE_MAP_READ = 0x0004;
        internal const int FILE_MAP_ALL_ACCESS = 0x000F001F;
        internal const int SYNCHRONIZE = 0x00100000;
        internal const int MUTEX_MODIFY_STATE = 0x0001;
        internal const int EVENT_MODIFY_STATE = 0x0002;
        private const int PAGE_READONLY = 0x02;
        #endregion

        #region kernel32
        [DllImport("kernel32.dll", EntryPoint = "CreateFileMappingW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeMemoryMappedFileHandle NativeCreateFileMapping(SafeFileHandle hFile, IntPtr lpFileMappingAttributes, int flProtect, int dwMaximumSizeHigh, int dwMaximumSizeLow, string lpName);

        [DllImport("kernel32.dll", EntryPoint = "OpenFileMappingW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeMemoryMappedFileHandle NativeOpenFileMapping(int dwDesiredAccess, bool bInheritHandle, string lpName);

        [DllImport("kernel32.dll", EntryPoint = "MapViewOfFile", SetLastError = true)]
        private static extern SafeMemoryMappedViewHandle NativeMapViewOfFile(SafeMemoryMappedFileHandle hFileMappingObject, int dwDesiredAccess, int dwFileOffsetHigh, int dwFileOffsetLow, UIntPtr dwNumberOfBytesToMap);

        [DllImport("kernel32.dll", EntryPoint = "GetSystemInfo")]
        private static extern void NativeGetSystemInfo(out SYSTEM_INFO lpSystemInfo);

        [DllImport("kernel32.dll", EntryPoint = "OpenMutexW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeWaitHandle NativeOpenMutex(int dwDesiredAccess, bool bInheritHandle, string lpName);

        [DllImport("kernel32.dll", EntryPoint = "OpenEventW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeWaitHandle NativeOpenEvent(int dwDesiredAccess, bool bInheritHandle, string lpName);
        #endregion

        private static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        /// <summary>
        /// The open maps behind the file handles given out without kernel32, so that a view can
        /// be mapped from a handle.
        /// </summary>
        private static readonly ConditionalWeakTable<SafeMemoryMappedFileHandle, MemoryMappedFile> s_Maps = new ConditionalWeakTable<SafeMemoryMappedFileHandle, MemoryMappedFile>();

        /// <summary>
        /// Creates (or opens, if the name exists) a named mapping backed by the paging file.
        /// </summary>
        internal static SafeMemoryMappedFileHandle CreateFileMapping(SafeFileHandle hFile, IntPtr lpFileMappingAttributes, int flProtect, int dwMaximumSizeHigh, int dwMaximumSizeLow, string lpName)
        {
            if (IsWindows)
            {
                return NativeCreateFileMapping(hFile, lpFileMappingAttributes, flProtect, dwMaximumSizeHigh, dwMaximumSizeLow, lpName);
            }
            long capacity = ((long)dwMaximumSizeHigh << 32) | (uint)dwMaximumSizeLow;
            MemoryMappedFileAccess access = flProtect == PAGE_READONLY ? MemoryMappedFileAccess.Read : MemoryMappedFileAccess.ReadWrite;
            try
            {
                return Keep(MemoryMappedFile.CreateOrOpen(lpName, capacity, access));
            }
            catch (Exception)
            {
                return InvalidFileHandle();
            }
        }

        /// <summary>
        /// Opens an existing named mapping.
        /// </summary>
        internal static SafeMemoryMappedFileHandle OpenFileMapping(int dwDesiredAccess, bool bInheritHandle, string lpName)
        {
            if (IsWindows)
            {
                return NativeOpenFileMapping(dwDesiredAccess, bInheritHandle, lpName);
            }
            MemoryMappedFileRights rights = (dwDesiredAccess & FILE_MAP_WRITE) != 0 ? MemoryMappedFileRights.ReadWrite : MemoryMappedFileRights.Read;
            try
            {
                return Keep(MemoryMappedFile.OpenExisting(lpName, rights));
            }
            catch (Exception)
            {
                return InvalidFileHandle();
            }
        }

        /// <summary>
        /// Maps a view of a mapping; a size of 0 maps the whole mapping.
        /// </summary>
        internal static SafeMemoryMappedViewHandle MapViewOfFile(SafeMemoryMappedFileHandle hFileMappingObject, int dwDesiredAccess, int dwFileOffsetHigh, int dwFileOffsetLow, int dwNumberOfBytesToMap)
        {
            if (IsWindows)
            {
                return NativeMapViewOfFile(hFileMappingObject, dwDesiredAccess, dwFileOffsetHigh, dwFileOffsetLow, new UIntPtr((uint)dwNumberOfBytesToMap));
            }
            MemoryMappedFile map;
            if (hFileMappingObject == null || !s_Maps.TryGetValue(hFileMappingObject, out map))
            {
                throw new ArgumentException("Not an open file mapping", "hFileMappingObject");
            }
            long offset = ((long)dwFileOffsetHigh << 32) | (uint)dwFileOffsetLow;
            MemoryMappedFileAccess access = (dwDesiredAccess & FILE_MAP_WRITE) != 0 ? MemoryMappedFileAccess.ReadWrite : MemoryMappedFileAccess.Read;
            // The accessor is not disposed: its view handle is handed out and released by its owner.
            MemoryMappedViewAccessor accessor = map.CreateViewAccessor(offset, dwNumberOfBytesToMap, access);
            return accessor.SafeMemoryMappedViewHandle;
        }

        /// <summary>
        /// Gets information about the current system.
        /// </summary>
        internal static void GetSystemInfo(out SYSTEM_INFO lpSystemInfo)
        {
            if (IsWindows)
            {
                NativeGetSystemInfo(out lpSystemInfo);
                return;
            }
            lpSystemInfo = new SYSTEM_INFO();
            lpSystemInfo.dwPageSize = Environment.SystemPageSize;
            lpSystemInfo.dwAllocationGranularity = Environment.SystemPageSize;
            lpSystemInfo.dwNumberOfProcessors = Environment.ProcessorCount;
        }

        /// <summary>
        /// Opens an existing named mutex.
        /// </summary>
        internal static SafeWaitHandle OpenMutex(int dwDesiredAccess, bool bInheritHandle, string lpName)
        {
            if (IsWindows)
            {
                return NativeOpenMutex(dwDesiredAccess, bInheritHandle, lpName);
            }
            return new SafeWaitHandle(IntPtr.Zero, false);
        }

        /// <summary>
        /// Opens an existing named event.
        /// </summary>
        internal static SafeWaitHandle OpenEvent(int dwDesiredAccess, bool bInheritHandle, string lpName)
        {
            if (IsWindows)
            {
                return NativeOpenEvent(dwDesiredAccess, bInheritHandle, lpName);
            }
            return new SafeWaitHandle(IntPtr.Zero, false);
        }

        private static SafeMemoryMappedFileHandle Keep(MemoryMappedFile map)
        {
            SafeMemoryMappedFileHandle handle = map.SafeMemoryMappedFileHandle;
            s_Maps.Add(handle, map);
            return handle;
        }

        private static SafeMemoryMappedFileHandle InvalidFileHandle()
        {
            // The handle types have no public constructor in the reference assemblies.
            return (SafeMemoryMappedFileHandle)Activator.CreateInstance(typeof(SafeMemoryMappedFileHandle),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { IntPtr.Zero, false }, null);
        }
    }
}
