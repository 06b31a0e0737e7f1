using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Siemens.Automation.Features.Core.Utils;

namespace Siemens.Automation.Features.Core
{
	/// <summary>
	///   Generates <see cref="InstallationId"/>s.
	/// </summary>
	internal static class InstallationIdGenerator
	{
		/// <summary>
		///   Generates a new <see cref="InstallationId"/> based on the location (path + name) of the given <see cref="Assembly"/>.
		/// </summary>
		/// <param name="assembly">The assembly.</param>
		/// <returns>
		///   The installation id.
		/// </returns>
		public static InstallationId Generate(Assembly assembly)
		{
			// Upper-casing with the invariant culture makes paths that differ only in letter case
			// yield the same id.
			string value = assembly.CodeBase.ToUpper(CultureInfo.InvariantCulture);
			byte[] assemblyLocationBytes = Encoding.Unicode.GetBytes(value);

			// 32 hash bytes become 64 lowercase hex characters, e.g. byte 0x0A becomes "0a".
			string installationId = SHA256.Create()
				.Use(sha256 => sha256.ComputeHash(assemblyLocationBytes)
					.Aggregate(new StringBuilder(64),
						(hashBuilder, hashByte) => hashBuilder.Append(hashByte.ToString("x2")),
						hashBuilder => hashBuilder.ToString()));

			return new InstallationId(installationId);
		}
	}
}
