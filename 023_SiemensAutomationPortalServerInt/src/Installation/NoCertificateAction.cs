using Siemens.Automation.Multiuser.Communication.Common.Binding;

namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    /// <summary>
    /// The certificate step of a binding that needs no certificate (every binding but https):
    /// it only says so; there is nothing to bind or to remove.
    /// </summary>
    internal class NoCertificateAction : IInstallerAction
    {
        private readonly IFeedback m_Feedback;
        private readonly BindingType m_Binding;

        public NoCertificateAction(IFeedback feedback, BindingType binding)
        {
            m_Feedback = feedback;
            m_Binding = binding;
        }

        public bool Install()
        {
            m_Feedback.Info(string.Format(Resources.Protocol_0_uses_no_certificate, m_Binding.ToScheme()));
            return true;
        }

        public bool Uninstall()
        {
            return true;
        }

        public bool HasUninstall => false;
    }
}
