using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.XPath;
using System.Web;
using System.Web.UI;
using System.Globalization;

namespace Siemens.Automation.Diagnostics
{
	/// <summary>
	/// RenderingHelper provides some helper set for the XML Transformation (XmlRendering.xslt).
	/// </summary>
	public static class RenderingHelper
	{
        #region Constant
        /// <summary>
        /// Row class names; they must match the tr.even and tr.odd selectors in StyleSection.
        /// </summary>
        public const string Even = "even"; 
        public const string Odd = "odd"; 

		/// <summary>
		/// Name of the script function in ScriptSection; both must be renamed together.
		/// </summary>
		private const string m_AttributeOnClickValue = "Collapse()";
		private const string m_AttributeClassExpandor = "expandor";
		/// <summary>
		/// The script only toggles header cells whose clickable attribute equals this value.
		/// </summary>
		private const string m_AttributeClickableName = "clickable";
		private const string m_AttributeClickableValue = "1";
        /// <summary>
        /// Renders one name="value" pair; for example name a and value 1 give a="1".
        /// </summary>
        private const string m_XmlAttribute = "{0}=\"{1}\"";

        #region CSS Name for Plant UI Log Viewer
        public const string ClassText = "text";
        public const string ClassTextXml = "xmltext";
        #endregion

        #region XML Tag for Automation Data
        /// <summary>
        /// Already HTML-escaped, so the angle brackets show as text; for example "Item" gives
        /// &amp;lt;Item&amp;gt;.
        /// </summary>
        public const string XmlTagOpen = "&lt;{0}&gt;";
        public const string XmlTagClose = "&lt;/{0}&gt;";
        public const string XmlTag = "&lt;{0}/&gt;";
        #endregion

        #region CSS
        /// <summary>
        /// CSS for the classes written by this helper; the selectors must keep matching the class
        /// constants.
        /// </summary>
        public const string StyleSection =
			@"
th.expandor
{
	color:red;
	font-weight:bold;
	cursor:hand;
}
th.text
{
	color:White;
	background-color:#003399;
	font-weight:bold;
}
th.xmltext
{
	color:brown;
	font-weight:bold;
	background-color:#E0E0E0;
}
tr.even
{
	color:Black;
	background-color:#EEEEEE;
}
tr.odd
{
	color:Black;
	background-color:Gainsboro;
}
";

		#endregion

			#region Javascript

		/// <summary>
		/// The script section containing the functions used to expand and collapse tables.
		/// </summary>
		public const string ScriptSection =
			@"<!--
function Collapse()
{
    var node;
    var origin;
    var mode;
    origin=window.event.srcElement;
    node = ThParent(origin);
    if (node != null)
    {
        if (node.getAttribute('clickable') =='1')
        {
            mode = GetDisplayMode(node);
            node = MoveToSubtable(node);
            if (node != null)
            {
                if (mode == 'Hide')
                {
                    node.style.display='none';
                }
                else
                {
                    node.style.display='';
                }
            }
        }
    }
}
function GetDisplayMode(node)
{
	var mode = 'Show';
	if (node.innerText.indexOf('-') >= 0)
	{
		mode = 'Hide';
		node.innerText = '+';
	}
	else
	{
		node.innerText = '-';
		mode = 'Show';
	}
	return mode;
}
function ThParent(node)
{
    var parentNode = node;
    while ((parentNode != null) && (parentNode.tagName != 'TH'))
    {
		parentNode = parentNode.parentNode;
    }
    return parentNode;
}
function MoveToSubtable(node)
{
	var tbody = null;
	node = node.parentNode;
	if ((node != null) && (node.tagName == 'TR'))
	{
		node = node.nextSibling;

		if (node != null)
		{
			tbody = node;
		}
	}
	return tbody;
}
-->";

			#endregion
		#endregion

		#region Public methods

