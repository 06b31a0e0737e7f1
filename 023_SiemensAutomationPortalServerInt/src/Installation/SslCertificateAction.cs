/*
 * Picks an SSL certificate thumbprint and binds it with netsh to all IPv4 addresses on the
 * configured port. Install resolves the thumbprint through GetCerthash, passes it to the callback,
 * and then runs the add command of SslCertificateBindingAction. Uninstall runs only that action's
 * delete command. SslCertificateBindingAction hands both netsh command lines to ExternalAction and
 * reduces the thumbprint to hex digits first.
 */
using Siemens.Automation.Multiuser.Server.Common.Diagonstics;
using System;
using System.Linq;

namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    internal class SslCertificateAction : IInstallerAction
    {
        private readonly IFeedback m_Feedback;
        private readonly int m_Port;
        private readonly string m_CertHash;
        private readonly Action<string> m_CertHashChanged;
        private CertificateHelper m_CertificateHelper;

        public SslCertificateAction(IFeedback feedback, int port, string certHash, Action<string> certHashChanged)
        {
            m_Feedback = feedback;
            m_Port = port;
            m_CertHash = certHash;
            m_CertHashChanged = certHashChanged;
            m_CertificateHelper = new CertificateHelper(m_Feedback);
        }

        public bool Install()
        {
            m_Feedback.Info(Resources.Setting_up_SSL_certificates);
            using (m_Feedback.BeginScope())
            {
                // An empty result means no certificate could be obtained, or the user declined to
                // continue with an unknown thumbprint.
                var certHash = GetCerthash(m_CertHash);

                if (string.IsNullOrEmpty(certHash))
                {
                    m_Feedback.Error(Resources.Missing_certificate);
                    return false;
                }

                // The callback receives the resolved hash before binding, so it sees the new value
                // even when binding fails.
                m_CertHashChanged.Invoke(certHash);

                var bindAction = new SslCertificateBindingAction(m_Feedback, m_Port, certHash);
                if (bindAction.Install())
                {
                    m_Feedback.Success(Resources.SSL_certificates_successfully_added);
                    return true;
                }

                m_Feedback.Error(Resources.SSL_certificates_could_not_be_added);
                return false;
            }
        }

        /// <summary>
        /// There are three cases: with no thumbprint, CertificateHelper.GetOrCreate supplies one;
        /// an existing thumbprint is returned as is; an unknown one is returned only if the user
        /// agrees, with the prompt defaulting to yes, and otherwise becomes empty.
        /// </summary>
        private string GetCerthash(string certHash)
        {
            if (string.IsNullOrEmpty(certHash))
            {
                return m_CertificateHelper.GetOrCreate();
            }

            if (m_CertificateHelper.Exists(certHash))
            {
                return certHash;
            }
            else
            {
                m_Feedback.Warning(string.Format(Resources.Certificate_with_specified_thumbprint_0_can_not_be_found, certHash));
                if (m_Feedback.Decision(Resources.Do_you_want_to_proceed_anyway, defaultDecision: true))
                {
                    return certHash;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public bool Uninstall()
        {
            // The delete command needs only the port, so an empty hash is enough.
            var certhash = string.Empty;

            var bindAction = new SslCertificateBindingAction(m_Feedback, m_Port, certhash);

            return bindAction.Uninstall();
        }

        public bool HasUninstall => true;
    }

    internal class SslCertificateBindingAction : ExternalAction
    {
        public SslCertificateBindingAction(IFeedback feedback, int port, string certhash)
            : base(feedback, "netsh",
                   $"http add sslcert ipport=0.0.0.0:{port} certhash=\"{ToHexOnly(certhash)}\" appid={{EBB98BF3-C43B-4DDF-9B02-40D5D4AC854C}}",
                   $"http delete sslcert ipport=0.0.0.0:{port}",
                    performCheck: true)
        {
        }

        /// <summary>
        /// Removes every character other than 0-9, a-f and A-F, so ab 12:CD becomes ab12CD; null or
        /// empty input gives an empty string.
        /// </summary>
        private static string ToHexOnly(string certhash)
        {
            if (string.IsNullOrEmpty(certhash))
                return string.Empty;

            return new string(certhash.Where(Uri.IsHexDigit).ToArray());
        }
    }
}
