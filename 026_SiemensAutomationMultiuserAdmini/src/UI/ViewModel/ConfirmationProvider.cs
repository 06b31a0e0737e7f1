/*
 * Asks the user to confirm an action through a message box unless a stored setting says not to ask
 * again. ConfirmAction first reads the stored flag for the given confirmation name. When that flag
 * is false, it builds an OK/Cancel box with a "do not show again" check box, shows it through the
 * view manager and returns the box's Success. The flag is written only when the user both confirms
 * and ticks the box, so a cancelled dialog appears again next time.
 */
using System;
using Siemens.Automation.Portal.Server.Administration.ViewModel.Resources;
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
  public class ConfirmationProvider : IConfirmationProvider
  {
    private readonly IViewManager m_ViewManager;
    private readonly IConfirmationManager m_ConfirmationManager;
    private readonly IViewModelFactory m_ViewModelFactory;

    public ConfirmationProvider(IViewModelFactory viewModelFactory, IViewManager viewManager, IConfirmationManager confirmationManager)
    {
      if (viewModelFactory == null)
      {
        throw new ArgumentNullException(nameof(viewModelFactory));
      }

      if (viewManager == null)
      {
        throw new ArgumentNullException(nameof(viewManager));
      }

      if (confirmationManager == null)
      {
        throw new ArgumentNullException(nameof(confirmationManager));
      }

      this.m_ViewModelFactory = viewModelFactory;
      this.m_ViewManager = viewManager;
      this.m_ConfirmationManager = confirmationManager;
    }

    public bool ConfirmAction(ConfirmationName name, string title, string message)
    {
      var confirmationSetting = this.m_ConfirmationManager.LoadConfirmationSetting(name);
      // A stored true skips the dialog entirely and counts as confirmed.
      if (confirmationSetting)
      {
        return true;
      }

      var messageBoxViewModel = this.GetMessageBoxViewModel(title, message);

      this.m_ViewManager.ShowView(messageBoxViewModel);

      // Success and the check box are read after ShowView, so a ticked box together with Cancel
      // saves nothing.
      if (messageBoxViewModel.Success && messageBoxViewModel.IsCheckBoxChecked)
      {
        this.m_ConfirmationManager.SaveConfirmationSetting(name, true);
      }

      return messageBoxViewModel.Success;
    }

    private MessageBoxViewModel GetMessageBoxViewModel(string title, string message)
    {
      var messageBox = this.m_ViewModelFactory.CreateMessageBoxViewModel();
      messageBox.Title = title;
      messageBox.Text = message;
      // OKCancel gives the user a way to refuse, which Success reports as false.
      messageBox.Buttons = MessageBoxButtons.OKCancel;
      messageBox.IsCheckBoxVisible = true;
      messageBox.CheckBoxText = UITexts.DoNotShowThisMessageAgain;
      return messageBox;
    }
  }
}