		/// <summary>
		/// Navigates within the XPathExpression to return the current node.
		/// </summary>
		/// <param name="navigator">XPathExpression.</param>
		/// <param name="nodeName">Node name to select.</param>
		/// <returns>The selected node.</returns>
		public static XPathNavigator GetNavigator(XPathNavigator navigator, string nodeName)
		{
			// Scans forward through the siblings, starting with the current node, and returns the
			// first one whose local name matches.
			if (navigator == null)
			{
				throw new ArgumentNullException("navigator", "Value must not be null.");
			}
			if (nodeName == null)
			{
				throw new ArgumentNullException("nodeName", "Value must not be null.");
			}

			// The match is on LocalName, so a namespace prefix is ignored.
			if (navigator.LocalName == nodeName)
			{
				return navigator;
			}

			// The navigator passed in is moved; on a match it is returned itself, not a copy.
			if (navigator.MoveToNext())
			{
				return GetNavigator(navigator, nodeName);
			}

			// No sibling from here on matches; by then the caller's navigator is on the last
			// sibling.
			return null;
		}

		/// <summary>
		/// Writes an Table begins tag to the specified <see cref="HtmlTextWriter"/> object.
		/// </summary>
		/// <param name="writer">writer</param>
		public static void WriteTableBegin(HtmlTextWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer", "Value must not be null.");
			}
			writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
			writer.AddAttribute(HtmlTextWriterAttribute.Align, "left");
			writer.AddAttribute(HtmlTextWriterAttribute.Width, "100%");
			// Opens two tags; WriteTableEnd must be called once for every call here to close both.
			writer.RenderBeginTag(HtmlTextWriterTag.Table);
			writer.RenderBeginTag(HtmlTextWriterTag.Tbody);

		}

		/// <summary>
		/// Writes an Table end tag to the specified <see cref="HtmlTextWriter"/> object.
		/// </summary>
		/// <param name="writer">writer</param>
        public static void WriteTableEnd(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }

            // Closes the tbody and table opened by WriteTableBegin, in reverse order.
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

