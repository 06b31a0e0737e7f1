using System;
using System.ComponentModel;

namespace Siemens.Automation.Features.Core
{
	/// <summary>
	/// Represents a feature in a feature set.
	/// </summary>
	internal sealed class Feature
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Feature"/> class.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="description">The description.</param>
		/// <param name="defaultState">The default state.</param>
		/// <param name="url">The Uri.</param>
		/// <param name="kind">The kind of feature.</param>
		public Feature(string id, string description, FeatureState defaultState, Uri url, FeatureKind kind)
		{
			if (id == null) throw new ArgumentNullException("id");
			if (description == null) throw new ArgumentNullException("description");
			if (url == null) throw new ArgumentNullException("url");
			// Rejects numeric values that are outside the enum, e.g. a cast from an unchecked
			// integer.
			if (!Enum.IsDefined(typeof(FeatureState), defaultState)) throw new InvalidEnumArgumentException("defaultState", (int)defaultState, typeof(FeatureState));
            if (!Enum.IsDefined(typeof(FeatureKind), kind)) throw new InvalidEnumArgumentException("kind", (int)kind, typeof(FeatureKind));
            
			Id = id;
			Description = description;
			DefaultState = defaultState;
		    Url = url;
            Kind = kind;
		}

		/// <summary>
		/// Gets the id of the feature.
		/// </summary>
		public string Id { get; }

		/// <summary>
		/// Gets the description of the feature.
		/// </summary>
		public string Description { get; }

		/// <summary>
		/// Gets the default state of the feature.
		/// </summary>
		public FeatureState DefaultState { get; }

        /// <summary>
        /// Gets the url referencing a better description.
        /// </summary>
	    public Uri Url { get; set; }

		/// <summary>
		/// Gets the type of this feature (Core or Optional)
		/// </summary>
		public FeatureKind Kind { get; set;}
	}
}
