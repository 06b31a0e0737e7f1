/*
 * Acquires a ReaderWriterLockSlim read or write lock, waiting up to three seconds. It returns a
 * disposable scope whose Dispose releases the lock, for use in a using block. A timeout throws the
 * WCF ServerTooBusyException instead of blocking.
 */
using System;
using System.ServiceModel;
using System.Threading;

namespace Siemens.Automation.Multiuser.Server.Common.Utilities
{
   internal static class ReaderWriterLockSlimExtensions
   {
      const string c_ServerBusyMessage = @"The server is currently executing a long running Operation. Please try again in a few moments.";

      public static IDisposable Read(this ReaderWriterLockSlim @lock)
      {
         if (@lock.TryEnterReadLock(s_EnterTimeout))
         {
            return new Scope(@lock.ExitReadLock);
         }
         throw new ServerTooBusyException(c_ServerBusyMessage);
      }

      public static IDisposable Write(this ReaderWriterLockSlim @lock)
      {
         if (@lock.TryEnterWriteLock(s_EnterTimeout))
         {
            return new Scope(@lock.ExitWriteLock);
         }
         throw new ServerTooBusyException(c_ServerBusyMessage);
      }

      private static readonly TimeSpan s_EnterTimeout = TimeSpan.FromSeconds(3);

      private sealed class Scope : IDisposable
      {
         public Scope(Action callback)
         {
            m_Callback = callback;
         }

         /// <summary>
         /// Clearing the callback makes repeated Dispose calls no-ops, so the lock is exited only
         /// once.
         /// </summary>
         public void Dispose()
         {
            if (m_Callback == null)
            {
               return;
            }

            m_Callback();
            m_Callback = null;
         }

         private Action m_Callback;
      }
   }
}
