/*
 * Implements ISavedWindowState without storing any values: each property read or write calls the
 * getter or setter delegate given to the constructor. That lets an owner expose private state
 * through the interface while keeping its own side effects, such as saving and notifying, on every
 * write.
 */
using System;
using Siemens.Automation.Diagnostics.Report.Viewer.Common.Settings;

namespace Siemens.Automation.Diagnostics.Report.Viewer.Settings
{
    public class RelaySavedWindowState : ISavedWindowState
    {
        private readonly Func<bool> m_IsMaximizedGetter;
        private readonly Action<bool> m_IsMaximizedSetter;
        private readonly Func<int> m_WidthGetter;
        private readonly Action<int> m_WidthSetter;
        private readonly Func<int> m_HeightGetter;
        private readonly Action<int> m_HeightSetter;

        /// <summary>
        /// Arguments come in maximized, width and height pairs, unlike the interface's
        /// Height-then-Width order; each delegate is stored under its own name, so the order of
        /// assignment doesn't matter.
        /// </summary>
        public RelaySavedWindowState(Func<bool> isMaximizedGetter, Action<bool> isMaximizedSetter, Func<int> widthGetter, Action<int> widthSetter, Func<int> heightGetter, Action<int> heightSetter)
        {
            // All six delegates are required; the checks run in parameter order, so the
            // ArgumentNullException names the first null one.
            if (isMaximizedGetter == null)
            {
                throw new ArgumentNullException("isMaximizedGetter");
            }
            if (isMaximizedSetter == null)
            {
                throw new ArgumentNullException("isMaximizedSetter");
            }
            if (widthGetter == null)
            {
                throw new ArgumentNullException("widthGetter");
            }
            if (widthSetter == null)
            {
                throw new ArgumentNullException("widthSetter");
            }
            if (heightGetter == null)
            {
                throw new ArgumentNullException("heightGetter");
            }
            if (heightSetter == null)
            {
                throw new ArgumentNullException("heightSetter");
            }

            m_IsMaximizedGetter = isMaximizedGetter;
            m_IsMaximizedSetter = isMaximizedSetter;
            m_HeightGetter = heightGetter;
            m_HeightSetter = heightSetter;
            m_WidthGetter = widthGetter;
            m_WidthSetter = widthSetter;
        }

        public bool IsMaximized
        {
            get
            {
                return m_IsMaximizedGetter();
            }
            set
            {
                m_IsMaximizedSetter(value);
            }
        }

        /// <summary>
        /// Nothing is cached: two reads can differ if the owner's value changed between them.
        /// </summary>
        public int Height
        {
            get
            {
                return m_HeightGetter();
            }
            set
            {
                m_HeightSetter(value);
            }
        }

        public int Width
        {
            get
            {
                return m_WidthGetter();
            }
            set
            {
                m_WidthSetter(value);
            }
        }
    }
}
