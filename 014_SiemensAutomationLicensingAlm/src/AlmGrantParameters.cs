using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Siemens.Automation.Licensing.Alm
{
	/// <summary>
	/// A structure, which defines the API functions required parameters to grant or deny license.
	/// </summary>
	public struct AlmGrantParameters : IEquatable<AlmGrantParameters>
	{
		/// <summary>
		/// Initializes a new instance of the AlmGrantParameters structure.
		/// </summary>
		/// <param name="cultureInfo">Language of the localized messages.</param>
		/// <param name="modulId">The identifier of the caller, e.g. "WELRATOR STEP 7".</param>
		/// <param name="version">The version of the caller, e.g. "V5.1".</param>
		/// <param name="fillLicenseDescriptions">Flag to be set to true if the individual granted licences should be decoded and further tested for validity;
		///		"false" if no such decoding should be performed and an exception should be raised instead if the granting was denied.</param>
		public AlmGrantParameters(CultureInfo cultureInfo, string modulId, string version, bool fillLicenseDescriptions) : this()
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
			FillLicenseDescriptions = fillLicenseDescriptions;
			OptionalParameters = new Dictionary<GrantParameterNames, object>();
			// Starts empty and is filled by the grant call; the Facade reads its first entry
			// afterwards.
			LicenseKeyDescriptions = new List<KeyDescription>();
		}

		#region Properties

		/// <summary>
		/// Gets the invalid status of AlmGrantParameters.
		/// </summary>
		internal bool IsInvalid
		{ get { return (CultureInfo == null || ModulId == null || Version == null || OptionalParameters == null || LicenseKeyDescriptions == null);}}

		public CultureInfo CultureInfo { get; }

		public string ModulId { get; }

		public string Version { get; }

		public bool FillLicenseDescriptions { get; }

		public IDictionary<GrantParameterNames, object> OptionalParameters { get; }

		public IList<KeyDescription> LicenseKeyDescriptions { get; }

		#endregion

		#region IEquatable

		/// <inheritdoc cref="IEquatable{T}.Equals(T)"/>
		public bool Equals(AlmGrantParameters other)
		{
			 // Only version and module id are compared; culture, flag, parameters and granted keys
			 // are ignored, so two grants that differ only in those compare equal.
			 return Version.SequenceEqual(other.Version) && ModulId.SequenceEqual(other.ModulId);
		}
		
		#endregion
	}
}
