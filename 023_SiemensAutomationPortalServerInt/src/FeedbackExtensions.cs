/*
 * Lets a caller wrap work in a single using that forces default answers only when a flag is set,
 * with Scope.Empty as the no-op handle otherwise.
 */
using System;
using Siemens.Automation.Features.Core.Utils;

namespace Siemens.Automation.Portal.Server.Interactive
{
   internal static class FeedbackExtensions
   {
      public static IDisposable ForceDefaultsIf(this IFeedback feedback, bool condition)
      {
         if (condition)
         {
            return feedback.ForceDefaults();
         }

         return Scope.Empty;
      }
   }
}
