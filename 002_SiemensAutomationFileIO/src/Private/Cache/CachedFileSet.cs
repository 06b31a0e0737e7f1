/*
 * Dictionary of cached file entries keyed by each entry's RelativePath and compared
 * case-insensitively with the invariant culture. Add rejects a duplicate with an error that names
 * both packages. TryAdd and TryAddRange instead keep whichever entry is already present.
 */
using System;
using System.Collections.Generic;

namespace Siemens.Automation.FileIO.Private.Cache {
    internal sealed class CachedFileSet : Dictionary<String, CachedFileInfo> {
        #region Constructors
        /// <summary>
        /// With this comparer, meta\A.xml and META\a.xml map to the same key.
        /// </summary>
        public CachedFileSet(Int32 capacity) : base(capacity, StringComparer.InvariantCultureIgnoreCase) { }
        #endregion

        #region Methods
        public void Add(CachedFileInfo cachedFile) {
            CachedFileInfo existingFile;
            // The message includes the current and the existing package paths only when they are
            // non-empty.
            if (TryGetValue(cachedFile.RelativePath, out existingFile)) {
                throw new ArgumentException(
                    String.Format("Set already contains file '{0}'.", cachedFile.RelativePath) +
                    (String.IsNullOrEmpty(cachedFile.PackageFile) ? String.Empty : String.Format(" Current package: {0}.", cachedFile.PackageFile)) +
                    (String.IsNullOrEmpty(existingFile.PackageFile) ? String.Empty : String.Format(" Existing package: {0}.", existingFile.PackageFile))
                    );
            }
            base.Add(cachedFile.RelativePath, cachedFile);
        }

        /// <summary>
        /// Adds a file to the collection (case-insensitive).
        /// </summary>
        /// <param name="cachedFile"></param>
        /// <returns>False if the file already exists.</returns>
        /// <remarks>
        /// Relative path comparisons are always case-insensitive.
        /// </remarks>
        public Boolean TryAdd(CachedFileInfo cachedFile) {
            if (ContainsKey(cachedFile.RelativePath)) {
                return false;
            }
            base.Add(cachedFile.RelativePath, cachedFile);
            return true;
        }

        /// <summary>
        /// Entries whose relative path is already present are skipped silently, so this set's own
        /// entries win over those from set.
        /// </summary>
        public void TryAddRange(CachedFileSet set) {
            foreach (CachedFileInfo cachedFile in set.Values) {
                TryAdd(cachedFile);
            }
        }
        #endregion
    }
}
