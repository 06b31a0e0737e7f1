using Siemens.Automation.ComponentContracts;
using System;
using System.Threading;

namespace Siemens.Automation.Utilities.Diagnostics
{
   /// <summary>
   /// The process canceller.
   /// </summary>
   [PublicUse]
   public sealed class ProcessCanceller : IDisposable
   {
      private bool m_Disposed;
      private bool m_Disposing;
      private readonly IChildProcess m_ChildProcess;
      private Action m_CancelAction;
      private readonly Func<bool> m_GetIfIsCanceled;
      private IAsyncResult m_CancelAsyncResult;
      private bool m_Cancelled;

      public bool Cancelled
      {
         get { return m_Cancelled; }
      }



      /// <summary>
      /// The process canceller.
      /// </summary>
      /// <param name="childProcess">
      /// The childprocess.
      /// </param>
      /// <param name="getIfIsCanceled">
      /// The get if is canceled.
      /// </param>
      public ProcessCanceller(IChildProcess childProcess, Func<bool> getIfIsCanceled)
      {
         if (childProcess == null)
            throw new ArgumentNullException("childProcess");

         if (getIfIsCanceled == null)
            throw new ArgumentNullException("getIfIsCanceled");

         m_ChildProcess = childProcess;
         m_GetIfIsCanceled = getIfIsCanceled;
         Run();
      }

      public void Dispose()
      {
         if (!m_Disposed)
         {
            // Setting this flag first lets the polling loop see it and leave within one sleep
            // interval, so EndInvoke below does not wait forever.
            m_Disposing = true;

            if (m_CancelAction != null)
            {
               // EndInvoke blocks until the polling loop has ended, so after Dispose the child
               // process is no longer cancelled from this instance.
               m_CancelAction.EndInvoke(m_CancelAsyncResult);
               m_CancelAction = null;
               m_CancelAsyncResult = null;
            }

            m_Disposed = true;
         }
      }

      /// <summary>
      /// Runs cancel check.
      /// </summary>
      private void Run()
      {
         m_CancelAction = StartCancelPolling;
         // BeginInvoke runs the polling on a thread-pool thread, so the constructor returns at
         // once while polling continues in the background.
         m_CancelAsyncResult = m_CancelAction.BeginInvoke(null, null);
      }

      /// <summary>
      /// Starts polling the cancel condition and cancels the childprocess when the cancel condition is true.
      /// </summary>
      private void StartCancelPolling()
      {
         // The condition is checked every 100 ms until it returns true or Dispose sets the
         // disposing flag.
         while (true)
         {
            // The condition runs on the background thread, so the delegate passed in must be
            // callable from a thread other than the caller's.
            if (m_GetIfIsCanceled())
            {
               // cancel the child process
               m_Cancelled = true;
               m_ChildProcess.Cancel();
               break;
            }

            // The cancel check comes before the disposing check, so a condition that is already
            // true when disposing still cancels the child process.
            if (m_Disposing)
               break;

            Thread.Sleep(100);
         }
      }
   }
}
