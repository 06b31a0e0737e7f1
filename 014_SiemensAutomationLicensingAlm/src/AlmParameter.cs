/*
 * Key names for the optional grant, free and search parameters. AlmSession writes each name
 * through ToString as an XML attribute or clause name, so spelling and case reach the request
 * unchanged.
 */
namespace Siemens.Automation.Licensing.Alm
{
    public enum GrantParameterNames
    {
        COUNT = 0,
        LOGON_STATION = 1,
        USER_SID = 2,
        USER_NAME = 3,
        PARENT_WND = 4,
        FLAGS = 5,
        pclist = 6
    }

    public enum FreeParameterNames
    {
        COUNT = 0
    }

    public enum SearchParameterNames
    {
        product,
        text,
        type,
        state,
        user,
        licensekey,
        version_min,
        version_max,
        version_less,
        serialid
    }
}
