using System.Collections.Generic;

namespace Siemens.Automation.Features.Core
{
	/// <summary>
	///   Responsible for validating features.
	/// </summary>
	internal static class FeatureValidator
	{
		/// <summary>
		///   Validates the specified features.
		/// </summary>
		/// <param name="features">The features.</param>
		/// <returns>
		///   A dictionary which has an id as its key and a <see cref="Feature"/> as its value.
		/// </returns>
		public static IReadOnlyDictionary<string, Feature> Validate(IReadOnlyList<Feature> features)
		{
			var result = new Dictionary<string, Feature>(features.Count);

			foreach (Feature feature in features)
			{
				// The first duplicate id throws, and the collision is reported even when the
				// features come from different documents.
				if (result.ContainsKey(feature.Id))
					throw new DuplicateFeatureIdException(feature.Id);

				result.Add(feature.Id, feature);
			}

			return result;
		}
	}
}
