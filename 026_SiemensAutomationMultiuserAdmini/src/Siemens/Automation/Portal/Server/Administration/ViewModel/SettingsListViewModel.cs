/*
 * Puts the two settings pages into one list for a selector view and keeps track of which page is
 * selected. Both pages are injected, checked for null and added to Items in a fixed order: the
 * general page is index 0, the certificate page index 1. SelectedItem starts as null until the
 * view sets it, and UpdateProperty stores each new value.
 */
#region Used namespaces

using System;
using System.Collections.ObjectModel;

using Siemens.Automation.Multiuser.Administration.UI.ViewModel;

#endregion Used namespaces

namespace Siemens.Automation.Portal.Server.Administration.ViewModel
{
    /// <summary>
    /// ViewModel for the list of settings pages: the general settings (language and
    /// confirmations) first, then the trusted server certificates.
    /// </summary>
    public class SettingsListViewModel : ViewModelBase
    {
        #region Non-public members

        private ViewModelBase m_SelectedItem;

        #endregion Non-public members

        #region Constructors

        public SettingsListViewModel(GeneralSettingsViewModel generalSettingsViewModel, CertificateSettingsViewModel certificateSettingsViewModel)
        {
            if (generalSettingsViewModel == null)
                throw new ArgumentNullException(nameof(generalSettingsViewModel));

            if (certificateSettingsViewModel == null)
                throw new ArgumentNullException(nameof(certificateSettingsViewModel));

            GeneralSettingsViewModel = generalSettingsViewModel;
            CertificateSettingsViewModel = certificateSettingsViewModel;

            // Items is filled only here and not changed again in this class. The two typed
            // properties give direct access to the same two objects.
            Items.Add(GeneralSettingsViewModel);
            Items.Add(CertificateSettingsViewModel);
        }

        #endregion Constructors

        public GeneralSettingsViewModel GeneralSettingsViewModel { get; }

        public CertificateSettingsViewModel CertificateSettingsViewModel { get; }

        public ObservableCollection<ViewModelBase> Items { get; } = new ObservableCollection<ViewModelBase>();

        public ViewModelBase SelectedItem
        {
            get => m_SelectedItem;
            set => UpdateProperty(ref m_SelectedItem, value);
        }
    }
}
