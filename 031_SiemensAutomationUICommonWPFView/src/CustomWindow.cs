using System.Windows;

namespace Siemens.Automation.UI.Common.WPF.View
{
    /// <summary>
    /// The base window of the shared views (missing from the first commit). Its look came from
    /// styles that were not shipped; here it is a plain Window.
    /// </summary>
    public class CustomWindow : Window
    {
    }
}
