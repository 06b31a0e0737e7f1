/*
 * Supplies the fixed plaintext that both sides of the shared-key check compare.
 */
namespace Siemens.Automation.Multiuser.AccessControl.SharedKey
{
    internal static class SharedKeyDataProvider
    {
        internal static string GetServerData { get { return "AccessControlSharedKey"; } }
    }
}
