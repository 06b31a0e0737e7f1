/*
 * Collects per-file integrity results. IsValid starts true and, once any non-Valid result is added
 * or merged in, stays false.
 */
using System.Collections.Generic;
using TypeForwarder.ApplicationConfiguration.Integrity;

namespace Siemens.Automation.Utilities.ApplicationConfiguration
{
   internal class IntegrityCheckResult : IIntegrityCheckResult
   {
      public IReadOnlyDictionary<string, FileIntegrityResult> FailedFiles
      {
         get
         {
            return m_FailedFiles;
         }
      }

      internal void AddFile(string fileName, FileIntegrityResult result)
      {
         // Dictionary.Add throws on a file name that was already added, unlike Merge, where the
         // entry from other overwrites an existing one.
         m_FailedFiles.Add(fileName, result);
         IsValid &= (result == FileIntegrityResult.Valid);
      }
 
      public IIntegrityCheckResult Merge(IIntegrityCheckResult other)
      {
         IsValid &= other.IsValid;
         foreach(var item in other.FailedFiles)
         {
            m_FailedFiles[item.Key] = item.Value;
         }
         // Merge changes and returns this instance rather than building a new result.
         return this;
      }

      private readonly Dictionary<string, FileIntegrityResult> m_FailedFiles = new Dictionary<string, FileIntegrityResult>();

      public bool IsValid { get; set; } = true;
   }
}
