/*
 * Resolves named file-system paths from a deployment XML file. DeploymentXmlFile loads the file,
 * looking up relative names under meta\Global below the parent of the assembly's directory. For
 * every DeploymentPathIdentifier element, it joins a PathPrefix alternative with all
 * RelativePathPart pieces and stores the result in a hashtable under the element's name attribute.
 * A piece can come from text, a shell folder id, a registry value, an environment variable, a
 * literal, a culture-dependent element, an XPath value or another identifier, possibly merged in
 * from a referenced file. DeploymentHelper caches the last external XML file it read under a lock,
 * and the CODE_ANALYSIS symbol keeps the conditional SuppressMessage attributes in the build.
 */
#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonTrace.Global
{
    /// <summary>
    /// Class containing encoding method
    /// </summary>
    internal static class UrlEncoding
    {
        /// <summary>
        /// Url Encode - Characters not in A-Z,a-z0-9 are escaped with %NNNN.
        /// </summary>
        /// <param name="s">string to be Url encoded</param>
        /// <returns>Url escaped string</returns>
        internal static string UrlEncode(string s)
        {
            // Escapes one UTF-16 code unit at a time, so a surrogate pair becomes two escapes;
            // 4096 is only the starting capacity and the builder grows for longer input.
            var sb = new StringBuilder(4096); // Used to build and modify strings
            for (var i = 0; i < s.Length; i++)
            {
                // Char.IsLetterOrDigit is Unicode-aware, so letters such as 'é' and digits of
                // other scripts stay as they are, while '_' and '.' are the only punctuation kept;
                // "a-b" becomes "a%002Db".
                if (Char.IsLetterOrDigit(s[i]) || "_.".IndexOf(s[i]) != -1)
                {
                    sb.Append(s[i]);
                }
                else
                {
                    sb.Append('%');
                    // The code unit value as an int, for example 32 for a space, which the next
                    // line prints as "0020".
                    var intOfChar = Convert.ToInt32(s[i]); // Convert to Int
                    // The hex digits are padded to four, so every UTF-16 code unit has an escape of
                    // the same width. Example: tab becomes "%0009" and '€' (0x20AC) becomes "%20AC".
                    sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:X4}", intOfChar));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Url Decode - Does the inverse of UrlEncode by converting the ASCII
        ///    values into chars. ("%002f" => '/').
        /// </summary>
        /// <param name="s">string to be decoded</param>
        /// <returns>Url decoded string</returns>
        internal static string UrlDecode(string s)
        {
            // Decoding needs no list of escaped characters: everything outside an escape is
            // copied, and every '%' opens an escape of exactly four characters.
            var sb = new StringBuilder(4096); // Used to build and modify strings
            // Zero means the loop is outside an escape.
            var count = 0;
            for (var i = 0; i < s.Length; i++)
            {
                // count tracks the position inside an escape: 1 right after '%', and the fourth
                // hex digit completes the sequence at count 5.
                if (count >= 1)
                {
                    // The characters after '%' are counted without being checked; ushort.Parse
                    // with HexNumber accepts upper or lower case digits and throws FormatException
                    // when the four characters are not hex.
                    count++;
                    if (count >= 5)
                    {
                        // The four characters ending at i are the escape digits. Example: for
                        // "%002f", i points at 'f' and Substring(i - 3, 4) is "002f", which gives
                        // 0x2F, '/'.
                        var intOfChar = ushort.Parse(
                            s.Substring((i - 3), 4),
                            NumberStyles.HexNumber
                            );
                        // Each escape yields one char from a UTF-16 code unit, so every char
                        // survives the round trip.
                        sb.Append(Convert.ToChar(intOfChar));
                        // Back to plain text, so the next character is copied unless it is another
                        // '%'.
                        count = 0;
                    }
                }
                else
                {
                    if (s[i] == '%')
                    {
                        // The '%' itself is never appended; if the input ends fewer than four
                        // characters later, the pending characters are not appended either, so
                        // "ab%00" decodes to "ab".
                        count = 1;
                    }
                    else
                    {
                        sb.Append(s[i]);
                    }
                }
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Class containing utility data and methods used for deployment
    /// </summary>
    [InternalUse]
    public static class DeploymentHelper
    {
        /// <summary>
        /// Document of the external file loaded most recently, shared by all callers and replaced
        /// only when a different file name is requested.
        /// </summary>
        private static XmlDocument s_Doc;
        /// <summary>
        /// Guards s_Doc and s_LastUsedExternalXmlFile, which must change together.
        /// </summary>
        private static readonly object Lock = new object();
        /// <summary>
        /// File name that s_Doc belongs to; null means there is no document usable for queries.
        /// </summary>
        private static string s_LastUsedExternalXmlFile;

        /// <summary>
        /// Evaluates an XPath against an external XML file and returns the InnerText of the first
        /// match, loading the file only when its name differs from the previous call. Names are
        /// compared as plain strings, so two spellings of the same file cause a reload.
        /// </summary>
        [SuppressMessage(
            "Siemens.Design",
            "DES1002:FieldStaticUsedOutsideStaticConstructor"
            )]
        public static string EvaluateXPathFromExternalFile(
            string xmlFileName,
            string expressionXPath,
            XmlNamespaceManager namespaceManager
            )
        {
            // Loading and querying both happen under the lock, because a parallel call for another
            // file could otherwise replace s_Doc between Load and SelectSingleNode.
            lock (Lock)
            {
                if (s_LastUsedExternalXmlFile == null || xmlFileName != s_LastUsedExternalXmlFile)
                {
                    // The existence check happens before s_Doc is touched, so a missing file
                    // leaves the cached document in place.
                    if (!File.Exists(xmlFileName))
                    {
                        throw new DeploymentXmlException(string.Format(
                            GlobalConstants.DefaultFormatProvider,
                            "File {0} doesn't exist.",
                            xmlFileName
                            )
                        );
                    }

                    // s_Doc is replaced before the load succeeds, so after a failure it holds an
                    // empty or partly loaded document; clearing the name in the catch forces the
                    // next call to load again instead of querying it.
                    s_Doc = new XmlDocument();
                    try
                    {
                        // The using block disposes the reader whether or not Load throws.
                        using (var reader = TracingSecureXml.CreateXmlTextReader(xmlFileName))
                        {
                            s_Doc.Load(reader);
                        }
                    }
                    catch
                    {
                        s_LastUsedExternalXmlFile = null;
                        // The original exception is not attached; only the file name reaches the
                        // caller.
                        throw new DeploymentXmlException(string.Format(
                            GlobalConstants.DefaultFormatProvider,
                            "Error reading XML-file {0}",
                            xmlFileName
                            )
                        );
                    }
                    // The cache key is set only after a successful load.
                    s_LastUsedExternalXmlFile = xmlFileName;
                }

                // The namespace manager comes from the caller; DeploymentXmlFile passes one that
                // binds "def" to the root namespace of its own file, so expanded queries match in
                // an external file only if that file uses the same namespace.
                var node = s_Doc.SelectSingleNode(expressionXPath, namespaceManager);
                // No match is an error, not an empty result.
                if (node == null)
                {
                    throw new DeploymentXmlException(string.Format(
                        GlobalConstants.DefaultFormatProvider,
                        "Error reading XPath {0}",
                        expressionXPath
                        )
                    );
                }
                // For an attribute node this is the attribute value; for an element it is all text
                // below it, concatenated.
                return node.InnerText;
            }
        }
    }

    /// <summary>
    /// Pairs the name of a path identifier or XML node with a message saying what failed while
    /// building it; ExceptionInformationAsText renders these pairs.
    /// </summary>
    internal class ExtendedExceptionInformation
    {
        private readonly string m_PathId;
        private readonly string m_ExceptionText;

        internal ExtendedExceptionInformation(
            string pathId,
            string exceptionText
            )
        {
            m_PathId = pathId;
            m_ExceptionText = exceptionText;
        }

        internal string PathId => m_PathId;

        internal string ExceptionText => m_ExceptionText;
    }

    /// <summary>
    /// Holds the result of resolving one DeploymentPathIdentifier element: the assembled path, the
    /// flags read from its attributes and the errors recorded while building it. Only
    /// DeploymentXmlFile creates instances, and none of its fields change afterwards.
    /// </summary>
    [InternalUse]
    public class DeploymentPathIdentifier
    {
        private readonly string m_DeploymentPathIdentifier;
        /// <summary>
        /// The true initializer is always overwritten by the constructor.
        /// </summary>
        private readonly bool m_UserReadonly = true;
        private readonly bool m_PathMustExistAlready;
        private readonly bool m_CanCreatePath;
        /// <summary>
        /// Null when no error was recorded, because DeploymentXmlFile passes null instead of an
        /// empty list; PathStatus depends on that.
        /// </summary>
        private readonly System.Collections.ArrayList m_ExceptionInformation;

        internal DeploymentPathIdentifier(
            string deploymentPathIdentifier,
            bool userReadonly,
            bool pathMustAlreadyExist,
            bool canCreatePath,
            System.Collections.ArrayList exceptionInformation
            )
        {
            m_DeploymentPathIdentifier = deploymentPathIdentifier;
            m_UserReadonly = userReadonly;
            m_PathMustExistAlready = pathMustAlreadyExist;
            m_CanCreatePath = canCreatePath;
            m_ExceptionInformation = exceptionInformation;
        }

        /// <summary>
        /// Throws DeploymentXmlException when the identifier requires an existing directory and
        /// Directory.Exists is false, which includes a null Path; in every other case it returns
        /// true. It does not create the directory, even when CanCreatePath is set.
        /// </summary>
        public bool CheckExist()
        {
            if (m_PathMustExistAlready && !Directory.Exists(m_DeploymentPathIdentifier))
            {
                throw new DeploymentXmlException(string.Format(
                    GlobalConstants.DefaultFormatProvider,
                    "Path {0} doesn't exist.",
                    m_DeploymentPathIdentifier
                    )
                );
            }
            return true;
        }

        public string Path => m_DeploymentPathIdentifier;

        public System.Collections.ArrayList ExceptionInformation => m_ExceptionInformation;

        /// <summary>
        /// Renders each non-null entry as "PathId:ExceptionText|", so two registry failures give
        /// "A:Error reading registry|B:Error reading registry|".
        /// </summary>
        public string ExceptionInformationAsText
        {
            get
            {
                // The list must not be null here; GetPath reads this property only after
                // PathStatus has reported Error.
                var sb = new StringBuilder();
                foreach (var exceptionInformation in m_ExceptionInformation)
                {
                    if (exceptionInformation != null)
                    {
                        sb.Append(((ExtendedExceptionInformation)exceptionInformation).PathId);
                        sb.Append(":");
                        sb.Append(((ExtendedExceptionInformation)exceptionInformation).ExceptionText);
                        sb.Append("|");
                    }
                }
                return sb.ToString();
            }
        }

        public bool UserReadonly => m_UserReadonly;

        public bool PathMustExist => m_PathMustExistAlready;

        public bool CanCreatePath => m_CanCreatePath;

        /// <summary>
        /// Error exactly when any exception information was recorded, since an empty list is stored
        /// as null.
        /// </summary>
        public Status PathStatus
        {
            get
            {
                if (m_ExceptionInformation != null)
                {
                    return Status.Error;
                }
                return Status.Ok;
            }
        }
    }

    /// <summary>
    /// Loads one deployment XML file in its constructor and turns each DeploymentPathIdentifier
    /// element into a DeploymentPathIdentifier kept in m_PathIdentifier, keyed by the element's
    /// name attribute.
    /// </summary>
    [InternalUse]
    public class DeploymentXmlFile
    {
        /// <summary>
        /// Capacity, in characters, of the buffer handed to SHGetFolderPath.
        /// </summary>
        internal const int MAX_PATH = 1024;

        /// <summary>
        /// Windows definition
        /// </summary>
        internal const uint SHGFP_TYPE_CURRENT = 0x00000000;

        /// <summary>
        /// Binds shell32's SHGetFolderPath under another managed name; the folder path is written
        /// into pathBuilder and the returned int is the HRESULT.
        /// </summary>
        [DllImport(
            "shell32.dll",
            EntryPoint = "SHGetFolderPath"
            )]
        [SuppressMessage(
            "Microsoft.Usage",
            "CA2205:UseManagedEquivalentsOfWin32Api",
            Justification = "The ShellGetFolderPath is used to determine the User paths. It must be used until refactoring of User paths is done.")]
        private static extern int ShellGetFolderPath(IntPtr ownerWindow,
            int folderId,
            IntPtr accessToken,
            uint flags,
            StringBuilder pathBuilder);
        /// <summary>
        /// The loaded deployment document; XPath lookups without an href run against it.
        /// </summary>
        private XmlDocument m_Doc;
        private readonly string m_DeploymentFileName;
        /// <summary>
        /// Directory of the deployment file; href attributes and InsertRelativeLiteral strings are
        /// resolved against it.
        /// </summary>
        private readonly string m_DeploymentFilePath;
        /// <summary>
        /// Namespace URI of the root element, bound to DefaultNamespacePrefix in ReadXmlFile.
        /// </summary>
        private string m_NamespaceName;
        private XmlNamespaceManager m_NamespaceManager;
        /// <summary>
        /// Prefix that ExpandXPath puts before element steps. XPath 1.0 has no default namespace,
        /// so an unprefixed name matches only elements without a namespace.
        /// </summary>
        private const string DefaultNamespacePrefix = "def";

        /// <summary>
        /// Hashtable key order, which does not follow the order of the document.
        /// </summary>
        public System.Collections.IEnumerable PathIdArray => m_PathIdentifier.Keys;

        internal System.Collections.Hashtable PathIdentifierList => m_PathIdentifier;

        /// <summary>
        /// Directory of this assembly as found by GetAssemblyPath, for example "C:\P\bin" for
        /// "C:\P\bin\x.dll".
        /// </summary>
        public static string BinDirectory => GetAssemblyPath();

        /// <summary>
        /// Parent of the binary directory, "C:\P" in that example; DirectoryInfo.Parent is null for
        /// a drive root, which would make this throw.
        /// </summary>
        public static string RootDirectory => new DirectoryInfo(BinDirectory).Parent.FullName;

        /// <summary>
        /// "C:\P\meta\" in that example, with a trailing separator.
        /// </summary>
        public static string MetaDirectory => System.IO.Path.Combine(RootDirectory, $"meta{Path.DirectorySeparatorChar}");

        /// <summary>
        /// Maps identifier names to DeploymentPathIdentifier objects; ProcessNode fills it in
        /// document order and MergeIdentifierFromFile adds entries from referenced files.
        /// </summary>
        private readonly System.Collections.Hashtable m_PathIdentifier = new System.Collections.Hashtable();

        /// <summary>
        /// Element and attribute names used in the deployment XML, plus fixed relative path parts.
        /// </summary>
        private static class DeploymentXmlFileConstants
        {
            internal const string MAIN_IDENTIFIER = "DeploymentunitMainIdentifier";
            internal const string PATH_IDENTIFIER = "DeploymentPathIdentifier";
            internal const string PATH_ANCHOR = "pathAnchor";
            internal const string PATH_PREFIX = "PathPrefix";
            internal const string ATTR_ID = "id";
            internal const string ATTR_HKML_KEY = "HKLMKey";
            internal const string ATTR_ENTRY = "entry";
            internal const string ATTR_NAME = "name";
            internal const string ATTR_HREF = "href";
            internal const string ATTR_XPATH = "from_xpath";
            internal const string ATTR_STRING = "string";
            internal const string ATTR_VAR = "variable";
            internal const string ATTR_DPI_USER_RO = "user_readonly";
            internal const string ATTR_DPI_MUSTEXIST = "pathMustExistAlready";
            internal const string ATTR_DPI_CAN_CREATE_PATH = "canCreatePath";
            internal const string SH_FOLDER_PATH = "SHGetFolderPath";
            internal const string REL_PATH_PART = "RelativePathPart";
            internal const string READ_REGISTRY = "ReadRegistry";
            internal const string INSERT_PATH = "InsertPath";
            internal const string INSERT_LITERAL = "InsertLiteral";
            internal const string INSERT_RELATIVE_LITERAL = "InsertRelativeLiteral";
            internal const string INSERT_CONST_VAL = "InsertConstantValue";
            internal const string INSERT_ENVIRONMENT_VAR = "InsertEnv";
            internal const string LANG_DEPENDENT = "OSLanguageDependent";
            /// <summary>
            /// Written with backslashes, so these are Windows-style relative paths.
            /// </summary>
            internal const string DEF_META_PATH = "meta\\";
            internal const string DEF_META_GLOBAL_PATH = "meta\\Global\\";
            internal const string DEF_PARENTDIRECTORY = "..";
        }

        public DeploymentXmlFile(string deploymentFileName)
        {
            m_PathIdentifier.Clear();
            //check whether deploymentFileName is already a complete path 
            var metaGlobalPath = Path.Combine(GetDefaultPath(), DeploymentXmlFileConstants.DEF_META_GLOBAL_PATH);
            // Relative names are resolved under GetDefaultPath() plus meta\Global, for example
            // "C:\P\meta\Global\" when the assembly sits in "C:\P\bin".
            var fileName = deploymentFileName;

            // A null or empty name fails before any file access.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(nameof(deploymentFileName), "The parameter DeploymentFileName is null or empty.");
            }

            if (!System.IO.Path.IsPathRooted(fileName))
            {
                // A relative name starting with ".." keeps only its file name, so
                // "..\other\dep.xml" becomes "C:\P\meta\Global\dep.xml"; other relative names keep
                // their subfolders.
                if (fileName.StartsWith(DeploymentXmlFileConstants.DEF_PARENTDIRECTORY))
                {
                    fileName = Path.GetFileName(fileName);
                }
                fileName = System.IO.Path.Combine(metaGlobalPath, fileName);
            }
            // A name ending in a separator denotes a directory, for example "sub\" or "..\", whose
            // file name part is empty. Construction stops here in that case.
            if (fileName.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                throw new DeploymentXmlException(
                    string.Format("No valid filename '{0}' was created for the deploymentFileName '{1}'", fileName, deploymentFileName)
                    );
            }
            // GetFullPath collapses "." and ".." segments before the name is stored.
            m_DeploymentFileName = System.IO.Path.GetFullPath(fileName);
            m_DeploymentFilePath = System.IO.Path.GetDirectoryName(m_DeploymentFileName);
            // Loading and resolving run inside the constructor, so any failure while processing an
            // identifier makes construction throw.
            ReadXmlFile();
        }

        /// <summary>
        /// Returns null for a null, empty or unknown id. It throws DeploymentXmlException with the
        /// recorded error text when the identifier has errors, and CheckExist throws when a
        /// required directory is missing. Otherwise it returns the stored path, which is null when
        /// every part resolved to an empty string.
        /// </summary>
        public string GetPath(string pathId)
        {
            if (string.IsNullOrEmpty(pathId))
            {
                return null;
            }

            var res = (DeploymentPathIdentifier)m_PathIdentifier[pathId];

            if (res == null)
            {
                return null;
            }

            if (res.PathStatus != Status.Ok)
            {
                throw new DeploymentXmlException(res.ExceptionInformationAsText);
            }

            if (!res.CheckExist())
            {
                return null;
            }

            return res.Path;
        }

        /// <summary>
        /// Unlike GetPath, this returns the identifier without checking its status or whether the
        /// directory exists.
        /// </summary>
        public DeploymentPathIdentifier this[string pathId]
        {
            get
            {
                // Hashtable throws ArgumentNullException for a null key, so null is answered here
                // instead.
                if (pathId == null)
                {
                    return null;
                }
                return (DeploymentPathIdentifier)m_PathIdentifier[pathId];
            }
        }

        /// <summary>
        /// GetAssemblyPath already returns a directory, so this is its parent: "C:\P" for an
        /// assembly in "C:\P\bin".
        /// </summary>
        private static string GetDefaultPath() => Path.GetDirectoryName(GetAssemblyPath());

        /// <summary>
        /// Get the binary directory of the core.
        /// </summary>
        /// <returns> The binary directory of the core or null. </returns>
        private static string GetAssemblyPath()
        {
            try
            {
                // CodeBase is a file URI; a '#' in a folder name would be read as the start of a
                // fragment, so it is escaped as "%23" first, and LocalPath unescapes it back to
                // '#'.
                var uri = new Uri(Assembly.GetExecutingAssembly().CodeBase.Replace("#", "%23"));

                // Encoding and then decoding gives back the same characters, because each escape
                // is four hex digits. Example: "C:\a b" becomes "C%003A%005Ca%0020b" and decodes
                // back to "C:\a b".
                return Path.GetDirectoryName(
                    UrlEncoding.UrlDecode(UrlEncoding.UrlEncode(uri.LocalPath))
                    );
            }
            catch (ApplicationException exception)
            {
                // Only ApplicationException is wrapped; other failures, such as a
                // UriFormatException, propagate unchanged.
                throw new DeploymentXmlException("Error getting assembly directory (check permission)", exception);
            }
        }

        private static string ExpandXPath(string xpath)
        {
            return Regex.Replace(xpath, "/([^/@])", @"/def:$1");
        }

        private void ReadXmlFile()
        {
            // Checked separately so a missing file gets its own message instead of the generic
            // "corrupt" one.
            if (!File.Exists(m_DeploymentFileName))
            {
                throw new DeploymentXmlException(string.Format(
                    GlobalConstants.DefaultFormatProvider,
                    "File {0} doesn't exist.",
                    m_DeploymentFileName
                    )
                );
            }

            m_Doc = new XmlDocument();
            try
            {
                using (var reader = TracingSecureXml.CreateXmlTextReader(m_DeploymentFileName))
                {
                    m_Doc.Load(reader);
                }
            }
            catch (Exception exception)
            {
                // Unlike DeploymentHelper, this keeps the load failure as the inner exception.
                throw new DeploymentXmlException(string.Format(
                    GlobalConstants.DefaultFormatProvider,
                    "File {0} corrupt.",
                    m_DeploymentFileName
                    ),
                    exception
                    );
            }

            // create namespace manager
            m_NamespaceManager = new XmlNamespaceManager(m_Doc.NameTable);
            // Every query expanded by ExpandXPath depends on this binding, and
            // GetPathFromInternOrExtern hands this same manager to DeploymentHelper for external
            // files.
            m_NamespaceName = m_Doc.DocumentElement.NamespaceURI;
            m_NamespaceManager.AddNamespace(DefaultNamespacePrefix, m_NamespaceName);

            using (var nodeList =
                m_Doc.GetElementsByTagName(DeploymentXmlFileConstants.MAIN_IDENTIFIER))
            {
                // Zero or one main identifier elements are accepted; this block only counts them,
                // matching the tag name anywhere in the document.
                if (nodeList.Count > 1)
                {
                    throw new DeploymentXmlException
                        (string.Format(
                            GlobalConstants.DefaultFormatProvider,
                            "Incorrect number of MAIN_IDENTIFIER items.",
                            Array.Empty<object>()
                            )
                        );
                }
            }

            using (var nodeListPathIdentifiers =
                m_Doc.GetElementsByTagName(DeploymentXmlFileConstants.PATH_IDENTIFIER))
            {
                // Identifiers are processed in document order, so an InsertPath naming an
                // identifier defined further down the same file does not find it in
                // m_PathIdentifier yet; an exception from any node aborts the whole constructor.
                for (var i = 0; i < nodeListPathIdentifiers.Count; i++)
                {
                    var node = nodeListPathIdentifiers.Item(i);
                    ProcessNode(node);
                }
            }
        }


        /// <summary>
        /// Principally used to initialize a hash table for each path.
        /// </summary>
        /// <param name="xmlNode"> This node will be processed </param>
        private void ProcessNode(XmlNode xmlNode)
        {
            // One list per identifier, shared by all prefix alternatives and relative parts, so an
            // entry added for one alternative stays attached to the identifier stored for a later
            // one.
            var exceptionInformation = new System.Collections.ArrayList();
            try
            {
                var xmlAttrs = xmlNode.Attributes;
                // Each of the early returns skips the node without storing an entry: no
                // attributes, no name attribute, not an element, or no PathPrefix below it.
                if (xmlAttrs == null)
                {
                    return;
                }
                var idAttr = xmlAttrs.GetNamedItem(DeploymentXmlFileConstants.ATTR_NAME);
                if (idAttr == null)
                {
                    return;
                }
                var pathId = idAttr.Value;
                // user_readonly defaults to true unless it equals "No"; pathMustExistAlready and
                // canCreatePath default to false unless they equal "Yes"; case is ignored.
                var userReadonly = GetUserReadonlyFlagState(xmlAttrs);
                var pathMustExistAlready = GetPathMustExistAlreadyFlagState(xmlAttrs);
                var canCreatePath = GetCanCreatePathFlagState(xmlAttrs);

                if (XmlNodeType.Element != xmlNode.NodeType)
                {
                    return;
                }

                var xmlElement = (XmlElement)xmlNode;
                // Only the first PathPrefix among the element's descendants is used.
                var xmlList = xmlElement.GetElementsByTagName(DeploymentXmlFileConstants.PATH_PREFIX).Item(0);
                if (xmlList == null)
                {
                    return;
                }

                // Each child of PathPrefix is an alternative prefix. With more than one child, the
                // loop stops at the first child that yields a non-empty string.
                var childs = xmlList.ChildNodes;
                var numPrefix = childs.Count;

                foreach (XmlNode node in childs)
                {
                    var path = ProcessPathInfoFromDeploymentXml(pathId, node, exceptionInformation);

                    var sb = new StringBuilder();
                    // The relative part is rebuilt for every alternative from all RelativePathPart
                    // descendants, concatenated without separators. For example, prefix "C:\P"
                    // with parts "\logs" and "\trace" gives "C:\P\logs\trace". Registry and
                    // environment reads inside it are repeated each time.
                    var nodeList1 = xmlElement.GetElementsByTagName(DeploymentXmlFileConstants.REL_PATH_PART);
                    for (var i = 0; i < nodeList1.Count; i++)
                    {
                        foreach (XmlNode xmlNodeLocal in nodeList1.Item(i).ChildNodes)
                        {
                            sb.Append(ProcessPathInfoFromDeploymentXml(pathId, xmlNodeLocal, exceptionInformation));
                        }
                    }
                    var completePath = sb.ToString();

                    // An entry is stored when either half is non-empty; it replaces an entry of
                    // the same name from an earlier alternative or an earlier element.
                    if (!string.IsNullOrEmpty(path) || !string.IsNullOrEmpty(completePath))
                    {
                        // create a new path identifier and store it in the hash table
                        var pathIdentifier = new DeploymentPathIdentifier(
                            path + completePath,
                            userReadonly,
                            pathMustExistAlready,
                            canCreatePath,
                            GetExceptionInformation(exceptionInformation)
                            );

                        m_PathIdentifier[pathId] = pathIdentifier;

                        // With prefixes [a missing registry value, literal "D:\x"], the first
                        // yields "" and the second yields "D:\x", which is stored before the loop
                        // stops.
                        if (numPrefix > 1 && !string.IsNullOrEmpty(path))
                        {
                            break;
                        }
                    }
                    else
                    {
                        // When every alternative is empty, the entry holds a null path, which
                        // GetPath returns as null and InsertPath treats as unresolved.
                        var pathIdentifierNull = new DeploymentPathIdentifier(
                            null,
                            userReadonly,
                            pathMustExistAlready,
                            canCreatePath,
                            GetExceptionInformation(exceptionInformation)
                            );
                        m_PathIdentifier[pathId] = pathIdentifierNull;
                    }
                }
            }
            catch
            {
                // store the thrown exception information in the DeploymentPathIdentifier
                exceptionInformation.Add(
                    new ExtendedExceptionInformation(
                    xmlNode.Name,
                    "Error processing Node")
                    );
                // The rethrow lets the original exception leave the DeploymentXmlFile constructor.
                throw;
            }
        }

        private static bool GetCanCreatePathFlagState(XmlAttributeCollection xmlAttrs)
        {
            return GetFlagState(xmlAttrs,
                DeploymentXmlFileConstants.ATTR_DPI_CAN_CREATE_PATH,
                "Yes");
        }

        private static bool GetPathMustExistAlreadyFlagState(XmlAttributeCollection xmlAttrs)
        {
            return GetFlagState(xmlAttrs,
                DeploymentXmlFileConstants.ATTR_DPI_MUSTEXIST,
                "Yes");
        }

        private static bool GetUserReadonlyFlagState(XmlAttributeCollection xmlAttrs)
        {
            return GetFlagState(xmlAttrs,
                DeploymentXmlFileConstants.ATTR_DPI_USER_RO,
                "No");
        }

        /// <summary>
        /// Returns the value flagValue stands for when the attribute equals flagValue, ignoring
        /// case, and the opposite otherwise, including when the attribute is missing. With
        /// flagValue "No", user_readonly="no" gives false, while a missing attribute or "maybe"
        /// gives true.
        /// </summary>
        private static bool GetFlagState(XmlAttributeCollection xmlAttrs, string flagName, string flagValue)
        {
            bool retValue = GetFlagValueBasedReturnState(flagValue);
            var node = xmlAttrs.GetNamedItem(flagName);
            if (node != null)
            {
                if (string.Compare(flagValue, node.Value, true, GlobalConstants.DefaultFormatProvider) == 0)
                {
                    return retValue;
                }
            }
            return !retValue;
        }

        /// <summary>
        /// "Yes" maps to true and everything else to false, compared case-sensitively; callers pass
        /// only the exact literals.
        /// </summary>
        private static bool GetFlagValueBasedReturnState(string flagValue)
        {
            bool retValue = false;
            if (flagValue == "Yes")
            {
                retValue = true;
            }
            else if (flagValue == "No")
            {
                retValue = false;
            }
            return retValue;
        }

        /// <summary>
        /// An empty list becomes null so PathStatus reports Ok. A non-empty list is passed on as
        /// the same instance, so anything ProcessNode adds later also shows in the stored entry.
        /// </summary>
        private static System.Collections.ArrayList GetExceptionInformation(System.Collections.ArrayList exceptionInformation)
        {
            if (exceptionInformation.Count == 0)
            {
                exceptionInformation = null;
            }
            return exceptionInformation;
        }

        /// <summary>
        /// Get absolute platform specific physical path
        /// </summary>
        /// <param name="node">XmlNode element</param>
        /// <param name="exceptionInformation"> information about all occuring exception, needed for helping the user to resolve the problem</param>
        /// <returns></returns>
        private string ProcessPathInfoFromDeploymentXml(string pathId, XmlNode node, System.Collections.ArrayList exceptionInformation)
        {
            // Each call gets its own builder, and the returned string is one piece of the path.
            var path = new StringBuilder();
            // There can be different possibilities : XmlDefines.XmlNodeType.Text, XmlNodeType.Element
            if (XmlNodeType.Text == node.NodeType)  // => absolute Path, Registry path, constant value
            {
                // Text nodes contribute their trimmed content, so whitespace-only text adds
                // nothing.
                ProcessPathFromText(path, node);
            }

            // SHGetFolderPath and ReadRegistry are matched ignoring case, the other names must
            // match exactly. Because text nodes are named "#text" and the element names differ, at
            // most one handler runs, and comments or unknown elements yield "".
            if (string.Compare(DeploymentXmlFileConstants.SH_FOLDER_PATH,
                node.Name, true, GlobalConstants.DefaultFormatProvider) == 0)
            {
                ProcessPathFromShellGetFolderPath(pathId, path, node, exceptionInformation);
            }

            if (string.Compare(DeploymentXmlFileConstants.READ_REGISTRY,
                node.Name, true, GlobalConstants.DefaultFormatProvider) == 0)
            {
                ProcessPathFromRegistry(pathId, path, node, exceptionInformation);
            }

            if (string.Compare(DeploymentXmlFileConstants.INSERT_PATH,
                node.Name) == 0)
            {
                ProcessPathFromInsertPath(pathId, path, node, exceptionInformation);
            }

            if (string.Compare(DeploymentXmlFileConstants.INSERT_ENVIRONMENT_VAR,
                node.Name) == 0)
            {
                ProcessPathFromInsertEnvironmentVariable(path, node);
            }

            if (string.Compare(DeploymentXmlFileConstants.INSERT_CONST_VAL,
                node.Name) == 0)
            {
                ProcessPathFromInsertconstantValue(pathId, path, node, exceptionInformation);
            }

            if (string.Compare(DeploymentXmlFileConstants.INSERT_LITERAL,
                node.Name) == 0 ||
                string.Compare(DeploymentXmlFileConstants.INSERT_RELATIVE_LITERAL,
                node.Name) == 0)
            {
                ProcessPathFromLiteral(pathId, path, node, exceptionInformation);
            }

            if (string.Compare(DeploymentXmlFileConstants.LANG_DEPENDENT,
                node.Name) == 0)
            {
                ProcessPathFromOsLanguageDependent(path, node);
            }

            return path.ToString();
        }

        private static void ProcessPathFromText(StringBuilder path, XmlNode node)
        {
            var text = node.Value;
            if (text != null)
            {
                var retVal = text.Trim();
                if (retVal.Length > 0)
                {
                    path.Append(retVal);
                }
            }
        }

        [SuppressMessage(
            "Microsoft.Usage",
            "CA1806:DoNotIgnoreMethodResults",
            MessageId = "Siemens.Automation.CommonTrace.Global.DeploymentXmlFile.ShellGetFolderPath(System.IntPtr,System.Int32,System.IntPtr,System.UInt32,System.Text.StringBuilder)",
            Justification = "We rely on the exception being thrown instead.")]
        private static void ProcessPathFromShellGetFolderPath(string pathId, StringBuilder path, XmlNode node, System.Collections.ArrayList exceptionInformation)
        {
            // The id attribute is parsed as hexadecimal, so "1C" or "0x1C" gives 28; a missing
            // attribute or bad text throws here, before the try, so nothing is recorded for it.
            var folderId = Convert.ToInt32(node.Attributes.GetNamedItem("id").Value, 16);
            var pszPath = new StringBuilder(MAX_PATH);
            try
            {
                // An exception from the call, such as DllNotFoundException where shell32 is
                // unavailable, is recorded for the identifier and rethrown.
                ShellGetFolderPath(IntPtr.Zero, folderId, IntPtr.Zero, SHGFP_TYPE_CURRENT, pszPath);
            }
            catch (Exception exception)
            {
                exceptionInformation.Add(new ExtendedExceptionInformation(pathId, exception.Message));
                throw;
            }
            // The buffer is null-terminated by the call, so ToString yields just the folder path.
            path.Append(pszPath.ToString());
        }

        private static void ProcessPathFromRegistry(string pathId, StringBuilder path, XmlNode node, System.Collections.ArrayList exceptionInformation)
        {
            try
            {
                // The key is opened under HKEY_LOCAL_MACHINE from the HKLMKey attribute, and the
                // value name comes from the entry attribute.
                var key = node.Attributes.GetNamedItem(DeploymentXmlFileConstants.ATTR_HKML_KEY).Value;
                var entry = node.Attributes.GetNamedItem(DeploymentXmlFileConstants.ATTR_ENTRY).Value;

                var subKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key);
                // A missing key, or a missing or empty value, appends nothing. A missing attribute
                // or a non-string value throws, and that error is recorded and rethrown.
                if (subKey != null)
                {
                    var value = (string)subKey.GetValue(entry);
                    if (value != null && value.Length > 0)
                    {
                        path.Append(value);
                    }
                }
            }
            catch
            {
                exceptionInformation.Add(new ExtendedExceptionInformation(pathId, "Error reading registry"));
                throw;
            }
        }

        private void ProcessPathFromInsertPath(string pathId, StringBuilder path, XmlNode node, System.Collections.ArrayList exceptionInformation)
        {
            try
            {
                var queryXPpath = node.Attributes.GetNamedItem(DeploymentXmlFileConstants.ATTR_XPATH).Value;
                // For example, from_xpath "/Deployment/DeploymentPathIdentifier[2]" becomes
                // "/def:Deployment/def:DeploymentPathIdentifier[2]/@name", the name of the
                // referenced identifier.
                queryXPpath += "/@name";

                queryXPpath = ExpandXPath(queryXPpath);

                // With an href the query runs on that file through DeploymentHelper, otherwise on
                // this document; no match throws.
                var xpathName = GetPathFromInternOrExtern(node, queryXPpath);

                // lookup this ID in "m_PathIdentifier" hash table
                var pathIdentifier = (DeploymentPathIdentifier)m_PathIdentifier[xpathName];
                string completePath = pathIdentifier == null ? null : pathIdentifier.Path;
                if (completePath == null)
                {
                    // The name is unknown or maps to a null path, so the identifiers of the href
                    // file are merged in and looked up again. Without an href the merge does
                    // nothing, and this part appends nothing.
                    MergeIdentifierFromFile(node);
                    pathIdentifier = (DeploymentPathIdentifier)m_PathIdentifier[xpathName];
                    completePath = pathIdentifier == null ? null : pathIdentifier.Path;
                }

                // an id was found
                if (completePath != null)
                {
                    path.Append(completePath);
                    if (pathIdentifier.ExceptionInformation != null)
                    {
                        // The referenced identifier's error list is added as one element, which
                        // gives this identifier Status.Error as well.
                        exceptionInformation.Add(pathIdentifier.ExceptionInformation);
                    }
                }
            }
            catch
            {
                exceptionInformation.Add(new ExtendedExceptionInformation(pathId, "Error reading InsertPath"));
                throw;
            }
        }

        private static void ProcessPathFromInsertEnvironmentVariable(StringBuilder path, XmlNode node)
        {
            // A missing or empty environment variable appends nothing.
            var envVariable = Environment.GetEnvironmentVariable(node.Attributes.GetNamedItem(DeploymentXmlFileConstants.ATTR_VAR).Value);
            if (!string.IsNullOrEmpty(envVariable) && path != null)
            {
                path.Append(envVariable);
            }
        }

        private void ProcessPathFromInsertconstantValue(string pathId, StringBuilder path, XmlNode node, System.Collections.ArrayList exceptionInformation)
        {
            try
            {
                // Appends the text found at from_xpath, in this document or in the href file.
                var retVal = GetPathFromInternOrExtern(node);
                if (retVal != null)
                {
                    path.Append(retVal);
                }
            }
            catch
            {
                exceptionInformation.Add(new ExtendedExceptionInformation(pathId, "Error reading InsertConstantValue"));
                throw;
            }
        }

        private void ProcessPathFromLiteral(string pathId, StringBuilder path, XmlNode node, System.Collections.ArrayList exceptionInformation)
        {
            try
            {
                // InsertLiteral appends the string attribute as it is.
                var directory = node.Attributes.GetNamedItem(DeploymentXmlFileConstants.ATTR_STRING).Value;
                if (string.Compare(DeploymentXmlFileConstants.INSERT_RELATIVE_LITERAL,
                    node.Name) == 0) // relativ literal to .config file must be translated to absolute path
                {
                    // Combines with the deployment file's directory, so "..\logs" for
                    // "C:\P\meta\Global\d.xml" gives "C:\P\meta\Global\..\logs"; ".." is not
                    // collapsed, and a rooted string is returned unchanged.
                    directory = MakeAbsolutePath(m_DeploymentFilePath, directory);
                }
                path.Append(directory);
            }
            catch
            {
                exceptionInformation.Add(new ExtendedExceptionInformation(pathId, "Error reading InsertLiteral or InsertRelativeLiteral"));
                throw;
            }
        }

        private static void ProcessPathFromOsLanguageDependent(StringBuilder path, XmlNode node)
        {
            if (XmlNodeType.Element != node.NodeType) { return; }

            var xmlElement = (XmlElement)node;
            // Uses the LCID of the current UI culture, so 1031 looks for an element named
            // "Lang-1031".
            var localeid = CultureInfo.CurrentUICulture.LCID;
            var langId = new StringBuilder("Lang-");
            langId.Append(Convert.ToString(localeid, GlobalConstants.DefaultFormatProvider));
            var listOfLang = xmlElement.GetElementsByTagName(langId.ToString());
            // Exactly one match is required; zero or several fall through to Default. When the
            // match's first child is not text, nothing is appended and Default is not tried.
            if (1 == listOfLang.Count)
            {
                var node1 = listOfLang.Item(0).ChildNodes.Item(0);
                if (XmlNodeType.Text == node1.NodeType)
                {
                    var relativePath = node1.Value;
                    path.Append(relativePath);
                }
                return;
            }

            // Default also needs exactly one match; otherwise this node contributes nothing.
            listOfLang = xmlElement.GetElementsByTagName("Default");
            if (1 == listOfLang.Count)
            {
                var nodeDefault = listOfLang.Item(0).ChildNodes.Item(0);
                if (XmlNodeType.Text == nodeDefault.NodeType)
                {
                    var relativePath = nodeDefault.Value;
                    path.Append(relativePath);
                }
            }
        }

        /// <summary>
        /// Makes a given relative path absolute.
        /// </summary>
        /// <remarks> 
        /// This method is a convenience only.  The Framework method Path.Combine 
        /// is  better suited to combining a relative path onto a reference path;  
        /// One overload - Path.Combine(string, string) - has the exact same 
        /// contract of and behavior as this method.
        /// </remarks>
        /// <param name="referencePoint">"Reference point" to which to tie the relative path.
        /// May be be any path, partial path or file or directory name.</param>
        /// <param name="relPath">a relative path.</param>
        /// <returns> a fully-qualified path.</returns>
        private static string MakeAbsolutePath(string referencePoint, string relPath)
        {
            // Path.Combine returns relPath alone when it is rooted.
            return System.IO.Path.Combine(referencePoint, relPath);
        }

        /// <summary>
        /// Reads from_xpath and expands it itself; used for constant values.
        /// </summary>
        private string GetPathFromInternOrExtern(XmlNode node)
        {
            var queryXPpath = node.Attributes.GetNamedItem(DeploymentXmlFileConstants.ATTR_XPATH).Value;
            var hrefAttr = node.Attributes.GetNamedItem(DeploymentXmlFileConstants.ATTR_HREF);
            queryXPpath = ExpandXPath(queryXPpath);

            string xpathValue;
            // With an href, the value comes from another file named relative to the deployment
            // file's directory; rooted names are rejected, so references stay relative.
            if (hrefAttr != null)
            {
                var fileName = hrefAttr.Value;

                // must not be a absolute path
                if (fileName == null)
                {
                    throw new DeploymentXmlException(
                        string.Format(
                            GlobalConstants.DefaultFormatProvider,
                            "Error href attribute from node {0}",
                            node.Value
                            )
                        );
                }

                if (System.IO.Path.IsPathRooted(fileName))
                {
                    throw new DeploymentXmlException(
                        string.Format(
                            GlobalConstants.DefaultFormatProvider,
                            "Absolute pathes in href not allowed!!!: {0}",
                            fileName
                            )
                        );
                }
                // For example, href "sub\c.xml" next to a deployment file in "C:\P\meta\Global"
                // gives "C:\P\meta\Global\sub\c.xml".
                fileName = MakeAbsolutePath(m_DeploymentFilePath, fileName);
                xpathValue = DeploymentHelper.
                    EvaluateXPathFromExternalFile(fileName, queryXPpath, m_NamespaceManager);
            }
            else
            {
                // Without an href the query runs on this document with the same "def" binding.
                var xpath = m_Doc.SelectSingleNode(queryXPpath, m_NamespaceManager);
                if (xpath == null)
                {
                    throw new DeploymentXmlException(
                        string.Format(
                            GlobalConstants.DefaultFormatProvider,
                            "Error reading XPath {0}",
                            queryXPpath
                            )
                        );
                }
                xpathValue = xpath.InnerText;
            }
            return xpathValue;
        }

        private string GetPathFromInternOrExtern(XmlNode node, string queryXPpath)
        {
            var hrefAttr = node.Attributes.GetNamedItem(DeploymentXmlFileConstants.ATTR_HREF);

            string xpathValue;
            if (hrefAttr != null)
            {
                var fileName = hrefAttr.Value;

                // must not be a absolute path
                if (fileName == null)
                {
                    throw new DeploymentXmlException(
                        string.Format(
                            GlobalConstants.DefaultFormatProvider,
                            "Error href attribute from node {0}",
                            node.Value
                            )
                        );
                }

                if (System.IO.Path.IsPathRooted(fileName))
                {
                    throw new DeploymentXmlException(
                        string.Format(
                            GlobalConstants.DefaultFormatProvider,
                            "Absolute pathes in href not allowed!!!: {0}",
                            fileName
                            )
                        );
                }
                fileName = MakeAbsolutePath(m_DeploymentFilePath, fileName);
                xpathValue = DeploymentHelper.
                    EvaluateXPathFromExternalFile(fileName, queryXPpath, m_NamespaceManager);
            }
            else
            {
                var xpath = m_Doc.SelectSingleNode(queryXPpath, m_NamespaceManager);
                if (xpath == null)
                {
                    throw new DeploymentXmlException(
                        string.Format(
                            GlobalConstants.DefaultFormatProvider,
                            "Error reading XPath {0}",
                            queryXPpath
                            )
                        );
                }
                xpathValue = xpath.InnerText;
            }
            return xpathValue;
        }

        /// <summary>
        /// Loads the href file as a full DeploymentXmlFile, which can itself merge further files
        /// through its own InsertPath nodes. It copies only identifiers whose names are not yet
        /// known, so existing entries win. Without an href nothing happens.
        /// </summary>
        private void MergeIdentifierFromFile(XmlNode node)
        {
            var hrefAttr = node.Attributes.GetNamedItem(DeploymentXmlFileConstants.ATTR_HREF);
            if (hrefAttr != null)
            {
                var fileName = hrefAttr.Value;

                // must not be a absolute path
                if (fileName == null)
                {
                    throw new DeploymentXmlException(
                        string.Format(
                            GlobalConstants.DefaultFormatProvider, "Error href attribute from node {0}",
                            node.Value
                            )
                        );
                }
                if (System.IO.Path.IsPathRooted(fileName))
                {
                    throw new DeploymentXmlException(
                        string.Format(
                            GlobalConstants.DefaultFormatProvider,
                            "Absolute pathes in href not allowed!!!: {0}",
                            fileName
                            )
                        );
                }
                fileName = MakeAbsolutePath(m_DeploymentFilePath, fileName);
                // The name is rooted now, so the constructor does not redirect it into
                // meta\Global; each merge parses the file again.
                var deploymentXmlFile = new DeploymentXmlFile(fileName);
                foreach (var o in deploymentXmlFile.PathIdentifierList.Keys)
                {
                    string key = (string)o;
                    if (!m_PathIdentifier.ContainsKey(key))
                    {
                        m_PathIdentifier.Add(key, deploymentXmlFile.PathIdentifierList[key]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// ILogger whose factory methods ignore their arguments and whose emit methods have empty
    /// bodies, so messages sent through it are dropped.
    /// </summary>
    [InternalUse]
    public class EventLogWrapper : ILogger
    {
        [SuppressMessage(
        "Microsoft.Usage",
        "CA1801:ReviewUnusedParameters", MessageId = "sourceName",
        Justification = "This EventLogWrapper is just a mockup.")]
        [SuppressMessage(
        "Microsoft.Usage",
        "CA1801:ReviewUnusedParameters", MessageId = "logName",
        Justification = "This EventLogWrapper is just a mockup.")]
        public static ILogger Create(string logName, string sourceName)
        {
            return new EventLogWrapper();
        }

        [SuppressMessage(
        "Microsoft.Usage",
        "CA1801:ReviewUnusedParameters", MessageId = "category",
        Justification = "This EventLogWrapper is just a mockup.")]
        public static ILogger Create(short category)
        {
            return new EventLogWrapper();
        }

        public static ILogger Create()
        {
            return new EventLogWrapper();
        }

        #region ILogger Members

        /// <summary>
        /// Each emit method returns at once without formatting formatMessage with args.
        /// </summary>
        public void EmitError(int eventID, short category, string traceCategory, string sourceMethod, string formatMessage, params object[] args)
        {
        }

        public void EmitWarning(int eventID, short category, string traceCategory, string sourceMethod, string formatMessage, params object[] args)
        {
        }

        public void EmitInformation(int eventID, short category, string traceCategory, string sourceMethod, string formatMessage, params object[] args)
        {
        }

        public void EmitError(string traceCategory, string sourceMethod, string formatMessage, params object[] args)
        {
        }

        public void EmitWarning(string traceCategory, string sourceMethod, string formatMessage, params object[] args)
        {
        }

        public void EmitInformation(string traceCategory, string sourceMethod, string formatMessage, params object[] args)
        {
        }

        #endregion * ILogger Members
    }
}
