/*
 * Counts the calls currently in progress to each server and runs a callback when a server's count
 * drops back to zero. For example, two increments give 2, and the second decrement then fires the
 * callback.
 */
using Siemens.Automation.Multiuser.Communication;
using System;
using System.Collections.Concurrent;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	public class ServerCallTracker : IServerCallTracker
	{
		public ServerCallTracker(Action<ServerAddress> afterLastCallAction)
		{
			if (afterLastCallAction == null)
			{
				throw new ArgumentNullException(nameof(afterLastCallAction));
			}
			m_AfterLastCallAction = afterLastCallAction;
			m_ServerCallDictionary = new ConcurrentDictionary<ServerAddress, int>();
		}

		public void Increment(ServerAddress adress)
		{
			m_ServerCallDictionary.AddOrUpdate(adress, 1, (ServerAddress _, int i) => i + 1);
		}

		public void Decrement(ServerAddress address)
		{
			// A server that is not yet known is stored with 0 rather than decremented.
			m_ServerCallDictionary.AddOrUpdate(
				address,
				0,
				(ServerAddress _, int i) => i - 1);

			// The count is read again after the update, so a decrement on an address that was not
			// known also fires the callback, while a count that goes below zero does not.
			if (m_ServerCallDictionary.TryGetValue(address, out var value) && value == 0)
			{
				m_AfterLastCallAction(address);
			}
		}

		private readonly ConcurrentDictionary<ServerAddress, int> m_ServerCallDictionary;
		private readonly Action<ServerAddress> m_AfterLastCallAction;
	}
}
