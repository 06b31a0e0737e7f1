/*
 * Holds one DPAPI protector, created once per process, that the shared-key code uses to encrypt
 * and decrypt handshake data.
 */
using System.Reflection;
using System.Security.Cryptography;

namespace Siemens.Automation.Multiuser.AccessControl.SharedKey
{
    internal class DPAPIProvider
    {
        static readonly DPAPIProvider m_Instance = new DPAPIProvider();

        private DpapiDataProtector m_GetDpapiDataProtector;

        private DPAPIProvider()
        {
            // CurrentUser scope means only the same Windows user can unprotect the data, and both
            // sides must use this assembly name and the same purpose strings.
            m_GetDpapiDataProtector = new DpapiDataProtector(Assembly.GetExecutingAssembly().GetName().Name,
                "SecureAccessControlService", new string[] { "SecureCommunicationBetweenPortalOrProjectToAccessControl" })
                { Scope = DataProtectionScope.CurrentUser };
        }

        internal static DPAPIProvider Instance { get { return m_Instance; } }

        internal DpapiDataProtector GetDpapiDataProtector
        {
            get { return m_GetDpapiDataProtector; }
        }
    }
}
