/*
 * Runs a given action on the first Dispose call only. The field is cleared after the action
 * returns, so later calls do nothing, and a null action makes Dispose a no-op. If the action
 * throws, the field stays set and a later Dispose runs it again.
 */
using System;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    internal sealed class UniversalDisposable : IDisposable
    {
        private Action m_DisposeAction;

        public UniversalDisposable(Action disposeAction)
        {
            m_DisposeAction = disposeAction;
        }

        public void Dispose()
        {
            if (m_DisposeAction != null)
            {
                m_DisposeAction();
                m_DisposeAction = null;
            }
        }
    }
}
