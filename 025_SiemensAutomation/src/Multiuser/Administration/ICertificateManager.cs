using System;
using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Administration
{
   /// <summary>
   /// Provides functions to manage the certificates.
   /// </summary>
   public interface ICertificateManager
   {
      /// <summary>
      /// Gets all certificates.
      /// </summary>
      IEnumerable<CertificateInfo> AllCertificates { get; }

      /// <summary>
      /// Gets all certificates which are marked for deletion.
      /// </summary>
      IEnumerable<CertificateInfo> CertificatesMarkedForDeletion { get; }


      /// <summary>
      /// Gets the certificate belonging to a server address.
      /// </summary>
      /// <param name="serverUri">The server address.</param>
      /// <returns>The certificate info.</returns>
      CertificateInfo GetCertificate(Uri serverUri);


      /// <summary>
      /// Saves the certificate.
      /// </summary>
      /// <param name="newCertificate">The new certificate info.</param>
      void SaveCertificate(CertificateInfo newCertificate);

      /// <summary>
      /// Marks certificate for deletion.
      /// </summary>
      /// <param name="serverUri">The server URI.</param>
      void MarkCertificateForDeletion(Uri serverUri);

      /// <summary>
      /// This event gets fired when a certificate is added.
      /// </summary>
      event EventHandler<CertificateEventArgs> CertificateAdded;
      
      /// <summary>
      /// This event gets fired when a certificates marked for deletion has changed
      /// </summary>
      event EventHandler<CertificateEventArgs> CertificateMarkedForDeletionChanged;
   }
}
