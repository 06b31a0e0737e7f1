using Siemens.Automation.ComponentContracts;
using System;

namespace Siemens.Automation.Utilities.Diagnostics
{
   /// <summary>
   /// CancelReader class implements methods to listen for inputs.
   /// </summary>
   [PublicUse]
   public sealed class CancelReader : IDisposable
   {
      /// <summary>
      /// The cancel prompt action to be performed asynchronously.
      /// </summary>
      private Action m_CancelAction;

      /// <summary>
      /// Represents the status of the asynchronous prompt to cancel operation.
      /// </summary>
      private IAsyncResult m_CancelAsyncResult;

      /// <summary>
      /// A flag to indicate if cnacel is called.
      /// </summary>
      private bool m_Cancelled;

      /// <summary>
      /// To mark if dispose has already been called.
      /// </summary>
      private bool m_IsDisposed;

      /// <summary>
      /// Initializes a new instance of the <see cref="CancelReader"/> class.
      /// </summary>
      public CancelReader()
      {
         // The listener starts at construction and reads only one console line.
         Run();
      }

      /// <summary>
      /// Disposes the <see cref="CancelReader"/> instance.
      /// </summary>
      public void Dispose()
      {
         if (!m_IsDisposed)
         {
            // EndInvoke is only called once a cancel has been read. Otherwise the listener may
            // still be blocked in ReadLine, and waiting for it would hang Dispose.
            if (m_Cancelled && m_CancelAction != null)
            {
               m_CancelAction.EndInvoke(m_CancelAsyncResult);
               m_CancelAction = null;
               m_CancelAsyncResult = null;
            }

            m_IsDisposed = true;
         }
      }

      /// <summary>
      /// Gets the cancel status.
      /// </summary>
      public bool IsCancelled
      {
         get { return m_Cancelled; }
      }

      /// <summary>
      /// Runs the cancel check.
      /// </summary>
      private void Run()
      {
         m_CancelAction = ListenForCancel;
         m_CancelAsyncResult = m_CancelAction.BeginInvoke(null, null);
      }

      /// <summary>
      /// Listens for a cancel from the user.
      /// </summary>
      private void ListenForCancel()
      {
         // ReadLine blocks until a line arrives. A null at end of input, or any other text, leaves
         // the flag false, and no second line is read.
         var line = Console.ReadLine();
         // Only the whole line "Cancel", in any letter case, counts as a cancel request.
         if (string.Equals("Cancel", line, StringComparison.InvariantCultureIgnoreCase))
         {
            m_Cancelled = true;
         }
      }
   }
}
