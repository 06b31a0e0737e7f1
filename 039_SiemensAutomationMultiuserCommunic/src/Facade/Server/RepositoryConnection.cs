using System;
using System.Net;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Portal.Server.ServiceContract;

namespace Siemens.Automation.Multiuser.Communication.Facade.Server
{
    /// <summary>
    /// The connection to one repository server: its project repository endpoint and its security
    /// endpoint, below "scheme://host:port/Repository/".
    /// </summary>
    public sealed class RepositoryConnection : IDisposable
    {
        internal RepositoryConnection(Uri serverUri, System.ServiceModel.Channels.Binding binding, NetworkCredential credential)
        {
            var hostUri = ConnectionUris.GetHostUri(serverUri, serverUri.Port, PathProvider.GetRepositoryHostPath());
            Repository = new Proxy<IProjectRepositoryContract>(binding, new Uri(hostUri, PathProvider.GetRepositoryContractPath()), credential);
            Security = new Proxy<IPortalSecurityContract>(binding, new Uri(hostUri, PathProvider.GetRepositorySecurityContractPath()), credential);
        }

        internal Proxy<IProjectRepositoryContract> Repository { get; }

        internal Proxy<IPortalSecurityContract> Security { get; }

        public void Dispose()
        {
            Repository.Dispose();
            Security.Dispose();
        }
    }

    internal static class ConnectionUris
    {
        /// <summary>
        /// The base address of a host: the server's scheme and host name with the given port and
        /// host path, ending in '/' so contract paths are appended below it.
        /// </summary>
        public static Uri GetHostUri(Uri serverUri, int port, string hostPath)
        {
            var builder = new UriBuilder(serverUri.Scheme, serverUri.Host, port);
            return new Uri(builder.Uri, hostPath.TrimEnd('/') + "/");
        }
    }
}
