using System;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    /// <summary>
    /// Interface for Servers to enable authentication after a intial failed call.
    /// </summary>
    public interface IEnableCredentialCheck
    {
        /// <summary>
        /// Enables authentication.
        /// </summary>
        /// <param name="uri">Uri in CBA DMS the servers tries to access.</param>
        void EnableCredentialCheck(Uri uri);
    }
}
