using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace Siemens.Automation.Portal.Project.Server
{
    internal static class NativeMethods
    {
        [DllImport("kernel32.dll", EntryPoint = "MoveFileExW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool MoveFileExW(string existingFileName, string newFileName, int flags);

        /// <summary>
        /// Moves a file or directory (kernel32 MoveFileEx). Where kernel32 does not exist (Mono on
        /// Linux) the move is done by the managed file API, and its failure is reported as a
        /// Win32Exception like a failed MoveFileEx.
        /// </summary>
        internal static bool MoveFileEx(string existingFileName, string newFileName, int flags)
        {
            try
            {
                return MoveFileExW(existingFileName, newFileName, flags);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                try
                {
                    if (Directory.Exists(existingFileName)) Directory.Move(existingFileName, newFileName); else File.Move(existingFileName, newFileName);
                    return true;
                }
                catch (Exception moveError) when (moveError is IOException || moveError is UnauthorizedAccessException)
                {
                    throw new Win32Exception(moveError.HResult & 0xFFFF, moveError.Message);
                }
            }
        }
    }
}
