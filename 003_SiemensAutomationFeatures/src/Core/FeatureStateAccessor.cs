using System;
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Features.Core.Utils;

namespace Siemens.Automation.Features.Core
{
	/// <summary>
	/// Provides for accessing the state of a feature; in particular - to allow means for custom states.
	/// </summary>
	/// <remarks>
	/// Custom states override the actual state of a certain feature until the state 'use' is disposed.
	/// The most recent custom state counts; when state uses are nested, the last uses can re-override
	/// a feature calls.
	/// </remarks>
	internal sealed class FeatureStateAccessor
	{
		/// <summary>
		/// State used while no custom state is open.
		/// </summary>
		private readonly FeatureState m_BaseState;
		
		/// <summary>
		/// Boxes give each use a distinct reference, so Remove takes out exactly that use even when
		/// several uses carry the same state value. Removal can happen in any order.
		/// </summary>
		private readonly List<Box<FeatureState>> m_CustomStates = new List<Box<FeatureState>>();

		/// <summary>
		/// Initializes a new instance of the <see cref="FeatureStateAccessor"/> class.
		/// </summary>
		/// <param name="baseState">The base state.</param>
		public FeatureStateAccessor(FeatureState baseState)
		{
			m_BaseState = baseState;
		}

		/// <summary>
		/// Gets the actual state of the feature on which this accessor was created.
		/// </summary>
		public FeatureState State
		{
			get
			{
				var lastCustomState = m_CustomStates.LastOrDefault();
				// The last added open use wins. With none left, the base state applies again.
				return lastCustomState != null ? lastCustomState.Value : m_BaseState;	
			}
		}
        
		/// <summary>
		/// Sets the state of the 'owning' feature for the specified use. 
		/// </summary>
		/// <param name="customState">The custom state to set for the specified use.</param>
		/// <returns>Disposable object which, when disposed, ends the use.</returns>
		public IDisposable SetCustomState(FeatureState customState)
		{
			var customStateBox = new Box<FeatureState>(customState);
			m_CustomStates.Add(customStateBox);

			// The accessor is not synchronized, so concurrent uses on one feature need outside
			// coordination.
			return Scope.New(() => m_CustomStates.Remove(customStateBox));
		}

		#region Box Type

		private sealed class Box<T> where T : struct
		{
			public Box(T value)
			{
				Value = value;
			}

			public T Value { get; }
		}

		#endregion
	}
}
