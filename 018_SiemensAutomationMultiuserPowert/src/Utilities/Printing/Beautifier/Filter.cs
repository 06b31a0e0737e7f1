/*
 * Turns rows of key/value strings into display rows for each print style in two steps: per-key
 * formatters rewrite values first, then a column mapper keeps only the mapped keys and renames
 * them. Subclasses supply one mapper and one formatter set per style, and an empty set makes its
 * step pass the data through. Because formatting runs first, formatter keys are the original keys,
 * not the display names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Beautifier
{
    internal abstract class Filter
    {

        internal IEnumerable<Dictionary<string, string>> GetFilteredDataForTabularStyle(IEnumerable<Dictionary<string, string>> dataToBeFiltered)
        {
            return ExecuteFilter(ExecuteCustomFormatters(dataToBeFiltered, CustomFormattersForTabluarStyle()), ColumnMapperForTabularStyle());
        }

        internal IEnumerable<Dictionary<string, string>> GetFilteredDataForCascadeStyle(IEnumerable<Dictionary<string, string>> dataToBeFiltered)
        {
            return ExecuteFilter(ExecuteCustomFormatters(dataToBeFiltered, CustomFormattersForCascadeStyle()), ColumnMapperForCascadeStyle());
        }

        internal IEnumerable<Dictionary<string, string>> GetFilteredDataForShortStyle(IEnumerable<Dictionary<string, string>> dataToBeFiltered)
        {
            return ExecuteFilter(ExecuteCustomFormatters(dataToBeFiltered, CustomFormattersForShortStyle()), ColumnMapperForShortStyle());
        }
        protected abstract Dictionary<string, string> ColumnMapperForTabularStyle();
        protected abstract Dictionary<string, string> ColumnMapperForCascadeStyle();
        protected abstract Dictionary<string, string> ColumnMapperForShortStyle();
        protected abstract Dictionary<string, Func<string, string>> CustomFormattersForTabluarStyle();
        protected abstract Dictionary<string, Func<string, string>> CustomFormattersForCascadeStyle();
        protected abstract Dictionary<string, Func<string, string>> CustomFormattersForShortStyle();

        /// <summary>
        /// Each mapper entry maps a source key to a display name, and the output row is keyed by
        /// the display name in the mapper's enumeration order; a missing source key yields "". For
        /// example, mapper {"rev":"Revision"} turns {"rev":"5","db":"x"} into {"Revision":"5"}. Two
        /// entries with the same display name make ToDictionary throw.
        /// </summary>
        protected IEnumerable<Dictionary<string, string>> ExecuteFilter(IEnumerable<Dictionary<string, string>> wholeList, Dictionary<string, string> filterList)
        {
            if (!filterList.Any())
            {
                return wholeList;
            }

            return wholeList.Select(item =>
                    filterList.ToDictionary(
                        filter => filter.Value,
                        filter => item.ContainsKey(filter.Key) ? item[filter.Key] : ""))
                    .ToList();
        }

        /// <summary>
        /// Builds new dictionaries rather than changing the input rows, applying the formatter
        /// stored under a key to that key's value and copying other values unchanged; for example,
        /// a formatter on "rev" that prefixes "r" turns "5" into "r5". With no formatters the input
        /// sequence itself is returned.
        /// </summary>
        private IEnumerable<Dictionary<string, string>> ExecuteCustomFormatters(IEnumerable<Dictionary<string, string>> wholeList, Dictionary<string, Func<string, string>> formatters)
        {
            if (!formatters.Any())
            {
                return wholeList;
            }

            var result = new List<Dictionary<string, string>>();

            foreach (var item in wholeList)
            {
                var newItem = new Dictionary<string, string>();

                foreach (var keyValuePair in item)
                {
                    var calculated = formatters.ContainsKey(keyValuePair.Key) ? formatters[keyValuePair.Key](keyValuePair.Value): keyValuePair.Value;
                    newItem.Add(keyValuePair.Key, calculated);
                }

                result.Add(newItem);
            }

            return result;
        }
    }
}
