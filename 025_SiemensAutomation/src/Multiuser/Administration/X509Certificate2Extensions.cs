using System;
using System.Security.Cryptography.X509Certificates;

namespace Siemens.Automation.Multiuser.Administration
{
    /// <summary>
    /// Some extension methods for the <see cref="X509Certificate2"/>
    /// </summary>
    public static class X509Certificate2Extensions
    {
        /// <summary>
        /// Converts a <see cref="X509Certificate2"/> into a <see cref="CertificateInfo"/>.
        /// </summary>
        /// <param name="certificate">The <see cref="X509Certificate2"/>.</param>
        /// <param name="serverUri">The uri of the server.</param>
        /// <returns>A <see cref="CertificateInfo"/></returns>
        public static CertificateInfo ToCertificateInfo(
            this X509Certificate2 certificate,
            Uri serverUri)
        {
            // Both arguments are required because the result must carry a server Uri as well as
            // certificate data.
            if (certificate == null)
            {
                throw new ArgumentNullException(nameof(certificate));
            }

            if (serverUri == null)
            {
                throw new ArgumentNullException(nameof(serverUri));
            }

            // Copies only subject, expiry and thumbprint; the certificate itself is not kept.
            return new CertificateInfo(
                serverUri,
                certificate.Subject,
                certificate.NotAfter,
                certificate.Thumbprint);
        }
    }
}
