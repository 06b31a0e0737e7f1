using System.Collections.Generic;
using System.IO;
using System.Linq;
using Siemens.Automation.FileIO;

namespace Siemens.Automation.Features.Core
{
	/// <summary>
	///   Provides access to the feature definition files.
	/// </summary>
	/// <remarks>
	///   Locations of all feature definition file directories are determined first.
	///   <para>
	///     - Feature directory in the installation directory root
	///   </para>
	///   <para>
	///     - All feature directories within the edition sub-directories
	///   </para>
	/// </remarks>
	internal static class DefinitionDirectoryProvider
	{
		/// <summary>
		/// The root's Meta\Features comes first, then each Editions\&lt;edition&gt;\Meta\Features
		/// in the order GetDirectories returns them. Directories lacking Meta\Features are left
		/// out. The result can be empty.
		/// </summary>
		public static IReadOnlyList<IDirectory> Get(IDirectory installationDir)
		{
			// Materialized once so the lazy iterator does not touch the file system again on each
			// enumeration.
			return GetDefinitionDirs(installationDir).ToArray();
		}

		private static IEnumerable<IDirectory> GetDefinitionDirs(IDirectory baseDir)
		{
			IDirectory definitionDir;
			if (TryGetDefinitionDir(baseDir, out definitionDir))
			{
				yield return definitionDir;
			}

			if (!baseDir.DirectoryExists("Editions"))
			{
				yield break;
			}

			IDirectory editionsDir = baseDir.GetDirectory("Editions");
			foreach (IDirectory editionDir in editionsDir.GetDirectories())
			{
				if (TryGetDefinitionDir(editionDir, out definitionDir))
				{
					yield return definitionDir;
				}
			}
		}

		private static bool TryGetDefinitionDir(IDirectory baseDir, out IDirectory definitionDir)
		{
			if (baseDir.DirectoryExists(Path.Combine("Meta", "Features")))
			{
				definitionDir = baseDir.GetDirectory(Path.Combine("Meta", "Features"));
				return true;
			}

			definitionDir = null;
			return false;
		}
	}
}
