/*
 * Writes a tree of named items and name/value properties beneath the element an XPathNavigator
 * points at. Each sub-item gets its own ItemWriter on a clone positioned at the new element, so
 * callers build nested levels by chaining CreateSubItem. New elements reuse the parent's prefix
 * and namespace.
 */
using System;
using System.Xml.XPath;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Summary description for ItemWriter.
    /// </summary>
    public class ItemWriter : IItemWriter
    {
        private XPathNavigator m_Navigator;
        private string m_Prefix;
        private string m_Namespace;
        

        public ItemWriter(XPathNavigator navigator)
        {
            if (navigator == null)
                throw new ArgumentNullException("navigator", "Value cannot be null");

            m_Navigator = navigator;
            m_Prefix = m_Navigator.Prefix;
            // The namespace bound to the current element's prefix. Every Item and Property element
            // created later is placed in it, so the whole tree shares one namespace.
            m_Namespace = m_Navigator.LookupNamespace(m_Prefix);
        }

        public IItemWriter CreateSubItem(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name", "Value must not be null");

            // Prepending makes the new element the first child, so MoveToChild, which finds the
            // first matching child, lands on it. As a result, siblings appear in the reverse order
            // of creation.
            m_Navigator.PrependChildElement(m_Prefix, "Item", m_Namespace, null);
            XPathNavigator insert = m_Navigator.Clone();
            if (!insert.MoveToChild("Item", m_Namespace))
                throw new ArgumentException("The given xpath query did not match the created node");

            // The name is stored as given. Property names and values, by contrast, are trimmed.
            insert.CreateAttribute(string.Empty, "Name", string.Empty, name);

            // The returned writer is positioned on the new Item element, so its own sub-items and
            // properties nest inside it.
            return new ItemWriter(insert);
        }

        public void CreateProperty(string name, string value)
        {
            if (name == null)
                throw new ArgumentNullException("name", "Value must not be null");

            // A null value is written as an empty Value attribute rather than rejected.
            if (value == null) value = string.Empty;

            m_Navigator.PrependChildElement(m_Prefix, "Property", m_Namespace, null);
            XPathNavigator insert = m_Navigator.Clone();
            if (!insert.MoveToChild("Property", m_Namespace))
                throw new ArgumentException("The given xpath query did not match the created node");

            insert.CreateAttribute(string.Empty, "Name", string.Empty, name.Trim());
            insert.CreateAttribute(string.Empty, "Value", string.Empty, value.Trim());
        }

        public void CreatePropertyWithCompareHint(string name, string value)
        {
            if (name == null)
                throw new ArgumentNullException("name", "Value must not be null");

            if (value == null) value = string.Empty;

            m_Navigator.PrependChildElement(m_Prefix, "Property", m_Namespace, null);
            XPathNavigator insert = m_Navigator.Clone();
            if (!insert.MoveToChild("Property", m_Namespace))
                throw new ArgumentException("The given xpath query did not match the created node");

            insert.CreateAttribute(string.Empty, "Name", string.Empty, name.Trim());
            insert.CreateAttribute(string.Empty, "Value", string.Empty, value.Trim());
            // The CompareHint attribute is always empty, so only its presence distinguishes these
            // properties from those written by CreateProperty.
            insert.CreateAttribute(string.Empty, "CompareHint", string.Empty, string.Empty);
        }
    }
}
