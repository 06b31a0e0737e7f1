/*
 * Holds what a progress window binds to: a title and a maximum fixed at construction, plus a
 * message and a current value that can change over time. CanClose is always true. The two On
 * methods only raise CloseViewRequested and ViewClosed with new HandledEventArgs, so closing the
 * window is left to the event subscribers.
 */
using Siemens.Automation.UI.Common.ViewModel;
using System;
using System.ComponentModel;

namespace Siemens.Automation.Portal.Server.Configuration.UI.ViewModel
{
    public class ProgressWindowViewModel : NotifyObject, ICloseable
    {
        #region Properties

        public bool CanClose => true;

        public int MaxValue { get; }

        public string Title { get; }

        private string m_CurrentMessage;
        public string CurrentMessage
        {
            get { return m_CurrentMessage; }
            set
            {
                this.UpdateProperty(ref m_CurrentMessage, value, nameof(this.CurrentMessage));
            }
        }

        private int m_CurrentValue;
        public int CurrentValue
        {
            get { return m_CurrentValue; }
            set
            {
                // The value is stored as given, and nothing here keeps it at or below MaxValue.
                this.UpdateProperty(ref m_CurrentValue, value, nameof(this.CurrentValue));
            }
        }
        #endregion

        public ProgressWindowViewModel(string title, int maxValue)
        {
            this.Title = title;
            this.MaxValue = maxValue;
        }

        public event EventHandler<HandledEventArgs> CloseViewRequested;
        public event EventHandler<HandledEventArgs> ViewClosed;

        public void OnViewClosed()
        {
            // The null-conditional invoke makes this a no-op when there are no subscribers.
            this.ViewClosed?.Invoke(this, new HandledEventArgs());
        }

        public void OnCloseViewRequested()
        {
            this.CloseViewRequested?.Invoke(this, new HandledEventArgs());
        }

    }
}
