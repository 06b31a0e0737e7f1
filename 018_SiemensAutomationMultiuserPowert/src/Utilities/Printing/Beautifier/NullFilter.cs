/*
 * A filter that changes nothing: every mapper and formatter set it supplies is empty, so both
 * filtering steps return their input as is and each style prints every key of the raw rows under
 * its original name with its raw value. It fits data that needs no renaming or column selection,
 * and a new dictionary is returned on each call.
 */
using System;
using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Beautifier
{
    internal class NullFilter : Filter
    {
        protected override Dictionary<string, string> ColumnMapperForTabularStyle()
        {
            return new Dictionary<string,string>();
        }

        protected override Dictionary<string, string> ColumnMapperForCascadeStyle()
        {
            return new Dictionary<string, string>();
        }

        protected override Dictionary<string, string> ColumnMapperForShortStyle()
        {
            return new Dictionary<string, string>();
        }

        protected override Dictionary<string, Func<string, string>> CustomFormattersForTabluarStyle()
        {
            return new Dictionary<string, Func<string, string>>();
        }

        protected override Dictionary<string, Func<string, string>> CustomFormattersForCascadeStyle()
        {
            return new Dictionary<string, Func<string, string>>();
        }

        protected override Dictionary<string, Func<string, string>> CustomFormattersForShortStyle()
        {
            return new Dictionary<string, Func<string, string>>();
        }
    }
}
