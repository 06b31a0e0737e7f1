namespace Siemens.Automation.Multiuser.Administration
{
    using System;
    
    /// <summary>
    /// Event arguments for certificate events.
    /// </summary>
    public class CertificateEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the certificate.
        /// </summary>
        public CertificateInfo Certificate { get; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateEventArgs" /> class.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <exception cref="System.ArgumentNullException">certificate</exception>
        public CertificateEventArgs(CertificateInfo certificate)
        {
            // Null is rejected, so handlers can always read Certificate.
            if (certificate == null)
            {
                throw new ArgumentNullException(nameof(certificate));
            }

            this.Certificate = certificate;
        }
    }
}
