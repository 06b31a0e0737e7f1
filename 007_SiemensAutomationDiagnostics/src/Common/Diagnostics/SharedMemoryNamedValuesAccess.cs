/*
 * Hands string named values to another process through a named shared memory block keyed by that
 * process's id. The writer serializes the dictionary with DictionarySerializer and writes the text
 * into a new block; the reader opens the block for the same id and parses the NamedValue elements
 * back into a dictionary.
 */
#define CODE_ANALYSIS
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace Siemens.Automation.Diagnostics.Common.Diagnostics
{
	public static class SharedMemoryNamedValuesAccess
	{
		public static void WriteNamedValuesToSharedMemory(IDictionary<string, string> namedValues, int processId)
		{
			if (namedValues == null)
			{
				return;
			}

			DictionarySerializer dictionarySerializer = new DictionarySerializer();

			string aXmlString = dictionarySerializer.ToXmlString(namedValues);

			// The mapping name includes the target process id so each process reads only its own
			// values; the size is chars times the system character size, or the UTF-8 byte count
			// of the text when that is larger.
			Stream memoryStream = SharedMemoryStream.Create("Local\\Siemens.Automation.Diagnostics.2020.NamedValue" + processId.ToString(CultureInfo.InvariantCulture), Math.Max(aXmlString.Length * Marshal.SystemDefaultCharSize, System.Text.Encoding.UTF8.GetByteCount(aXmlString)));

			// Flush is needed so the buffered text reaches the shared memory stream.
			StreamWriter writer = new StreamWriter(memoryStream);
			writer.Write(aXmlString);
			writer.Flush();
		}

		[SuppressMessage("Siemens.Security", "TIA0003:XmlDocumentLoad")]
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public static IDictionary<string, string> GetNamedValueDictionaryFromSharedMemoryData(int processId)
		{
			IDictionary<string, string> returnValue = new Dictionary<string, string>();

			string namedValueString = null;

			Stream memoryStream = null;
			try
			{
				memoryStream = SharedMemoryStream.Open("Local\\Siemens.Automation.Diagnostics.2020.NamedValue" + processId.ToString(CultureInfo.InvariantCulture));
				// Reading starts from the beginning of the block so the whole XML text is read.
				memoryStream.Position = 0;

				using (StreamReader reader = new StreamReader(memoryStream, System.Text.Encoding.UTF8))
				{
					namedValueString = reader.ReadToEnd();
				}

				XmlDocument doc = new XmlDocument();
				// With no resolver, external references in the loaded text are not fetched.
				doc.XmlResolver = null;
				doc.LoadXml(namedValueString);
				XmlNodeList nodes = doc.GetElementsByTagName("NamedValue");
				for (Int32 i = 0; i < nodes.Count; i++)
				{
					string anAttributeName = nodes[i].Attributes["name"].Value;
					string anInnerText = nodes[i].InnerText;
					// A repeated name keeps the last value; an element with no name attribute
					// throws, and the whole result becomes null.
					returnValue[anAttributeName] = anInnerText;
				}
				
			}
			catch (Exception)
			{
				// Null marks any failure, such as a missing block or invalid XML; an empty
				// dictionary means the block held no entries.
				returnValue = null;
			}
			finally
			{
				if (memoryStream != null)
				{
					memoryStream.Close();
					memoryStream.Dispose();
				}
			}

			return returnValue;
		}

	}
}
