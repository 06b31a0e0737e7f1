using System;
using System.Globalization;

using Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Beautifier;

namespace Siemens.Automation.Multiuser.Powertools.Commands.Beautifier
{
    internal abstract class DateTimeFormattingFilter : Filter
    {
        // When the value can't be parsed as a date, the original value is returned
        protected static string FormatDateTime(string value)
        {
            DateTime dateTime;
            // Parses with the current culture. ToLocalTime treats a value of unspecified kind as
            // UTC.
            if (DateTime.TryParse(value, out dateTime))
            {
                return dateTime.ToLocalTime().ToString(CultureInfo.CurrentCulture);
            }

            return value;
        }
    }
}