		/// <summary>
		/// Writes a tag for specified section.
		/// </summary>
		/// <param name="writer">writer</param>
		/// <param name="name">name</param>
        public static void WriteSectionHeader(HtmlTextWriter writer, string name)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }

            if (name == null)
            {
                throw new ArgumentNullException("name", "Value must not be null.");
            }

            writer.RenderBeginTag(HtmlTextWriterTag.Br);
            writer.RenderEndTag();

            writer.RenderBeginTag(HtmlTextWriterTag.Hr);
            writer.RenderEndTag();

            writer.RenderBeginTag(HtmlTextWriterTag.H2);
            // The name is written without encoding, so callers must pass text that is already
            // escaped.
            writer.WriteLine(name);
            writer.RenderEndTag();
        }


		/// <summary>
		/// Work around for FireFox.  
		/// Writes a tag for specified section, using the target to build anchor tags.
		/// </summary>
		/// <param name="writer">writer</param>
		/// <param name="name">name</param>
		/// <param name="target">target</param>
		public static void WriteSectionHeader(HtmlTextWriter writer, string name, string target)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer", "Value must not be null.");
			}

			if (name == null)
			{
				throw new ArgumentNullException("name", "Value must not be null.");
			}

			if (target == null)
			{
				throw new ArgumentNullException("target", "Value must not be null.");
			}

			writer.RenderBeginTag(HtmlTextWriterTag.Br);
			writer.RenderEndTag();

			writer.RenderBeginTag(HtmlTextWriterTag.Hr);
			writer.RenderEndTag();

			// The anchor is nested inside the heading so the section can be reached by its name.
			writer.RenderBeginTag(HtmlTextWriterTag.H2);

			writer.AddAttribute(HtmlTextWriterAttribute.Name, target);
			writer.RenderBeginTag(HtmlTextWriterTag.A);

			writer.WriteLine(name);
			writer.RenderEndTag();

			writer.RenderEndTag();
		}


		/// <summary>
		/// Writes a tag for linked row. The link will have the specified url and value.
		/// </summary>
		/// <param name="writer">writer</param>
		/// <param name="url">url</param>
		/// <param name="value">value</param>
		/// <param name="even">odd or even. </param>
		public static void WriteLinkRow(HtmlTextWriter writer, string url, string value, bool even)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer", "Value must not be null.");
			}

			if (url == null)
			{
				throw new ArgumentNullException("url", "Value must not be null.");
			}

			if (value == null)
			{
				throw new ArgumentNullException("value", "Value must not be null.");
			}

			if (even)
			{
				// The row class must be added before RenderBeginTag, because pending attributes go
				// to the next tag rendered.
				writer.AddAttribute(HtmlTextWriterAttribute.Class, Even);
			}
			else
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, Odd);
			}
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			writer.AddAttribute(HtmlTextWriterAttribute.Href, url);
			writer.RenderBeginTag(HtmlTextWriterTag.A);
			// The value is written raw; the caller is responsible for encoding it.
			writer.Write(value);
			writer.RenderEndTag();
			writer.RenderEndTag();
			writer.RenderEndTag();
		}


		/// <summary>
		/// Writes all attributes of the node into the specified <see cref="HtmlTextWriter"/>,
		/// using a row for each attribute.
		/// </summary>
		/// <param name="writer">writer</param>
		/// <param name="navigator">navigator</param>
		/// <returns>Returns true if the last attribute was even.</returns>
		public static bool WriteTable(HtmlTextWriter writer, XPathNavigator navigator)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer", "Value must not be null.");
			}

			if (navigator == null)
			{
				throw new ArgumentNullException("navigator", "Value must not be null.");
			}

			// The starting parity is even; the value returned is the parity the next row would
			// use.
			bool even = true;
			if (navigator != null)
			{
				WriteTableBegin(writer);
				if (navigator.MoveToFirstAttribute())
				{
					do
					{
						// Attribute names and values are HTML-encoded here, because WriteRow
						// writes them raw.
						WriteRow(writer, HttpUtility.HtmlEncode(navigator.Name), HttpUtility.HtmlEncode(navigator.Value), even);
						even = !even;

					} while (navigator.MoveToNextAttribute());
				}
				WriteTableEnd(writer);
			}

			return even;
		}


		/// <summary>
		/// Writes information stored as name - value pair. 
		/// </summary>
		/// <param name="writer">writer</param>
		/// <param name="name">name</param>
		/// <param name="value">value</param>
		/// <param name="even">odd or even. The table formating an even flip/flop.</param>
		/// <exception cref="ArgumentNullException">Thrown if first parameter is <b>null</b>.</exception>
		/// <exception cref="ArgumentNullException">Thrown if second parameter is <b>null</b>.</exception>
		/// <exception cref="ArgumentNullException">Thrown if third parameter is <b>null</b>.</exception>
		public static void WriteRow(HtmlTextWriter writer, string name, string value, bool even)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer", "Value must not be null.");
			}

			if (name == null)
			{
				throw new ArgumentNullException("name", "Value must not be null.");
			}

			if (value == null)
			{
				throw new ArgumentNullException("value", "Value must not be null.");
			}

			if (even)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, Even);
			}
			else
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, Odd);
			}
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			writer.AddAttribute(HtmlTextWriterAttribute.Align, "left");
			writer.AddAttribute(HtmlTextWriterAttribute.Width, "15%");
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			// Name and value are written without encoding, so callers pass text that is already
			// encoded.
			writer.Write(name);
			writer.RenderEndTag();
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			if (value != null)
			{
				writer.Write(value);
			}
			writer.RenderEndTag();
			writer.RenderEndTag();
		}

		/// <summary>
		/// Writes a link row with two value columns.
		/// </summary>
		/// <param name="writer">writer</param>
		/// <param name="leftValue">leftValue</param>
		/// <param name="url">url</param>
		/// <param name="rightValue">rightValue</param>
		/// <param name="even">odd or even. The table formating an even flip/flop.</param>
        /// <exception cref="ArgumentNullException">Thrown if first parameter is <b>null</b>.</exception>
        /// <exception cref="ArgumentNullException">Thrown if second parameter is <b>null</b>.</exception>
        /// <exception cref="ArgumentNullException">Thrown if third parameter is <b>null</b>.</exception>
        /// <exception cref="ArgumentNullException">Thrown if fourth parameter is <b>null</b>.</exception>
		public static void WriteLinkRow(HtmlTextWriter writer, string leftValue, string url, string rightValue, bool even, bool linkNewWindow)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer", "Value must not be null.");
			}

			if (leftValue == null)
			{
				throw new ArgumentNullException("leftValue", "Value must not be null.");
			}

			if (url == null)
			{
				throw new ArgumentNullException("url", "Value must not be null.");
			}

			if (rightValue == null)
			{
				throw new ArgumentNullException("rightValue", "Value must not be null.");
			}

			if (even)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, Even);
			}
			else
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, Odd);
			}
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			writer.AddAttribute(HtmlTextWriterAttribute.Align, "left");
			writer.AddAttribute(HtmlTextWriterAttribute.Width, "15%");
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			writer.Write(leftValue);
			writer.RenderEndTag();
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			// Target must be added before the anchor tag is rendered, as with Href.
			if (linkNewWindow)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Target, "_blank");
			}
			writer.AddAttribute(HtmlTextWriterAttribute.Href, url);
			writer.RenderBeginTag(HtmlTextWriterTag.A);
			writer.Write(rightValue);
			writer.RenderEndTag();
			writer.RenderEndTag();
			writer.RenderEndTag();
		}

		/// <summary>
		/// Writes one attribute-value pare in a row. You may specify display name and attribute name seperatly.
		/// </summary>
		/// <param name="writer">writer</param>
		/// <param name="navigator">navigator</param>
		/// <param name="attributeName">attributeName</param>
		/// <param name="displayName">displayName</param>
		/// <param name="even">odd or even. The table formating an even flip/flop.</param>
		/// <exception cref="ArgumentNullException">Thrown if first parameter is <b>null</b>.</exception>
		/// <exception cref="ArgumentNullException">Thrown if second parameter is <b>null</b>.</exception>
		/// <exception cref="ArgumentNullException">Thrown if third parameter is <b>null</b>.</exception>
		/// <exception cref="ArgumentNullException">Thrown if fourth parameter is <b>null</b>.</exception>
		public static void WriteAttribute(HtmlTextWriter writer, XPathNavigator navigator, string attributeName, string displayName, bool even)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer", "Value must not be null.");
			}

			if (navigator == null)
			{
				throw new ArgumentNullException("navigator", "Value must not be null.");
			}

			if (attributeName == null)
			{
				throw new ArgumentNullException("attributeName", "Value must not be null.");
			}
			if (displayName == null)
			{
				throw new ArgumentNullException("displayName", "Value must not be null.");
			}

			// Uses the empty namespace; a missing attribute yields an empty string, giving an
			// empty cell.
			string currentValue = navigator.GetAttribute(attributeName, "");

			if (even)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, Even);
			}
			else
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, Odd);
			}
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			writer.AddAttribute(HtmlTextWriterAttribute.Align, "left");
			writer.AddAttribute(HtmlTextWriterAttribute.Width, "15%");
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			writer.Write(displayName);
			writer.RenderEndTag();
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			if (currentValue != null)
			{
				// Attribute values come from the document and are encoded here, unlike in
				// WriteRow.
				writer.WriteEncodedText(currentValue);
			}
			writer.RenderEndTag();
			writer.RenderEndTag();
		}

		/// <summary>
		/// Iterates all Property child nodes. 
		/// </summary>
		/// <param name="writer">writer</param>
		/// <param name="navigator">navigator</param>
        /// <param name="tableName">tableName</param>
		/// <returns>Returns true if the last attribute was even.</returns>
		/// <exception cref="ArgumentNullException">Thrown if first parameter is <b>null</b>.</exception>
		/// <exception cref="ArgumentNullException">Thrown if second parameter is <b>null</b>.</exception>
		public static bool WritePropertyTable(HtmlTextWriter writer, XPathNavigator navigator, string tableName)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer", "Value must not be null.");
			}

			if (navigator == null)
			{
				throw new ArgumentNullException("navigator", "Value must not be null.");
			}

			if (tableName == null)
			{
				throw new ArgumentNullException("tableName", "Value must not be null.");
			}

			// The wrapper row and table are opened only when the first Property child appears, so
			// nodes without properties produce no empty table.
			bool tableHeaderWritten = false;
			bool even = true;
			// This moves the navigator itself; callers pass a Clone so their position is kept.
			if (navigator.MoveToFirstChild())
			{
				do
				{
					if (navigator.Name == "Property")
					{
						if (!tableHeaderWritten)
						{
							writer.RenderBeginTag(HtmlTextWriterTag.Tr);
							writer.RenderBeginTag(HtmlTextWriterTag.Td);
							WriteTableBegin(writer);
							tableHeaderWritten = true;
						}

						WritePropertyAttributes(writer, navigator, even);
						even = !even;
					}
				}while (navigator.MoveToNext());

				if (tableHeaderWritten)
				{
					// Closes, in reverse order, the table, cell and row opened for the first
					// property.
					WriteTableEnd(writer);
					writer.RenderEndTag();
					writer.RenderEndTag();
				}

			}
			return even;
		}


		/// <summary>
		/// Writes the attributes of a property node.
		/// </summary>
		/// <param name="writer">writer</param>
		/// <param name="navigator">navigator</param>
		/// <param name="even">odd or even. The table formating an even flip/flop.</param>
		/// <exception cref="ArgumentNullException">Thrown if first parameter is <b>null</b>.</exception>
		/// <exception cref="ArgumentNullException">Thrown if second parameter is <b>null</b>.</exception>
		private static void WritePropertyAttributes(HtmlTextWriter writer, XPathNavigator navigator, bool even)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer", "Value must not be null.");
			}

			if (navigator == null)
			{
				throw new ArgumentNullException("navigator", "Value must not be null.");
			}

			if (even)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, Even);
			}
			else
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, Odd);
			}

			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			writer.AddAttribute(HtmlTextWriterAttribute.Align, "left");
			writer.AddAttribute(HtmlTextWriterAttribute.Width, "15%");
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			string name = navigator.GetAttribute("Name", "");
			writer.WriteEncodedText(name);
			writer.RenderEndTag();
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			string value = navigator.GetAttribute("Value", "");
			writer.WriteEncodedText(value);
			writer.RenderEndTag();
			writer.RenderEndTag();
		}


		/// <summary>
		/// Creates an inner table, if the node is a table container.
		/// Calls itself recursively for the Item child nodes holding the data.
		/// </summary>
		/// <param name="writer">writer</param>
		/// <param name="navigator">navigator</param>
		/// <param name="tableName">tableName</param>
        /// <param name="colspan">columspan</param>
        /// <param name="style">The CSS class</param>
		public static void WriteTableRecursive(HtmlTextWriter writer, XPathNavigator navigator, string tableName, int colspan, string style)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer", "Value must not be null.");
			}

			if (navigator == null)
			{
				throw new ArgumentNullException("navigator", "Value must not be null.");
			}

			if (tableName == null)
			{
				throw new ArgumentNullException("tableName", "Value must not be null.");
			}

			if (navigator.MoveToFirstChild())
			{
				do
				{
					// Only Item children become nested tables; any other child element is skipped.
					if (navigator.Name == "Item")
					{
						string currentTableName = navigator.GetAttribute("Name", "");
						writer.RenderBeginTag(HtmlTextWriterTag.Tr);
						writer.RenderBeginTag(HtmlTextWriterTag.Td);
						// The table name is encoded here for the header, while the raw name goes
						// to the property table.
						OpenOuterTable(writer, false, HttpUtility.HtmlEncode(currentTableName), style);
						WriteTableBegin(writer);
						// Each call gets its own clone, because both calls move the navigator they
						// are given.
						WritePropertyTable(writer, navigator.Clone(), currentTableName);
						// colspan grows by 2 for each nesting level but is not otherwise used when
						// writing.
						WriteTableRecursive(writer, navigator.Clone(), currentTableName, colspan + 2, style);
						WriteTableEnd(writer);
						CloseOuterTable(writer);
						writer.RenderEndTag();
						writer.RenderEndTag();
					}
				} while (navigator.MoveToNext());
			}
		}

		
		/// <summary>
		/// Opens an outer two row table. Suitable for expandable table.
		/// </summary>
		/// <param name="writer">writer</param>
		/// <param name="addScriptFunction">If true, the onclick attribute calling the collapse function will be written</param>
		/// <param name="tableName">tableName</param>
        /// <param name="style">The CSS class</param>
		/// <exception cref="ArgumentNullException">Thrown if first parameter is <b>null</b>.</exception>
		/// <exception cref="ArgumentNullException">Thrown if second parameter is <b>null</b>.</exception>
		public static void OpenOuterTable(HtmlTextWriter writer, bool addScriptFunction, string tableName, string style)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer", "Value must not be null.");
			}

			if (tableName == null)
			{
				throw new ArgumentNullException("tableName", "Value must not be null.");
			}

			// Border, onclick and width must be queued before RenderBeginTag(Table) so that they
			// attach to the table.
			writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");

			if (addScriptFunction)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Onclick, m_AttributeOnClickValue);
			}

			writer.AddAttribute(HtmlTextWriterAttribute.Width, "100%");
			writer.RenderBeginTag(HtmlTextWriterTag.Table);
			writer.RenderBeginTag(HtmlTextWriterTag.Tbody);

			writer.RenderBeginTag(HtmlTextWriterTag.Tr);

			// The header cell is written by hand so the non-standard clickable attribute is
			// emitted exactly as named, because the script reads it.
			writer.WriteBeginTag(HtmlTextWriterTag.Th.ToString());
			writer.WriteAttribute(HtmlTextWriterAttribute.Align.ToString(), "middle");
			writer.WriteAttribute(HtmlTextWriterAttribute.Width.ToString(), "12");
			writer.WriteAttribute(HtmlTextWriterAttribute.Class.ToString(), m_AttributeClassExpandor);
			writer.WriteAttribute(m_AttributeClickableName, m_AttributeClickableValue);
			writer.Write(">");
			writer.RenderBeginTag(HtmlTextWriterTag.B);
			// The initial "-" means expanded; GetDisplayMode in the script toggles it between "-"
			// and "+".
			writer.Write("-");
			writer.RenderEndTag();
			writer.WriteEndTag(HtmlTextWriterTag.Th.ToString());

			writer.AddAttribute(HtmlTextWriterAttribute.Align, "left");
			writer.AddAttribute(HtmlTextWriterAttribute.Class, style);
			writer.RenderBeginTag(HtmlTextWriterTag.Th);
			writer.RenderBeginTag(HtmlTextWriterTag.B);
			// The table name is written raw, so callers must pass text that is already encoded.
			writer.Write(tableName);
			writer.RenderEndTag();
			writer.RenderEndTag();

			writer.RenderEndTag();

			// The second row holds an empty spacer cell and an open cell for the content.
			// CloseOuterTable closes that cell.
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			writer.RenderEndTag();
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
		}

		/// <summary>
		/// Closes the outer two row table. Suitable for expandable table.
		/// </summary>
		/// <param name="writer">writer</param>
		public static void CloseOuterTable(HtmlTextWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer", "Value must not be null.");
			}

			// Closes the content cell, then the row, tbody and table opened by OpenOuterTable,
			// four tags in all.
			writer.RenderEndTag();

			writer.RenderEndTag();
			writer.RenderEndTag();
			writer.RenderEndTag();
		}

		/// <summary>
		/// Writes all attributes of the node into the specified <see cref="HtmlTextWriter"/>,
		/// using a row for each attribute.
		/// </summary>
		/// <param name="writer">writer</param>
		/// <param name="navigator">navigator</param>
		/// <returns>Returns true if the last attribute was even.</returns>
		public static bool WriteCustomTable(HtmlTextWriter writer, XPathNavigator navigator)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer", "Value must not be null.");
			}

			if (navigator == null)
			{
				throw new ArgumentNullException("navigator", "Value must not be null.");
			}

			bool even = true;
			if (navigator != null)
			{
				WriteTableBegin(writer);            

				if (navigator.MoveToFirstAttribute())
				{
					do
					{
						WriteCustomRow(writer, HttpUtility.HtmlEncode(navigator.Name), HttpUtility.HtmlEncode(navigator.Value), even);
						even = !even;

					} while (navigator.MoveToNextAttribute());				    
				}

                // Text children are added after the attribute rows, continuing the same even/odd
                // alternation.
                XPathNodeIterator iterator = navigator.SelectChildren(XPathNodeType.Text);
                if (iterator.Count > 0)
                {
                    while (iterator.MoveNext())
                    {
                        if (even)
                        {
                            writer.AddAttribute(HtmlTextWriterAttribute.Class, Even);
                        }
                        else
                        {
                            writer.AddAttribute(HtmlTextWriterAttribute.Class, Odd);
                        }
                        // Text is put straight into a row with no cell.
                        writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                        writer.WriteEncodedText(iterator.Current.Value);
                        writer.RenderEndTag();
                        even = !even;
                    }
                }

				WriteTableEnd(writer);            
			}

			return even;
		}

		/// <summary>
		/// Writes information stored as name - value pair (since this implementation is xml style, there are some 
		/// escape characters). 
		/// </summary>
		/// <param name="writer">writer</param>
		/// <param name="name">name</param>
		/// <param name="value">value</param>
		/// <param name="even">odd or even. The table formating an even flip/flop.</param>
		/// <exception cref="ArgumentNullException">Thrown if first parameter is <b>null</b>.</exception>
		/// <exception cref="ArgumentNullException">Thrown if second parameter is <b>null</b>.</exception>
		/// <exception cref="ArgumentNullException">Thrown if third parameter is <b>null</b>.</exception>
		public static void WriteCustomRow(HtmlTextWriter writer, string name, string value, bool even)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer", "Value must not be null.");
			}

			if (name == null)
			{
				throw new ArgumentNullException("name", "Value must not be null.");
			}

			if (value == null)
			{
				throw new ArgumentNullException("value", "Value must not be null.");
			}

			if (even)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, Even);
			}
			else
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, Odd);
			}

			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			// The name and value arrive already encoded from WriteCustomTable and are written raw
			// as name="value".
			writer.Write(String.Format(CultureInfo.InvariantCulture,
					m_XmlAttribute,
					new object[2] { name, value }));
			writer.RenderEndTag();
		}	
        
        /// <summary>
        /// loop through the xml document to build tables recursively.
        /// See WriteTableRecursive.
        /// </summary>
        /// <param name="writer">writer</param>
        /// <param name="navigator">navigator</param>
        /// <param name="colspan">column span</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public static void RenderCustomDataRecursive(HtmlTextWriter writer, XPathNavigator navigator,
                                                    int colspan)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Value must not be null.");
            }

            if (navigator == null)
            {
                throw new ArgumentNullException("navigator", "Value must not be null.");
            }

            if (navigator.MoveToFirstChild())
            {
                do
                {
                    XPathNodeIterator elements = navigator.SelectChildren(XPathNodeType.Element);
                    XPathNodeIterator iterator = navigator.SelectChildren(XPathNodeType.Text);

                    // Nodes with an empty name, such as text nodes, are skipped, because their
                    // text is rendered by WriteCustomTable of the parent.
                    if (navigator.Name.Length != 0)
                    {
                        // An element with no attributes, no child elements and no text is shown as
                        // a single self-closing tag line, for example &lt;Empty/&gt;.
                        if (!navigator.HasAttributes && elements.Count==0 && iterator.Count==0)
                        {                        
                            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                            writer.RenderBeginTag(HtmlTextWriterTag.Td);

                            string name = String.Format(CultureInfo.InvariantCulture, XmlTag, new object[1] { HttpUtility.HtmlEncode(navigator.Name) });

                            writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");                        
                            writer.AddAttribute(HtmlTextWriterAttribute.Width, "100%");
                            writer.RenderBeginTag(HtmlTextWriterTag.Table);
                            writer.RenderBeginTag(HtmlTextWriterTag.Tbody);
                            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                            writer.AddAttribute(HtmlTextWriterAttribute.Align, "left");
                            writer.AddAttribute(HtmlTextWriterAttribute.Class, ClassTextXml);
                            writer.RenderBeginTag(HtmlTextWriterTag.Th);
                            writer.RenderBeginTag(HtmlTextWriterTag.B);
                            writer.Write(name);
                            writer.RenderEndTag();
                            writer.RenderEndTag();
                            writer.RenderEndTag();
                            writer.RenderEndTag();
                            // Seven end tags close, in reverse order, the b, th, tr, tbody, table,
                            // td and tr tags opened above.
                            writer.RenderEndTag();
                            writer.RenderEndTag();
                            writer.RenderEndTag();
                        }
                        else
                        {
                            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                            writer.RenderBeginTag(HtmlTextWriterTag.Td);

                            // These are built already escaped, so the header shows literal tags
                            // such as &lt;Item&gt; and &lt;/Item&gt;.
                            string currentTableNameOpen = "&lt;" + HttpUtility.HtmlEncode(navigator.Name) + "&gt;";
                            string currentTableNameClose = "&lt;/" + HttpUtility.HtmlEncode(navigator.Name) + "&gt;";

                            OpenOuterTable(writer, false, currentTableNameOpen, ClassTextXml);
                            WriteTableBegin(writer);

                            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                            writer.RenderBeginTag(HtmlTextWriterTag.Td);
                            WriteCustomTable(writer, navigator.Clone());                     
                            writer.RenderEndTag();
                            writer.RenderEndTag();
                                
                            // Recursion renders the child elements inside this element's table,
                            // between its opening and closing tag rows.
                            RenderCustomDataRecursive(writer, navigator.Clone(),
                                                                colspan + 2);

                            // closing tag
                            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                            writer.AddAttribute(HtmlTextWriterAttribute.Align, "left");
                            writer.AddAttribute(HtmlTextWriterAttribute.Class, ClassTextXml);
                            writer.RenderBeginTag(HtmlTextWriterTag.Th);
                            writer.RenderBeginTag(HtmlTextWriterTag.B);
                            writer.Write(currentTableNameClose);
                            writer.RenderEndTag();
                            writer.RenderEndTag();
                            writer.RenderEndTag();

                            WriteTableEnd(writer);
                            CloseOuterTable(writer);
                            writer.RenderEndTag();
                            writer.RenderEndTag();
                        }
                    }
                } while (navigator.MoveToNext());
            }
        }                
		#endregion
	}
}
