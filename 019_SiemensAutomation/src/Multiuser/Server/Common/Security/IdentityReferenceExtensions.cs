using System;
using System.Security.Principal;

namespace Siemens.Automation.Multiuser.Server.Common.Security
{
    /// <summary>   Identity reference extensions. </summary>
    public static class IdentityReferenceExtensions
    {
        /// <summary>   Translates.</summary>
        ///
        /// <exception cref="ArgumentNullException">    Thrown when one or more required arguments are
        ///                                             null. </exception>
        ///
        /// <param name="source">   The source to act on. </param>
        ///
        /// <returns>   TTarget. </returns>
        public static TTarget Translate<TTarget>(this IdentityReference source)
            where TTarget : IdentityReference
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // Converts between identifier types, for example NTAccount to SecurityIdentifier. An
            // account that cannot be mapped raises IdentityNotMappedException.
            return (TTarget)LocalAccounts.Translate(source, typeof(TTarget));
        }
    } /* cls */
} /* ns */
