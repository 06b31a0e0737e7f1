/*
 * Wraps one session for display, together with the session list it belongs to. Each property reads
 * the session object directly, so it reflects the session's state at the moment it is read, and no
 * change notifications are raised here.
 */
#region Used namespaces

using System;
using System.Diagnostics.CodeAnalysis;

using Siemens.Automation.Multiuser.Administration.Sessions;
using Siemens.Automation.Portal.Server.Administration;
using Siemens.Automation.Portal.Server.Administration.ViewModel;

#endregion Used namespaces

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    public class SessionViewModel : ViewModelBase
    {
        public SessionListViewModel ParentViewModel { get; }

        public ISession Session { get; }

        #region Constructors

        /// <summary>
        /// Both arguments are required. The parent list is kept so the item can be traced back to
        /// its owning list.
        /// </summary>
        public SessionViewModel(SessionListViewModel parentViewModel, ISession session)
        {
            if (parentViewModel == null)
                throw new ArgumentNullException(nameof(parentViewModel));

            if (session == null)
                throw new ArgumentNullException(nameof(session));

            ParentViewModel = parentViewModel;
            Session = session;
        }

        #endregion Constructors

        public Int32 Revision => Session.Revision;

        public Int32 Id => Session.Id;

        public string ComputerName => Session.ComputerName;

        public string Path => Session.Path;

        public String UserName => Session.UserName;

        /// <summary>
        /// True when this session holds the project's lock.
        /// </summary>
        public Boolean HasProjectLock => Session.IsProjectLockOwner;
    }
}
