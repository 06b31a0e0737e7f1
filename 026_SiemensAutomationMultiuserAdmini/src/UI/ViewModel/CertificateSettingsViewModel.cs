using System;
using System.Linq;
using System.Threading.Tasks;
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    /// <summary>
    /// The certificates of the servers the user has trusted, including those marked for deletion
    /// (they are dropped from the saved list and can be trusted again). New certificates appear as
    /// they are trusted.
    /// </summary>
    public class CertificateSettingsViewModel : ViewModelBase
    {
        private readonly IViewModelFactory m_ViewModelFactory;
        private readonly ICertificateManager m_CertificateManager;

        public CertificateSettingsViewModel(IViewModelFactory viewModelFactory, ICertificateManager certificateManager)
        {
            if (viewModelFactory == null)
                throw new ArgumentNullException(nameof(viewModelFactory));
            if (certificateManager == null)
                throw new ArgumentNullException(nameof(certificateManager));

            m_ViewModelFactory = viewModelFactory;
            m_CertificateManager = certificateManager;

            foreach (var certificate in m_CertificateManager.AllCertificates)
            {
                Certificates.Add(m_ViewModelFactory.CreateCertificateViewModel(this, certificate));
            }

            // Certificates are trusted while a server call runs in the background, so the list is
            // changed in the context it was made in.
            var scheduler = SyncContextTaskScheduler.GetCurrent();
            m_CertificateManager.CertificateAdded += (s, e) => Task.Factory.StartNew(() => HandleCertificateChanged(e.Certificate), scheduler);
            m_CertificateManager.CertificateMarkedForDeletionChanged += (s, e) => Task.Factory.StartNew(() => HandleCertificateChanged(e.Certificate), scheduler);
        }

        public ObservableDictionary<CertificateInfo, CertificateViewModel> Certificates { get; } =
            new ObservableDictionary<CertificateInfo, CertificateViewModel>(vm => vm.Certificate);

        private void HandleCertificateChanged(CertificateInfo certificate)
        {
            if (!Certificates.ContainsKey(certificate))
            {
                Certificates.Add(m_ViewModelFactory.CreateCertificateViewModel(this, certificate));
            }

            // A replaced certificate is marked when its successor is trusted, so every row is told.
            foreach (var certificateViewModel in Certificates.ToList())
            {
                certificateViewModel.Refresh();
            }
        }
    }

    /// <summary>
    /// One trusted certificate; unticking IsMarkedForDeletion trusts it again (for its server).
    /// </summary>
    public class CertificateViewModel : ViewModelBase
    {
        private readonly ICertificateManager m_CertificateManager;

        public CertificateViewModel(ICertificateManager certificateManager, CertificateSettingsViewModel parentViewModel, CertificateInfo certificate)
        {
            if (certificateManager == null)
                throw new ArgumentNullException(nameof(certificateManager));
            if (parentViewModel == null)
                throw new ArgumentNullException(nameof(parentViewModel));
            if (certificate == null)
                throw new ArgumentNullException(nameof(certificate));

            m_CertificateManager = certificateManager;
            ParentViewModel = parentViewModel;
            Certificate = certificate;
        }

        public CertificateSettingsViewModel ParentViewModel { get; }

        public CertificateInfo Certificate { get; }

        public Uri ServerUri => Certificate.Uri;

        public string Subject => Certificate.Subject;

        public DateTime ExpirationDate => Certificate.ExpirationDate.ToLocalTime();

        public string Hash => Certificate.Hash;

        public bool IsMarkedForDeletion
        {
            get { return m_CertificateManager.CertificatesMarkedForDeletion.Contains(Certificate); }
            set
            {
                if (value == IsMarkedForDeletion)
                    return;

                if (value)
                    m_CertificateManager.MarkCertificateForDeletion(Certificate.Uri);
                else
                    m_CertificateManager.SaveCertificate(Certificate);

                Refresh();
            }
        }

        internal void Refresh()
        {
            OnPropertyChanged(nameof(IsMarkedForDeletion));
        }
    }
}
