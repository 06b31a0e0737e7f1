/*
 * Checks during installation whether the TCP ports the server needs already have active listeners.
 * The constructor fixes the port list once. Install reads the current listeners, reports any
 * overlap through the feedback sink and returns the user's choice to go on. There is nothing to
 * undo on uninstall.
 */
using Siemens.Automation.Multiuser.Communication.Common.Binding;
using System.Linq;
using System.Net.NetworkInformation;
using Siemens.Automation.Portal.Server.Host.Configuration;

namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    internal class CheckPortAvailabilityAction : IInstallerAction
    {
        private readonly IFeedback m_Feedback;
        private readonly int[] m_RequiredPorts;

        public CheckPortAvailabilityAction(IFeedback feedback, int port, BindingType binding, ResourceLimits resourceLimits)
        {
            m_Feedback = feedback;

            // For BasicIpBinding the main port is followed by one port per allowed running
            // project. For example, port 8000 with MaxRunningProjects 3 gives 8000, 8001, 8002 and
            // 8003; other bindings need only the given port.
            m_RequiredPorts = binding == BindingType.BasicIpBinding
                ? new[] {port}
                    .Concat(Enumerable.Range(port + 1, resourceLimits.MaxRunningProjects))
                    .ToArray()
                : new[] {port};
        }

        public bool Install()
        {
            int[] conflictPorts;
            try
            {
                conflictPorts = GetConflicts();
            }
            catch (NetworkInformationException e)
            {
                m_Feedback.Error(string.Format(Resources.Failed_to_retrieve_information_abot_currently_active_listeners_Details_0, e.Message));
                m_Feedback.Warning(Resources.Unable_to_ensure_that_required_ports_are_not_in_use);
                // When listeners can't be read, errors are reported but true is returned, so
                // installation continues without the check.
                return true;
            }

            if (!conflictPorts.Any())
                return true;

            // The list is consecutive whenever it has more than one port, so the first and last
            // elements describe the whole range.
            var strPort = m_RequiredPorts.Length > 1
                ? $"range [{m_RequiredPorts[0]}-{m_RequiredPorts[m_RequiredPorts.Length - 1]}]"
                : $"[{m_RequiredPorts[0]}]";
            
            m_Feedback.Error(string.Format(Resources.Following_port_0_is_required_by_service, strPort));
            m_Feedback.Error(string.Format(Resources.There_are_currently_active_listeners_on_ports_0, string.Join(", ", conflictPorts)));
            m_Feedback.Error(Resources
                .For_more_information_about_applications_or_services_using_these_ports_use_netsh_command);
            m_Feedback.Error(
                Resources.It_is_recommended_to_repeat_installation_with_differnet_port_number);
            // The result is the user's answer, with true as the default.
            return m_Feedback.Decision(Resources.Do_you_want_to_proceed_anyway, true);
        }

        private int[] GetConflicts()
        {
            // The same port may be listened on at several addresses, so ports are reduced to
            // distinct numbers.
            var activeLisenters = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Select(listener => listener.Port)
                .Distinct();

            return m_RequiredPorts.Intersect(activeLisenters).ToArray();
        }

        public bool Uninstall()
        {
           // The check changes nothing, so there is nothing to revert.
           return true;
        }

        public bool HasUninstall => false;
    }
}
