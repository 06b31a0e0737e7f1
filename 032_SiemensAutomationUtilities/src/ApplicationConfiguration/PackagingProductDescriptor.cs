/*
 * Matches files that belong to a named product. The product's file set is fetched once from the
 * packaging facade for the base path, and each query is normalized and then looked up exactly in
 * that set.
 */
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Utilities.ApplicationConfiguration.Packaging;
using Siemens.Automation.Utilities.IO;

namespace Siemens.Automation.Utilities.ApplicationConfiguration
{
   internal sealed class PackagingProductDescriptor : DescriptorBase
   {
      private readonly HashSet<string> m_Files;

      internal PackagingProductDescriptor(string basePath, string productName, RuleBase childRule)
      : base(productName, childRule)
      {
         var packagingFacade = PackagingFacadeManager.GetOrCreatePackagingFacade(basePath);
         m_Files = packagingFacade.FilesForProduct(productName);
      }
 
      internal override bool IsMatch(string relativeFilePath)
      {
         // The lookup below is exact, so only the normalized form of the caller's path is tested.
         relativeFilePath = IOUtilities.NormalizePath(relativeFilePath);

         return m_Files.Contains(relativeFilePath);
      }
   }
}
