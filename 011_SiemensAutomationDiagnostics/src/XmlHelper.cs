using System;
using System.Xml;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Helper methods for working with Xml.
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// Imports a node from one namespace to another namespace. 
        /// </summary>
        /// <param name="doc">XmlDocument</param>
        /// <param name="nodeToImport">The node to import.</param>
        /// <param name="newNamespaceUri">The new namespaceUri of the node to import.</param>
        /// <returns>The node having the new namespace.</returns>
        public static XmlNode ImportNode(XmlDocument doc, XmlNode nodeToImport, string newNamespaceUri)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc", "Parameter must not be null");
            }

            if (nodeToImport == null)
            {
                throw new ArgumentNullException("nodeToImport", "Parameter must not be null");
            }

            if (newNamespaceUri == null)
            {
                throw new ArgumentNullException("newNamespaceUri", "Parameter must not be null");
            }

            XmlNode newNode = null;
            string name = nodeToImport.Name;

            // Elements are rebuilt in the new namespace; other node types are imported deep, with
            // their original children.
            if (nodeToImport is XmlElement)
            {                
                newNode = doc.CreateElement(name, newNamespaceUri);              
            }
            else
            {
                newNode = doc.ImportNode(nodeToImport, true);
            }
            
            // Set Attributes
            if (nodeToImport.Attributes != null)
            {
                foreach (XmlAttribute attr in nodeToImport.Attributes)
                {
                    // Namespace declarations are dropped so the old namespace is not copied onto
                    // the new element.
                    if (!attr.Name.Equals("xmlns", StringComparison.InvariantCulture))
                    {
                        ((XmlElement) newNode).SetAttribute(attr.Name, attr.Value);
                    }
                }
            }

            // Set Content
            if (!nodeToImport.HasChildNodes)
            {
                // For a leaf, the text is copied directly; for an element with children, it comes
                // from the recursive imports.
                newNode.InnerText = nodeToImport.InnerText;
            }

            // Iterate all Child nodes
            if (nodeToImport.ChildNodes != null)
            {
                // Child text nodes are imported by ImportNode, so element content is not
                // duplicated.
                foreach (XmlNode child in nodeToImport.ChildNodes)
                {
					XmlNode childToAdd = ImportNode(doc, child, newNamespaceUri);			
                    if (childToAdd != null)
                    {						
                        newNode.AppendChild(childToAdd);
                    }
                }
            }

            return newNode;
        }
    }
}
