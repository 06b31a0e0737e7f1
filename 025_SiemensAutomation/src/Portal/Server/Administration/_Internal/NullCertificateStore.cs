/*
 * Certificate store that persists nothing: saves are ignored, and loads always return an empty
 * sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Multiuser.Administration;

namespace Siemens.Automation.Portal.Server.Administration._Internal
{
    public class NullCertificateStore : ICertificateStore
    {
        public void SaveCertificates(IEnumerable<CertificateInfo> certificates)
        {
        }

        public IEnumerable<CertificateInfo> LoadCertificates()
        {
            return Enumerable.Empty<CertificateInfo>();
        }
    }
}
