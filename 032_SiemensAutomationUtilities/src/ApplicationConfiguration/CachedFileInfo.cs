/*
 * Holds one cached entry: the package file it came from, its path relative to that package and a
 * ZipArchivedFileInfo position, all fixed at construction. CachedFileSet keys these entries by
 * RelativePath.
 */
using System;
using Siemens.Automation.Archiving.Internal;

namespace Siemens.Automation.Utilities.ApplicationConfiguration
{
   internal sealed class CachedFileInfo
   {
      private readonly string m_PackageFile;
      private readonly string m_RelativePath;
      private readonly ZipArchivedFileInfo m_Position;
      public ZipArchivedFileInfo Position
      {
         get
         {
            return m_Position;
         }
      }


      internal CachedFileInfo(string packageFile, string relativePath, ZipArchivedFileInfo position)
      {
         // A null or empty relative path is rejected because it becomes the key in CachedFileSet.
         // The package file may be null or empty.
         if (string.IsNullOrEmpty(relativePath))
            throw new ArgumentNullException("relativePath");

         m_PackageFile = packageFile;
         m_RelativePath = relativePath;
         m_Position = position;
      }

      internal string PackageFile
      {
         get { return m_PackageFile; }
      }

      internal string RelativePath
      {
         get { return m_RelativePath; }
      }

      public override string ToString()
      {
         return string.Format("CachedFileInfo(Package={0},RelativePath={1})",
         m_PackageFile,
         m_RelativePath);
      }
   }
}
