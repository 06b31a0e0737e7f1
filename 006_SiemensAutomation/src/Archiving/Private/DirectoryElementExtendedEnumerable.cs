/*
 * Collection of directory elements sorted by name and keyed by Name under
 * InvariantCultureIgnoreCase; enumeration yields the values in key order. Lookups by name throw or
 * return false for a missing key, depending on the member used. Select filters keys with the
 * nested Matcher, a recursive matcher for '*' and '?' that compares single characters
 * case-insensitively.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Siemens.Automation.Archiving.Private
{
  internal class DirectoryElementExtendedEnumerable<T> : IDirectoryElementExtendedEnumerableInternal<T> where T : IDirectoryElement
  {
    /// <summary>
    /// Initial capacity 0; the comparer makes "A.TXT" and "a.txt" the same key.
    /// </summary>
    readonly SortedList<string, T> m_SortedList = 
      new SortedList<string, T>(0, StringComparer.InvariantCultureIgnoreCase);

    #region IEnumerable implementation

    IEnumerator IEnumerable.GetEnumerator( )
    {
      return m_SortedList.Values.GetEnumerator();
    }

    IEnumerator<T> IEnumerable<T>.GetEnumerator( )
    {
      return m_SortedList.Values.GetEnumerator();
    }

    #endregion

    #region IDirectoryElementExtendedEnumerable implementation

    /// <summary>
    /// An unknown name raises ArgumentOutOfRangeException rather than the KeyNotFoundException a
    /// plain dictionary lookup would give.
    /// </summary>
    T IDirectoryElementExtendedEnumerable<T>.this[ string name ]
    {
      get
      {
        T element;
        if (!m_SortedList.TryGetValue(name, out element))
        {
          throw new ArgumentOutOfRangeException("name", 
            string.Format("File \"{0}\" is not found in the archive.",name));
        }
        return element;
      }
    }

    bool IDirectoryElementExtendedEnumerable<T>.Contains( string name )
    {
      return m_SortedList.ContainsKey(name);
    }

    bool IDirectoryElementExtendedEnumerable<T>.TryGet(string name, out T archiveItem)
    {
      return m_SortedList.TryGetValue(name, out archiveItem);
    }

    /// <summary>
    /// Because this is an iterator, the null check and the matching run only when enumeration
    /// starts, not when Select is called. Trailing whitespace is trimmed, and an all-blank pattern
    /// yields nothing rather than everything.
    /// </summary>
    public IEnumerable<T> Select( string pattern )
    {
      if (pattern == null)
      {
        throw new ArgumentNullException("pattern");
      }
      pattern = pattern.TrimEnd();
      if (pattern.Length == 0)
        yield break;

      // One Matcher is reused for every key; its per-name state is reset after each test.
      Matcher matcher = new Matcher(pattern);

      foreach (string key in m_SortedList.Keys)
      {
        if (matcher.IsMatching(key))
          yield return m_SortedList[key];
      }
    }

    /// <summary>
    /// Holds the name under test in fields during a call, so one instance cannot run two matches at
    /// the same time.
    /// </summary>
    internal class Matcher
    {
      private readonly string m_Pattern;
      private string m_String;
      private readonly int m_PatternLength;
      private int m_StringLength;

      public Matcher(string pattern)
      {
        if (pattern == null)
          throw new ArgumentNullException("pattern");

        m_Pattern = pattern;
        m_PatternLength = pattern.Length;
      }

      public bool IsMatching(string name)
      {
        if (name == null)
          throw new ArgumentNullException("name");

        // Stored in fields so the recursive helper needs only the two indexes; the finally block
        // clears them even if matching throws.
        m_String = name;
        m_StringLength = name.Length;
        try
        {
          return IsMatching(0, 0);
        }
        finally
        {
          m_String = string.Empty;
          m_StringLength = 0;
        }
      }

      /// <summary>
      /// Returns whether name[nameIndex..] matches pattern[patternIndex..]. Both exhausted means a
      /// match, and an exhausted pattern with name left means no match. An exhausted name with
      /// pattern left falls through, so a trailing '*' or '?' can still match zero characters.
      /// </summary>
      private bool IsMatching(int nameIndex, int patternIndex)
      {
        bool patternFinished = m_PatternLength == patternIndex;
        if (m_StringLength == nameIndex)
        {
          if (patternFinished)
            return true;
        }

        if (patternFinished)
          return false;

        char mark = m_Pattern[patternIndex];
        switch (mark)
        {
          // Tries every split point, from consuming nothing to consuming the rest of the name.
          // Example: "*.txt" against "a.txt" fails at index 0 and succeeds at index 1.
          case '*':
            for (int index = nameIndex; index <= m_StringLength; index++)
            {
              if (IsMatching(index, patternIndex + 1))
                return true;
            }
            return false;
          // Matches zero or one character, so "a?" matches both "a" and "ab". Skipping is tried
          // first, then consuming one character.
          case '?':
            if (IsMatching(nameIndex, patternIndex + 1))
              return true;
            if (nameIndex < m_StringLength)
            {
              if (IsMatching(nameIndex + 1, patternIndex + 1))
                return true;
            }
            return false;
          default:
            if (nameIndex < m_StringLength)
            {
              // Characters are compared as one-character strings with the same comparer as the
              // list keys, so the match ignores case.
              if (StringComparer.InvariantCultureIgnoreCase.Equals(
                m_String[nameIndex].ToString(CultureInfo.InvariantCulture),
                mark.ToString(CultureInfo.InvariantCulture)))
              {
                return IsMatching(nameIndex + 1, patternIndex + 1);
              }
            }
            return false;
        }
      }
    }

    #endregion IDirectoryElementExtendedEnumerable implementation

    void IDirectoryElementExtendedEnumerableInternal<T>.Add( T archiveItem )
    {
      // Keyed by the element's own Name; a duplicate name throws ArgumentException.
      m_SortedList.Add( archiveItem.Name, archiveItem );
    }

    bool IDirectoryElementExtendedEnumerableInternal<T>.IsEmpty
    {
      get { return m_SortedList.Count == 0; }
    }
  }
}
