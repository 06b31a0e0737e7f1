/*
 * Implements IFeedback silently: output is discarded and every question returns the caller's
 * default at once, as a forced ConsoleFeedback would. Scopes and progress are no-op objects.
 */
using System;
using Siemens.Automation.Features.Core.Utils;
using System.Collections.Generic;

namespace Siemens.Automation.Portal.Server.Interactive
{
   internal sealed class NullFeedback : IFeedback
   {
      public void Info(string messageFormat)
      {
      }

      public void Success(string messageFormat)
      {
      }

      public void Warning(string messageFormat)
      {
      }

      public void Error(string messageFormat)
      {
      }

      public bool Decision(string messageFormat, bool defaultDecision)
      {
         return defaultDecision;
      }

      public bool CriticalDecision(string title, string messageFormat, bool defaultDecision)
      {
         return defaultDecision;
      }

      public string Choice(string messageFormat, IDictionary<string, string> choices, string defaultChoice)
      {
         return defaultChoice;
      }

      /// <summary>
      /// The message is dropped and the returned progress reports nothing, whereas ConsoleFeedback
      /// prints it.
      /// </summary>
      public IFeedbackProgress BeginProgress(string message, int numberOfSteps)
      {
         return new NullProgress();
      }

      public bool Force { get; set; }
      /// <summary>
      /// Default answers are already the behaviour, so the handle has nothing to undo.
      /// </summary>
      public IDisposable ForceDefaults()
      {
         return Scope.Empty;
      }

      public IDisposable BeginScope()
      {
         return Scope.Empty;
      }

      public void Dispose()
      {
      }
   }
}
