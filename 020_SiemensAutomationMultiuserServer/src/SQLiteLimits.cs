/*
 * Upper bound on the number of parameters one SQLite statement can bind.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal static class SQLiteLimits
    {
        public const int MaximumQueryParameterCount = 999;
    }
}
