/*
 * Hosts the project repository service with two endpoints, the repository contract and the
 * security contract, on the configured binding and port. When the access-control feature is
 * enabled, Open starts the access-control server process after the base host opens and records its
 * port and the server's localhost URI in the shared access-control settings. Close stops that
 * process before closing the base host. The feature flag is read again in each call.
 */
using log4net;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Multiuser.Communication.Common.Binding;
using Siemens.Automation.Multiuser.Server.Common.Configuration;
using Siemens.Automation.Multiuser.Server.Common.Hosting;
using Siemens.Automation.Portal.Server.Host.Configuration;
using Siemens.Automation.Portal.Server.Host.ProcessManagement;
using Siemens.Automation.Portal.Server.ServiceContract;
using System;
using System.ServiceModel.Description;

namespace Siemens.Automation.Portal.Server.Host
{
    sealed class RepositoryHostBox : HostBox
    {
        readonly AccessControlServerSettings m_AccessControlServerSettings;
        readonly IAccessControlProcessManager m_ProcessManager;
        readonly ServerSettings m_Settings;

        public RepositoryHostBox(IProjectRepositoryContract serviceInstance, IServiceBehavior[] behaviors, ServerSettings settings, AccessControlServerSettings accessControlServerSettings, BindingFactory bindingFactory, ILog log, IAccessControlProcessManager processManager)
            : base(MapSettingsToHostConfig(settings), serviceInstance, behaviors, bindingFactory.GetBindingFromType(settings.BindingType), log)
        {
            m_ProcessManager = processManager;
            m_AccessControlServerSettings = accessControlServerSettings;
            m_Settings = settings;
        }

        /// <summary>
        /// Both endpoints share one host path and port; only their contract paths differ, all taken
        /// from PathProvider.
        /// </summary>
        private static HostConfig MapSettingsToHostConfig(ServerSettings settings)
        {
            return new HostConfig(
                    bindingType: settings.BindingType,
                    portNumber: settings.ServerPortNumber,
                    hostPath: PathProvider.GetRepositoryHostPath(),
                    endpoints: new[]
                    {
                        new Endpoint(typeof(IProjectRepositoryContract), PathProvider.GetRepositoryContractPath()),
                        new Endpoint(typeof(IPortalSecurityContract), PathProvider.GetRepositorySecurityContractPath())
                    },
                    isDebugMode: settings.EnableDebugLog);


        }

        public override void Open()
        {
            base.Open();
            // Add authentication server stuff
            if (!AccessControlFeatureSet.IsEnabled()) return;
            
            // The port returned by StartProcess is what gets stored as
            // AccessControlServerPortNumber below.
            var authServerPort = m_ProcessManager.StartProcess();
            // The URI uses the Windows-auth HTTP binding's scheme with this server's own port and
            // host "localhost", whatever binding the host itself uses.
            var uri = GetUri(BindingType.HttpWindowsAuthBinding.ToScheme(), m_Settings.ServerPortNumber, "localhost");
            m_AccessControlServerSettings.ServerUri = uri.AbsoluteUri;
            m_AccessControlServerSettings.AccessControlServerPortNumber = authServerPort;

        }

        Uri GetUri(string scheme, int serverPortNumber, string host)
        {
            var uriBuilder = new UriBuilder(scheme, host, serverPortNumber);
            return uriBuilder.Uri;
        }
        public override void Close()
        {
            if (AccessControlFeatureSet.IsEnabled())
            {
                // Stopped before base.Close, the reverse of Open's order.
                m_ProcessManager.StopProcess();
            }
            base.Close();
        }
    }
}
