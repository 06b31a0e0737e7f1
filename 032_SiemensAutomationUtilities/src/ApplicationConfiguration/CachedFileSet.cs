/*
 * A case-insensitive dictionary of CachedFileInfo keyed by relative path, plus an Exists flag that
 * is set at construction and becomes true after any successful add. Add rejects duplicates with a
 * message naming both packages, while TryAdd and the merging constructor skip them, so the first
 * entry for a path wins.
 */
using System;
using System.Collections.Generic;

namespace Siemens.Automation.Utilities.ApplicationConfiguration
{
   internal sealed class CachedFileSet : Dictionary<string, CachedFileInfo>
   {
      private bool m_Exists;
      internal bool Exists
      {
         get { return m_Exists; }
      }

      internal CachedFileSet(int capacity, bool exists)
      : base(capacity, StringComparer.InvariantCultureIgnoreCase)
      {
         m_Exists = exists;
      }

      internal CachedFileSet(int capacity)
      : this(capacity, true)
      {
      }

      internal CachedFileSet(CachedFileSet set1, CachedFileSet set2)
      : base(set1.Count + set2.Count, StringComparer.InvariantCultureIgnoreCase)
      {
         // Exists is true if either source was. On a key present in both, set1's entry is kept:
         // 'a\x.dll' from set1 and 'A\X.DLL' from set2 leave only set1's.
         m_Exists = set1.m_Exists || set2.m_Exists;
         TryAddRange(set1);
         TryAddRange(set2);
      }

      internal void Add(CachedFileInfo cachedFile)
      {
         CachedFileInfo existing;
         if (TryGetValue(cachedFile.RelativePath, out existing))
         {
            var duplicateMsg = string.IsNullOrEmpty(cachedFile.PackageFile) ? string.Empty :
               string.Format(" Current package: {0}.", cachedFile.PackageFile);

            var existingMsg = string.IsNullOrEmpty(existing.PackageFile) ? string.Empty :
               string.Format(" Existing package: {0}.", existing.PackageFile);

            throw new ArgumentException(string.Format(
            "Set already contains file '{0}'.{1}{2}",
            cachedFile.RelativePath,
            duplicateMsg,
            existingMsg));
         }

         // The two-argument Add below is the base dictionary's and does not change the flag, so
         // the flag is set here.
         m_Exists = true;
         Add(cachedFile.RelativePath, cachedFile);
      }

      internal bool TryAdd(CachedFileInfo cachedFile)
      {
         if (ContainsKey(cachedFile.RelativePath))
         {
            return false;
         }

         m_Exists = true;
         this.Add(cachedFile.RelativePath, cachedFile);
         return true;
      }

      internal void TryAddRange(CachedFileSet set)
      {
         foreach (var f in set.Values)
         {
            TryAdd(f);
         }
      }
   }
}
