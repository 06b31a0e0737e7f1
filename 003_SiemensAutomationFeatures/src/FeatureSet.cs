using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Siemens.Automation.ComponentContracts;
using Siemens.Automation.Features.Core;

namespace Siemens.Automation.Features
{
	/// <summary>
	/// Represents a set of features and their current state.
	/// </summary>
	[PublicUse]
	public sealed class FeatureSet : IFeatureSet
	{
		/// <summary>
		/// The set is built once, on first access to Current. ExecutionAndPublication makes
		/// concurrent first callers share one build. An exception from the build is cached by Lazy
		/// and rethrown on every later access.
		/// </summary>
		private static readonly Lazy<FeatureSet> s_Current = new Lazy<FeatureSet>(CreateFeatureSet, LazyThreadSafetyMode.ExecutionAndPublication);

		private readonly IReadOnlyDictionary<string, FeatureStateAccessor> m_FeatureStateAccessors;
        
       
		private static FeatureSet CreateFeatureSet()
		{
			try
			{
				return FeatureSetFactory.Create();
			}
			catch (InvalidFeatureDocumentException ex)
			{
				// Folds the document name and all schema problems into one multi-line message, so
				// the caller sees every problem at once.
				throw new InvalidFeatureSetException("The feature document '" + ex.FileName + "' is invalid: " + Environment.NewLine + string.Join(Environment.NewLine, ex.Problems), ex);
			}
			catch (DuplicateFeatureIdException ex)
			{
				throw new InvalidFeatureSetException("The feature ID '" + ex.FeatureId + "' is defined multiple times.", ex);
			}
		}

		internal FeatureSet(IReadOnlyDictionary<string, FeatureState> featureStates)
		{
			if (featureStates == null) throw new ArgumentNullException("featureStates");

			// Each feature gets its own accessor, so scoped overrides of one feature never affect
			// another. The dictionary's key set is fixed after construction.
			m_FeatureStateAccessors = featureStates.ToDictionary(x => x.Key, x => new FeatureStateAccessor(x.Value));
		}

		/// <summary>
		/// Gets the currently valid feature set.
		/// </summary>
		public static IFeatureSet Current
		{
			get { return s_Current.Value; }
		}

		/// <summary>
		/// Determines, whether the state of the feature with the specified feature id is enabled.
		/// </summary>
		/// <param name="featureId">The id of the feature, whose state should be determined.</param>
		/// <returns>True, if the state of the feature is enabled, otherwise false.</returns>
		public bool IsEnabled(string featureId)
		{
			FeatureStateAccessor featureStateAccessor;
			// Unknown ids throw instead of returning false, so a typo in a feature id is not
			// silently read as disabled.
			if (!m_FeatureStateAccessors.TryGetValue(featureId, out featureStateAccessor))
				throw new UnknownFeatureException("The feature with the specified ID '" + featureId + "' is not defined.");

			return featureStateAccessor.State == FeatureState.Enabled;
		}

		/// <summary>
		/// Sets the state of the specified feature to 'enabled' for the scope of the returned
		/// state use.
		/// </summary>
		/// <param name="featureId">The id of the feature, whose state should be set to 'enabled'
		/// during the scope of the returned state use.</param>
		/// <returns>Scoped disposable object; disposing it ends the state use.</returns>
		internal IDisposable Enable(string featureId)
		{
			FeatureStateAccessor featureStateAccessor;
			if (!m_FeatureStateAccessors.TryGetValue(featureId, out featureStateAccessor))
				throw new UnknownFeatureException("The feature with the specified ID '" + featureId + "' is not defined.");

			// The override holds until the returned scope is disposed. Scopes on the same feature
			// stack, and the most recently added one that is still open wins.
			return featureStateAccessor.SetCustomState(FeatureState.Enabled);
		}

		/// <summary>
		/// Sets the state of the specified feature to 'disabled' for the scope of the returned
		/// state use.
		/// </summary>
		/// <param name="featureId">The id of the feature, whose state should be set to 'disabled'
		/// during the scope of the returned state use.</param>
		/// <returns>Scoped disposable object; disposing it ends the state use.</returns>
		internal IDisposable Disable(string featureId)
		{
			FeatureStateAccessor featureStateAccessor;
			if (!m_FeatureStateAccessors.TryGetValue(featureId, out featureStateAccessor))
				throw new UnknownFeatureException("The feature with the specified ID '" + featureId + "' is not defined.");

			return featureStateAccessor.SetCustomState(FeatureState.Disabled);
		}
	}
}
