/*
 * Event arguments that hand an AddServerViewModel, given at construction, to the event's handlers.
 */
using System;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	public class AddServerViewShownEventArgs : EventArgs
	{
		public AddServerViewShownEventArgs( AddServerViewModel viewModel )
		{
			ViewModel = viewModel;
		}

		public AddServerViewModel ViewModel { get; }
	}
}
