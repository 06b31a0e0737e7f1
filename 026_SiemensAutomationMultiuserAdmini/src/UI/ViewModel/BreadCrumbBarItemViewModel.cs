/*
 * Wraps one view model as an entry of a breadcrumb bar, with a command that runs the action
 * supplied to it when the entry is chosen.
 */
using Siemens.Automation.UI.Common.ViewModel;
using System;
using System.Windows.Input;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	public class BreadCrumbBarItemViewModel : NotifyObject
	{
		public ViewModelBase WrappedItem { get; }

		public ICommand SelectCommand { get { return m_SelectCommand.Value;} }

		
		public BreadCrumbBarItemViewModel(ViewModelBase wrappedItem, Action selectAction)
		{
			if (wrappedItem == null)
			{
				throw new ArgumentNullException(nameof(wrappedItem));
			}

			if (selectAction == null)
			{
				throw new ArgumentNullException(nameof(selectAction));
			}

			WrappedItem = wrappedItem;
			// The command is built only on the first read of SelectCommand.
			m_SelectCommand = RelayCommand.Lazy(selectAction);
		}

		private readonly Lazy<RelayCommand> m_SelectCommand;
	}
}
