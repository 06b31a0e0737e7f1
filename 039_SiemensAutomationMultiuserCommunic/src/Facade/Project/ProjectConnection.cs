/*
 * Opens the client side of one project's server. The host URI is built from the server URI, the
 * port and the project's path, and the contract version picks which ProjectChannel class wraps the
 * proxy. A second proxy on the same host serves the security contract. Both proxies share the
 * binding and credential. Dispose disposes the channel first and then the security proxy.
 */
using System;
using System.Net;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Multiuser.Communication.Facade.Server;
using Siemens.Automation.Project.Server.ServiceContract;

namespace Siemens.Automation.Multiuser.Communication.Facade.Project
{
    /// <summary>
    /// The connection to the project server of one project: reached on the port the repository's
    /// StartProjectService returned, below "scheme://host:port/Project/&lt;name&gt;/", with the
    /// contract version agreed with the repository.
    /// </summary>
    public sealed class ProjectConnection : IDisposable
    {
        internal ProjectConnection(Uri serverUri, string projectName, int port, int contractVersion, System.ServiceModel.Channels.Binding binding, NetworkCredential credential)
        {
            Port = port;
            var hostUri = ConnectionUris.GetHostUri(serverUri, port, PathProvider.GetProjectHostPath(projectName));
            // This path is resolved relative to hostUri, and Uri resolution drops a last segment
            // that lacks a trailing slash. The project segment survives only while hostUri ends
            // with a slash.
            var contractUri = new Uri(hostUri, PathProvider.GetProjectContractPath(contractVersion));
            switch (contractVersion)
            {
                case ProjectContractVersion.V14:
                    Channel = new ProjectChannelV14(new Proxy<IProjectContractV14>(binding, contractUri, credential));
                    break;
                case ProjectContractVersion.V15:
                    Channel = new ProjectChannelV15(new Proxy<IProjectContractV15>(binding, contractUri, credential));
                    break;
                case ProjectContractVersion.V30:
                    Channel = new ProjectChannelV30(new Proxy<IProjectContractV30>(binding, contractUri, credential));
                    break;
                default:
                    // An unknown version throws before any proxy is created, so nothing is left to
                    // dispose.
                    throw new ArgumentOutOfRangeException(nameof(contractVersion), contractVersion, "Unknown project contract version.");
            }
            Security = new Proxy<IProjectSecurityContract>(binding, new Uri(hostUri, PathProvider.GetProjectSecurityContractPath()), credential);
        }

        public int Port { get; }

        public int ContractVersion => Channel.Version;

        internal ProjectChannel Channel { get; }

        internal Proxy<IProjectSecurityContract> Security { get; }

        public void Dispose()
        {
            // If Channel.Dispose throws, Security is not disposed.
            Channel.Dispose();
            Security.Dispose();
        }
    }
}
