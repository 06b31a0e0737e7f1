/*
 * Event arguments that hand an EditServerViewModel, given at construction, to the event's
 * handlers.
 */
using System;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	public class EditServerViewShownEventArgs : EventArgs
	{
		public EditServerViewShownEventArgs( EditServerViewModel viewModel )
		{
			ViewModel = viewModel;
		}

		public EditServerViewModel ViewModel { get; }
	}
}
