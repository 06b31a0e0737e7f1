using System.Windows;

namespace Siemens.Automation.Diagnostics.Report
{
    /// <summary>
    /// The WPF application.
    /// </summary>
    public partial class App : Application
    {
    }
}
