/*
 * Gives internal names to Windows I/O error codes, most taken from the Win32Errors constants so
 * each member holds the raw system code. None maps to the success code. Casting a raw code to this
 * enum works for any integer, so a code with no member still converts but matches no name.
 */
namespace Siemens.Automation.CommonServices.ProjectDelta
{
    internal enum WinIOErrors
    {
        None = Win32Errors.ERROR_SUCCESS,
        FileNotFound = Win32Errors.ERROR_FILE_NOT_FOUND,
        ErrorPathNotFound = Win32Errors.ERROR_PATH_NOT_FOUND,
        UnauthorizedAccess = Win32Errors.ERROR_ACCESS_DENIED,
        InvalidHandle = Win32Errors.ERROR_INVALID_HANDLE,
        DeviceNotReady = Win32Errors.ERROR_NOT_READY,
        UnrecognizedVolume = Win32Errors.ERROR_UNRECOGNIZED_VOLUME,
        /// <summary>
        /// Set as a literal number rather than a Win32Errors constant, as are PathTooLong and
        /// Security.
        /// </summary>
        InvalidFile = 1006,
        DeviceRemoved = Win32Errors.ERROR_DEVICE_REMOVED,
        DiskFull = Win32Errors.ERROR_DISK_FULL,
        NegativeSeek = Win32Errors.ERROR_NEGATIVE_SEEK,
        SeekOnDeviceFailed = Win32Errors.ERROR_SEEK_ON_DEVICE,
        DiskOperationFailed = Win32Errors.ERROR_DISK_OPERATION_FAILED,
        DiskResetFailed = Win32Errors.ERROR_DISK_RESET_FAILED,
        DiskCorrupt = Win32Errors.ERROR_DISK_CORRUPT,
        SharingViolation = Win32Errors.ERROR_SHARING_VIOLATION,
        HandleDiskFull = Win32Errors.ERROR_HANDLE_DISK_FULL,
        BadNetworkPath = Win32Errors.ERROR_BAD_NETPATH,
        NetworkBusy = Win32Errors.ERROR_NETWORK_BUSY,
        DeviceDoesNotExist = Win32Errors.ERROR_DEV_NOT_EXIST,
        AdapterHardwareError = Win32Errors.ERROR_ADAP_HDW_ERR,
        BadNetworkResponse = Win32Errors.ERROR_BAD_NET_RESP,
        UnexpectedNetworkError = Win32Errors.ERROR_UNEXP_NET_ERR,
        NetworkNameDeleted = Win32Errors.ERROR_NETNAME_DELETED,
        NetworkAccessDenied = Win32Errors.ERROR_NETWORK_ACCESS_DENIED,
        BadDeviceType = Win32Errors.ERROR_BAD_DEV_TYPE,
        BadNetworkName = Win32Errors.ERROR_BAD_NET_NAME,
        NameLimitExceeded = Win32Errors.ERROR_TOO_MANY_NAMES,
        SessionsLimitExceeded = Win32Errors.ERROR_TOO_MANY_SESS,
        SharingPaused = Win32Errors.ERROR_SHARING_PAUSED,
        RemoteRequestDenied = Win32Errors.ERROR_REQ_NOT_ACCEP,
        PathTooLong = 206,
        Security = 5386,
        CantAccessDomainInfo = Win32Errors.ERROR_CANT_ACCESS_DOMAIN_INFO
    }
}
