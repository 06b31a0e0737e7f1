using Siemens.Automation.ComponentContracts;
using System;
using System.Globalization;
using System.Threading;

namespace Siemens.Automation.Utilities.Diagnostics
{
   /// <summary>
   /// The CancelPrompter class is used to check user prompts to cancel and then cancel the child process if the user specifies so.
   /// </summary>
   [PublicUse]
   public sealed class CancelPrompter : IDisposable
   {
      /// <summary>
      /// The child process to work with.
      /// </summary>
      private readonly ChildProcess m_ChildProcess;

      /// <summary>
      /// The cancel prompt.
      /// </summary>
      private readonly string m_Prompt;

      /// <summary>
      /// The cancel prompt action to be performed asynchronously.
      /// </summary>
      private Action m_CancelPromptAction;

      /// <summary>
      /// Represents the status of the asynchronous prompt to cancel operation.
      /// </summary>
      private IAsyncResult m_CancelPromptAsyncResult;

      /// <summary>
      /// Used to interrrupt waiting of input if already disposing.
      /// </summary>
      private bool m_Disposing;

      /// <summary>
      /// Used to indicate if the object was already disposed.
      /// </summary>
      private bool m_IsDisposed;

      /// <summary>
      /// Initializes a new instance of the <see cref="CancelPrompter"/> class.
      /// </summary>
      /// <param name="childProcess">The child process to work on.</param>
      /// <param name="prompt">The prompt to cancel.</param>
      public CancelPrompter(ChildProcess childProcess, string prompt)
      {
         m_ChildProcess = childProcess;
         // A null prompt falls back to the default text.
         m_Prompt = prompt ?? "Cancel (y/n)?";

         Run();
      }

      /// <summary>
      /// Dispose the <see cref="CancelPrompter"/>.
      /// </summary>
      /// <remarks>Used to end the async reading of input from the console on completion.</remarks>
      public void Dispose()
      {
         if (!m_IsDisposed)
         {
            // This flag stops the background loop, but only on a pass where no key is waiting;
            // EndInvoke below blocks until that loop ends.
            m_Disposing = true;

            if (m_CancelPromptAction != null)
            {
               m_CancelPromptAction.EndInvoke(m_CancelPromptAsyncResult);
               m_CancelPromptAction = null;
               m_CancelPromptAsyncResult = null;
            }

            m_IsDisposed = true;
         }
      }

      /// <summary>
      /// Runs the cancel check.
      /// </summary>
      private void Run()
      {
         m_CancelPromptAction = DoPromptForCancel;
         // The prompt loop runs on a thread-pool thread, so construction does not block on console
         // input.
         m_CancelPromptAsyncResult = m_CancelPromptAction.BeginInvoke(null, null);
      }

      /// <summary>
      /// Prompts for cancel.
      /// </summary>
      private void DoPromptForCancel()
      {
         // Write to StdOut instead of ConsoleLogger
         Console.WriteLine(m_Prompt);

         while (true)
         {
            // Checking KeyAvailable first keeps ReadKey from blocking, so the loop can still
            // notice the disposing flag.
            if (Console.KeyAvailable)
            {
               var keyPressed = Console.ReadKey();

               // Comparison uses the invariant culture, so both 'y' and 'Y' confirm; every other
               // key is read and ignored while the loop goes on.
               if ('y' == char.ToLower(keyPressed.KeyChar, CultureInfo.InvariantCulture))
               {
                  // Add a linebreak
                  Console.WriteLine();

                  // cancel child process
                  m_ChildProcess.Cancel();
                  // The loop ends after a single cancellation, so the child process is never
                  // cancelled twice.
                  break;
               }
            }
            else if (m_Disposing)
            {
               break;
            }

            Thread.Sleep(100);
         }
      }
   }
}
