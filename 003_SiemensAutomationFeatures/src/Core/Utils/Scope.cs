using System;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.Features.Core.Utils
{
   /// <summary>
   /// Disposable scopes that run an end action once. Empty does nothing when disposed.
   /// </summary>
   [InternalUse]
   public static class Scope
   {
      public static readonly IDisposable Empty = new Impl(null);

      public static IDisposable New(Action endAction)
      {
         return new Impl(endAction);
      }

      private sealed class Impl : IDisposable
      {
         private Action m_EndAction;

         public Impl(Action endAction)
         {
            m_EndAction = endAction;
         }

         /// <summary>
         /// The action is cleared after it runs, so disposing twice does not, for example,
         /// decrement a counter twice.
         /// </summary>
         public void Dispose()
         {
            if (m_EndAction == null)
            {
               return;
            }

            m_EndAction();
            m_EndAction = null;
         }
      }
   }
}
