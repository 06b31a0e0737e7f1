using System;
using System.Collections.Generic;
using System.Net;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    /// <summary>
    /// Asks the user to log in when a server refuses the current identity: the login dialog's
    /// credentials go to the connection, and their user becomes the current user. A cancelled
    /// login is not asked again for that server while its pending calls run; when the last of
    /// them has ended (EnableCredentialCheck) the next refusal asks again.
    /// </summary>
    public class LoginCredentialProvider : ICredentialProvider, IEnableCredentialCheck
    {
        private readonly IViewModelFactory m_ViewModelFactory;
        private readonly IViewManager m_ViewManager;
        private readonly MutableUserInfo m_UserInfo;
        private readonly HashSet<Uri> m_CancelledServers = new HashSet<Uri>();
        private readonly object m_Lock = new object();

        public LoginCredentialProvider(IViewModelFactory viewModelFactory, IViewManager viewManager, MutableUserInfo userInfo)
        {
            if (viewModelFactory == null)
                throw new ArgumentNullException(nameof(viewModelFactory));
            if (viewManager == null)
                throw new ArgumentNullException(nameof(viewManager));
            if (userInfo == null)
                throw new ArgumentNullException(nameof(userInfo));

            m_ViewModelFactory = viewModelFactory;
            m_ViewManager = viewManager;
            m_UserInfo = userInfo;
        }

        /// <summary>
        /// Null keeps the refusal: the login was cancelled, or the current Windows login was chosen.
        /// </summary>
        public NetworkCredential GetServerCredential(Uri uri)
        {
            // One dialog at a time; parallel refusals of a cancelled server do not ask again.
            lock (m_Lock)
            {
                if (m_CancelledServers.Contains(uri))
                {
                    return null;
                }

                var viewModel = m_ViewModelFactory.CreateLoginDialogViewModel();
                m_ViewManager.ShowView(viewModel);
                if (!viewModel.Success)
                {
                    m_CancelledServers.Add(uri);
                    return null;
                }

                m_UserInfo.CurrentUserName = viewModel.Credential == null
                    ? MutableUserInfo.DefaultUserName
                    : (string.IsNullOrEmpty(viewModel.Credential.Domain) ? viewModel.Credential.UserName : viewModel.Credential.Domain + "\\" + viewModel.Credential.UserName);
                return viewModel.Credential;
            }
        }

        public void EnableCredentialCheck(Uri uri)
        {
            lock (m_Lock)
            {
                m_CancelledServers.Remove(uri);
            }
        }
    }
}
