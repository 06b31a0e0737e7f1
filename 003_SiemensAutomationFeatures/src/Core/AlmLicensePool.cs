/*
 * Wraps a licensing Facade as a license pool: TryGrantLicense asks it to grant a license for an
 * application ID and version under the current Windows user, and FreeLicense hands that license
 * back.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Siemens.Automation.Licensing.Alm;

namespace Siemens.Automation.Features.Core
{
	[ExcludeFromCodeCoverage]
	internal class AlmLicensePool : ILicensePool, IDisposable
	{
		private Facade m_AlmFacade;

		public AlmLicensePool()
		{
			m_AlmFacade = new Facade();
		}

		public bool TryGrantLicense(string appId, string appVersion)
		{
			// Starts at 1, so unless GrantLicense writes 0 through the ref, the call counts as not
			// licensed even when it returns 0.
			byte isLicensed = 1;

			const GrantModes grantModeBuildVersion = (GrantModes)0x8020;
			System.Security.Principal.WindowsIdentity currentUser = System.Security.Principal.WindowsIdentity.GetCurrent();
			string stringSid = currentUser.User == null ? String.Empty : currentUser.User.Value;

			KeyDescription keyDesc;
			int result = m_AlmFacade.GrantLicense(System.Globalization.CultureInfo.CurrentCulture, 1, appId, appVersion, String.Empty, stringSid, Environment.UserName, null,
				grantModeBuildVersion, true, ref isLicensed, out keyDesc);

			return result == 0 && isLicensed == 0;
		}

		public void FreeLicense(string appId, string appVersion)
		{
			byte isLicensed = 1;
			m_AlmFacade.FreeLicense(System.Globalization.CultureInfo.CurrentCulture, 1, appId, appVersion, ref isLicensed);
		}

		public void Dispose()
		{
			// Only drops the reference, so later grant or free calls on this instance throw
			// NullReferenceException.
			m_AlmFacade = null;
		}
	}
}
