/*
 * Counts the steps of a fixed-length operation and prints each step's message through an IFeedback
 * with a running "(current/total)" suffix.
 */
using System;

namespace Siemens.Automation.Portal.Server.Interactive
{
   internal class ConsoleProgress : IFeedbackProgress
   {
      private readonly IFeedback m_Feedback;
      private readonly int m_NumberOfSteps;
      private int m_CurrentStep;

      public ConsoleProgress(IFeedback feedback, int numberOfSteps)
      {
         if (feedback == null)
         {
            throw new ArgumentNullException("feedback");
         }

         if (numberOfSteps <= 0)
         {
            throw new ArgumentOutOfRangeException("numberOfSteps");
         }

         m_Feedback = feedback;
         m_NumberOfSteps = numberOfSteps;
      }

      public void Step(string message)
      {
         // The counter is incremented before printing, so with 3 steps the first call prints
         // "message (1/3)" and the third prints "message (3/3)".
         m_CurrentStep++;
         m_Feedback.Info(message + string.Format(" ({0}/{1})", m_CurrentStep, m_NumberOfSteps));
      }

      public void Dispose()
      {
      }
   }
}
