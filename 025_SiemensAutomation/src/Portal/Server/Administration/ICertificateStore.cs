using System.Collections.Generic;
using Siemens.Automation.Multiuser.Administration;

namespace Siemens.Automation.Portal.Server.Administration
{
   /// <summary>
   /// Persists certificate infos. The certificate manager is expected to use it for loading and
   /// saving its full certificate list.
   /// </summary>
   public interface ICertificateStore
   {
      /// <summary>
      /// Saves the certificates.
      /// </summary>
      /// <param name="certificates">The certificates.</param>
      void SaveCertificates(IEnumerable<CertificateInfo> certificates);

      /// <summary>
      /// Loads the certificates.
      /// </summary>
      IEnumerable<CertificateInfo> LoadCertificates();
   }
}
