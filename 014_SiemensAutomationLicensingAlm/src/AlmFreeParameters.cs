using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Siemens.Automation.Licensing.Alm
{
	/// <summary>
	///  A structure which defines the API functions required parameters to free licenses.
	/// </summary>
	public struct AlmFreeParameters : IEquatable<AlmFreeParameters>
	{
		/// <summary>
		/// Initializes a new instance of the AlmFreeParameters structure.
		/// </summary>
		/// <param name="cultureInfo">Language of the localized messages.</param>
		/// <param name="modulId">The identifier of the caller, e.g. "WELRATOR STEP 7".</param>
		/// <param name="version">The version of the caller, e.g. "V5.1".</param>
		public AlmFreeParameters(CultureInfo cultureInfo, string modulId, string version) : this()
		{
			if (cultureInfo == null)
			{
				throw new ArgumentNullException(nameof(cultureInfo));
			}

			if (modulId == null)
			{
				throw new ArgumentNullException(nameof(modulId));
			}

			if (version == null)
			{
				throw new ArgumentNullException(nameof(version));
			}

			CultureInfo = cultureInfo;
			ModulId = modulId;
			Version = version;
			// Only the optional dictionary is mutable; the required members are fixed at
			// construction.
			OptionalParameters = new Dictionary<FreeParameterNames, string>();
		}

		#region Properties

		/// <summary>
		/// Gets the invalid status of AlmFreeParameters.
		/// </summary>
		internal bool IsInvalid
		{ get { return (CultureInfo == null || ModulId == null || Version == null || OptionalParameters == null);}}

		public CultureInfo CultureInfo { get; }

		public string ModulId { get; }

		public string Version { get; }

		public IDictionary<FreeParameterNames, string> OptionalParameters { get; }

		#endregion

		#region IEquatable

		/// <inheritdoc cref="IEquatable{T}.Equals(T)"/>
		public bool Equals(AlmFreeParameters other)
		{
			// Compares dictionaries in enumeration order, so equal contents inserted in different
			// orders can compare unequal; culture is not compared, and GetHashCode is not
			// overridden.
			return OptionalParameters.SequenceEqual(other.OptionalParameters) &&
					Version.SequenceEqual(other.Version) &&
					ModulId.SequenceEqual(other.ModulId);
		}
		
		#endregion
	}
}
