/*
 * Carries the text, caption, button set and icon for a WPF message box as read-only values, so a
 * view manager can show it and return the MessageBoxResult. The constructors chain down to the
 * four-argument one, and each shorter one fills in one default.
 */
using System.Windows;

namespace Siemens.Automation.Diagnostics.Report.Viewer.Common.ViewModel
{
    public class MessageBoxViewModel : NotifyObject
    {
        private string m_Message;
        private string m_Caption;
        private MessageBoxButton m_Button;
        private MessageBoxImage m_Icon;

        public string Message
        {
            get
            {
                return m_Message;
            }
        }

        public string Caption
        {
            get
            {
                return m_Caption;
            }
        }

        public MessageBoxButton Button
        {
            get
            {
                return m_Button;
            }
        }

        public MessageBoxImage Icon
        {
            get
            {
                return m_Icon;
            }
        }

        /// <summary>
        /// new MessageBoxViewModel("Disk full") gets caption "Message", MessageBoxButton.OK and
        /// MessageBoxImage.None through the chain.
        /// </summary>
        public MessageBoxViewModel(string message) : this(message, "Message")
        {
        }

        public MessageBoxViewModel(string message, string caption) : this(message, caption, MessageBoxButton.OK)
        {
        }

        public MessageBoxViewModel(string message, string caption, MessageBoxButton button) : this(message, caption, button, MessageBoxImage.None)
        {
        }

        /// <summary>
        /// This is the only place the fields are set; nothing is validated, so a null message or
        /// caption is stored as given.
        /// </summary>
        public MessageBoxViewModel(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            m_Message = message;
            m_Caption = caption;
            m_Button = button;
            m_Icon = icon;
        }
    }
}
