using System.Windows.Input;

namespace Siemens.Automation.UI.Common.ViewModel
{
    /// <summary>
    /// The buttons of a message box: OK alone, OK and Cancel, or Yes and No.
    /// </summary>
    public enum MessageBoxButtons
    {
        Ok,
        OKCancel,
        YesNo
    }

    /// <summary>
    /// A message box with an optional check box. The first button (OK or Yes) sets Success and
    /// closes; the second button, or closing the window, leaves Success false.
    /// </summary>
    public class MessageBoxViewModel : DialogViewModel
    {
        private string m_Title;
        private string m_Text;
        private MessageBoxButtons m_Buttons;
        private bool m_IsCheckBoxVisible;
        private bool m_IsCheckBoxChecked;
        private string m_CheckBoxText;

        public MessageBoxViewModel()
        {
            OkCommand = new RelayCommand(() =>
            {
                Success = true;
                OnCloseViewRequested();
            });
            CancelCommand = new RelayCommand(() =>
            {
                Success = false;
                OnCloseViewRequested();
            });
        }

        public string Title
        {
            get { return m_Title; }
            set { UpdateProperty(ref m_Title, value); }
        }

        public string Text
        {
            get { return m_Text; }
            set { UpdateProperty(ref m_Text, value); }
        }

        public MessageBoxButtons Buttons
        {
            get { return m_Buttons; }
            set { UpdateProperty(ref m_Buttons, value); }
        }

        public bool IsCheckBoxVisible
        {
            get { return m_IsCheckBoxVisible; }
            set { UpdateProperty(ref m_IsCheckBoxVisible, value); }
        }

        public bool IsCheckBoxChecked
        {
            get { return m_IsCheckBoxChecked; }
            set { UpdateProperty(ref m_IsCheckBoxChecked, value); }
        }

        public string CheckBoxText
        {
            get { return m_CheckBoxText; }
            set { UpdateProperty(ref m_CheckBoxText, value); }
        }

        public bool Success { get; private set; }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }
    }
}
