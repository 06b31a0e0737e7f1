/*
 * Animates a progress indicator at the cursor position taken when it is created. A timer redraws
 * the next phase there every 80 ms, starting at once. Phases are padded to the longest phase, so a
 * short frame fully covers a longer one. Dispose stops the animation, writes the end text over the
 * same spot and moves on to the next line.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Siemens.Automation.Multiuser.Powertools.Utilities.Progress
{
    internal abstract class BaseProgress : IConsoleProgress
    {
        private readonly int m_Left;
        private readonly string[] m_Phases;
        private readonly int m_MaxPhaseLength;
        private readonly Timer m_Timer;
        private readonly int m_Top;

        private bool m_IsDisposed;
        private int m_Phase;

        protected BaseProgress(IEnumerable<string> phases)
        {
            // Max throws when phases is empty, so every subclass must supply at least one phase.
            m_MaxPhaseLength = phases.Select(e => e.Length).Max();
            m_Left = System.Console.CursorLeft;
            m_Top = System.Console.CursorTop;
            m_Phases = phases.Select(p => p.PadRight(m_MaxPhaseLength)).ToArray();
            m_Timer = new Timer(OnTimer, this, System.TimeSpan.Zero, System.TimeSpan.FromMilliseconds(80));
        }

        public void Dispose()
        {
            // Set before the timer is disposed, so any callback that runs afterwards returns
            // without drawing over the end text.
            m_IsDisposed = true;

            m_Timer.Dispose();

            System.Console.SetCursorPosition(m_Left, m_Top);

            // Padding one past the longest phase makes sure the end text covers any frame.
            System.Console.WriteLine(GetEndPhase().PadRight(m_MaxPhaseLength + 1));
        }

        private void OnTimer(object state)
        {
            Animate();
        }

        private void Animate()
        {
            if (m_IsDisposed)
                return;

            System.Console.SetCursorPosition(m_Left, m_Top);
            System.Console.Write(m_Phases[m_Phase]);
            // Wraps the index. For example, with 4 phases, index 3 is followed by 0.
            m_Phase = ++m_Phase%m_Phases.Length;
        }

        /// <summary>
        /// Subclasses may override this to change the text written when progress ends.
        /// </summary>
        protected virtual string GetEndPhase()
        {
            return "Ok";
        }
    }
}
