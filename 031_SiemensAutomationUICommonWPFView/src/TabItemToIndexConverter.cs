/*
 * Converts a TabItem to its position among only the visible tabs of its owning control, so
 * collapsed or hidden tabs are skipped. With tabs A, B (collapsed) and C, item C yields 1. An item
 * that is not itself visible yields -1 from IndexOf.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace Siemens.Automation.UI.Common.WPF.View
{
    public class TabItemToIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var item = value as TabItem;
            var tabControl = ItemsControl.ItemsControlFromItemContainer(item);

            var visibleItems = tabControl.ItemContainerGenerator.Items.Cast<TabItem>().Where(x => x.Visibility == System.Windows.Visibility.Visible).ToList();

            return visibleItems.IndexOf(item);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
