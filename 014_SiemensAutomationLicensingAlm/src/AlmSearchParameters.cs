using System;
using System.Collections.Generic;
using System.Linq;

namespace Siemens.Automation.Licensing.Alm
{
	/// <summary>
	/// A structure, which stores the API functions required parameters for a search.
	/// </summary>
	public struct AlmSearchParameters : IEquatable<AlmSearchParameters>
	{
		/// <summary>
		/// Holds the caller's array itself, so later changes by the caller are visible here; null
		/// entries are allowed.
		/// </summary>
		private readonly string[] m_Source;

		/// <summary>
		/// Initializes a new instance of the AlmSearchParameters structure.
		/// </summary>
		/// <param name="source">
		/// An array of strings of station names, where to search for licenses.
		/// </param>
		public AlmSearchParameters(string[] source) : this()
		{
			if (source == null)
			{
				throw new ArgumentNullException(nameof(source));
			}

			m_Source = source;
			OptionalParameters = new Dictionary<SearchParameterNames, object>();
			LicenseKeyDescriptions = new List<KeyDescription>();
		}

		#region Properties

		/// <summary>
		/// Gets the invalid status of AlmSearchParameters.
		/// </summary>
		internal bool IsInvalid
		{ get { return (GetSource() == null || OptionalParameters == null || LicenseKeyDescriptions == null);} }

		#endregion

		#region Public Methods

		/// <summary>
		/// Exposed as a method returning the stored array, not a copy.
		/// </summary>
		public string[] GetSource()
		{
			return m_Source;
		}

		public IDictionary<SearchParameterNames, object> OptionalParameters { get; }

		public IList<KeyDescription> LicenseKeyDescriptions { get; }
		#endregion
		
		
		#region IEquatable

		/// <inheritdoc cref="IEquatable{T}.Equals(T)"/>
		public bool Equals(AlmSearchParameters other)
		{
			// Compares parameters and results in order; the stations are not compared.
			return	OptionalParameters.SequenceEqual(other.OptionalParameters) &&
					LicenseKeyDescriptions.SequenceEqual(other.LicenseKeyDescriptions);
		}
		
		#endregion
	}
}
