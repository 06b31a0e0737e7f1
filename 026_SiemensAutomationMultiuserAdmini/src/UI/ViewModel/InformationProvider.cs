/*
 * Shows an informational message box that has only an OK button and no check box, and reports what
 * the box recorded in Success.
 */
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	public class InformationProvider : IInformationProvider
	{
		public InformationProvider(IViewModelFactory viewModelFactory, IViewManager viewManager)
		{
			m_ViewModelFactory = viewModelFactory;
			m_ViewManager = viewManager;
		}

		/// <summary>
		/// Success is read once ShowView has returned, so the result depends on how the message box
		/// set it when it closed.
		/// </summary>
		bool IInformationProvider.InformationOnAction(string title, string informationMessage)
		{
			var messageBoxViewModel = CreateMessageBoxViewModelForInformation(title, informationMessage);
			m_ViewManager.ShowView(messageBoxViewModel);
			return messageBoxViewModel.Success;
		}

		private MessageBoxViewModel CreateMessageBoxViewModelForInformation(string title, string informationMessage)
		{
			var messageBoxViewModel = m_ViewModelFactory.CreateMessageBoxViewModel();
			messageBoxViewModel.Title = title;
			messageBoxViewModel.Text = informationMessage;
			messageBoxViewModel.IsCheckBoxVisible = false;
			messageBoxViewModel.Buttons = MessageBoxButtons.Ok;
			return messageBoxViewModel;
		}

		private IViewModelFactory m_ViewModelFactory;
		private IViewManager m_ViewManager;
	}
}
