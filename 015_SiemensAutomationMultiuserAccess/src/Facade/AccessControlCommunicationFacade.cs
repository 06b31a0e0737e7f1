/*
 * Forwards each access-control operation (roles, users in roles, project roles, groups) to a
 * remote service picked per call by an address, using one cached proxy per service URI. Every
 * public method passes a lambda to Call. Call builds the URI, gets a proxy from GetProxy and runs
 * the lambda; its finally block drops a proxy that no longer reports itself reusable and puts back
 * the caller's ambient transaction. GetProxy and Drop share the proxy dictionary under one lock. A
 * new proxy is added to the dictionary only after SharedKeyValidator accepts it, so every cached
 * proxy has passed that check.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Transactions;
using Siemens.Automation.Multiuser.AccessControl.Proxies;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.Facade;
using Siemens.Automation.Multiuser.AccessControl.SharedKey;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Multiuser.Communication.Common.Binding;

namespace Siemens.Automation.Multiuser.AccessControl.Facade
{
    /// <summary>
    /// The client side of the access-control server, as the repository server (028) and the
    /// project servers (022) use it: each call goes to the service at the given address
    /// ("scheme://host:port/AccessControl/AccessControlService", NetTcp without transport
    /// security, as the server's host box opens it). A channel is opened once per address and
    /// reused while it is usable; before its first use it passes the shared-key handshake
    /// (SharedKeyValidator), else the call is refused.
    /// </summary>
    public class AccessControlCommunicationFacade : IAccessControlCommunicationFacade
    {
        /// <summary>
        /// Guards m_Proxies in GetProxy and Drop. The remote call inside Call runs outside this
        /// lock, so the lock is held only while a proxy is looked up, created, validated or
        /// removed.
        /// </summary>
        private readonly object m_Sync = new object();
        /// <summary>
        /// Keyed by the full URI from GetServiceUri, so all addresses with the same scheme, host
        /// and port share one entry.
        /// </summary>
        private readonly Dictionary<Uri, IAccessControlProxy> m_Proxies = new Dictionary<Uri, IAccessControlProxy>();

        /// <summary>
        /// Both callers pass null; the code gives no use of the delegate, so it is not kept.
        /// </summary>
        public AccessControlCommunicationFacade(Func<string> unused)
        {
        }

        public string[] GetRoles(AccessControlAddress accessControlAddress)
        {
            // Operations with a result pass it straight back from the proxy.
            return Call(accessControlAddress, proxy => proxy.GetAllRoles());
        }

        public void AddUsersToRole(AccessControlAddress accessControlAddress, User[] users, string roleName)
        {
            // Operations without a result return a dummy true so they fit Call's
            // Func<IAccessControlProxy, T>; the value is discarded.
            Call(accessControlAddress, proxy => { proxy.AddUsersToRole(users, roleName); return true; });
        }

        public string[] GetUsersInRole(AccessControlAddress accessControlAddress, string roleName)
        {
            return Call(accessControlAddress, proxy => proxy.GetUsersInRole(roleName));
        }

        public void RemoveUsersFromRole(AccessControlAddress accessControlAddress, User[] users, string roleName)
        {
            Call(accessControlAddress, proxy => { proxy.RemoveUsersFromRole(users, roleName); return true; });
        }

        public string[] GetRolesForUser(AccessControlAddress accessControlAddress, string userName)
        {
            return Call(accessControlAddress, proxy => proxy.GetRolesForUser(userName));
        }

        public string[] GetRolesForProjectUser(AccessControlAddress accessControlAddress, string projectId, string userName)
        {
            return Call(accessControlAddress, proxy => proxy.GetRolesForProjectUser(projectId, userName));
        }

        public void AddProjectUsersToRole(AccessControlAddress accessControlAddress, string projectId, User[] projectUserNames, string roleName)
        {
            Call(accessControlAddress, proxy => { proxy.AddProjectUsersToRole(projectId, projectUserNames, roleName); return true; });
        }

        public string[] GetProjectUsersInRole(AccessControlAddress accessControlAddress, string projectId, string roleName)
        {
            return Call(accessControlAddress, proxy => proxy.GetProjectUsersInRole(projectId, roleName));
        }

        public void RemoveProjectUsersFromRole(AccessControlAddress accessControlAddress, string projectId, User[] users, string roleName)
        {
            Call(accessControlAddress, proxy => { proxy.RemoveProjectUsersFromRole(projectId, users, roleName); return true; });
        }

        public IEnumerable<string> GetRolesForGroupIds(AccessControlAddress accessControlAddress, IEnumerable<string> groupSids)
        {
            // The sequence the proxy returns is passed through as it is; Call neither copies nor
            // enumerates it.
            return Call(accessControlAddress, proxy => proxy.GetRolesForGroupIds(groupSids));
        }

        public IEnumerable<string> GetProjectRolesForGroupIds(AccessControlAddress accessControlAddress, IEnumerable<string> groupSids, string projectId)
        {
            return Call(accessControlAddress, proxy => proxy.GetProjectRolesForGroupIds(groupSids, projectId));
        }

        public IEnumerable<UserGroup> GetGroupsAtServer(AccessControlAddress accessControlAddress)
        {
            return Call(accessControlAddress, proxy => proxy.GetGroupsAtServer());
        }

        public IEnumerable<UserGroup> GetGroupsAtProject(AccessControlAddress accessControlAddress)
        {
            return Call(accessControlAddress, proxy => proxy.GetGroupsAtProject());
        }

        private T Call<T>(AccessControlAddress accessControlAddress, Func<IAccessControlProxy, T> call)
        {
            // Checked first, so a null address reaches neither GetServiceUri nor GetProxy.
            if (accessControlAddress == null)
            {
                throw new ArgumentNullException(nameof(accessControlAddress));
            }

            // Mono's WCF client leaves an ambient transaction of its own on the calling thread,
            // in which later database connections of that thread would enlist; the caller's
            // ambient transaction is put back.
            var ambient = Transaction.Current;
            // Built before the try block. If this throws, no proxy exists yet and the ambient
            // transaction has not been touched, so there is nothing to undo.
            var uri = GetServiceUri(accessControlAddress);
            IAccessControlProxy proxy = null;
            try
            {
                // If GetProxy throws (for example when the handshake is refused), proxy stays null
                // and the finally block only restores the transaction.
                proxy = GetProxy(uri);
                return call(proxy);
            }
            finally
            {
                // Runs also when the call throws. A proxy that stopped being reusable is taken out
                // of the cache and disposed, so the next call to this URI creates and validates a
                // new one. A proxy that is still reusable stays cached.
                if (proxy != null && !proxy.IsReusable)
                {
                    Drop(uri, proxy);
                }
                // Also puts back null when the caller had no ambient transaction and the call left
                // one behind.
                if (Transaction.Current != ambient)
                {
                    Transaction.Current = ambient;
                }
            }
        }

        private IAccessControlProxy GetProxy(Uri uri)
        {
            lock (m_Sync)
            {
                IAccessControlProxy proxy;
                // A cached proxy is returned only while IsReusable holds. Otherwise it is disposed
                // and replaced under the same lock, so two threads cannot both create a proxy for
                // one URI.
                if (m_Proxies.TryGetValue(uri, out proxy) && proxy.IsReusable)
                {
                    return proxy;
                }
                // proxy is null when the URI had no entry, since TryGetValue leaves it at its
                // default.
                proxy?.Dispose();
                m_Proxies.Remove(uri);

                // Creation and the handshake happen inside the lock, so callers for any URI wait
                // until this handshake ends.
                proxy = new AccessControlClient(CreateBinding(), new EndpointAddress(uri));
                bool isValid;
                try
                {
                    // The handshake runs before the proxy is cached. Any exception from it
                    // disposes the proxy and is rethrown unchanged to Call.
                    isValid = SharedKeyValidator.IsAccessControlValidClient(proxy);
                }
                catch
                {
                    proxy.Dispose();
                    throw;
                }

                // A refused client becomes SecurityAccessDeniedException and nothing is cached, so
                // the next call tries the handshake again with a fresh proxy.
                if (!isValid)
                {
                    proxy.Dispose();
                    throw new SecurityAccessDeniedException($"The access control server at [{uri}] did not accept this client.");
                }

                m_Proxies.Add(uri, proxy);
                return proxy;
            }
        }

        private void Drop(Uri uri, IAccessControlProxy proxy)
        {
            lock (m_Sync)
            {
                IAccessControlProxy cached;
                // Removes the entry only if it is still this same proxy. GetProxy may already have
                // put a newer proxy there, and that one must stay cached.
                if (m_Proxies.TryGetValue(uri, out cached) && ReferenceEquals(cached, proxy))
                {
                    m_Proxies.Remove(uri);
                }
            }
            // Disposal happens outside the lock, whether or not the entry was removed.
            proxy.Dispose();
        }

        /// <summary>
        /// The binding the server's host box opens: NetTcp with the factory's transport security.
        /// </summary>
        private static System.ServiceModel.Channels.Binding CreateBinding()
        {
            // The factory's binding is cast to NetTcpBinding, so a binding of another type would
            // throw InvalidCastException from here, inside GetProxy.
            var binding = (NetTcpBinding)new BindingFactory().GetBindingFromType(BindingType.NetTcp);
            return binding;
        }

        private static Uri GetServiceUri(AccessControlAddress accessControlAddress)
        {
            // Only scheme, host and port come from the address; the path is built from
            // PathProvider and is the same for every server.
            var path = PathProvider.GetAccessControlHostPath() + "/" + PathProvider.GetAccessControlContractPath();
            return new UriBuilder(accessControlAddress.Scheme, accessControlAddress.Host, accessControlAddress.Port, path).Uri;
        }
    }
}
