/*
 * Wraps one IAlert for display, reading Name and Message through to the alert on every access, and
 * keeps a reference to the list view model that owns it.
 */
using System;
using Siemens.Automation.Portal.Server.Administration;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
  public class AlertViewModel
  {
    public AlertListViewModelBase ParentViewModel { get; }
    public IAlert Alert { get; }

    public string Name => this.Alert.Name;

    public string Message => this.Alert.Message;
    
    /// <summary>
    /// Both arguments are required; either null throws ArgumentNullException before any property is
    /// set.
    /// </summary>
    public AlertViewModel(AlertListViewModelBase parentViewModel, IAlert alert)
    {
      if (parentViewModel == null)
      {
        throw new ArgumentNullException(nameof(parentViewModel));
      }

      if (alert == null)
      {
        throw new ArgumentNullException(nameof(alert));
      }

      this.ParentViewModel = parentViewModel;
      this.Alert = alert;
    }
  }
}
