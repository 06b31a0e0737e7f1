/*
 * View model for the input dialog, holding Title, Text and a Success result, each raising a change
 * notification only when its value differs. OK sets Success to true and Cancel sets it to false,
 * and both then raise CloseViewRequested, which WindowBase answers by closing the window. After
 * the window has closed, WindowBase calls OnViewClosed, which raises ViewClosed, and at that point
 * Success and Text hold the outcome.
 */
using Siemens.Automation.Diagnostics.Report.Viewer.Common.ViewModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;

namespace Siemens.Automation.Diagnostics.Report.Viewer.ViewModel
{
    public class InputBoxViewModel : WindowViewModel, ICloseable, INotifyViewClosed
    {
        public event EventHandler<HandledEventArgs> CloseViewRequested;

        public InputBoxViewModel()
        {
            m_OKCommand = RelayCommand.Lazy(OKCommandExecute);
            m_CancelCommand = RelayCommand.Lazy(CancelCommandExecute);
        }

        #region Properties

        public string Title
        {
            get => m_Title;
            set
            {
                if (value != m_Title)
                {
                    m_Title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }

        public string Text
        {
            get => m_Text;
            set
            {
                if (value != m_Text)
                {
                    m_Text = value;
                    OnPropertyChanged(nameof(Text));
                }
            }
        }

        /// <summary>
        /// Stays false when the window is closed without either command, since no command ran.
        /// </summary>
        public bool Success
        {
            get => m_Success;
            set
            {
                if (value != m_Success)
                {
                    m_Success = value;
                    OnPropertyChanged(nameof(Success));
                }
            }
        }

        #endregion

        #region Commands

        private string m_Title;
        private string m_Text;
        private bool m_Success;

        public ICommand OKCommand => m_OKCommand.Value;
        public ICommand CancelCommand => m_CancelCommand.Value;

        private readonly Lazy<RelayCommand> m_OKCommand;
        private readonly Lazy<RelayCommand> m_CancelCommand;

        private void OKCommandExecute()
        {
            this.Success = true;
            OnCloseViewRequested();
        }

        private void CancelCommandExecute()
        {
            this.Success = false;
            OnCloseViewRequested();
        }

        #endregion

        private void OnCloseViewRequested()
        {
            // A fresh HandledEventArgs starts with Handled false. With no subscriber, nothing
            // closes and the call does nothing.
            CloseViewRequested?.Invoke(this, new HandledEventArgs());
        }

        public event EventHandler ViewClosed;

        /// <summary>
        /// WindowBase calls this from its Closed handler when this object is the window's
        /// DataContext.
        /// </summary>
        public void OnViewClosed()
        {
            ViewClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
