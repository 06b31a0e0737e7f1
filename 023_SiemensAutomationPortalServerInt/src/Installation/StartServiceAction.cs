/*
 * Starts the service and, when it runs, lists the URIs at which the server can be reached; on
 * uninstall it stops the service. ServiceInstallHelper does the work and writes the messages.
 */
using Siemens.Automation.Multiuser.Communication.Common.Binding;
using Siemens.Automation.Multiuser.Server.Common.Diagonstics;
using Siemens.Automation.Multiuser.Server.Common.Hosting;

namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    internal class StartServiceAction : IInstallerAction
    {
        private readonly IFeedback m_Feedback;
        private readonly BindingType m_BindingType;
        private readonly int m_Port;
        private readonly ServiceInstallHelper m_ServiceInstallHelper;

        public StartServiceAction(IFeedback feedback, BindingType bindingType, int port)
        {
            m_Feedback = feedback;
            m_BindingType = bindingType;
            m_Port = port;
            m_ServiceInstallHelper = new ServiceInstallHelper(feedback);
        }

        /// <summary>
        /// Always reports success, even when Start returns 1; a failure shows only in the messages
        /// ServiceInstallHelper wrote.
        /// </summary>
        public bool Install()
        {
            var exitCode = m_ServiceInstallHelper.Start();
            if (exitCode == 0)
                PrintUris();
            return true;
        }

        private void PrintUris()
        {
            m_Feedback.Info(Resources.Server_can_be_accessed_using_following_URIs);

            // HostBox.GetUriLines builds the lines from the binding type and port, and each line
            // is written as its own message.
            var urlLines = HostBox.GetUriLines(m_BindingType, m_Port);
            foreach (var ul in urlLines)
                m_Feedback.Info(ul);
        }

        /// <summary>
        /// True when Stop returns 0, which includes a service that was not running; a missing
        /// service or a declined confirmation gives false.
        /// </summary>
        public bool Uninstall()
        {
            var exitCode = m_ServiceInstallHelper.Stop();
            return exitCode == 0;
        }

        public bool HasUninstall=>true;
    }
}
