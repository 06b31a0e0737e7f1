namespace Siemens.Automation.Multiuser.Server.Common.Configuration
{
    /// <summary>
    /// The switch for the database-backed access control (the access-control server process and
    /// its role providers). It is off: roles come from the repository folder's access rules.
    /// </summary>
    public static class AccessControlFeatureSet
    {
        public static bool IsEnabled()
        {
            return false;
        }
    }
}
