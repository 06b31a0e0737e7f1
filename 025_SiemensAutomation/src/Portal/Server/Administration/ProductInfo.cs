using System.Collections.Generic;
using System.Linq;

namespace Siemens.Automation.Portal.Server.Administration
{
	/// <summary>
	/// Provides information related to versioning of a product.
	/// </summary>
	public static class ProductInfo
	{
		// All multiuser major versions which have their service pack as part of the product version number
		private static readonly IEnumerable<int> MajorVersionsWithSxsServicePack = new[] {15};

		/// <summary>
		/// The assembly major number packs two values. For example, major 1503 gives major version
		/// 15 and minor version 3.
		/// </summary>
		private static int MajorVersion { get; } = typeof(ProductInfo).Assembly.GetName().Version.Major / 100;
		/// <summary>
		/// The service pack is the assembly minor number divided by 100. For example, minor 100
		/// gives SP1.
		/// </summary>
		private static int ServicePack { get; } = typeof(ProductInfo).Assembly.GetName().Version.Minor / 100;
		private static int MinorVersion { get; } = typeof(ProductInfo).Assembly.GetName().Version.Major % 100;

		/// <summary>
		/// Gets the version string based on the version of the running assembly.
		/// Examples: '15SP1'; '4.2'; '14.3'; '14SP2'
		/// </summary>
		public static string Version
		{
			get
			{
				// A nonzero minor version takes precedence, and the service pack is then ignored.
				// For example, 1402 gives "14.2".
				if (MinorVersion != 0)
				{
					return $"{MajorVersion}.{MinorVersion}";
				}

				// The SP suffix is only added for listed major versions. Otherwise SP0 and
				// unlisted majors fall back to the bare major number.
				if (MajorVersionsWithSxsServicePack.Contains(MajorVersion) && ServicePack != 0)
				{
					return $"{MajorVersion}SP{ServicePack}";
				}

				return MajorVersion.ToString();
			}
		}
	}
}
