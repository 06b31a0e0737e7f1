/*
 * Merges feature definitions with configured states into a map from feature ID to effective state.
 */
using System.Collections.Generic;

namespace Siemens.Automation.Features.Core
{
	/// <summary>
	///   Responsible for building up the feature state dictionary by means of feature & config file data.
	/// </summary>
	internal static class FeatureStatesEvaluator
	{
		public static IReadOnlyDictionary<string, FeatureState> Evaluate(IReadOnlyDictionary<string, Feature> features, IReadOnlyDictionary<string, FeatureState> configuredStates)
		{
			var result = new Dictionary<string, FeatureState>(features.Count);

			foreach (Feature feature in features.Values)
			{
				FeatureState state = EvaluateState(configuredStates, feature);

				result.Add(feature.Id, state);
			}

			return result;
		}

		/// <summary>
		/// A configured state wins over the default: a feature with DefaultState Disabled that is
		/// configured Enabled yields Enabled. Config entries with no matching feature are never
		/// looked up, so they are dropped.
		/// </summary>
		private static FeatureState EvaluateState(IReadOnlyDictionary<string, FeatureState> configuredStates, Feature feature)
		{
			FeatureState configurationBasedState;
			if (configuredStates.TryGetValue(feature.Id, out configurationBasedState))
				return configurationBasedState;

			return feature.DefaultState;
		}
	}
}
