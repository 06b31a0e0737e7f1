/*
 * Turns a string dictionary into XML text: a NamedValues root with one NamedValue element per
 * entry, the key in its name attribute and the value as inner text; a null dictionary gives an
 * empty string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Siemens.Automation.Diagnostics.Common.Diagnostics
{
	class DictionarySerializer
	{
		public string ToXmlString(IDictionary<string, string> namedValues)
		{
			if (namedValues == null)
			{
				return String.Empty;
			}
			
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("NamedValues");
			doc.AppendChild(root);

			foreach (KeyValuePair<string, string> anEntry in namedValues)
			{
				XmlElement node = doc.CreateElement("NamedValue");
				node.SetAttribute("name", anEntry.Key);
				// InnerText escapes markup characters, so a reader taking InnerText back gets the
				// value unchanged.
				node.InnerText = anEntry.Value;
				root.AppendChild(node);
			}

			String aResult = null;

			
			using (StringWriter sw = new StringWriter())
			{
				doc.Save(sw);
				aResult = sw.ToString();
			}
			
			

			return aResult;
		}
	}

}
