using System;
using System.IO;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Turns an I/O error into the project delta exception that names it.
    /// </summary>
    internal static class IOExceptionHandler
    {
        public static Exception DecodeIOException(IOException exception)
        {
            // The low word of the HRESULT carries the Win32 error code.
            switch ((WinIOErrors)(exception.HResult & 0xFFFF))
            {
                case WinIOErrors.DiskFull:
                case WinIOErrors.HandleDiskFull:
                    return new DiskFullException(exception.Message, exception);
                default:
                    return new ProjectDeltaException(exception.Message, exception);
            }
        }
    }
}
