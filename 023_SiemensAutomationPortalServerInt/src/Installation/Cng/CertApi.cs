using System;
using System.Runtime.InteropServices;

namespace Siemens.Automation.Portal.Server.Interactive.Installation.Cng
{
    /// <summary>
    /// The CryptoAPI functions (crypt32.dll) that CertificateBuilder calls.
    /// </summary>
    internal static class CertApi
    {
        /// <summary>
        /// Creates a self-signed certificate for the key (an NCrypt key handle) and returns its
        /// certificate context (PCCERT_CONTEXT), or IntPtr.Zero on failure.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true)]
        internal static extern IntPtr CertCreateSelfSignCertificate(
            IntPtr hCryptProvOrNCryptKey,
            ref CERT_BLOB pSubjectIssuerBlob,
            uint dwFlags,
            ref CRYPT_KEY_PROV_INFO pKeyProvInfo,
            ref CRYPT_ALGORITHM_IDENTIFIER pSignatureAlgorithm,
            ref SYSTEMTIME pStartTime,
            ref SYSTEMTIME pEndTime,
            out CERT_EXTENSIONS pExtensions);

        /// <summary>
        /// Sets a property of a certificate context; with CERT_KEY_CONTEXT_PROP_ID (5) the key
        /// the certificate uses.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool CertSetCertificateContextProperty(
            IntPtr pCertContext,
            uint dwPropId,
            uint dwFlags,
            ref CERT_KEY_CONTEXT pvData);
    }

    /// <summary>
    /// CRYPT_DATA_BLOB / CERT_NAME_BLOB: a length and a pointer to the bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CERT_BLOB
    {
        internal uint cbData;
        internal IntPtr pbData;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct CRYPT_ALGORITHM_IDENTIFIER
    {
        [MarshalAs(UnmanagedType.LPStr)]
        internal string pszObjId;
        internal CERT_BLOB Parameters;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct CRYPT_KEY_PROV_INFO
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string pwszContainerName;
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string pwszProvName;
        internal uint dwProvType;
        internal uint dwFlags;
        internal uint cProvParam;
        internal IntPtr rgProvParam;
        internal uint dwKeySpec;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct CERT_EXTENSIONS
    {
        internal uint cExtension;
        internal IntPtr rgExtension;
    }

    /// <summary>
    /// CERT_KEY_CONTEXT with the NCrypt key handle member of its union.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CERT_KEY_CONTEXT
    {
        internal int cbSize;
        internal IntPtr hNCryptKey;
        internal uint dwKeySpec;
    }

    /// <summary>
    /// Holds bytes in unmanaged memory as a CERT_BLOB for as long as it is not disposed.
    /// </summary>
    internal sealed class BlobBuilder : IDisposable
    {
        private IntPtr m_Data;
        private readonly int m_Length;

        internal BlobBuilder(byte[] data)
        {
            m_Length = data.Length;
            m_Data = Marshal.AllocHGlobal(m_Length);
            Marshal.Copy(data, 0, m_Data, m_Length);
        }

        internal CERT_BLOB CertBlob => new CERT_BLOB { cbData = (uint)m_Length, pbData = m_Data };

        public void Dispose()
        {
            if (m_Data != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(m_Data);
                m_Data = IntPtr.Zero;
            }
        }
    }
}
