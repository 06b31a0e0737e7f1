using System;
using System.Windows.Data;
using System.Windows.Media;
using Siemens.Automation.Diagnostics.UI.ViewModel;
using System.Globalization;

namespace Siemens.Automation.Diagnostics.UI.View
{
    /// <summary>
    /// SeverityToImageSourceConverter class that provides conversion from severity method to image.
    /// </summary>
    public class SeverityToImageSourceConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets the critical image source.
        /// </summary>
        /// <value>The critical image source.</value>
        public ImageSource CriticalImageSource { get; set; }

        /// <summary>
        /// Gets or sets the uncritical image source.
        /// </summary>
        /// <value>The uncritical image source.</value>
        public ImageSource UncriticalImageSource { get; set; }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Casts without checking: a null or non-Severity value throws instead of returning
            // null, while a defined-but-unknown enum value falls through to the default case.
            switch ((Severity)value)
            {
                case Severity.Critical:
                    return this.CriticalImageSource;
                case Severity.Uncritical:
                    return this.UncriticalImageSource;
                default:
                    // Null tells the binding to use its null value, so no image is shown.
                    return null;
            }
        }

        /// <summary>
        /// Converting back is not supported.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Never returns.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Supports one-way bindings only; a two-way binding that writes back throws
            // NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
