/*
 * Creates a self-signed certificate whose private key ends up in the machine key store. A new
 * exportable RSA key is generated through CNG, the subject name is encoded as a name blob, and
 * CertCreateSelfSignCertificate signs a native certificate with that key. The key is then attached
 * to the native certificate context, so the X509Certificate2 built from it carries the private
 * key. That certificate is exported to PKCS#12 and re-imported with machine-level, persisted key
 * storage. The CNG key and the name blob are disposed when GetCertFromHandle returns, and later
 * steps use only the X509Certificate2.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Siemens.Automation.Portal.Server.Interactive.Installation.Cng
{
    public static class CertificateBuilder
    {
        private const string s_RsaAlgorithmName = "RSA";
        private const uint c_KeyLength = 2048u;
        /// <summary>
        /// Builds a new identifier on every read with empty Parameters (zero length, null pointer),
        /// so only the object identifier is passed as the signature algorithm of the self-signed
        /// certificate.
        /// </summary>
        private static CRYPT_ALGORITHM_IDENTIFIER Sha256AlgorithmIdentifier
        {
            get
            {
                CRYPT_ALGORITHM_IDENTIFIER result = default(CRYPT_ALGORITHM_IDENTIFIER);
                result.pszObjId = "1.2.840.113549.1.1.11";
                result.Parameters = default(CERT_BLOB);
                result.Parameters.cbData = 0;
                result.Parameters.pbData = IntPtr.Zero;
                return result;
            }
        }

        /// <summary>
        /// Returns the re-imported certificate, not the one built in memory; the friendly name is
        /// set on the in-memory one before it is exported.
        /// </summary>
        public static X509Certificate2 CreateCertificate(string subjectName, string friendlyName)
        {
            var certificate = GetCertFromHandle(subjectName);
            certificate.FriendlyName = friendlyName;
            return ReimportIntoMachineKeyStore(certificate);
        }

        private static X509Certificate2 GetCertFromHandle(string subjectName)
        {
            using (var Key = CreateKey())
            using (var nameBlobBuilder = CreateNameBlobBuilder(subjectName))
            {
                // The key must be attached to the native context before it is wrapped, so the
                // X509Certificate2 is built from a context that already refers to the private key.
                var certContextHandle = CreateUnmanagedCertificate(Key, nameBlobBuilder);
                AttachKeyToCertificate(Key, certContextHandle);
                return new X509Certificate2(certContextHandle);
            }
        }

        /// <summary>
        /// Exports with an empty password and re-imports with MachineKeySet and PersistKeySet, so
        /// the private key is written to the machine key store and kept after this object is
        /// released.
        /// </summary>
        private static X509Certificate2 ReimportIntoMachineKeyStore(X509Certificate2 certificate)
        {
            byte[] pkcs12 = certificate.Export(X509ContentType.Pkcs12, string.Empty);
            var empty = new SecureString();
            empty.Clear();
            return new X509Certificate2(pkcs12, empty, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);
        }

        private static CngKey CreateKey()
        {
            CngAlgorithm RSA = new CngAlgorithm(s_RsaAlgorithmName);
            CngKeyCreationParameters creationParameters = new CngKeyCreationParameters();
            // Export must be allowed, because ReimportIntoMachineKeyStore exports the private key
            // into PKCS#12.
            creationParameters.ExportPolicy = CngExportPolicies.AllowExport;
            // The Length property takes the 2048-bit key size as the raw bytes BitConverter
            // produces, in the machine's byte order.
            CngProperty length = new CngProperty("Length", BitConverter.GetBytes(c_KeyLength), CngPropertyOptions.None);
            creationParameters.Parameters.Add(length);
            // A null name creates an unnamed, ephemeral key rather than a named persisted one.
            return CngKey.Create(RSA, null, creationParameters);
        }

        private static BlobBuilder CreateNameBlobBuilder(string subjectName)
        {
            // The subject is inserted after cn= unchanged, so the result must parse as a
            // distinguished name; for example server01 becomes cn=server01, and its encoded
            // RawData goes into the blob.
            X500DistinguishedName x500DistinguishedName = new X500DistinguishedName($"cn={subjectName}");
            return new BlobBuilder(x500DistinguishedName.RawData);
        }

        /// <summary>
        /// Points the certificate at the CNG key through its unique container name and its provider
        /// name; the remaining numeric fields are all zero.
        /// </summary>
        private static CRYPT_KEY_PROV_INFO CreateCryptKeyProvInfo(CngKey key)
        {
            return new CRYPT_KEY_PROV_INFO
            {
                pwszContainerName = key.UniqueName,
                pwszProvName = key.Provider.Provider,
                dwProvType = 0,
                dwFlags = 0,
                cProvParam = 0,
                rgProvParam = IntPtr.Zero,
                dwKeySpec = 0
            };
        }

        private static IntPtr CreateUnmanagedCertificate(CngKey key, BlobBuilder nameBlobBuilder)
        {
            CRYPT_KEY_PROV_INFO cryptKeyProvInfo = CreateCryptKeyProvInfo(key);
            CRYPT_ALGORITHM_IDENTIFIER signatureAlgorithm = Sha256AlgorithmIdentifier;
            // Validity runs from the current UTC time to 365 days later, so it ends one calendar
            // date short of a full year when a leap day falls in between.
            SYSTEMTIME startTime = new SYSTEMTIME(DateTime.UtcNow);
            SYSTEMTIME end = new SYSTEMTIME(DateTime.UtcNow + TimeSpan.FromDays(365));
            using (SafeNCryptKeyHandle safeNCryptKeyHandle = key.Handle)
            {
                // The same name blob serves as both subject and issuer, which is what makes the
                // certificate self-signed.
                CERT_BLOB pSubjectIssuerBlob = nameBlobBuilder.CertBlob;
                return CertApi.CertCreateSelfSignCertificate(safeNCryptKeyHandle.DangerousGetHandle(), ref pSubjectIssuerBlob, 0u, ref cryptKeyProvInfo, ref signatureAlgorithm, ref startTime, ref end, out CERT_EXTENSIONS _);
            }
        }

        /// <summary>
        /// Stores the key handle on the certificate context as property 5, passing a
        /// CERT_KEY_CONTEXT, and throws CryptographicException with the Win32 error code if that
        /// fails.
        /// </summary>
        private static void AttachKeyToCertificate(CngKey key, IntPtr certContextHandle)
        {
            bool Success;
            int LastWin32Error;
            using (SafeNCryptKeyHandle keyHandle = key.Handle)
            {
                CERT_KEY_CONTEXT keyContext = CreateCertKeyContext(keyHandle);
                // The work sits in the finally block of a constrained region, so the property set
                // and the handle invalidation are not split by an asynchronous thread abort.
                RuntimeHelpers.PrepareConstrainedRegions();
                try
                {
                }
                finally
                {
                    const uint flags = 0u;
                    Success = CertApi.CertSetCertificateContextProperty(certContextHandle, 5u, flags, ref keyContext);
                    // Read right after the call, before any other call can overwrite the last
                    // error.
                    LastWin32Error = Marshal.GetLastWin32Error();
                    if (Success)
                    {
                        // After a successful set, the SafeNCryptKeyHandle is marked invalid, so
                        // disposing it does not release the native key that the certificate
                        // context now refers to.
                        keyHandle.SetHandleAsInvalid();
                    }
                }
            }
            // Thrown only after the using block ends, so on failure the handle is still released
            // normally first.
            if (!Success)
            {
                throw new CryptographicException(LastWin32Error);
            }
        }

        private static CERT_KEY_CONTEXT CreateCertKeyContext(SafeNCryptKeyHandle keyHandle)
        {
            return new CERT_KEY_CONTEXT
            {
                cbSize = Marshal.SizeOf(typeof(CERT_KEY_CONTEXT)),
                hNCryptKey = keyHandle.DangerousGetHandle(),
                dwKeySpec = uint.MaxValue
            };
        }
    }

    /// <summary>
    /// Sequential layout keeps the eight ushort fields in declaration order, so the struct passed
    /// by reference matches the native SYSTEMTIME.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SYSTEMTIME
    {
        internal ushort wYear;
        internal ushort wMonth;
        internal ushort wDayOfWeek;
        internal ushort wDay;
        internal ushort wHour;
        internal ushort wMinute;
        internal ushort wSecond;
        internal ushort wMilliseconds;

        /// <summary>
        /// Copies each component of the given time without conversion, so the UtcNow values from
        /// the caller are stored as UTC; DayOfWeek maps directly, Sunday 0 through Saturday 6, and
        /// every component fits a ushort.
        /// </summary>
        internal SYSTEMTIME(DateTime time)
        {
            wYear = (ushort)time.Year;
            wMonth = (ushort)time.Month;
            wDayOfWeek = (ushort)time.DayOfWeek;
            wDay = (ushort)time.Day;
            wHour = (ushort)time.Hour;
            wMinute = (ushort)time.Minute;
            wSecond = (ushort)time.Second;
            wMilliseconds = (ushort)time.Millisecond;
        }
    }
}
