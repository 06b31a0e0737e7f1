/*
 * Matches files that belong to a named package. The package's file set is fetched once from the
 * packaging facade for the base path, and each query is normalized and then looked up exactly in
 * that set.
 */
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Utilities.ApplicationConfiguration.Packaging;
using Siemens.Automation.Utilities.IO;

namespace Siemens.Automation.Utilities.ApplicationConfiguration
{
   internal sealed class PackagingPackageDescriptor : DescriptorBase
   {
      private readonly HashSet<string> m_Files;

      public PackagingPackageDescriptor(string basePath, string packageName, RuleBase childRule)
      : base(packageName, childRule)
      {
         var packagingFacade = PackagingFacadeManager.GetOrCreatePackagingFacade(basePath);
         m_Files = packagingFacade.FilesForPackage(packageName);
      }

      internal override bool IsMatch(string relativeFilePath)
      {
         // The lookup below is exact, so only the normalized form of the caller's path is tested.
         relativeFilePath = IOUtilities.NormalizePath(relativeFilePath);

         return m_Files.Contains(relativeFilePath);
      }
   }
}
