using System;
using System.Net;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    /// <summary>
    /// Interface for View to provide credentials for a requested resource.
    /// </summary>
    public interface ICredentialProvider
    {
        /// <summary>
        /// Gets the credentials to authenticate a user against a given resource.
        /// </summary>
        /// <param name="uri">Resource to authenticate against.</param>
        /// <returns>NetworkCredentials to authenticate against the given resource.</returns>
        NetworkCredential GetServerCredential(Uri uri);
    }
}
