using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Siemens.Automation.Basics.Xml;
using Siemens.Automation.FileIO;
using Siemens.Automation.Features.Core.Utils;

namespace Siemens.Automation.Features.Core
{
	/// <summary>
	/// Responsible for loading documents that describe features.
	/// </summary>
	internal static class FeatureDocLoader
	{
		/// <summary>
		/// As SecureXDocument reads: no DTD, no resolver.
		/// </summary>
		private static readonly XmlReaderSettings s_ReaderSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

		/// <summary>
		/// Loads all documents in the given directories.
		/// </summary>
		/// <param name="definitionDirs">All directories which might contain feature documents.</param>
		/// <returns>The loaded documents.</returns>
		public static IReadOnlyList<XDocument> Load(IReadOnlyList<IDirectory> definitionDirs)
		{
			// Each file stream is opened and disposed inside Use while the document is loaded.
			// Line info and base URI (the file's path; a stream has none) are kept so schema errors
			// can name the file.
			return definitionDirs.SelectMany(x => x.GetFiles("*.xml")).Select(x => x.OpenRead().Use(y => XmlReader.Create(y, s_ReaderSettings, x.DiagnosticsPath).Use(r => XDocument.Load(r, LoadOptions.SetBaseUri | LoadOptions.SetLineInfo)))).ToArray();
		}
	}
}
