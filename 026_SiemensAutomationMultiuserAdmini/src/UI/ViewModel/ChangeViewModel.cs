/*
 * Exposes the fields of one history change read-only, reading them from the wrapped change each
 * time they are requested.
 */
using System;
using Siemens.Automation.Portal.Server.Administration.History;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	public class ChangeViewModel : ViewModelBase
	{
		public Guid ObjectId { get { return m_Change.ObjectId; } }

		public string ObjectName { get { return m_Change.ObjectName; } }

		public string ObjectType { get { return m_Change.ObjectType; } }

		/// <summary>
		/// Shows the change's ChangeType under the name Change.
		/// </summary>
		public string Change { get { return m_Change.ChangeType; } }
		
		public ChangeViewModel(IChange change)
		{
			if (change == null)
			{
				throw new ArgumentNullException(nameof(change));
			}

			m_Change = change;
		}

		private readonly IChange m_Change;
	}
}
