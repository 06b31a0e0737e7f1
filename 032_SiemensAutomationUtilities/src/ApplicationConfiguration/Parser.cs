using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Siemens.Automation.Utilities.ApplicationConfiguration
{
    /// <summary>
    /// Builds a FileSystemAccess from a configuration file. The plainest form:
    /// <code>
    /// &lt;Configuration name="Default"&gt;
    ///   &lt;Directory path="." /&gt;                       (read-only, every file used)
    ///   &lt;Directory path="Overlay" writable="true"&gt;   (relative to the base path, or absolute)
    ///     &lt;Product name="Default" /&gt;                 (rules: Product, Edition, PackagingProduct,
    ///     &lt;PackagingPackage name="Core" /&gt;           PackagingPackage; a file is used if any matches)
    ///   &lt;/Directory&gt;
    /// &lt;/Configuration&gt;
    /// </code>
    /// Directories are searched in the order given; the paths of FileSystemParams (all users, temp)
    /// follow as writable directories that use every file.
    /// </summary>
    internal static class Parser
    {
        private const string s_ConfigurationElement = "Configuration";
        private const string s_DirectoryElement = "Directory";
        private const string s_NameAttribute = "name";
        private const string s_PathAttribute = "path";
        private const string s_WritableAttribute = "writable";

        internal static FileSystemAccess Parse(FileSystemParams parameters, string basePath, string configFilePath)
        {
            using (var stream = File.OpenRead(configFilePath))
            {
                return Parse(parameters, basePath, stream, configFilePath);
            }
        }

        internal static FileSystemAccess Parse(FileSystemParams parameters, string basePath, Stream configStream)
        {
            return Parse(parameters, basePath, configStream, null);
        }

        /// <summary>
        /// Only the base path: one read-only directory that uses every file.
        /// </summary>
        internal static FileSystemAccess CreateNoOverlay(FileSystemParams parameters, string basePath)
        {
            var directories = new List<ConfigDirectory> { new ConfigDirectory(basePath, false, new AllFilesRule()) };
            AddAdditionalDirectories(parameters, directories);
            return new FileSystemAccess(null, null, directories);
        }

        /// <summary>
        /// The path of the first directory of the configuration file as written there, or null.
        /// </summary>
        internal static string TryGetFirstDirectoryPath(string configFilePath)
        {
            using (var stream = File.OpenRead(configFilePath))
            {
                var firstDirectory = Load(stream).Root?.Element(s_DirectoryElement);
                return firstDirectory == null ? null : AppConfigUtilities.ToSystemPath((string)firstDirectory.Attribute(s_PathAttribute));
            }
        }

        private static FileSystemAccess Parse(FileSystemParams parameters, string basePath, Stream configStream, string configFilePath)
        {
            XElement root = Load(configStream).Root;
            if (root == null || root.Name.LocalName != s_ConfigurationElement)
            {
                throw new XmlException("The configuration '" + configFilePath + "' has no root element '" + s_ConfigurationElement + "'.");
            }

            var directories = new List<ConfigDirectory>();
            foreach (XElement directoryElement in root.Elements().Where(x => x.Name.LocalName == s_DirectoryElement))
            {
                string path = (string)directoryElement.Attribute(s_PathAttribute);
                if (string.IsNullOrEmpty(path))
                {
                    throw new XmlException("A directory of the configuration '" + configFilePath + "' has no path.");
                }

                // A rooted path is taken as it is; any other is relative to the base path.
                string absolutePath = Path.GetFullPath(Path.Combine(basePath, AppConfigUtilities.ToSystemPath(path)));
                bool writable = string.Equals((string)directoryElement.Attribute(s_WritableAttribute), "true", StringComparison.OrdinalIgnoreCase);
                directories.Add(new ConfigDirectory(absolutePath, writable, CreateRule(basePath, directoryElement.Elements().ToList())));
            }

            AddAdditionalDirectories(parameters, directories);

            foreach (ConfigDirectory directory in directories)
            {
                directory.Rule.Validate();
            }

            return new FileSystemAccess(configFilePath, (string)root.Attribute(s_NameAttribute), directories);
        }

        /// <summary>
        /// The first rule element becomes the head of the chain; a directory without rule elements
        /// uses every file.
        /// </summary>
        private static RuleBase CreateRule(string basePath, IList<XElement> ruleElements)
        {
            if (ruleElements.Count == 0)
            {
                return new AllFilesRule();
            }

            RuleBase rule = null;
            for (int i = ruleElements.Count - 1; i >= 0; i--)
            {
                XElement element = ruleElements[i];
                string name = (string)element.Attribute(s_NameAttribute);
                if (string.IsNullOrEmpty(name))
                {
                    throw new XmlException("The rule '" + element.Name.LocalName + "' has no name.");
                }

                switch (element.Name.LocalName)
                {
                    case "Product":
                        rule = new ProductDescriptor(name, rule);
                        break;
                    case "Edition":
                        rule = new EditionDescriptor(name, rule);
                        break;
                    case "PackagingProduct":
                        rule = new PackagingProductDescriptor(basePath, name, rule);
                        break;
                    case "PackagingPackage":
                        rule = new PackagingPackageDescriptor(basePath, name, rule);
                        break;
                    default:
                        throw new XmlException("Unknown rule '" + element.Name.LocalName + "'.");
                }
            }

            return rule;
        }

        private static void AddAdditionalDirectories(FileSystemParams parameters, List<ConfigDirectory> directories)
        {
            if (parameters == null)
            {
                return;
            }

            foreach (string path in parameters.GetAdditionalPaths())
            {
                directories.Add(new ConfigDirectory(path, true, new AllFilesRule()));
            }
        }

        private static XDocument Load(Stream stream)
        {
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (var reader = XmlReader.Create(stream, settings))
            {
                return XDocument.Load(reader);
            }
        }
    }
}
