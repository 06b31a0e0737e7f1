/*
 * Evaluates an XPath expression against an external XML file and returns the selected node's text.
 * The most recently loaded document is kept in static fields, so repeated queries on the same file
 * skip reloading it. One lock serialises every call because that document and its file name are
 * shared. PathIdentifier holds a deployment path and its flags, and can check that the path exists
 * when the flags require it.
 */
using System;
using System.IO;
using System.Xml;

using Siemens.Automation.Basics.Xml;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.FileIO.Private.Deployment {
    [InternalUse]
    public static class Helper {
        #region Private fields
        /// <summary>
        /// Guards s_Doc and s_LastUsedExternalXmlFile together; both must change only under this
        /// lock.
        /// </summary>
        static readonly Object Lock = new Object();
        static SecureXmlDocument s_Doc;
        static String s_LastUsedExternalXmlFile;
        #endregion

        #region Public methods

        public static string EvaluateXPathFromExternalFile(String xmlFileName, String expressionXPath, XmlNamespaceManager namespaceManager) {
            lock (Lock) {
                // The file name is the cache key and is compared ordinally and case-sensitively. A
                // differently spelled path to the same file therefore causes a reload, and edits
                // made to a cached file after loading are not seen.
                if (s_LastUsedExternalXmlFile == null ||
                    xmlFileName != s_LastUsedExternalXmlFile) {
                    // Check file.
                    if (!File.Exists(xmlFileName))
                        throw new DeploymentXmlException(String.Format("File {0} doesn't exist.", xmlFileName));
                    // Load file.
                    s_Doc = new SecureXmlDocument();
                    try {
                        s_Doc.Load(xmlFileName);
                    }
                    catch {
                        // Clearing the name forces the next call to reload, because s_Doc now
                        // holds a document that failed to load. The original exception is not
                        // attached to the new one.
                        s_LastUsedExternalXmlFile = null;
                        throw new DeploymentXmlException(String.Format("Error reading XML-file {0}", xmlFileName));
                    }
                    // Store name.
                    s_LastUsedExternalXmlFile = xmlFileName;
                }
                // Retrieve XPath-information from already loaded file.
                XmlNode node = s_Doc.SelectSingleNode(expressionXPath, namespaceManager);
                // SelectSingleNode returns the first match, or null when nothing matches.
                if (node == null)
                    throw new DeploymentXmlException(String.Format("Error reading XPath {0}", expressionXPath));
                // InnerText concatenates all descendant text; for example, <p><a>x</a>y</p> gives
                // xy.
                return node.InnerText;
            }
        }
        #endregion
    }

    #region PathIdentifier

    /// <summary>
    /// This class represent the information read from XML-file
    /// containg info about the pathname - normally PathIdentifier.xml.
    /// </summary>
    class PathIdentifier {
        #region Fields

        readonly String m_DeploymentPathIdentifier;
        readonly Boolean m_PathMustExistAlready;
        readonly Boolean m_CanCreatePath;
        /// <summary>
        /// The constructor always overwrites this initializer.
        /// </summary>
        readonly Boolean m_UserReadonly = true;

        #endregion

        #region Constructor

        internal PathIdentifier(String deploymentPathIdentifier, Boolean userReadonly, Boolean pathMustAlreadyExist, Boolean canCreatePath) {
            m_DeploymentPathIdentifier = deploymentPathIdentifier;
            m_UserReadonly = userReadonly;
            m_PathMustExistAlready = pathMustAlreadyExist;
            m_CanCreatePath = canCreatePath;
        }

        #endregion

        #region Method

        ///<summary>
        /// Test if path exists if m_PathMustExistAlready is true.
        /// Otherwise it doesn't matter.
        ///</summary>
        ///<returns>
        /// Always true, but throws exception if illegal path.
        ///</returns>
        internal Boolean CheckExist() {
            // CanCreatePath is not consulted here. When existence is not required, the method
            // returns true without touching the disk.
            if (m_PathMustExistAlready) {
                if (!Directory.Exists(m_DeploymentPathIdentifier))
                    throw new DeploymentXmlException(String.Format("Path {0} doesn't exist.", m_DeploymentPathIdentifier));
            }
            return true;
        }

        #endregion

        #region Properties

        internal String Path {
            get {
                return m_DeploymentPathIdentifier;
            }
        }

        internal Boolean UserReadonly {
            get {
                return m_UserReadonly;
            }
        }

        internal Boolean PathMustExist {
            get {
                return m_PathMustExistAlready;
            }
        }

        internal Boolean CanCreatePath {
            get {
                return m_CanCreatePath;
            }
        }
        #endregion
    }
    #endregion
}
