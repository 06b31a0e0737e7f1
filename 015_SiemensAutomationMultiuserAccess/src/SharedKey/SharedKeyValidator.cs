/*
 * Runs the shared-key handshake: the client fetches the server's plaintext, encrypts it with DPAPI
 * and sends it back; the server decrypts it and compares it with its own copy, both sides using
 * ASCII encoding.
 */
using System.Text;
using Siemens.Automation.Multiuser.AccessControl.Proxies;

namespace Siemens.Automation.Multiuser.AccessControl.SharedKey
{
    internal static class SharedKeyValidator
    {
        internal static bool IsAccessControlValidClient(IAccessControlProxy accessControlProxy)
        {
            byte[] accessControlEncryptedData = EncryptServerData(accessControlProxy.GetServerSecureData());
            return !accessControlEncryptedData.Equals(null) && accessControlProxy.IsValidClient(accessControlEncryptedData);
        }

        private static byte[] EncryptServerData(string serverData)
        {
            byte[] bytesServerData = Encoding.ASCII.GetBytes(serverData);
            return DPAPIProvider.Instance.GetDpapiDataProtector.Protect(bytesServerData);
        }

        /// <summary>
        /// Unprotect throws on a blob that a matching protector did not produce, so such input
        /// surfaces as an exception rather than false.
        /// </summary>
        internal static bool IsValidClient(byte[] encryptedData)
        {
            byte[] clientData = DPAPIProvider.Instance.GetDpapiDataProtector.Unprotect(encryptedData);
            string clientDataString = Encoding.ASCII.GetString(clientData);
            return SharedKeyDataProvider.GetServerData == clientDataString;
        }
    }
}
