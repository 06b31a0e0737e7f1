/*
 * Builds the confirmation settings page: one row for each distinct ConfirmationName value, and
 * each row reads and writes its flag through IConfirmationManager. The stored setting is the
 * opposite of the check box. IsConfirmationShown is true when the stored value is false, and
 * setting it saves the opposite value. Each row subscribes to ConfirmationSettingChanged and
 * reacts only to its own name, so a setting saved elsewhere, such as from a dialog's check box,
 * updates the tick here.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Siemens.Automation.Portal.Server.Administration.ViewModel.Resources;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    /// <summary>
    /// One row per confirmation: whether its dialog is still shown ("don't ask again" unticks it).
    /// </summary>
    public class ConfirmationSettingsViewModel : ViewModelBase
    {
        public ConfirmationSettingsViewModel(IViewModelFactory viewModelFactory)
        {
            if (viewModelFactory == null)
                throw new ArgumentNullException(nameof(viewModelFactory));

            // Names that are one setting under two names appear once.
            foreach (var confirmationName in Enum.GetValues(typeof(ConfirmationName)).Cast<ConfirmationName>().Distinct())
            {
                Confirmations.Add(viewModelFactory.CreateConfirmationViewModel(confirmationName));
            }
        }

        public ObservableCollection<ConfirmationViewModel> Confirmations { get; } = new ObservableCollection<ConfirmationViewModel>();
    }

    /// <summary>
    /// One confirmation, named by the title of its dialog.
    /// </summary>
    public class ConfirmationViewModel : ViewModelBase
    {
        private readonly IConfirmationManager m_ConfirmationManager;

        public ConfirmationViewModel(IConfirmationManager confirmationManager, ConfirmationName confirmationName)
        {
            if (confirmationManager == null)
                throw new ArgumentNullException(nameof(confirmationManager));

            m_ConfirmationManager = confirmationManager;
            ConfirmationName = confirmationName;

            // A change to any confirmation reaches every row; the name test limits the property
            // notice to the matching row.
            m_ConfirmationManager.ConfirmationSettingChanged += (s, e) =>
            {
                if (e.Name == ConfirmationName)
                    OnPropertyChanged(nameof(IsConfirmationShown));
            };
        }

        public ConfirmationName ConfirmationName { get; }

        public string Text
        {
            get
            {
                switch (ConfirmationName)
                {
                    case ConfirmationName.UserManagement: return UITexts.UserManagement;
                    case ConfirmationName.RemoveServer: return UITexts.RemoveServer;
                    case ConfirmationName.DeleteSessions: return UITexts.DeleteSession;
                    case ConfirmationName.UnlockProject: return UITexts.RemoveLock;
                    case ConfirmationName.DeleteProject: return UITexts.DeleteProject;
                    case ConfirmationName.ExportRevisionToANonEmptyFolder: return UITexts.ExportRevision;
                    case ConfirmationName.DeleteAlert: return UITexts.DeleteAlert;
                    case ConfirmationName.ReleaseRevision: return UITexts.ReleaseRevision;
                    case ConfirmationName.DeleteRevisionData: return UITexts.DeleteRevision;
                    // A value with no title of its own falls back to its enum identifier until a
                    // case for it is added here.
                    default: return ConfirmationName.ToString();
                }
            }
        }

        public bool IsConfirmationShown
        {
            get { return !m_ConfirmationManager.LoadConfirmationSetting(ConfirmationName); }
            // Unticking (value false) saves true for this name. No property notice is raised here,
            // so the tick refreshes only if the manager raises ConfirmationSettingChanged, which
            // the constructor subscribed to.
            set { m_ConfirmationManager.SaveConfirmationSetting(ConfirmationName, !value); }
        }
    }
}
