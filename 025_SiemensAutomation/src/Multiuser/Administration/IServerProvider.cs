using System;
using System.Collections.Generic;

using Siemens.Automation.Multiuser.Communication;

namespace Siemens.Automation.Multiuser.Administration
{
   /// <summary>
   /// Keeps the set of known servers, identified by address. CanAddServer is false for an address
   /// that is already present, so callers should check it before AddServer to avoid duplicates.
   /// ServerAdded and ServerRemoved let views follow changes to the list. Servers returns addresses
   /// only; GetServer resolves an address to a server object.
   /// </summary>
   public interface IServerProvider
   {
      /// <summary>
      /// Occurs when a server is added.
      /// </summary>
      event EventHandler<ServerEventArgs> ServerAdded;

      /// <summary>
      /// Occurs when a server is removed.
      /// </summary>
      event EventHandler<ServerEventArgs> ServerRemoved;

      /// <summary>
      /// Gets all servers.
      /// </summary>
      IEnumerable<ServerAddress> Servers { get; }

      /// <summary>
      /// Determines whether the specified address can be added.
      /// </summary>
      /// <param name="serverAddress">The new server address.</param>
      /// <returns>true, if this server provider does not contain a server identified by <paramref name="serverAddress"/>.</returns>
      bool CanAddServer(ServerAddress serverAddress);

      /// <summary>
      /// Adds a server with the specified address.
      /// </summary>
      /// <param name="address">The address.</param>
      IServer AddServer(ServerAddress address);

      /// <summary>
      /// Removes the server.
      /// </summary>
      /// <param name="server">The server.</param>
      void RemoveServer(IServer server);

      /// <summary>
      /// Gets the server.
      /// </summary>
      /// <param name="address">The address.</param>
      IServer GetServer(ServerAddress address);
   }
}
