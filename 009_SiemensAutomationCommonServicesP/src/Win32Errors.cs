/*
 * Names Win32 system error codes. Every value is below 65536, so each fits the low word that
 * IOExceptionHandler masks out of an IOException's HResult before comparing it.
 */
namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Win32 system error codes (winerror.h) used by <see cref="WinIOErrors"/>.
    /// </summary>
    internal static class Win32Errors
    {
        public const int ERROR_SUCCESS = 0;
        public const int ERROR_FILE_NOT_FOUND = 2;
        public const int ERROR_PATH_NOT_FOUND = 3;
        public const int ERROR_ACCESS_DENIED = 5;
        public const int ERROR_INVALID_HANDLE = 6;
        public const int ERROR_NOT_READY = 21;
        public const int ERROR_SHARING_VIOLATION = 32;
        /// <summary>
        /// A full disk can be reported as this code or as ERROR_DISK_FULL (112), so a check for a
        /// full disk needs both.
        /// </summary>
        public const int ERROR_HANDLE_DISK_FULL = 39;
        public const int ERROR_BAD_NETPATH = 53;
        public const int ERROR_NETWORK_BUSY = 54;
        public const int ERROR_DEV_NOT_EXIST = 55;
        public const int ERROR_ADAP_HDW_ERR = 57;
        public const int ERROR_BAD_NET_RESP = 58;
        public const int ERROR_UNEXP_NET_ERR = 59;
        public const int ERROR_NETNAME_DELETED = 64;
        public const int ERROR_NETWORK_ACCESS_DENIED = 65;
        public const int ERROR_BAD_DEV_TYPE = 66;
        public const int ERROR_BAD_NET_NAME = 67;
        public const int ERROR_TOO_MANY_NAMES = 68;
        public const int ERROR_TOO_MANY_SESS = 69;
        public const int ERROR_SHARING_PAUSED = 70;
        public const int ERROR_REQ_NOT_ACCEP = 71;
        public const int ERROR_DISK_FULL = 112;
        public const int ERROR_NEGATIVE_SEEK = 131;
        public const int ERROR_SEEK_ON_DEVICE = 132;
        public const int ERROR_UNRECOGNIZED_VOLUME = 1005;
        public const int ERROR_DISK_OPERATION_FAILED = 1127;
        public const int ERROR_DISK_RESET_FAILED = 1128;
        public const int ERROR_CANT_ACCESS_DOMAIN_INFO = 1351;
        public const int ERROR_DISK_CORRUPT = 1393;
        public const int ERROR_DEVICE_REMOVED = 1617;
    }
}
