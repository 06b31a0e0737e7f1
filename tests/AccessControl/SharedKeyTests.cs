using System.ServiceModel;
using Siemens.Automation.Multiuser.AccessControl.Facade;
using Siemens.Automation.Multiuser.AccessControl.Proxies;
using Siemens.Automation.Multiuser.AccessControl.SharedKey;
using Xunit;

namespace Siemens.Automation.Tests.AccessControl
{
    /// <summary>
    /// The client handshake of SharedKeyValidator. The client protects the secure data the
    /// server gives with the data protector of the access-control assembly (the DPAPI stand-in
    /// under Mono) and the server accepts it; the protected form of another key is refused.
    /// </summary>
    public class SharedKeyTests
    {
        [Fact]
        public void Server_accepts_its_own_key_and_refuses_another()
        {
            using (var server = new AccessControlServerProcess())
            {
                var client = server.Open();
                Assert.Equal("AccessControlSharedKey", client.GetServerSecureData());
                using (var proxy = new AccessControlClient(new NetTcpBinding(SecurityMode.None), new EndpointAddress(ServiceUri(server))))
                {
                    Assert.True(SharedKeyValidator.IsAccessControlValidClient(proxy));
                }
                using (var proxy = new OtherKeyClient(ServiceUri(server)))
                {
                    Assert.False(SharedKeyValidator.IsAccessControlValidClient(proxy));
                }

                // The facade of the repository and project servers shakes hands before its calls.
                Assert.Equal(new[] { "Manager", "Contributor", "Member" }, new AccessControlCommunicationFacade(null).GetRoles(server.Address));
            }
        }

        private static string ServiceUri(AccessControlServerProcess server) =>
            $"net.tcp://127.0.0.1:{server.Port}/AccessControl/AccessControlService";

        /// <summary>
        /// A client that hands the validator another key than the server's.
        /// </summary>
        private sealed class OtherKeyClient : AccessControlClient, IAccessControlProxy
        {
            public OtherKeyClient(string uri)
                : base(new NetTcpBinding(SecurityMode.None), new EndpointAddress(uri))
            {
            }

            public new string GetServerSecureData() => "AnotherSharedKey";
        }
    }
}
