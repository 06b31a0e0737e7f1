/*
 * Turns loaded feature XML documents into Feature objects. Each document must have a namespaced
 * Features root and pass validation against an XSD compiled once from an embedded resource. Either
 * failure throws InvalidFeatureDocumentException naming the document's base URI. Features from all
 * documents are appended in document order, and duplicate IDs are not checked here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Siemens.Automation.Features.Core
{
	/// <summary>
	///   Responsible for parsing feature documents.
	/// </summary>
	internal static class FeatureParser
	{
		/// <summary>
		/// Built once at type initialization and shared by all Parse calls; an exception while
		/// loading surfaces as TypeInitializationException.
		/// </summary>
		private static readonly XmlSchemaSet s_SchemaSet = LoadSchemaSet();

		private static XmlSchemaSet LoadSchemaSet()
		{
			using (Stream schemaFileStream = typeof(FeatureParser).Assembly.GetManifestResourceStream("Siemens.Automation.Features.__Meta.Schemas.Automation-Features-2016.xsd"))
			{
				var schemaSet = new XmlSchemaSet();
				schemaSet.Add(null, new XmlTextReader(schemaFileStream));
				schemaSet.Compile();

				return schemaSet;
			}
		}

		/// <summary>
		/// Parses a list of definition documents.
		/// </summary>
		/// <param name="documents">The document to parse.</param>
		/// <returns>The enumeration of parsed features.</returns>
		public static IReadOnlyList<Feature> Parse(IReadOnlyList<XDocument> documents)
		{
			var result = new List<Feature>(documents.Count * 4); // just a guess ;)

			foreach (XDocument document in documents)
			{
				var featureSetElement = document.Element(XNames.FeaturesElement);
				// A missing or differently namespaced root fails here with a single message,
				// before schema validation runs.
				if (featureSetElement == null)
					throw new InvalidFeatureDocumentException(document.BaseUri, new[] { string.Format("The root element '{0}' is missing.", XNames.FeaturesElement) });

				var errors = new List<string>();

				// Errors are collected rather than thrown on the first one, so the exception lists
				// every schema problem of the document.
				document.Validate(s_SchemaSet, (sender, args) => errors.Add(args.Message));

				if(errors.Count > 0)
					throw new InvalidFeatureDocumentException(document.BaseUri, errors.ToArray());

				result.AddRange(featureSetElement.Elements(XNames.FeatureElement).Select(x =>
				{
					string id = x.Attribute(XNames.IdAttribute).Value;
					string description = x.Attribute(XNames.DescriptionAttribute).Value;
					// The single-string Uri constructor accepts only an absolute URI and throws
					// UriFormatException otherwise.
					var url = new Uri(x.Attribute(XNames.UrlAttribute).Value);
					var defaultAttribute = x.Attribute(XNames.DefaultAttribute);
					// A missing default means Disabled; Enum.Parse is case-sensitive, so "Enabled"
					// parses but "enabled" throws ArgumentException.
					FeatureState defaultState = defaultAttribute != null ? (FeatureState) Enum.Parse(typeof (FeatureState), defaultAttribute.Value) : FeatureState.Disabled;
                    var kindAttribute = x.Attribute(XNames.KindAttribute);
                    // A missing kind means Optional.
                    FeatureKind kind = kindAttribute != null ? (FeatureKind)Enum.Parse(typeof(FeatureKind), kindAttribute.Value) : FeatureKind.Optional;

					return new Feature(id, description, defaultState, url, kind);
				}));
			}

			return result;
		}

		#region XNames

		/// <summary>
		/// Element names carry the namespace; attribute names are plain strings, converted to
		/// XNames with no namespace.
		/// </summary>
		private static class XNames
		{
			private const string s_Namespace = "http://www.siemens.example/Automation/2016/Features";

			public static readonly XName FeaturesElement = XName.Get("Features", s_Namespace);
			public static readonly XName FeatureElement = XName.Get("Feature", s_Namespace);

			public const string IdAttribute = "id";
			public const string DescriptionAttribute = "description";
			public const string DefaultAttribute = "default";
            public const string UrlAttribute = "url";
		    public const string KindAttribute = "kind";
		}

		#endregion
	}
}
