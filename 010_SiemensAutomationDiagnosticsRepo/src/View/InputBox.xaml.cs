/*
 * Code-behind for the input dialog: it hands the dispatcher to WindowBase, which closes the window
 * on view-model close requests, then loads the XAML layout.
 */
using Siemens.Automation.Diagnostics.Report.Viewer.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Siemens.Automation.Diagnostics.Report.Viewer.View
{
    /// <summary>
    /// Interaction logic for InputBox.xaml
    /// </summary>
    public partial class InputBox : WindowBase
    {
        public InputBox(IDispatcher dispatcher)
            : base(dispatcher)
        {
            InitializeComponent();
        }
    }
}
