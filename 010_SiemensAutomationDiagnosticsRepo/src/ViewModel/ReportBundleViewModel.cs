/*
 * View model for one bundle of reports. The constructor sorts the reports in descending order with
 * ReportViewModelReasonComparer, points each report's BundleViewModel at this instance and selects
 * the first. Assigning Reports copies the new sequence, relinks each report and clears
 * SelectedReport when it is not in the new list. ReportListIsExpanded has no field of its own: it
 * reads and writes the shared settings and raises a change whenever settings report
 * ReportListExpanded changing. OpenLocalCommand makes this bundle the parent's
 * CurrentReportBundle.
 */
using Siemens.Automation.Diagnostics.Report.Viewer.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace Siemens.Automation.Diagnostics.Report.Viewer.ViewModel
{
    public class ReportBundleViewModel : NotifyObject
    {
        private readonly MainWindowViewModel m_ParentViewModel;
        private readonly ISettings m_Settings;

        private ReportViewModel m_SelectedReport;
        private List<ReportViewModel> m_Reports;

        protected MainWindowViewModel ParentViewModel => m_ParentViewModel;

        public ReportViewModel SelectedReport
        {
            get => m_SelectedReport;
            set
            {
                if (value != m_SelectedReport)
                {
                    UpdateProperty(ref m_SelectedReport, value, () => SelectedReport);
                }
            }
        }

        public IEnumerable<ReportViewModel> Reports
        {
            get => m_Reports;
            set
            {
                if (value != m_Reports)
                {
                    // ToList copies the sequence, so later changes to the caller's collection do
                    // not reach this bundle.
                    m_Reports = value.ToList();

                    foreach (var report in m_Reports)
                    {
                        report.BundleViewModel = this;
                    }

                    OnPropertyChanged(() => Reports);

                    // A selection from the previous list is dropped instead of pointing at a
                    // report outside the bundle.
                    if (!m_Reports.Contains(this.SelectedReport))
                    {
                        this.SelectedReport = null;
                    }
                }
            }
        }

        public Guid ReportBundleId
        {
            get
            {
                // The id comes from the first report in current order, and an empty bundle yields
                // Guid.Empty.
                if (Reports.Any())
                {
                    return Reports.First().ReportBundleId;
                }

                return Guid.Empty;
            }
        }

        public bool ReportListIsExpanded
        {
            get => m_Settings.ReportListExpanded;
            set => m_Settings.ReportListExpanded = value;
        }

        public ReportBundleViewModel(ISettings settings, MainWindowViewModel parentViewModel, IEnumerable<ReportViewModel> reports)
        {
            if(settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            if (parentViewModel == null)
            {
                throw new ArgumentNullException(nameof(parentViewModel));
            }

            if (reports == null)
            {
                throw new ArgumentNullException(nameof(reports));
            }

            m_Settings = settings;
            m_ParentViewModel = parentViewModel;

            // Descending order puts "Portal" reasons first, then the rest in reverse
            // case-insensitive order, e.g. Assert, Portal, Crash becomes Portal, Crash, Assert.
            // The sort is stable, so equal reasons keep their input order.
            m_Reports =
                reports
                    .OrderByDescending(x => x, new ReportViewModelReasonComparer())
                    .ToList();

            m_Reports.ForEach(report =>
            {
                report.BundleViewModel = this;
            });

            // Null when the bundle is empty.
            SelectedReport = m_Reports.FirstOrDefault();

            m_OpenLocalCommand = RelayCommand.Lazy(OpenLocalCommandExecute);

            m_Settings.PropertyChanged += HandleSettingsPropertyChanged;
        }

        #region Command: OpenLocalCommand

        public ICommand OpenLocalCommand => m_OpenLocalCommand.Value;

        private readonly Lazy<RelayCommand> m_OpenLocalCommand;

        private void OpenLocalCommandExecute()
        {
            m_ParentViewModel.CurrentReportBundle = this;
        }

        #endregion

        #region Settings changed handling

        private void HandleSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ISettings.ReportListExpanded))
            {
                OnPropertyChanged(nameof(ReportListIsExpanded));
            }
        }

        #endregion
    }
}
