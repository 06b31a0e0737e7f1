namespace Siemens.Automation.Features.Core
{
	/// <summary>
	/// Decides whether the saved feature states may be applied: only with a licence granted from
	/// the pool. The licence is freed again at once.
	/// </summary>
	internal static class LicenseChecker
	{
		private const string s_ApplicationId = "Automation Features";
		private const string s_ApplicationVersion = "2016";

		/// <summary>
		/// False when no licence is granted, and also when the grant cannot be asked for at all
		/// (for example where the current user's security identifier is not available).
		/// </summary>
		public static bool Check(ILicensePool licensePool)
		{
			bool granted;
			try
			{
				granted = licensePool.TryGrantLicense(s_ApplicationId, s_ApplicationVersion);
			}
			catch (System.Exception)
			{
				return false;
			}

			if (granted)
				licensePool.FreeLicense(s_ApplicationId, s_ApplicationVersion);

			return granted;
		}
	}
}
