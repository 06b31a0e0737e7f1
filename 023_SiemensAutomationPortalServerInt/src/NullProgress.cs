/*
 * Ignores every step and always reports a value of 0.
 */
namespace Siemens.Automation.Portal.Server.Interactive
{
   internal class NullProgress : IFeedbackProgress
   {
      public int Value
      {
         get { return 0; }
      }

      public void Step(string message)
      {
      }

      public void Dispose()
      {
      }
   }
}
