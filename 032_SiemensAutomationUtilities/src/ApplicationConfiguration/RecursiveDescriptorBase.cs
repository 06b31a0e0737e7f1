/*
 * Backs product and edition descriptors with a rule tree parsed from an embedded XML resource
 * named after 'Kind-Name'. Each parsed FileSystemAccess is cached process-wide in s_Data,
 * case-insensitively, so descriptors with the same key share one. Matching and validation both go
 * through the rule of the first parsed directory, and validation is wrapped in a per-thread token
 * that detects a descriptor reaching itself again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Siemens.Automation.Utilities.ApplicationConfiguration
{
   internal abstract class RecursiveDescriptorBase : DescriptorBase
   {
      private readonly string m_Key;
      private readonly IFileSystemInternalReadAccess m_FileAccess;

      internal RecursiveDescriptorBase(string kind, string productOrEditionName, RuleBase childRule)
      : base(productOrEditionName, childRule)
      {
         m_Key = kind + "-" + productOrEditionName;
         // A missing resource throws here, from the constructor, and nothing is cached for that
         // key.
         m_FileAccess = s_Data.GetOrAdd(m_Key, CreateFileSystemAccess);
      }

      internal override bool IsMatch(string relativeFilePath)
      {
         return m_FileAccess.Directories[0].Rule.Use(relativeFilePath);
      }

      internal override void Validate()
      {
         using (new ActiveDescriptorToken(m_Key))
         {
            m_FileAccess.Directories[0].Rule.Validate();
         }
      }

      private sealed class ActiveDescriptorToken : IDisposable
      {
         private readonly string m_Key;
         private readonly HashSet<string> m_ActiveDescriptors;

         private static readonly ThreadLocal<HashSet<string>> s_ActiveDescriptors =
         new ThreadLocal<HashSet<string>>(() => new HashSet<string>(StringComparer.InvariantCultureIgnoreCase));

         internal ActiveDescriptorToken(string key)
         {
            m_ActiveDescriptors = s_ActiveDescriptors.Value;
            // Add fails when this key is already being validated further up the same thread's call
            // chain. For example, Product-A's rules lead to Edition-B and back to Product-A. The
            // message then lists every key that is currently active.
            if (!m_ActiveDescriptors.Add(key))
            {
               var cycleDetect = new string[m_ActiveDescriptors.Count];
               m_ActiveDescriptors.CopyTo(cycleDetect);

               var description = string.Join("', '", cycleDetect);
               throw new ArgumentException("Cycle in product/edition descriptors; check definitions for '" + description + "'.");
            }

            m_Key = key;
         }

         void IDisposable.Dispose()
         {
            // Only a token that was fully constructed removes its key. A failed token threw before
            // it existed, so the outer token still owns the key.
            m_ActiveDescriptors.Remove(m_Key);
         }

         public override string ToString()
         {
            return "ActiveDescriptor(Key=" + m_Key + ")";
         }
      }

      private static readonly ConcurrentDictionary<string, FileSystemAccess> s_Data =
      new ConcurrentDictionary<string, FileSystemAccess>(StringComparer.InvariantCultureIgnoreCase);

      private static FileSystemAccess CreateFileSystemAccess(string key)
      {
         string basePath = AppConfigUtilities.GetBasePath();

         var resourceName = "Siemens.Automation.Utilities._AppConfigData.TIA-Configuration-" + key + ".xml";
         var resourceStream = typeof(ProductDescriptor).Assembly.GetManifestResourceStream(resourceName);
         if (resourceStream == null)
            throw new ArgumentException("No configuration information available for '" + key + "'.");

         using (resourceStream)
            return Parser.Parse(null, basePath, resourceStream);
      }
   }
}
