using System;
using System.ComponentModel.Design;
using System.Xml;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.Features
{
	/// <summary>
	/// Provides support for feature-aware XML documents.
	/// </summary>
	[PublicUse]
	public static class FeatureAwareXmlSupport
	{
		/// <summary>
		/// Denotes that a specific XML element is only to be processed, if a certain feature requirement is fulfilled.
		/// </summary>
		/// <remarks>
		///   XML elements with a <see cref="s_AttributeName"/> attribute can only be processed, if the feature requirement
		///   specified by the attribute is fulfilled. The attribute's syntax is as follows:
		/// <code>
		///   featureDependency-Attribute := "!"? FeatureId
		/// 
		///   FeatureId                   := String (specified in a feature document file)
		/// </code>
		///   If an '!' exists before the <see cref="Feature"/>
		///   id, the requirement is fulfilled, if the specified feature id is disabled, otherwise
		///   it is fulfilled, if the specified feature id is enabled (the
		///   equivalent of a logical '!').
		/// </remarks>
		private const string s_AttributeName = "featureDependency";

		/// <summary>
		/// Determines, whether the specified xmlReader is at an element which has an
		/// unfulfilled feature dependency.
		/// </summary>
		/// <param name="xmlReader">The xml reader to check.</param>
		/// <param name="featureSet">The feature set to evaluate against.</param>
		/// <returns>
		/// True, if the specified xmlReader is at an element which has an
		/// unfulfilled feature dependency, otherwise false.
		/// </returns>
		/// <remarks>
		/// A feature dependency is an attribute on an element that denotes a certain requirement
		/// on a feature to be fulfilled.
		/// </remarks>
		public static bool IsElementWithNotFulfilledFeatureDependency(this XmlReader xmlReader, IFeatureSet featureSet)
		{
			if (xmlReader == null)
				throw new ArgumentNullException("xmlReader");

			// Only element nodes carry the dependency attribute. Attributes, text and end tags are
			// never reported as excluded.
			if (xmlReader.NodeType != XmlNodeType.Element)
				return false;

			string attribute = xmlReader.GetAttribute(s_AttributeName);
			// An element without the attribute has no requirement and is always processed.
			if (attribute == null)
				return false;

			// A leading '!' inverts the check, so "!X" holds only while X is disabled. An id
			// unknown to the feature set raises UnknownFeatureException from IsEnabled instead of
			// counting as unfulfilled.
			return !FeatureDependency.Parse(attribute).IsFulfilled(featureSet);
		}

		#region FeatureDependency Type

		/// <summary>
		/// Holds one parsed dependency value: the feature id and whether the requirement is
		/// negated.
		/// </summary>
		private struct FeatureDependency
		{
			private readonly bool m_IsNegative;
			private readonly string m_FeatureId;

			private FeatureDependency(bool isNegative, string featureId)
			{
				m_IsNegative = isNegative;
				m_FeatureId = featureId;
			}

			public bool IsFulfilled(IFeatureSet featureSet)
			{
				if (!m_IsNegative)
					return featureSet.IsEnabled(m_FeatureId);
				
				return !featureSet.IsEnabled(m_FeatureId);
			}

			public static FeatureDependency Parse(string value)
			{
				string featureId = value;
				bool isNegative = false;

				// Only a single leading '!' is stripped. "!!X" keeps "!X" as the id, so no double
				// negation is applied.
				if (featureId.StartsWith("!"))
				{
					featureId = featureId.Substring(1);
					isNegative = true;
				}

				return new FeatureDependency(isNegative, featureId);
			}
		}

		#endregion
	}
}
