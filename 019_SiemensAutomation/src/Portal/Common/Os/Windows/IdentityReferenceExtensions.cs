/*
 * Wraps IdentityReference.Translate and casts the result to the requested identity type.
 */
using System.Security.Principal;

namespace Siemens.Automation.Portal.Common.Os.Windows
{
   public static class IdentityReferenceExtensions
   {
      public static T Translate<T>(this IdentityReference identityReference) where T : IdentityReference
      {
         return (T)identityReference.Translate(typeof(T));
      }
   }
}
