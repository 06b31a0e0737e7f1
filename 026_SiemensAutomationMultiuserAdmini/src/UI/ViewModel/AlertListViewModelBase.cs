/*
 * Provides a base view model that shows alerts from an alert manager as a bindable list, with
 * reload and acknowledge commands. The list loads lazily on the first read of Alerts. After that,
 * it is refilled by the reload command or after an acknowledge. Loading fetches alerts from the
 * provider's alert manager in a background task, then clears the collection and wraps each alert
 * through the view model factory. Acknowledging asks for confirmation first, acknowledges the
 * selected alert in the background and then reloads.
 */
using System;
using System.Collections.Generic;
using Siemens.Automation.Portal.Server.Administration;
using Siemens.Automation.Portal.Server.Administration.ViewModel.Resources;
using Siemens.Automation.UI.Common.ViewModel;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    public abstract class AlertListViewModelBase : ViewModelBase, IReloadable
    {
        #region fields

        private readonly IViewModelFactory m_ViewModelFactory;
        private readonly IConfirmationProvider m_ConfirmationProvider;
        private readonly IAlertManagerProvider m_Provider;

        private readonly Lazy<RelayCommand> m_ReloadCommand;
        private readonly Lazy<RelayCommand> m_AcknowledgeAlertCommand;

        /// <summary>
        /// Set once, under a lock on this, by the first read of Alerts. Nothing here resets it, so
        /// every later load comes from the reload command or an acknowledge.
        /// </summary>
        private bool m_AlertsLoaded;

        #endregion

        #region ctor and dtor

        protected AlertListViewModelBase(IViewModelFactory viewModelFactory, IConfirmationProvider confirmationProvider, IAlertManagerProvider provider)
        {
            if (viewModelFactory == null) throw new ArgumentNullException("viewModelFactory");
            if (confirmationProvider == null) throw new ArgumentNullException("confirmationProvider");
            if (provider == null) throw new ArgumentNullException("provider");

            m_ViewModelFactory = viewModelFactory;
            m_ConfirmationProvider = confirmationProvider;
            m_Provider = provider;

            m_ReloadCommand = RelayCommand.Lazy(LoadAlertsAsync);

            // The command is passed this view model and the name of SelectedAlert, which is the
            // property its can-execute check reads.
            m_AcknowledgeAlertCommand = RelayCommand.Lazy(AcknowledgeAlertCommandExecute, AcknowledgeAlertCommandCanExecute,
                                                          this, "SelectedAlert");
        }

        #endregion

        #region xaml binding

        public ICommand ReloadCommand
        {
            get
            {
                return m_ReloadCommand.Value;
            }
        }

        /// <summary>
        /// Exposes the acknowledge command, so deleting an alert in the UI means acknowledging it
        /// through the alert manager.
        /// </summary>
        public ICommand DeleteAlertCommand
        {
            get
            {
                return m_AcknowledgeAlertCommand.Value;
            }
        }

        private readonly ObservableCollectionWithObservableCount<AlertViewModel> m_Alerts = new ObservableCollectionWithObservableCount<AlertViewModel>();

        /// <summary>
        /// List of all known alerts.
        /// </summary>
        /// <returns>list of AlertViewModels</returns>
        public ObservableCollection<AlertViewModel> Alerts
        {
            get
            {
                var alertsLoaded = false;
                // The flag is read and set in one locked step, so only one caller sees false and
                // starts the first load. The flag is already true when LoadAlertsAsync runs, so
                // its own reads of Alerts return the collection without loading again.
                lock (this)
                {
                    alertsLoaded = m_AlertsLoaded;
                    if (!m_AlertsLoaded)
                        m_AlertsLoaded = true;
                }
                if (!alertsLoaded)
                    LoadAlertsAsync();
                return m_Alerts;
            }
        }

        private AlertViewModel m_SelectedAlert;
        /// <summary>
        /// The alert which is currently selected.
        /// </summary>
        public AlertViewModel SelectedAlert
        {
            get
            {
                return m_SelectedAlert;
            }
            set
            {
                UpdateProperty(ref m_SelectedAlert, value, "SelectedAlert");
            }
        }

        #endregion

        #region private methods

        private void LoadAlertsAsync()
        {
            // The list and any errors are cleared at once, before the fetch, so stale alerts are
            // not shown while the background task runs.
            Alerts.Clear();
            ResetErrors();

            RunBackgroundTask(delegate
                {
                    return m_Provider.GetAlertManager().Alerts;
                },
              delegate(IEnumerable<IAlert> alerts)
              {
                  // A reload started while this one was pending has filled the list already.
                  Alerts.Clear();
                  foreach (var alert in alerts)
                  {
                      // Each alert view model is created with this list view model as its first
                      // argument.
                      var vm = m_ViewModelFactory.CreateAlertViewModel(this, alert);
                      Alerts.Add(vm);
                  }
              },
              null,
              null);
        }

        private bool AcknowledgeAlertCommandCanExecute()
        {
            return SelectedAlert != null;
        }

        private void AcknowledgeAlertCommandExecute()
        {
            // If the user declines the confirmation, the method returns here without calling the
            // alert manager.
            if (!m_ConfirmationProvider.ConfirmAction(ConfirmationName.Delete, UITexts.DeleteAlert, UITexts.DoYouReallyWantToDeleteTheAlert))
                return;

            // Both follow-up delegates run the reload command, so the list is fetched again after
            // the acknowledge call either way. SelectedAlert is read when the background delegate
            // runs, not when the command was issued.
            RunBackgroundTask(
                delegate
                {
                    m_Provider.GetAlertManager().AcknowledgeAlert(SelectedAlert.Alert);
                },
                delegate
                {
                    ReloadCommand.ExecuteConditionally(null);
                },
                delegate
                {
                    ReloadCommand.ExecuteConditionally(null);
                });
        }
        #endregion
    }
}
