using System;
using System.Collections.Generic;

namespace Siemens.Automation.Portal.Server.Interactive
{
   /// <summary>
   /// How the program talks to its user: messages by kind, indented by scope, prompts that return
   /// their default while defaults are forced, and step-counted progress.
   /// </summary>
   internal interface IFeedback : IDisposable
   {
      /// <summary>
      /// Until the returned scope is disposed, every prompt returns its default without asking.
      /// </summary>
      IDisposable ForceDefaults();

      /// <summary>
      /// Indents the messages written until the returned scope is disposed.
      /// </summary>
      IDisposable BeginScope();

      void Info(string message);

      void Success(string message);

      void Warning(string message);

      void Error(string message);

      bool Decision(string message, bool defaultDecision);

      bool CriticalDecision(string title, string message, bool defaultDecision);

      /// <summary>
      /// Returns the key of the chosen entry of choices.
      /// </summary>
      string Choice(string message, IDictionary<string, string> choices, string defaultChoice);

      IFeedbackProgress BeginProgress(string message, int numberOfSteps);
   }
}
