/*
 * String constants for the deployment XML handling: the identifiers of the XML files, the
 * attribute and element names to match, and default relative folders and a namespace prefix.
 */
using System;

using Siemens.Automation.Basics.Xml;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.FileIO.Private.Deployment {
    /// <summary>
    /// XML element and attribute names are case-sensitive, so changing the casing of any value here
    /// changes what it matches.
    /// </summary>
    static class FileConstants {
        #region FILES
        // names of xml files
        internal const String MainIdentifier = "DeploymentunitMainIdentifier";
        internal const String PathIdentifier = "DeploymentPathIdentifier";

        // attributes
        internal const String PathAnchor = "pathAnchor";
        /// <summary>
        /// The casing differs from neighbouring attributes, for example PathPrefix against
        /// pathAnchor. Keep each value exactly as written.
        /// </summary>
        internal const String PathPrefix = "PathPrefix";
        internal const String AttrId = "id";
        internal const String AttrHkmlKey = "HKLMKey";
        internal const String AttrEntry = "entry";
        internal const String AttrName = "name";
        internal const String AttrHref = "href";
        internal const String AttrXpath = "from_xpath";
        internal const String AttrString = "string";
        internal const String AttrVar = "variable";
        internal const String AttrDpiScope = "scope";
        internal const String AttrDpiUserRo = "user_readonly";
        internal const String AttrDpiMustexist = "pathMustExistAlready";
        internal const String AttrDpiExpectFullPath = "errorIfNotFullPath";
        internal const String AttrDpiCanCreatePath = "canCreatePath";

        // elements
        internal const String ShFolderPath = "SHGetFolderPath";
        internal const String RelPathPart = "RelativePathPart";
        internal const String ReadRegistry = "ReadRegistry";
        internal const String InsertPath = "InsertPath";
        internal const String InsertLiteral = "InsertLiteral";
        internal const String InsertRelativeLiteral = "InsertRelativeLiteral";
        internal const String InsertConstVal = "InsertConstantValue";
        internal const String InsertEnvironmentVar = "InsertEnv";

        // localization things
        internal const String LangDependent = "OSLanguageDependent";
        #endregion

        // Default path for Meta index files
        internal const String DefMetaPath = "meta\\";
        /// <summary>
        /// This folder sits inside DefMetaPath. Both use backslash separators and end with one, so
        /// a file name can be appended directly.
        /// </summary>
        internal const String DefMetaGlobalPath = "meta\\Global\\";
        /// <summary>
        /// Parent-directory path segment.
        /// </summary>
        internal const String DefParentdirectory = "..";

        // Default prefix for namespace
        internal const String DefaultNamespacePrefix = "def";
    }
}
