using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Siemens.Automation.Diagnostics.Report.Viewer.Util
{
    /// <summary>
    /// Hides an element whose bound value is null (Collapsed) and shows it otherwise.
    /// </summary>
    public class IsNullToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
