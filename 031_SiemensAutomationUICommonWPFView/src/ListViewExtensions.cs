using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Siemens.Automation.UI.Common.WPF.View
{
    /// <summary>
    /// This class adds an attached property for assigning a context menu
    /// to ListViewItems the same way as a context menu can be assigned to a ListView.
    /// </summary>
    public static class ListViewExtensions
    {
        /// <summary>
        /// The attached property id for the item context menu.
        /// </summary>
        public static readonly DependencyProperty ItemContextMenuProperty = DependencyProperty.RegisterAttached(
          "ItemContextMenu", typeof(ContextMenu), typeof(ListViewExtensions), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Sets the item context menu for the given ListView.
        /// </summary>
        /// <param name="element">The ListView.</param>
        /// <param name="value">The context menu.</param>
        /// <exception cref="System.ArgumentNullException">Thrown if <paramref name="element"/> is null.</exception>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "By design (attached property should only be able to be applied to this type)")]
        public static void SetItemContextMenu(ListView element, ContextMenu value)
        {
            // The accessors take ListView rather than DependencyObject so XAML can attach the
            // property only to a ListView.
            if (element == null)
            {
                throw new System.ArgumentNullException("element");
            }

            // A null value is stored as a local value rather than cleared; either way
            // GetItemContextMenu then returns null.
            element.SetValue(ItemContextMenuProperty, value);
        }

        /// <summary>
        /// Gets the item context menu for the given ListView.
        /// </summary>
        /// <param name="element">The ListView.</param>
        /// <returns>The context menu.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown if <paramref name="element"/> is null.</exception>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "By design (attached property should only be able to be applied to this type)")]
        public static ContextMenu GetItemContextMenu(ListView element)
        {
            if (element == null)
            {
                throw new System.ArgumentNullException("element");
            }

            // Registered with type ContextMenu, so the stored value is a ContextMenu or null (the
            // default when unset) and the cast cannot fail.
            return (ContextMenu)element.GetValue(ItemContextMenuProperty);
        }
    }
}
