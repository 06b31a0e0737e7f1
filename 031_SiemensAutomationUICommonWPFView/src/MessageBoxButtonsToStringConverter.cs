/*
 * Supplies the caption for one of the two dialog buttons, based on the dialog's MessageBoxButtons
 * value. The ConverterParameter names the slot, "OK" for the first button and "Cancel" for the
 * second, matched case-insensitively. Captions come from the localized UITexts. A button set with
 * no caption for that slot, or any other parameter, gives null.
 */
using Siemens.Automation.UI.Common.ViewModel;
using Siemens.Automation.UI.Common.WPF.Resources;
using System;
using System.Windows.Data;

namespace Siemens.Automation.UI.Common.WPF.View
{
    public class MessageBoxButtonsToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // These casts throw if the bound value is not a MessageBoxButtons or the parameter is
            // not a string. A null parameter makes both Equals checks false, so the method returns
            // null.
            MessageBoxButtons messageBoxButton = (MessageBoxButtons)value;
            String type = (String)parameter;

            if ("OK".Equals(type, StringComparison.InvariantCultureIgnoreCase))
            {
                switch (messageBoxButton)
                {
                    // The first button reads OK for both Ok and OKCancel, and Yes for YesNo.
                    case MessageBoxButtons.Ok:
                    case MessageBoxButtons.OKCancel:
                        return UITexts.OK;
                    case MessageBoxButtons.YesNo:
                        return UITexts.Yes;
                }
            }
            else if ("Cancel".Equals(type, StringComparison.InvariantCultureIgnoreCase))
            {
                // Ok has no Cancel-side caption here, so it falls through to null like any
                // unknown parameter.
                switch (messageBoxButton)
                {
                    case MessageBoxButtons.OKCancel:
                        return UITexts.Cancel;
                    case MessageBoxButtons.YesNo:
                        return UITexts.No;
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
