/*
 * Turns the DeploymentPathIdentifier elements of a deployment XML file into a table of named
 * directory paths, keyed by each element's name attribute. ReadXmlFile opens the file below the
 * install root's meta\Global folder. ReadXmlFileFromStream loads the document, binds the root
 * namespace to the prefix def, and passes each DeploymentPathIdentifier element to ProcessNode.
 * ProcessNode builds a path from the PathPrefix children and all RelativePathPart children through
 * ProcessPathInfoFromDeploymentXml. Each child adds text, a special folder, a registry value, an
 * environment variable, a literal, a language-dependent value, an XPath result, or another
 * identifier's path, possibly merged in from a referenced file. GetPath then answers lookups from
 * the table.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.Win32;
using Siemens.Automation.Basics.Xml;
using Siemens.Automation.ComponentContracts;
using Siemens.Automation.FileIO.Private.Utilities;


namespace Siemens.Automation.FileIO.Private.Deployment
{
    /// <summary>
    /// Thrown for a missing deployment file, a rooted href, or a local XPath that selects nothing.
    /// It is marked serializable and has the serialization constructor, so instances can be
    /// serialized and rebuilt.
    /// </summary>
    [Serializable]
    [InternalUse]
    public class DeploymentXmlException : Exception
    {
        public DeploymentXmlException() : base() { }

        public DeploymentXmlException(string message) : base(message) { }

        public DeploymentXmlException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Rebuilds the exception from serialized data; the serialization infrastructure calls this
        /// constructor.
        /// </summary>
        protected DeploymentXmlException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        { }
    }

    internal class DeploymentXmlFile
    {
        #region fields
        /// <summary>
        /// Holds the loaded deployment document. Lookups without href query it, so
        /// ReadXmlFileFromStream must run before them.
        /// </summary>
        readonly SecureXmlDocument m_Doc = new SecureXmlDocument();
        /// <summary>
        /// Maps an identifier name to its PathIdentifier. In ProcessNode a later entry with the
        /// same name overwrites an earlier one, while MergeIdentifierFromFile only adds names not
        /// yet present.
        /// </summary>
        readonly Hashtable m_PathIdentifier = new Hashtable();
        string m_NamespaceName;
        /// <summary>
        /// Binds the prefix def to the root element's namespace. Local queries and external-file
        /// queries both use it, so their XPaths must first be rewritten by ExpandXPath.
        /// </summary>
        XmlNamespaceManager m_NamespaceManager;
        #endregion

        /// <summary>
        /// Constructor of DeploymentXmlFile
        /// </summary>
        internal DeploymentXmlFile() { }

        /// <summary>
        /// get the path in deployment xml file with a given identifier
        /// </summary>
        /// <param name="pathId">the unique identifier of path block in the file</param>
        /// <returns>the path with given identifier</returns>
        internal string GetPath(string pathId)
        {
            // Null or empty ids, unknown ids and entries whose CheckExist reports false all return
            // null, so callers cannot tell these cases apart.
            if (string.IsNullOrEmpty(pathId))
            {
                return null;
            }

            //search for the hash table
            PathIdentifier pi = (PathIdentifier)m_PathIdentifier[pathId];

            //not found? - return
            if (pi == null)
            {
                return null;
            }

            //check if the directory exists
            if (pi.CheckExist() == false)
            {
                return null;
            }

            // Reached only after CheckExist passed; the path is the concatenation that ProcessNode
            // stored.
            return pi.Path;
        }

        /// <summary>
        /// read and parse a deployment xml file
        /// </summary>
        /// <param name="fileName">file name of deployment xml</param>
        internal  void ReadXmlFile(string fileName)
        {
            // An empty name is also reported as ArgumentNullException, not as ArgumentException.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName", "The parameter DeploymentFileName is null or empty.");
            }

            // get the deployment path,
            string rootPath = Path.Combine(BasePath.GetInstallRoot(), "meta", "Global");
            // combine with fileName to get the full file path
            string path2Open = Path.Combine(rootPath, fileName);

            // check the existence of the deployment file
            if (!File.Exists(path2Open))
            {
                throw new DeploymentXmlException(string.Format("File {0} doesn't exist.", path2Open));
            }

            // Path.Combine returns fileName unchanged when it is rooted, so a rooted path, such as
            // the one MergeIdentifierFromFile passes, is opened as given. Any other name is taken
            // relative to meta\Global.
            using (Stream fileStream = File.OpenRead(path2Open))
            {
                // rootPath, not the file's own folder, is the base for relative literals and href
                // attributes. A file read through an href therefore also resolves against
                // meta\Global.
                ReadXmlFileFromStream(fileStream, rootPath);
            }
        }

        /// <summary>
        /// Can be called directly with any stream and base folder. Loading replaces the document
        /// but keeps the entries of an earlier load in m_PathIdentifier, where identifiers with the
        /// same name are overwritten.
        /// </summary>
        internal void ReadXmlFileFromStream(Stream fileStream, string rootPath)
        {
            //create DOM
            m_Doc.Load(fileStream);

            m_NamespaceManager = new XmlNamespaceManager(m_Doc.NameTable);
            // XPath 1.0 has no default namespace, so unprefixed names match only elements without
            // a namespace. Binding def here lets rewritten queries such as /def:Root/@name match
            // namespaced elements.
            m_NamespaceName = m_Doc.DocumentElement.NamespaceURI;
            m_NamespaceManager.AddNamespace("def", m_NamespaceName);

            XmlNodeList xmlNodeList = null;

            try
            {
                //read all path identifier
                xmlNodeList = m_Doc.GetElementsByTagName("DeploymentPathIdentifier");

                //parsing the document
                //insert the results into the hashtable
                foreach (System.Xml.XmlNode iterator in xmlNodeList)
                {

                    // Identifiers are processed in document order. An InsertPath that refers to a
                    // later identifier in the same file therefore finds no entry yet and falls
                    // back to MergeIdentifierFromFile.
                    ProcessNode(iterator, rootPath);
                }
            }
            finally
            {
                // The node list is disposed only if its runtime type implements IDisposable;
                // otherwise the as-cast gives null and nothing happens.
                IDisposable disposableNodeList = xmlNodeList as IDisposable;
                if (disposableNodeList != null)
                {
                    disposableNodeList.Dispose();
                }
            }
        }

        #region private methods

        /// <summary>
        /// During the process, the PathIdentifier related with certain path identifier is created, and put it into the
        /// hashtable, the key of the table is the unique ID of the element.
        /// </summary>
        /// <param name="xmlNode">a DeploymentPathIdentifier node</param>
        /// <param name="rootPath">the root path of xml file</param>
        private void ProcessNode(XmlNode xmlNode, string rootPath)
        {
            PathIdentifier pi;
            XmlAttributeCollection xmlAttrs = xmlNode.Attributes;

            // Nodes without attributes, without a name attribute, that are not elements, or that
            // have no PathPrefix descendant are skipped and leave no entry.
            if (xmlAttrs == null)
            {
                return;
            }

            //the unique identifier should be attribute "name"
            XmlNode xmlNodeAttr = xmlAttrs.GetNamedItem("name");

            if (xmlNodeAttr == null)
            {
                return;
            }

            string pathIdentifier = xmlNodeAttr.Value;

            // The flags are read once per identifier and copied into every PathIdentifier created
            // below. user_readonly is true unless it equals No; the other two are true only when
            // they equal Yes. All comparisons ignore case.
            bool flgUserReadonly = GetUserReadonlyFlagState(xmlAttrs);
            bool flgPathMustExsistAlready = GetPathMustExistAlreadyFlagState(xmlAttrs);
            bool flgCanCreatePath = GetCanCreatePathFlagState(xmlAttrs);

            string valuePath; // Name of the used directory for a specific entry in dep.xml
            if (XmlNodeType.Element != xmlNode.NodeType)
            {
                return;
            }

            XmlElement xmlElement = (XmlElement)xmlNode;
            XmlNodeList xmlNodeListPathPrefix = xmlElement.GetElementsByTagName("PathPrefix");
            // Only the first PathPrefix descendant is used; any further PathPrefix elements are
            // ignored.
            XmlNode xmlNodePathPrefix = xmlNodeListPathPrefix.Item(0);
            if (null == xmlNodePathPrefix)
            {
                return;
            }

            var xmlNodeList = xmlNodePathPrefix.ChildNodes;
            // Counts every child node, comments included, and this count feeds the early-return
            // test below.
            var tmpCount = xmlNodeList.Count;
            // Each prefix child is tried in turn. Example: with children ReadRegistry (giving
            // empty) and InsertEnv (giving C:\Data) and a relative part \Sub, the first pass
            // stores \Sub and continues because its prefix is empty. The second pass stores
            // C:\Data\Sub and returns.
            foreach (System.Xml.XmlNode INODE in xmlNodeList)
            {

                string xmlNodePath = ProcessPathInfoFromDeploymentXml(INODE, rootPath);

                // Processes the path of RelativePathPart (which is looked up for the current INODE)
                StringBuilder tmpPathBuilder = new StringBuilder();
                // Takes every RelativePathPart descendant of the identifier element in document
                // order and joins the resolved text of all their children. The result is the same
                // on every pass, because it does not depend on INODE.
                XmlNodeList tmpNodeList = xmlElement.GetElementsByTagName("RelativePathPart");
                for (int j =0 ; j < tmpNodeList.Count; ++j)                 
                {

                    XmlNodeList tmpChildNodeList = tmpNodeList.Item(j).ChildNodes; 
                    foreach( System.Xml.XmlNode iChildNode in tmpChildNodeList)
                    {
                        tmpPathBuilder.Append(ProcessPathInfoFromDeploymentXml(iChildNode, rootPath));
                    }                   
                }
                string strTmpRelativePath = tmpPathBuilder.ToString();
    

                // An entry is stored when either part is non-empty. When the prefix child resolved
                // to nothing, the relative part alone is stored.
                if ((string.IsNullOrEmpty(xmlNodePath) == false) || (strTmpRelativePath.Length > 0))
                {
                    valuePath = xmlNodePath + strTmpRelativePath;

                    pi = new PathIdentifier(valuePath,
                        flgUserReadonly,
                        flgPathMustExsistAlready,
                        flgCanCreatePath);

                    m_PathIdentifier[pathIdentifier] = pi;

                    // When the first entry is not valid, the other entries get a chance to deliver a path
                    if (tmpCount > 1 && !String.IsNullOrEmpty(xmlNodePath) )
                    {
                        // With one prefix child the loop ends anyway. With several, the first
                        // non-empty prefix ends processing, while an empty prefix lets later
                        // children overwrite this entry.
                        return;//only the first match in Path Prefix counts.
                    }
                }
                else
                {
                    // When both parts are empty, the name is still recorded, but with a null path;
                    // a later prefix child may overwrite it.
                    pi = new PathIdentifier(
                        valuePath = null,
                        flgUserReadonly,
                        flgPathMustExsistAlready,
                        flgCanCreatePath);

                    m_PathIdentifier[pathIdentifier] = pi;
                }

            }
        }


        private static bool GetCanCreatePathFlagState(XmlAttributeCollection xmlAttrs)
        {
            return GetFlagState(xmlAttrs, "canCreatePath", "Yes");
        }

        private static bool GetPathMustExistAlreadyFlagState(XmlAttributeCollection xmlAttrs)
        {
            return GetFlagState(xmlAttrs, "pathMustExistAlready", "Yes");
        }

        private static bool GetUserReadonlyFlagState(XmlAttributeCollection xmlAttrs)
        {
            return GetFlagState(xmlAttrs, "user_readonly", "No");
        }

        /// <summary>
        /// Returns the state mapped from flagValue when the attribute equals flagValue ignoring
        /// case, and the opposite state otherwise, including when the attribute is missing. Example
        /// for user_readonly with No: the value no gives false, while yes or a missing attribute
        /// gives true.
        /// </summary>
        private static bool GetFlagState(XmlAttributeCollection xmlAttrs, string flagName, string flagValue)
        {
            bool flagValueBasedReturnState = GetFlagValueBasedReturnState(flagValue);
            XmlNode xmlNode = xmlAttrs.GetNamedItem(flagName);
            if (null != xmlNode &&
                String.Compare(flagValue, xmlNode.Value, true, CultureInfo.InvariantCulture) == 0
                )
            {
                return flagValueBasedReturnState;
            }
            return !flagValueBasedReturnState;
        }

        /// <summary>
        /// Yes maps to true; No and any other text map to false.
        /// </summary>
        private static bool GetFlagValueBasedReturnState(string flagValue)
        {
            bool result = false;
            if (flagValue == "Yes")
            {
                result = true;
            }
            else if (flagValue == "No")
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Tests a directory by listing its subdirectories. A missing directory throws
        /// DirectoryNotFoundException, which is an IOException, so it gives false, as do other I/O
        /// errors and denied access. Other exception types propagate.
        /// </summary>
        private static bool CheckIfPathIsValidAndHasAccessPermission(string fullpath)
        {
            bool dirInfoValid = true;
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(fullpath);
                dirInfo.GetDirectories();
            }
            catch (IOException)
            {
                dirInfoValid = false;
            }
            catch (System.Security.SecurityException)
            {
                dirInfoValid = false;
            }
            catch (UnauthorizedAccessException)
            {
                dirInfoValid = false;
            }

            return dirInfoValid;
        }

        /// <summary>
        /// parse sub node
        /// </summary>
        /// <param name="xmlNode">child xml node contains certain path information </param>
        /// <param name="rootPath">root path of xml file, will be used if relative path defined</param>
        private string ProcessPathInfoFromDeploymentXml(XmlNode xmlNode, string rootPath)
        {
            // Every branch appends to the same builder, but a node matches at most one name, so
            // the result comes from one source. Unmatched nodes, such as comments, yield an empty
            // string.
            StringBuilder path = new StringBuilder();

            #region process path information from text
            if (XmlNodeType.Text == xmlNode.NodeType)
            {
                ProcessPathFromText(path, xmlNode);
            }
            #endregion
            #region process path information from shell GetFolderPath
            // The first three names are matched ignoring case; the later ones are compared
            // case-sensitively with the invariant culture.
            if (0 == String.Compare("SHGetFolderPath",
                                    xmlNode.Name,
                                    true,
                                    CultureInfo.InvariantCulture)
               )
            {
                ProcessPathFromShellGetFolderPath(path, xmlNode);
            }
            #endregion
            #region process path information from registry
            if (0 == String.Compare("ReadRegistry",
                                    xmlNode.Name,
                                    true,
                                    CultureInfo.InvariantCulture)
               )
            {
                ProcessPathFromRegistry(path, xmlNode);
            }
            #endregion
            #region process path information with function InsertPath
            if (0 == String.Compare("InsertPath",
                                                xmlNode.Name,
                                                StringComparison.InvariantCulture)
               )
            {
                ProcessPathFromInsertPath(path, xmlNode, rootPath);
            }
            #endregion
            #region process path information from environmental variables
            if (0 == String.Compare("InsertEnv",
                                                xmlNode.Name,
                                                StringComparison.InvariantCulture)
               )
            {
                ProcessPathFromInsertEnvironmentVaraible(path, xmlNode);
            }
            #endregion
            #region process path information form insert constant value
            if (0 == String.Compare("InsertConstantValue",
                                                xmlNode.Name,
                                                StringComparison.InvariantCulture)
               )
            {
                ProcessPathFromInsertconstantValue(path, xmlNode, rootPath);
            }
            #endregion
            #region process path information from insert literal or insert relative literal
            if (0 == String.Compare("InsertLiteral",
                                                xmlNode.Name,
                                                StringComparison.InvariantCulture)
                ||
                0 == String.Compare("InsertRelativeLiteral",
                                                xmlNode.Name,
                                                StringComparison.InvariantCulture)
               )
            {
                ProcessPathFromLiteral(path, xmlNode, rootPath);
            }
            #endregion

            #region process path information from OsLanguageDependent
            if (0 == String.Compare("OSLanguageDependent",
                                                xmlNode.Name,
                                                StringComparison.InvariantCulture)
               )
            {
                ProcessPathFromOsLanguageDependent(path, xmlNode);
            }
            #endregion


            return path.ToString();
        }

        private static void ProcessPathFromText(StringBuilder path,
                                                        XmlNode xmlNode)
        {
            // Surrounding whitespace is trimmed, so a whitespace-only text node adds nothing.
            string valuePath = xmlNode.Value;
            if (valuePath != null)
            {
                string frmPath = valuePath.Trim();
                if (frmPath.Length > 0)
                {
                    path.Append(frmPath);
                }
            }
        }

        private static void ProcessPathFromShellGetFolderPath(StringBuilder path, XmlNode xmlNode)
        {
            // The id attribute is parsed as hexadecimal and cast to SpecialFolder; for example, id
            // 1A gives 26, ApplicationData. The attribute is read without a null check, so a
            // missing id throws NullReferenceException.
            string valuePath = Environment.GetFolderPath((Environment.SpecialFolder)Convert.ToInt32(xmlNode.Attributes.GetNamedItem("id").Value, 16));

            path.Append(valuePath);
        }

        private static void ProcessPathFromRegistry(StringBuilder path, XmlNode xmlNode)
        {
            // Both HKLMKey and entry are read without a null check, so the element needs both
            // attributes.
            string hklmKeyString = xmlNode.Attributes.GetNamedItem("HKLMKey").Value;
            string entryString = xmlNode.Attributes.GetNamedItem("entry").Value;

            RegistryKey localMachine = Registry.LocalMachine;

            // A missing subkey or an empty value adds nothing; a value that is not a string fails
            // the string cast.
            RegistryKey registryKey = localMachine.OpenSubKey(hklmKeyString);
            if (null != registryKey)
            {
                string valuePath = (string)registryKey.GetValue(entryString);
                if (!string.IsNullOrEmpty(valuePath))
                {
                    path.Append(valuePath);
                }
            }
        }

        private void ProcessPathFromInsertPath(StringBuilder path,
                                                        XmlNode xmlNode,
                                                        string rootPath)
        {
            //the path is defined by another path, get the referenced path information
            string fromXmlPath = xmlNode.Attributes.GetNamedItem("from_xpath").Value + "/@name";

            // from_xpath is extended with /@name so the query selects the referenced identifier's
            // name. For example, /Deployment/DeploymentPathIdentifier[2] becomes
            // /def:Deployment/def:DeploymentPathIdentifier[2]/@name.
            fromXmlPath = ExpandXPath(fromXmlPath);

            // Resolves the identifier name either in this document or, when href is present, in
            // the referenced file. A local query that matches nothing throws
            // DeploymentXmlException.
            string identifier = GetPathFromInternOrExtern(xmlNode, rootPath, fromXmlPath);

            PathIdentifier pi = (PathIdentifier)m_PathIdentifier[identifier];

            string valuePath = pi != null ? pi.Path : null;

            // Merging happens only when the name is unknown or its stored path is null. Without
            // href, MergeIdentifierFromFile adds nothing, so the second lookup gives the same
            // result.
            if (valuePath == null)
            {
                //the path identifier has not been determined yet, we need to merge in other files
                MergeIdentifierFromFile(xmlNode, rootPath);
                pi = (PathIdentifier)m_PathIdentifier[identifier];
                valuePath = pi != null ? pi.Path : null;
            }

            // An unresolved reference adds nothing instead of failing.
            if (valuePath != null)
            {
                path.Append(valuePath);
            }
        }

        private static void ProcessPathFromInsertEnvironmentVaraible(StringBuilder path,
                                                        XmlNode xmlNode)
        {
            // The variable attribute names the environment variable. Its value is used only when
            // it is set, non-empty and a directory whose subdirectories can be listed.
            string valuePath = System.Environment.GetEnvironmentVariable(xmlNode.Attributes.GetNamedItem("variable").Value);

            if (path != null && !string.IsNullOrEmpty(valuePath) && CheckIfPathIsValidAndHasAccessPermission(valuePath))
            {
                path.Append(valuePath);
            }
        }

        private void ProcessPathFromInsertconstantValue(StringBuilder path,
                                                        XmlNode xmlNode,
                                                        string rootPath)
        {
            // Uses from_xpath as the whole query, without the /@name suffix, so it inserts the
            // inner text of whatever node the query selects.
            string valuePath = GetPathFromInternOrExtern(xmlNode, rootPath);

            if (valuePath != null)
            {
                path.Append(valuePath);
            }
        }

        private void ProcessPathFromLiteral(StringBuilder path,
                                                        XmlNode xmlNode,
                                                        string referencePoint)
        {
            // The string attribute is required. InsertRelativeLiteral joins it to the reference
            // folder with Path.Combine, so a rooted string is kept as given.
            string point = xmlNode.Attributes.GetNamedItem("string").Value;
            //insert the literal
            if ("InsertRelativeLiteral" == xmlNode.Name)
            {
                //relative to a reference point - make an absolute literal
                point = MakeAbsolutePath(referencePoint, point);
            }

            path.Append(point);
        }

        private static void ProcessPathFromOsLanguageDependent(StringBuilder path,
                                                        XmlNode xmlNode)
        {
            if (XmlNodeType.Element != xmlNode.NodeType)
            {
                return;
            }
            XmlElement xmlElement = (XmlElement)xmlNode;

            // The element name comes from the current UI culture's LCID; for example, en-US (1033)
            // gives Lang-1033.
            int langId = CultureInfo.CurrentUICulture.LCID;
            StringBuilder strBuilder = new StringBuilder("Lang-");
            strBuilder.Append(Convert.ToString(langId, CultureInfo.InvariantCulture));

            XmlNodeList xmlNodeLangList = xmlElement.GetElementsByTagName(strBuilder.ToString());
            // The language element is used only when exactly one matches; otherwise exactly one
            // Default element must exist. In both cases a value is appended only when the
            // element's first child is a text node.
            if (1 == xmlNodeLangList.Count)
            {
                XmlNode node = xmlNodeLangList.Item(0).ChildNodes.Item(0);
                if (XmlNodeType.Text == node.NodeType)
                {
                    string value = node.Value;
                    path.Append(value);
                }
            }
            else
            {
                xmlNodeLangList = xmlElement.GetElementsByTagName("Default");
                if (1 == xmlNodeLangList.Count)
                {
                    XmlNode node = xmlNodeLangList.Item(0).ChildNodes.Item(0);
                    if (XmlNodeType.Text == node.NodeType)
                    {
                        string value = node.Value;
                        path.Append(value);
                    }
                }
            }
        }

        /// <summary>
        /// create a absolute path for a relative path
        /// </summary>
        /// <param name="referencePoint">the absolute path of a reference point</param>
        /// <param name="relPath">a relative path</param>
        /// <returns>the absolute path for the relPath</returns>
        private static string MakeAbsolutePath(string referencePoint, string relPath)
        {
            // Path.Combine returns relPath when it is rooted and otherwise joins it under
            // referencePoint.
            return Path.Combine(referencePoint, relPath);
        }

        //** Internal/Extern XML-Selection - Both use a DOM-Path as a Reference. Internal/Extern uses only a single one
        private string GetPathFromInternOrExtern(XmlNode node, string rootPath)
        {
            // Expands from_xpath itself, then evaluates it either in the file named by href,
            // resolved against rootPath, or in this document. In both cases the result is the
            // selected node's inner text.
            string value = node.Attributes.GetNamedItem("from_xpath").Value;

            XmlNode attribute = node.Attributes.GetNamedItem("href");
            value = ExpandXPath(value);
            string result;

            if (attribute != null)
            {
                string hrefValue = attribute.Value;

                if (hrefValue == null)
                {
                    throw new DeploymentXmlException(string.Format("Error href attribute from node {0}", node.Value));
                }


                // href must be relative: a rooted value throws, so references always resolve
                // against rootPath.
                if (Path.IsPathRooted(hrefValue))
                {
                    throw new DeploymentXmlException("Absolute pathes in href not allowed!!!: " + hrefValue);
                }


                hrefValue = MakeAbsolutePath(rootPath, hrefValue);
                result = Helper.EvaluateXPathFromExternalFile(hrefValue, value, m_NamespaceManager);
            }
            else
            {
                result = m_Doc.SelectSingleNode(value, m_NamespaceManager).InnerText;
            }
            return result;
        }

        private static string ExpandXPath(string xpath)
        {
            // slash followed by no slash and no at: /([^/@]) -> /def:$1   original string: /abc/@def
            return Regex.Replace(xpath, "/([^/@])", "/def:$1");
        }

        /// <summary>
        /// Evaluates a query that is already expanded and handles href the same way as the
        /// two-argument overload. A local query with no match throws DeploymentXmlException.
        /// </summary>
        private string GetPathFromInternOrExtern(XmlNode node,
                                                        string rootPath,
                                                        string queryXPpath)
        {
            XmlNode attribute = node.Attributes.GetNamedItem("href");
            string result;
            if (attribute != null)
            {
                string hrefValue = attribute.Value;

                if (hrefValue == null)
                {
                    throw new DeploymentXmlException(string.Format("Error href attribute from node {0}", node.Value));
                }

                if (Path.IsPathRooted(hrefValue))
                {
                    throw new DeploymentXmlException("Absolute pathes in href not allowed!!!: " + hrefValue);
                }

                hrefValue = MakeAbsolutePath(rootPath, hrefValue);
                result = Helper.EvaluateXPathFromExternalFile(hrefValue, queryXPpath, m_NamespaceManager);
            }
            else
            {
                XmlNode xmlNode = m_Doc.SelectSingleNode(queryXPpath, m_NamespaceManager);

                if (xmlNode == null)
                {
                    throw new DeploymentXmlException(string.Format("Error reading XPath {0}", queryXPpath));
                }

                result = xmlNode.InnerText;
            }
            return result;
        }

        //** END of Internal/Extern Selection utils ***
        private void MergeIdentifierFromFile(System.Xml.XmlNode node,
                                                        string rootPath)
        {
            // Without an href attribute nothing is merged.
            XmlNode attribute = node.Attributes.GetNamedItem("href");

            if (attribute != null)
            {
                string hrefValue = attribute.Value;

                if (hrefValue == null)
                {
                    throw new DeploymentXmlException(string.Format("Error href attribute from node {0}", node.Value));
                }

                if (Path.IsPathRooted(hrefValue))
                {
                    throw new DeploymentXmlException("Absolute pathes in href not allowed!!!: " + hrefValue);
                }

                hrefValue = MakeAbsolutePath(rootPath, hrefValue);
                // A new instance parses the referenced file completely, including its own nested
                // references, before its entries are copied.
                DeploymentXmlFile xmlDeploymentFile = new DeploymentXmlFile();
                xmlDeploymentFile.ReadXmlFile(hrefValue);
                // Names already held here take precedence: only identifiers this table lacks are
                // added, and they share the nested file's PathIdentifier objects.
                foreach (string key in xmlDeploymentFile.PathIdentifierList.Keys)
                {
                    if (!m_PathIdentifier.ContainsKey(key))
                    {
                        m_PathIdentifier.Add(key, xmlDeploymentFile.PathIdentifierList[key]);
                    }
                }
            }
        }

        #endregion
        /// <summary>
        /// Private, but reachable on another instance of this class, which MergeIdentifierFromFile
        /// uses.
        /// </summary>
        private Hashtable PathIdentifierList { get { return m_PathIdentifier; } }

        #region constants definition
        internal const int MaxPath = 1024;
        internal const uint ShgfpTypeCurrent = 0;
        #endregion
    }
}
