namespace Siemens.Automation.Multiuser.Administration
{
    /// <summary>
    /// Custom requests data keys used for the communication between client and
    /// server.
    /// </summary>
    internal static class CustomDataKeys
    {
        /// <summary>
        /// Key under which the project version is exchanged in custom request data; client and
        /// server must use the same string.
        /// </summary>
        internal static string ProjectVersion
        {
            get
            {
                return "ProjectVersion";
            }
        }
    }
}
