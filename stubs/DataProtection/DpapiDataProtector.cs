// Stand-in for System.Security.Cryptography.DpapiDataProtector (System.Security.dll): Mono has the
// type in its reference API but not in its runtime, so 015's SharedKey/DPAPIProvider.cs would fail
// with TypeLoadException. This class has the same name in the namespace of DPAPIProvider, which
// therefore binds to it without a change, and does what the framework's class does: the purposes
// (application name, primary and specific purposes) are hashed by DataProtector and the hash is
// the entropy of ProtectedData.Protect/Unprotect in the chosen scope. ProtectedData is DPAPI on
// Windows; under Mono it keeps a key pair per user (CurrentUser scope) in
// ~/.config/.mono/keypairs, readable only by that user. So data protected by one process can be
// unprotected only by a process of the same account with the same purposes; anything else throws
// CryptographicException, as DPAPI does.
using System.Security.Cryptography;

namespace Siemens.Automation.Multiuser.AccessControl.SharedKey
{
    public sealed class DpapiDataProtector : DataProtector
    {
        public DpapiDataProtector(string appName, string primaryPurpose, params string[] specificPurpose)
            : base(appName, primaryPurpose, specificPurpose)
        {
        }

        public DataProtectionScope Scope { get; set; }

        protected override bool PrependHashedPurposeToPlaintext => false;

        public override bool IsReprotectRequired(byte[] encryptedData) => false;

        protected override byte[] ProviderProtect(byte[] userData) => ProtectedData.Protect(userData, GetHashedPurpose(), Scope);

        protected override byte[] ProviderUnprotect(byte[] encryptedData) => ProtectedData.Unprotect(encryptedData, GetHashedPurpose(), Scope);
    }
}
