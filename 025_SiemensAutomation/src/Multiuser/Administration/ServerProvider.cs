/*
 * Keeps the user's list of server addresses and writes it to the store on each add or remove. It
 * also hands out one server object per address, made through the kernel on first request and
 * cached after that. All reads and writes of the list and the cache happen under one lock.
 * ServerAdded and ServerRemoved fire after that lock is released, so handlers run without holding
 * it. The address list and the server cache are separate: GetServer also makes and caches servers
 * for addresses that were never added.
 */
namespace Siemens.Automation.Multiuser.Administration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Ninject;
    using Ninject.Parameters;
    using Ninject.Syntax;

    using Siemens.Automation.Multiuser.Communication;

    /// <summary>
    /// The list of known servers, read from the server store when created and written back after
    /// every change. One server object is kept per address, so the events of a server reach every
    /// view of it.
    /// </summary>
    internal class ServerProvider : IServerProvider
    {
        private readonly IServerStore m_ServerStore;
        private readonly IResolutionRoot m_ResolutionRoot;
        private readonly List<ServerAddress> m_Addresses;
        private readonly Dictionary<ServerAddress, IServer> m_Servers = new Dictionary<ServerAddress, IServer>();
        private readonly object m_Lock = new object();

        public ServerProvider(IServerStore serverStore, IResolutionRoot resolutionRoot)
        {
            if (serverStore == null)
            {
                throw new ArgumentNullException("serverStore");
            }
            if (resolutionRoot == null)
            {
                throw new ArgumentNullException("resolutionRoot");
            }

            m_ServerStore = serverStore;
            m_ResolutionRoot = resolutionRoot;
            // If the store returns null, the list starts empty instead.
            m_Addresses = (m_ServerStore.LoadServerAddresses() ?? Enumerable.Empty<ServerAddress>()).ToList();
        }

        public event EventHandler<ServerEventArgs> ServerAdded;

        public event EventHandler<ServerEventArgs> ServerRemoved;

        public IEnumerable<ServerAddress> Servers
        {
            get
            {
                lock (m_Lock)
                {
                    // Returns a copy, so callers can enumerate it while another thread changes the
                    // list.
                    return m_Addresses.ToArray();
                }
            }
        }

        public bool CanAddServer(ServerAddress serverAddress)
        {
            lock (m_Lock)
            {
                // Relies on ServerAddress equality. A null address counts as not addable instead
                // of throwing.
                return serverAddress != null && !m_Addresses.Contains(serverAddress);
            }
        }

        public IServer AddServer(ServerAddress address)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            lock (m_Lock)
            {
                // Precondition: the address is not listed yet, which is what CanAddServer tests.
                // The list is saved while still locked, so the file matches the list.
                m_Addresses.Add(address);
                m_ServerStore.SaveServerAddresses(m_Addresses);
            }
            ServerAdded?.Invoke(this, new ServerEventArgs(address));
            // If a server object was already cached for this address before it was added, that
            // object is returned.
            return GetServer(address);
        }

        public void RemoveServer(IServer server)
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }

            lock (m_Lock)
            {
                // List.Remove drops only the first match. The cached server is dropped too, so a
                // later GetServer for the same address builds a new object.
                m_Addresses.Remove(server.Address);
                m_Servers.Remove(server.Address);
                m_ServerStore.SaveServerAddresses(m_Addresses);
            }
            ServerRemoved?.Invoke(this, new ServerEventArgs(server.Address));
        }

        public IServer GetServer(ServerAddress address)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            lock (m_Lock)
            {
                IServer server;
                // Lookup and add run under the lock, so two threads asking for the same address
                // get the same server. Get<IServer> also runs inside the lock, so making a Server
                // waits for every other provider call.
                if (!m_Servers.TryGetValue(address, out server))
                {
                    server = m_ResolutionRoot.Get<IServer>(new ConstructorArgument("address", address));
                    m_Servers.Add(address, server);
                }
                return server;
            }
        }
    }
}
