/*
 * Keeps one certificate per server Uri in memory, loaded once from an ICertificateStore and
 * written back after each change. A certificate that is replaced or dropped moves into an
 * in-memory set of marked certificates, and saving it again restores it. Only active certificates
 * are ever stored, so the marked set starts empty after a reload. Changes are announced through
 * CertificateAdded and CertificateMarkedForDeletionChanged.
 */
namespace Siemens.Automation.Multiuser.Administration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Siemens.Automation.Portal.Server.Administration;

    internal class CertificateManager : ICertificateManager
    {
        public CertificateManager(ICertificateStore certificateStore)
        {
            if (certificateStore == null)
            {
                throw new ArgumentNullException(nameof(certificateStore));
            }

            this.m_CertificateStore = certificateStore;
            // A null result counts as no certificates, and every Uri that occurs more than once is
            // dropped entirely rather than kept once: loading A and B for uri1 plus C for uri2
            // leaves only C.
            this.m_Certificates =
                (this.m_CertificateStore.LoadCertificates() ?? Enumerable.Empty<CertificateInfo>())
                .GroupBy(certificate => certificate.Uri)
                .Where(group => group.Count() == 1)
                .ToDictionary(group => group.Key, group => group.Single());
        }

        public event EventHandler<CertificateEventArgs> CertificateAdded;
        
        public event EventHandler<CertificateEventArgs> CertificateMarkedForDeletionChanged;

        public IEnumerable<CertificateInfo> AllCertificates
        {
            get
            {
                // Union also removes duplicates by equality, so a certificate that is both active
                // and marked is listed once.
                return this.m_Certificates.Values.Union(this.m_CertificatesMarkedForDeletion);
            }
        }

        public IEnumerable<CertificateInfo> CertificatesMarkedForDeletion
        {
            get
            {
                return this.m_CertificatesMarkedForDeletion;
            }
        }
        
        public CertificateInfo GetCertificate(Uri serverUri)
        {
            // Returns null for an unknown Uri; the dictionary rejects a null Uri with
            // ArgumentNullException.
            if (this.m_Certificates.ContainsKey(serverUri))
            {
                return this.m_Certificates[serverUri];
            }

            return null;
        }

        public void SaveCertificate(CertificateInfo newCertificate)
        {
            if (newCertificate == null)
            {
                throw new ArgumentNullException(nameof(newCertificate));
            }

            var uri = newCertificate.Uri;
            var outdatedCertificate = this.GetCertificate(uri);
            // Saving the certificate that is already active does nothing: no event and no write to
            // the store.
            if (newCertificate.Equals(outdatedCertificate))
            {
                return;
            }

            // The certificate was marked earlier, so it is restored and reported as a marking
            // change instead of as a new certificate.
            if (this.m_CertificatesMarkedForDeletion.Contains(newCertificate))
            {
                if (outdatedCertificate == null)
                {
                    this.m_Certificates[newCertificate.Uri] = newCertificate;
                    this.m_CertificatesMarkedForDeletion.Remove(newCertificate);
                    this.CertificateMarkedForDeletionChanged?.Invoke(this, new CertificateEventArgs(newCertificate));
                }
                else
                {
                    // The current certificate for this Uri is marked first; that call writes the
                    // store and raises its own event before the restored one takes its place, so
                    // the store is written twice on this path.
                    this.MarkCertificateForDeletion(uri);
                    this.m_Certificates[newCertificate.Uri] = newCertificate;
                    this.m_CertificatesMarkedForDeletion.Remove(newCertificate);
                    this.CertificateMarkedForDeletionChanged?.Invoke(this, new CertificateEventArgs(newCertificate));
                }
            }
            else
            {
                if (outdatedCertificate != null)
                {
                    // A different certificate for the same Uri is moved to the marked set rather
                    // than overwritten, so it stays visible in AllCertificates.
                    this.MarkCertificateForDeletion(uri);
                }

                this.m_Certificates[newCertificate.Uri] = newCertificate;
                this.CertificateAdded?.Invoke(this, new CertificateEventArgs(newCertificate));
            }

            this.SaveCertificates();
        }

        public void MarkCertificateForDeletion(Uri serverUri)
        {
            if (serverUri == null)
            {
                throw new ArgumentNullException(nameof(serverUri));
            }

            // An unknown Uri is ignored without writing the store or raising an event.
            if (this.m_Certificates.ContainsKey(serverUri))
            {
                CertificateInfo removedCertificate = this.m_Certificates[serverUri];
                this.m_Certificates.Remove(serverUri);
                this.m_CertificatesMarkedForDeletion.Add(removedCertificate);
                this.SaveCertificates();
                this.CertificateMarkedForDeletionChanged?.Invoke(this, new CertificateEventArgs(removedCertificate));
            }
        }

        private void SaveCertificates()
        {
            // Only active certificates are written, and any that equals a marked certificate is
            // filtered out as well.
            this.m_CertificateStore.SaveCertificates(this.m_Certificates.Values.Where(c => !this.m_CertificatesMarkedForDeletion.Contains(c)));
        }

        private readonly ICertificateStore m_CertificateStore;
        private readonly IDictionary<Uri, CertificateInfo> m_Certificates;
        private readonly ISet<CertificateInfo> m_CertificatesMarkedForDeletion = new HashSet<CertificateInfo>();
    }
}
