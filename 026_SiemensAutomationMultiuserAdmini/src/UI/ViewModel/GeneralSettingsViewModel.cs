/*
 * Groups the language and confirmation settings view models under one settings page. Each is kept
 * as a typed property, and both are also listed in Items, language first, for a view to iterate.
 */
using System.Collections.ObjectModel;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
  public class GeneralSettingsViewModel : ViewModelBase
  {
    public ObservableCollection<ViewModelBase> Items { get; } = new ObservableCollection<ViewModelBase>();

    public LanguageSettingsViewModel LanguageSettingsViewModel { get; }
    public ConfirmationSettingsViewModel ConfirmationSettingsViewModel { get; }

    public GeneralSettingsViewModel(LanguageSettingsViewModel languageSettingsViewModel, ConfirmationSettingsViewModel confirmationSettingsViewModel)
    {
      this.LanguageSettingsViewModel = languageSettingsViewModel;
      this.ConfirmationSettingsViewModel = confirmationSettingsViewModel;
      
      // Items is filled only here, in this order, and nothing in this class changes it afterwards.
      this.Items.Add(this.LanguageSettingsViewModel);
      this.Items.Add(this.ConfirmationSettingsViewModel);
    }
  }
}
