/*
 * Kinds of recorded change; Unknown is 0, the default of an unset value.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public enum ChangeType
    {
        Unknown = 0,
        User = 1,
        Create = 2,
        Delete = 3,
        Edit = 4
    }
}
