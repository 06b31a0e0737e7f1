/*
 * Holds the HTML and title for a dialog, each set through the base class's UpdateProperty;
 * ViewManager shows it as the DataContext of a modal BrowserWindow.
 */
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Diagnostics.Diagnostics.NewUI.ViewModel
{
    public class BrowserViewModel : DialogViewModel
    {
        private string m_Html;
        private string m_Title;

        public string Html
        {
            get => m_Html;
            set => UpdateProperty(ref m_Html, value, nameof(Html));
        }

        public string Title
        {
            get => m_Title;
            set => UpdateProperty(ref m_Title, value, nameof(Title));
        }
    }
}
