/*
 * Maps a project-relative path to a delta handler type key. It tries an exact lookup of the whole
 * path first, then wildcard patterns, and otherwise falls back to the type key of
 * DefaultDeltaHandler. Patterns are lowercased once at construction and each path is lowercased on
 * every call, so matching ignores case under the invariant culture. When more than one wildcard
 * pattern matches, it throws rather than picking one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    class Path2Handler
    {
        public string Pattern { get; set; }
        public string Handler { get; set; }
    }

    class Path2HandlerMap
    {
        private readonly IDictionary<string, string> m_Map;
        private readonly RegexByKey[] m_RegexCache;
        private readonly string m_DefaultHandlerTypeKey;

        public Path2HandlerMap(IEnumerable<Path2Handler> pathHandlerPairs)
        {
            m_DefaultHandlerTypeKey = TypeKeyAndPatternAttributeExtension.GetHandlerTypeKey<DefaultDeltaHandler>();
            // Keys are lowercased before the dictionary is built, so two patterns that differ only
            // in case make ToDictionary throw ArgumentException.
            m_Map = pathHandlerPairs.ToDictionary(p => p.Pattern.ToLowerInvariant(), p => p.Handler);
            // Each regex comes from the already lowercased pattern. Key here holds the handler
            // type key, not the pattern.
            m_RegexCache = m_Map.Select(pair => new RegexByKey { Regex = pair.Key.WildcardToRegex(), Key = pair.Value }).ToArray();
        }

        public bool TryGetHandlerTypeKey(string relativePath, out string typeKey)
        {
            relativePath = relativePath.ToLowerInvariant();

            // An exact match wins before any regex is tried. For example, with entries "a.txt" and
            // "*.txt", the path "A.TXT" resolves to the exact entry, although both regexes would
            // match and would otherwise throw.
            return
                TryExactMatch(relativePath, out typeKey) ||
                TryPatternMatch(relativePath, out typeKey);
        }

        private bool TryPatternMatch(string relativePath, out string typeKey)
        {
            var typeKeys = GetMatchingTypeKeys(relativePath);

            if (typeKeys.Length == 0)
            {
                typeKey = null;
                return false;
            }

            // An ambiguous match is an error, because the order of cached regexes follows
            // dictionary enumeration and no match takes precedence.
            if (typeKeys.Length > 1)
                throw new InvalidOperationException(string.Format("More than one handlers match to the path [{0}]. Handlers [{1}]", relativePath, string.Join(", ", typeKeys)));

            typeKey = typeKeys[0];
            return true; 
        }

        private string[] GetMatchingTypeKeys(string relativePath)
        {
            return m_RegexCache.Where(r => r.Regex.IsMatch(relativePath)).Select(r => r.Key).ToArray();
        }

        private bool TryExactMatch(string relativePath, out string typeKey)
        {
            return m_Map.TryGetValue(relativePath, out typeKey);
        }

        public string GetHandlerTypeKey(string relativePath)
        {
            if (!TryGetHandlerTypeKey(relativePath, out string key)) 
                return m_DefaultHandlerTypeKey;

            return key;
        }
        
        private class RegexByKey
        {
            public Regex Regex { get; set; }
            public string Key { get; set; }
        }
    }
}
