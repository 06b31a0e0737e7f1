using System;
using System.Collections.Generic;
using System.Xml;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.Features
{
	/// <summary>
	/// Provides support for features in XML processing.
	/// </summary>
	[PublicUse]
	public static class FeatureAwareXmlReader
	{
		/// <summary>
		/// Creates a feature aware XML reader.
		/// </summary>
		/// <param name="innerReader">The input <see cref="XmlReader"/>.</param>
		/// <param name="featureSet">
		///   The feature set to evaluate against. Elements that have an unfulfilled feature
		///   requirement (see <see cref="FeatureAwareXmlSupport"/>) are skipped while reading the document.
		/// </param>
		/// <param name="elementNames">
		///   The element names for which the reader should skip elements with
		///   an unfulfilled feature requirement (see <see cref="FeatureAwareXmlSupport"/>).
		/// </param>
		/// <returns>A feature aware XML reader over the original input reader.</returns>
		/// <remarks>
		///   The feature aware reader skips
		///   elements that have an unfulfilled feature requirement (see <see cref="FeatureAwareXmlSupport"/>).
		///   Due to the nature of the <see cref="XmlReader"/> and
		///   its usage in the .NET framework, it stops recognizing any kind of entities
		///   once such an element is hit in the document. For some element specifically affected by the feature requirement,
		///   you can write your own feature-aware-'element-reader'. To make this possible, the actual caller has to check,
		///   whether the feature requirement is met while reading (<see cref="FeatureAwareXmlSupport.IsElementWithNotFulfilledFeatureDependency"/>.
		/// </remarks>
		public static XmlReader Create(XmlReader innerReader, IFeatureSet featureSet, HashSet<string> elementNames)
		{
			if (innerReader == null) throw new ArgumentNullException("innerReader");
			if (featureSet == null) throw new ArgumentNullException("featureSet");
			if (elementNames == null) throw new ArgumentNullException("elementNames");

			return new Implementation(innerReader, featureSet, elementNames);
		}

		/// <summary>
		/// Forwards every member to the inner reader and only changes Read so that excluded
		/// elements are passed over.
		/// </summary>
		private sealed class Implementation : XmlReader, IXmlLineInfo
		{
			private readonly XmlReader m_InnerReader;
			private readonly IXmlLineInfo m_InnerLineInfo;
			private readonly IFeatureSet m_FeatureSet;
			private readonly HashSet<string> m_ElementNames;

			public Implementation(XmlReader innerReader, IFeatureSet featureSet, HashSet<string> elementNames)
			{
				m_InnerReader = innerReader;
				// Readers without line info get a stub reporting line 0, position 0 and no line
				// info, so the IXmlLineInfo members never need a null check.
				m_InnerLineInfo = innerReader as IXmlLineInfo ?? NullXmlLineInfo.Instance;
				m_FeatureSet = featureSet;
				m_ElementNames = elementNames;
			}

			protected override void Dispose(bool disposing)
			{
				try
				{
					// The wrapper owns the inner reader and disposes it with itself. The finally
					// ensures base disposal runs even if the inner Dispose throws.
					if (disposing)
						m_InnerReader.Dispose();
				}
				finally
				{
					base.Dispose(disposing);
				}
			}

			public override bool Read()
			{
				if (!m_InnerReader.Read())
					return false;

				// After a Skip the inner reader is already on the next sibling, so the loop
				// re-checks that node instead of calling Read again. Consecutive excluded siblings
				// are skipped in one call.
				while (!m_InnerReader.EOF)
				{
					// Only elements whose names are in the given set are checked. Every other
					// node, including all end elements, is returned unfiltered.
					if (m_InnerReader.NodeType != XmlNodeType.Element || !m_ElementNames.Contains(this.Name))
						return true;

					var nodeIsExcluded = m_InnerReader.IsElementWithNotFulfilledFeatureDependency(m_FeatureSet);
					if (nodeIsExcluded)
						m_InnerReader.Skip();
					else
						return true;
				}
				// Reached when skipping ran to the end of the document, so Read reports false
				// exactly as a plain reader does at EOF.
				return false;
			}

			public override string GetAttribute(string name)
			{
				return m_InnerReader.GetAttribute(name);
			}

			public override string GetAttribute(string name, string namespaceURI)
			{
				return m_InnerReader.GetAttribute(name, namespaceURI);
			}

			public override string GetAttribute(int i)
			{
				return m_InnerReader.GetAttribute(i);
			}

			public override int AttributeCount
			{
				get { return m_InnerReader.AttributeCount; }
			}

			public override bool MoveToAttribute(string name)
			{
				return m_InnerReader.MoveToAttribute(name);
			}

			public override bool MoveToAttribute(string name, string ns)
			{
				return m_InnerReader.MoveToAttribute(name, ns);
			}

			public override bool MoveToFirstAttribute()
			{
				return m_InnerReader.MoveToFirstAttribute();
			}

			public override bool MoveToNextAttribute()
			{
				return m_InnerReader.MoveToNextAttribute();
			}

			public override bool MoveToElement()
			{
				return m_InnerReader.MoveToElement();
			}

			public override bool ReadAttributeValue()
			{
				return m_InnerReader.ReadAttributeValue();
			}

			public override string LookupNamespace(string prefix)
			{
				return m_InnerReader.LookupNamespace(prefix);
			}

			public override void ResolveEntity()
			{
				m_InnerReader.ResolveEntity();
			}

			public override XmlNodeType NodeType
			{
				get { return m_InnerReader.NodeType; }
			}

			public override string LocalName
			{
				get { return m_InnerReader.LocalName; }
			}

			public override string NamespaceURI
			{
				get { return m_InnerReader.NamespaceURI; }
			}

			public override string Prefix
			{
				get { return m_InnerReader.Prefix; }
			}

			public override string Value
			{
				get { return m_InnerReader.Value; }
			}

			public override int Depth
			{
				get { return m_InnerReader.Depth; }
			}

			public override string BaseURI
			{
				get { return m_InnerReader.BaseURI; }
			}

			public override bool IsEmptyElement
			{
				get { return m_InnerReader.IsEmptyElement; }
			}

			public override bool EOF
			{
				get { return m_InnerReader.EOF; }
			}

			public override ReadState ReadState
			{
				get { return m_InnerReader.ReadState; }
			}

			public override XmlNameTable NameTable
			{
				get { return m_InnerReader.NameTable; }
			}

			public bool HasLineInfo()
			{
				return m_InnerLineInfo.HasLineInfo();
			}

			public int LineNumber
			{
				get { return m_InnerLineInfo.LineNumber; }
			}

			public int LinePosition
			{
				get { return m_InnerLineInfo.LinePosition; }
			}

			#region NullXmlLineInfo

			private sealed class NullXmlLineInfo : IXmlLineInfo
			{
				public static readonly NullXmlLineInfo Instance = new NullXmlLineInfo();

				private NullXmlLineInfo()
				{
				}

				public int LineNumber
				{
					get { return 0; }
				}

				public int LinePosition
				{
					get { return 0; }
				}

				public bool HasLineInfo()
				{
					return false;
				}
			}

			#endregion
		}
	}
}
