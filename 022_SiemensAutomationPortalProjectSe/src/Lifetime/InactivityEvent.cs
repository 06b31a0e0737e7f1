/*
 * Auto-reset wait handle that becomes signaled when a one-shot timer runs out, so a waiter learns
 * that no activity was reported within the timeout. Poke restarts the countdown.
 */
using System;
using System.Threading;
using Siemens.Automation.Multiuser.Communication.Common.Timeout;

namespace Siemens.Automation.Portal.Project.Server.Lifetime
{
    internal sealed class InactivityEvent : EventWaitHandle
    {
        private readonly int m_Timeout;
        private readonly Timer m_Timer;

        public InactivityEvent(TimeOutConfig timeOutConfig)
            : this(timeOutConfig.SelfTerminateProcessTimeOut)
        {
        }

        public InactivityEvent(int timeout)
            : base(false, EventResetMode.AutoReset)
        {
            m_Timeout = timeout;
            // The timer callback only sets the event, which releases one waiter and then clears
            // itself.
            m_Timer = new Timer(callback => Set());
            // With an Infinite period, each Change arms a single expiry. For example, 30000 fires
            // once after 30 s.
            m_Timer.Change(m_Timeout, System.Threading.Timeout.Infinite);
        }

        public TimeSpan Timeout
        {
            get
            {
                return TimeSpan.FromMilliseconds(m_Timeout);
            }
        }

        public void Poke()
        {
            m_Timer.Change(m_Timeout, System.Threading.Timeout.Infinite);
        }

        protected override void Dispose(bool explicitDisposing)
        {
            if (explicitDisposing)
            {
                m_Timer.Dispose();
            }

            base.Dispose(explicitDisposing);
        }
    }
}
