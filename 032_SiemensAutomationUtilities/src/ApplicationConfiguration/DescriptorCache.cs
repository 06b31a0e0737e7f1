/*
 * Caches parsed configuration for each kind and product-or-edition key, and tracks which
 * descriptors are being processed so cycles can be found. GetFileSystemAccess builds the key and
 * returns the cached FileSystemAccess. On the first request it loads an embedded XML resource
 * named from the key and parses it. EnterActiveDescriptor marks a key as active until the returned
 * token is disposed. Both collections are static and shared process-wide.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Siemens.Automation.Utilities.ApplicationConfiguration
{
    /// <summary>
    /// Provides access to configuration information for a product of edition.
    /// </summary>
    internal static class DescriptorCache
    {
        /// <summary>
        /// Keys compare case-insensitively, so "Product-X" and "product-x" share one cached entry.
        /// </summary>
        private static readonly Dictionary<string, FileSystemAccess> s_Data =
            new Dictionary<string, FileSystemAccess>(8, StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Holds the keys entered and not yet disposed; meeting one again means a descriptor led
        /// back to itself.
        /// </summary>
        private static readonly HashSet<string> s_ActiveDescriptors =
            new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

        internal static FileSystemAccess GetFileSystemAccess(string kind, string productOrEditionName)
        {
            string key = GetKey(kind, productOrEditionName);
            return GetOrCreateFileSystemAccess(key);
        }

        /// <summary>
        /// Callers should dispose the token in a using block so the key is released even when an
        /// exception escapes.
        /// </summary>
        internal static IDisposable EnterActiveDescriptor(string kind, string productOrEditionName)
        {
            string key = GetKey(kind, productOrEditionName);
            return new ActiveDescriptorToken(key);
        }

        private sealed class ActiveDescriptorToken : IDisposable
        {
            private readonly string m_Key;

            internal ActiveDescriptorToken(string key)
            {
                // Add returns false when the key is already active; the message then lists every
                // active key, not only those in the cycle.
                if (!s_ActiveDescriptors.Add(key))
                {
                    var keysInCycle = new string[s_ActiveDescriptors.Count];
                    s_ActiveDescriptors.CopyTo(keysInCycle);
                    var keyList = string.Join("', '", keysInCycle);
                    throw new ArgumentException(
                        string.Format("Cycle in product/edition descriptors; check definitions for '{0}'.", keyList));
                }

                m_Key = key;
            }

            void IDisposable.Dispose()
            {
                // Removing the key lets the same descriptor be entered again later from an
                // unrelated path.
                s_ActiveDescriptors.Remove(m_Key);
            }

            public override string ToString()
            {
                return string.Format("ActiveDescriptor(Key={0})", m_Key);
            }
        }


        private static string GetKey(string kind, string productOrEditionName)
        {
            return kind + "-" + productOrEditionName;
        }

        private static FileSystemAccess GetOrCreateFileSystemAccess(string key)
        {
            FileSystemAccess fileSystemAccess;
            // Only successful creations are cached; if loading throws, nothing is added and the
            // next call tries again.
            if (!s_Data.TryGetValue(key, out fileSystemAccess))
            {
                fileSystemAccess = CreateFileSystemAccess(key);
                s_Data.Add(key, fileSystemAccess);
            }

            return fileSystemAccess;
        }

        private static FileSystemAccess CreateFileSystemAccess(string key)
        {
            var basePath = AppConfigUtilities.GetBasePath();
            // The stream is disposed after parsing, so Parse must finish reading it before it
            // returns.
            using (var file = GetConfigStream(key))
            {
                return Parser.Parse(null, basePath, file);
            }
        }

        private static Stream GetConfigStream(string key)
        {
            var resourceName = GetResourceName(key);
            // The resource is looked up in the assembly that defines ProductDescriptor; null means
            // no resource has that name.
            var stream = typeof(ProductDescriptor).Assembly.GetManifestResourceStream(resourceName);
            if (stream == null)
            {
                throw new ArgumentException(
                    string.Format("No configuration information available for '{0}'.", key));
            }

            return stream;
        }

        private static string GetResourceName(string key)
        {
            // Example: kind "Product" and name "Basic" give key "Product-Basic", which maps to the
            // resource ending "TIA-Configuration-Product-Basic.xml".
            return string.Format("Siemens.Automation.Utilities._AppConfigData.TIA-Configuration-{0}.xml", key);
        }
    }
}
