/*
 * Decides whether a server certificate is accepted. It first looks for a certificate already saved
 * for the URI, and otherwise asks the user, saving an accepted certificate so the same server is
 * not asked about again.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	internal class CertificateValidator
	{
		public CertificateValidator(ICertificateManager certificateManager, IViewManager viewManager)
		{
			if (certificateManager == null)
			{
				throw new ArgumentNullException(nameof(certificateManager));
			}

			if (viewManager == null)
			{
				throw new ArgumentNullException(nameof(viewManager));
			}

			m_CertificateManager = certificateManager;
			m_ViewManager = viewManager;
		}

		public bool CheckCertificate(Uri uri, X509Certificate cert, X509Chain chain)
		{
			// Locking serialises the checks, so that connections arriving together do not open
			// several prompts for one server at once.
			lock (this)
			{
				var certificate = new X509Certificate2(cert);

				var savedCertificate = m_CertificateManager.GetCertificate(uri);
				// When nothing is saved for the URI, null is compared with the thumbprint, the
				// match fails and the user is prompted.
				if (savedCertificate?.Hash == certificate.Thumbprint)
				{
					return true;
				}
				var result = m_ViewManager.ShowCertificateConfirmationPrompt(certificate);
				// A refused certificate is not stored, so the next connection prompts again.
				if (result)
				{
					savedCertificate = X509Certificate2Extensions.ToCertificateInfo(certificate, uri);
					m_CertificateManager.SaveCertificate(savedCertificate);
				}

				return result;
			}
		}

		private readonly ICertificateManager m_CertificateManager;
		private readonly IViewManager m_ViewManager;
	}
}
