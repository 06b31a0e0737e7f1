/*
 * Lets the installer pick an HTTPS server certificate from the local machine's personal store, or
 * make a new one, and returns its thumbprint. GetOrCreate offers every certificate there that has
 * a private key under the keys "1", "2" and so on, adds "n" for a new certificate, and asks the
 * user through IFeedback. The answer "n" resolves the fully qualified host name and builds a
 * certificate for it with CertificateBuilder. The new certificate gets a friendly name that no
 * listed certificate uses and is added to the store. Exists checks whether a thumbprint still
 * names such a certificate.
 */
namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography.X509Certificates;
    using Cng;

    internal class CertificateHelper
    {
        private readonly IFeedback m_Feedback;

        public CertificateHelper(IFeedback feedback)
        {
            m_Feedback = feedback;
        }

        /// <summary>
        /// Returns the chosen or created thumbprint, or an empty string when the host name lookup
        /// fails. The store stays open with write access for the whole call because a new
        /// certificate may be added, and the finally block closes it on every path.
        /// </summary>
        public string GetOrCreate()
        {
            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);

            try
            {
                // The keys are 1-based strings so they also serve as the menu answers. With three
                // matching certificates the keys are "1", "2" and "3", and certificates[choice]
                // maps an answer back to its certificate.
                var certificates = GetCertificatesWithPrivateKey(store)
                    .Select((cert, index) => new KeyValuePair<int, X509Certificate2>(index + 1, cert))
                    .ToDictionary(pair => pair.Key.ToString(), pair => pair.Value);

                // Each entry shows the friendly name, subject and thumbprint. The "n" entry is
                // added after them and is also the default answer.
                var userChoiceMap = certificates.ToDictionary(pair => pair.Key, pair => pair.Value.FriendlyName + " - " + pair.Value.Subject + " - " + pair.Value.Thumbprint);
                userChoiceMap.Add("n", Resources.Create_a_new_self_signed_certificate);

                m_Feedback.Info(Resources.You_have_selected_HTTPS_protocol_to_be_used_for_communication);
                m_Feedback.Info(Resources.To_enable_secure_communication_you_must_provide_a_server_certificate);

                string choice = m_Feedback.Choice(Resources.Choose_an_existing_certificate_from_the_list_below_or_generate_a_new_self_signed_certificate, userChoiceMap, defaultChoice: "n");

                if (choice == "n")
                {
                    string fullQualifiedHostName;
                    if (!TryGetFullQualifiedHostName(out fullQualifiedHostName))
                    {
                        return string.Empty;
                    }

                    string certhash;
                    return TryCreateUsingCng(certificates, store, fullQualifiedHostName, out certhash) ? certhash : string.Empty;
                }

                // Relies on Choice returning one of the offered keys, since any answer other than
                // "n" is looked up here directly.
                return certificates[choice].Thumbprint;
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Builds a certificate whose subject is the host name and renames it so its friendly name
        /// does not clash with the listed ones. The thumbprint is read before the certificate is
        /// added to the open store. Always returns true, and exceptions from CertificateBuilder or
        /// the store propagate to the caller.
        /// </summary>
        private static bool TryCreateUsingCng(IDictionary<string, X509Certificate2> certificates, X509Store store, string subjectName, out string certhash)
        {
            string friendlyName = Multiuser.Server.Common.ProductInfo.NameAndVersion;
            var certificate = CertificateBuilder.CreateCertificate(subjectName, friendlyName);
            certificate.FriendlyName = MakeUnique(friendlyName, certificates);
            certhash = certificate.Thumbprint;
            store.Add(certificate);
            return true;
        }

        /// <summary>
        /// Resolves the machine name through DNS to get the fully qualified name. A SocketException
        /// is reported through feedback and becomes false with a null name instead of propagating.
        /// </summary>
        private bool TryGetFullQualifiedHostName(out string fullQualifiedHostName)
        {
            try
            {
                fullQualifiedHostName = Dns.GetHostEntry(Environment.MachineName).HostName;
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                m_Feedback.Error(string.Format(Resources.Failed_to_get_full_qualified_host_name_0, ex.Message));
                fullQualifiedHostName = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the store itself and disposes it afterwards. The private overload builds an array
        /// before the store closes, so the returned certificates stay usable.
        /// </summary>
        public static IEnumerable<X509Certificate2> GetCertificatesWithPrivateKey()
        {
            using (var store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
            {
                store.Open(OpenFlags.ReadWrite);
                return GetCertificatesWithPrivateKey(store);
            }
        }

        private static IEnumerable<X509Certificate2> GetCertificatesWithPrivateKey(X509Store store)
        {
            return store.Certificates.Cast<X509Certificate2>().Where(c => c.HasPrivateKey).ToArray();
        }

        /// <summary>
        /// Appends _1, _2 and so on to the base name until it differs from every listed friendly
        /// name. For example, if "X" and "X_1" are taken, the result is "X_2". Only certificates
        /// that have a private key are checked.
        /// </summary>
        private static string MakeUnique(string friendlyName, IDictionary<string, X509Certificate2> certificates)
        {
            string friendlyNameBase = friendlyName;
            var counter = 1;
            var friendlyNames = new HashSet<string>(certificates.Values.Select(c => c.FriendlyName));
            while (friendlyNames.Contains(friendlyName))
            {
                friendlyName = string.Format("{0}_{1}", friendlyNameBase, counter);
                counter++;
            }

            return friendlyName;
        }

        /// <summary>
        /// Compares case-insensitively and only against certificates that have a private key, so a
        /// certificate that lacks its key counts as absent.
        /// </summary>
        public bool Exists(string certHash)
        {
            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);

            try
            {
                return GetCertificatesWithPrivateKey(store).Select(cert => cert.Thumbprint).Any(thumbprint => thumbprint.Equals(certHash, StringComparison.InvariantCultureIgnoreCase));
            }
            finally
            {
                store.Close();
            }
        }
    }
}
