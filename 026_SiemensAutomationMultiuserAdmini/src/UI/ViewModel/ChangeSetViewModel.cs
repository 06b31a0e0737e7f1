/*
 * Lists the changes of one history entry, fetching them lazily. The first read of Changes starts a
 * background fetch of the change set. Each change is then turned into a ChangeViewModel through
 * the factory, added to the collection and registered with the base class. Until that fetch
 * finishes, readers see an empty collection that fills later.
 */
using System;
using System.Collections.ObjectModel;
using Siemens.Automation.Portal.Server.Administration.History;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	public class ChangeSetViewModel : HierarchicalViewModelBase<ChangeViewModel>
	{
		public ObservableCollection<ChangeViewModel> Changes
		{
			get
			{
				// Every read goes through the trigger, but after the first one it does nothing
				// unless forced.
				TriggerChangesLoad();
				return m_Changes;
			}
		}

		public ChangeSetViewModel(IViewModelFactory viewModelFactory, IHistoryEntry historyEntry)
			: base(true)
		{
			if (viewModelFactory == null)
			{
				throw new ArgumentNullException(nameof(viewModelFactory));
			}

			if (historyEntry == null)
			{
				throw new ArgumentNullException(nameof(historyEntry));
			}

			m_ViewModelFactory = viewModelFactory;
			m_HistoryEntry = historyEntry;
		}

		private void TriggerChangesLoad(bool force = false)
		{
			if (m_ChangesLoaded == false || force)
			{
				// The flag is set before loading because LoadChangesAsync reads Changes again; set
				// afterwards, that read would start the load a second time.
				m_ChangesLoaded = true;
				LoadChangesAsync();
			}
		}

		private void LoadChangesAsync()
		{
			// Old registrations, errors and items are cleared first, so that a forced reload does
			// not keep entries from the earlier fetch.
			UnregisterAllItems();
			ResetErrors();
			Changes.Clear();
			this.RunBackgroundTask(() =>
			{
				// This first lambda fetches the change set, and the second one receives its
				// Changes.
				var changeSet = m_HistoryEntry.GetChangeSet();
				return changeSet.Changes;
			},
			changes =>
			{
				foreach (var change in changes)
				{
					var changeViewModel = m_ViewModelFactory.CreateChangeViewModel(change);
					Changes.Add(changeViewModel);
					RegisterItem(changeViewModel);
				}
			});
		}

		private readonly ObservableCollection<ChangeViewModel> m_Changes = new ObservableCollection<ChangeViewModel>();
		private readonly IViewModelFactory m_ViewModelFactory;
		private readonly IHistoryEntry m_HistoryEntry;
		private bool m_ChangesLoaded;
	}
}
