/*
 * Derives the product name, version text and Windows service names from the assembly version
 * number. The assembly Major field packs the product major and minor as hundreds and remainder,
 * and the assembly Minor field holds the service pack in its hundreds. VersionObject decodes these
 * values and Version formats them. The static members depend on declaration order: ServiceName and
 * ServiceAccountName are built during type initialization from members declared above them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Siemens.Automation.Multiuser.Server.Common
{
   public static class ProductInfo
   {
      public static string Name { get; } = "Siemens Automation TIA Portal Multiuser Server";

      /// <summary>
      /// Picks the shortest form for the decoded version: (15,0,0) gives "15", (15,1,0) gives
      /// "15.1", and (15,0,1) gives "15SP1". When the build is non-zero, the minor part is dropped.
      /// </summary>
      public static string Version
      {
         get
         {
            Version objectVersion = VersionObject;
            if (objectVersion.Minor == 0 && objectVersion.Build == 0)
            {
               return objectVersion.ToString(1);
            }
            if (objectVersion.Build == 0)
            {
               return $"{objectVersion.Major}.{objectVersion.Minor}";
            }
            return $"{objectVersion.Major}SP{objectVersion.Build}";
         }
      }

      /// <summary>
      /// These initializers must stay above ServiceName, because static members initialize in text
      /// order and ServiceName reads them through Version. For example, an assembly Major of 1501
      /// gives major 15 and minor 1.
      /// </summary>
      private static int MajorVersion { get; } = typeof(ProductInfo).Assembly.GetName().Version.Major / 100;
      private static int MinorVersion { get; } = typeof(ProductInfo).Assembly.GetName().Version.Major % 100;
      private static int ServicePackVersion { get; } = typeof(ProductInfo).Assembly.GetName().Version.Minor / 100;

      // Major versions that encode the ServicePack version in the Minor version
      private static readonly IEnumerable<int> MajorVersionsWithSxsServicePack = new[] { 15 };

      public static Version VersionObject
      {
         get
         {
            // Only majors in the list read a service pack. An assembly Minor of 100 gives service
            // pack 1 and the result (15,0,1), which discards the minor.
            if (MajorVersionsWithSxsServicePack.Contains(MajorVersion))
            {
               int servicePack = ServicePackVersion;
               if (servicePack != 0)
               {
                  return new Version(MajorVersion, 0, servicePack);
               }
            }
            return new Version(MajorVersion, MinorVersion, 0);
         }
      }

      public static readonly string ServiceName = $"V{Version}musrv";
      public static string ServiceDescription { get; } = "Enables sharing and collaboration on TIA Portal projects over the network.";
      public static readonly string ServiceAccountName = $"NT Service\\{ServiceName}";
      public static string NameAndVersion { get; } = $"{Name} V{Version}";
   }
}
