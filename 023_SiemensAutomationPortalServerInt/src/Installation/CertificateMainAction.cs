/*
 * Chooses the certificate step for the selected binding. HTTPS gets an SslCertificateAction built
 * from the port, the current thumbprint and a callback for a changed thumbprint, and every other
 * binding gets a NoCertificateAction. Install, Uninstall and HasUninstall all forward to that
 * single action, which is fixed at construction.
 */
namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    using System;
    using Multiuser.Communication.Common.Binding;

    internal class CertificateMainAction : IInstallerAction
    {
        private readonly IInstallerAction m_InstallerAction;

        public CertificateMainAction(IFeedback feedback, BindingType binding, int port, string certHash, Action<string> certHashChanged)
        {
            IInstallerAction action;
            if (binding != BindingType.Https)
            {
                action = new NoCertificateAction(feedback, binding);
            }
            else
            {
                action = new SslCertificateAction(feedback, port, certHash, certHashChanged);
            }
            m_InstallerAction = action;
        }

        public bool Install()
        {
            return m_InstallerAction.Install();
        }

        public bool Uninstall()
        {
            return m_InstallerAction.Uninstall();
        }

        public bool HasUninstall
        {
            get { return m_InstallerAction.HasUninstall; }
        }
    }
}
