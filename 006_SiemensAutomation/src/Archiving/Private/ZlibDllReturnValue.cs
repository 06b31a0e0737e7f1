namespace Siemens.Automation.Archiving.Private
{
    /// <summary>
    /// Negative return codes of the native library: zlib's Z_* errors and minizip's UNZ_*/ZIP_*
    /// codes, with the values both libraries define.
    /// </summary>
    internal enum ZlibDllReturnValue
    {
        Errno = -1,
        StreamError = -2,
        DataError = -3,
        MemError = -4,
        BufError = -5,
        VersionError = -6,
        EndOfList = -100,
        ParamError = -102,
        BadZipFile = -103,
        InternalError = -104,
        CrcError = -105
    }
}
