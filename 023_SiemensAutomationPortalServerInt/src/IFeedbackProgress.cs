using System;

namespace Siemens.Automation.Portal.Server.Interactive
{
   /// <summary>
   /// The progress of an operation of a known number of steps.
   /// </summary>
   internal interface IFeedbackProgress : IDisposable
   {
      /// <summary>
      /// Reports that the next step begins.
      /// </summary>
      void Step(string message);
   }
}
