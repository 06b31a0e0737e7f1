/*
 * Reads the packaging descriptions below an installation base path and answers which normalized
 * relative file paths belong to a named package or product. PackagingFacadeManager keeps one
 * PackagingFacade per base path, so all XML parsing runs once, in the facade constructor, on the
 * first request for that path. After that, FilesForPackage and FilesForProduct only look up the
 * two dictionaries filled during construction and return copies of the stored sets.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Siemens.Automation.Utilities.IO;

namespace Siemens.Automation.Utilities.ApplicationConfiguration.Packaging
{
    /// <summary>
    /// One packaging facade per installation base path, created on first use.
    /// </summary>
    internal static class PackagingFacadeManager
    {
        /// <summary>
        /// Keys compare case-insensitively, so "C:\App" and "c:\app" share one facade, while
        /// "C:\App\" is a separate key.
        /// </summary>
        private static readonly ConcurrentDictionary<string, PackagingFacade> s_Facades =
            new ConcurrentDictionary<string, PackagingFacade>(StringComparer.InvariantCultureIgnoreCase);

        internal static PackagingFacade GetOrCreatePackagingFacade(string basePath)
        {
            // On concurrent first calls the factory may run more than once, but only one facade is
            // stored and returned to all callers; if the constructor throws, nothing is stored and
            // the next call parses again.
            return s_Facades.GetOrAdd(basePath, x => new PackagingFacade(x));
        }
    }

    /// <summary>
    /// Which installed files belong to which package and product, read from the packaging
    /// descriptions of the installation (Meta\Packaging\*.xml below the base path):
    /// <code>
    /// &lt;Packaging&gt;
    ///   &lt;Product name="Default"&gt;
    ///     &lt;Package name="Core"&gt;
    ///       &lt;File path="bin\Core.dll" /&gt;
    ///     &lt;/Package&gt;
    ///   &lt;/Product&gt;
    /// &lt;/Packaging&gt;
    /// </code>
    /// Paths are relative to the base path. A product's files are the files of its packages. Names
    /// not described give no files.
    /// </summary>
    internal sealed class PackagingFacade
    {
        /// <summary>
        /// Both maps take names case-insensitively to sets of normalized relative file paths, which
        /// are also compared case-insensitively.
        /// </summary>
        private readonly Dictionary<string, HashSet<string>> m_Packages = new Dictionary<string, HashSet<string>>(StringComparer.InvariantCultureIgnoreCase);
        private readonly Dictionary<string, HashSet<string>> m_Products = new Dictionary<string, HashSet<string>>(StringComparer.InvariantCultureIgnoreCase);

        internal PackagingFacade(string basePath)
        {
            // For example, base path "C:\App" gives "C:\App\Meta\Packaging".
            string packagingFolder = Path.Combine(basePath, "Meta", "Packaging");
            if (!Directory.Exists(packagingFolder))
            {
                // Leaves both maps empty, so every lookup returns an empty set.
                return;
            }

            // With DTDs prohibited, a description containing a DOCTYPE makes the load throw an
            // XmlException, and with no resolver no external resource is fetched.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            // Only files directly in the folder are read; because files only add to shared sets,
            // their order does not change the result.
            foreach (string file in Directory.GetFiles(packagingFolder, "*.xml"))
            {
                XDocument document;
                using (var reader = XmlReader.Create(file, settings))
                {
                    document = XDocument.Load(reader);
                }

                // Matches Package elements at any depth, but only those without an XML namespace.
                foreach (XElement package in document.Descendants("Package"))
                {
                    // Repeated package names, within a file or across files, share one set, so
                    // their files accumulate.
                    HashSet<string> packageFiles = GetOrAdd(m_Packages, (string)package.Attribute("name"));
                    packageFiles.UnionWith(package.Elements("File").Select(x => IOUtilities.NormalizePath((string)x.Attribute("path"))));

                    // Only a direct Product parent credits the package to a product.
                    XElement product = package.Parent;
                    if (product != null && product.Name.LocalName == "Product")
                    {
                        // The whole shared set is added, so if "Core" appears under product A in
                        // one file and under B in another, B also receives the Core files listed
                        // under A.
                        GetOrAdd(m_Products, (string)product.Attribute("name")).UnionWith(packageFiles);
                    }
                }
            }
        }

        /// <summary>
        /// A copy is returned, so callers can change it without altering the stored data; an
        /// unknown name yields an empty set.
        /// </summary>
        internal HashSet<string> FilesForProduct(string productName)
        {
            return Copy(m_Products, productName);
        }

        internal HashSet<string> FilesForPackage(string packageName)
        {
            return Copy(m_Packages, packageName);
        }

        /// <summary>
        /// A missing name attribute becomes the empty-string key, so all nameless packages or
        /// products share one entry.
        /// </summary>
        private static HashSet<string> GetOrAdd(Dictionary<string, HashSet<string>> sets, string name)
        {
            HashSet<string> set;
            if (!sets.TryGetValue(name ?? string.Empty, out set))
            {
                set = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                sets.Add(name ?? string.Empty, set);
            }

            return set;
        }

        /// <summary>
        /// The copy keeps the case-insensitive comparer, and a null name looks up the entry of
        /// nameless elements.
        /// </summary>
        private static HashSet<string> Copy(Dictionary<string, HashSet<string>> sets, string name)
        {
            HashSet<string> set;
            return sets.TryGetValue(name ?? string.Empty, out set)
                ? new HashSet<string>(set, StringComparer.InvariantCultureIgnoreCase)
                : new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
        }
    }
}
