using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Siemens.Automation.FileIO;

namespace Siemens.Automation.Features.Core
{
	/// <summary>
	///   Provides necessary feature-related paths.
	/// </summary>
	internal sealed class FeatureEnvironment
	{
		/// <summary>
		///   Initializes a new instance of the <see cref="FeatureEnvironment"/> class.
		/// </summary>
		/// <param name="installationDirectory">
		///   The installation directory which the rest of the other directories is based on.
		/// </param>
		/// <param name="activeDefinitionDirectory">
		///   The directory where feature definition files (Siemens.Automation.Features.xml) are located.
		/// </param>
		/// <param name="availableDefinitionDirectories">
		///   The directories where feature definition files (Siemens.Automation.Features.xml) are located.
		/// </param>
		/// <param name="settingsDirectory">
		///   The directory where feature settings file are located.
		/// </param>
		public FeatureEnvironment(IDirectory installationDirectory, IDirectory activeDefinitionDirectory, IReadOnlyList<IDirectory> availableDefinitionDirectories, IWriteableDirectory settingsDirectory)
		{
			InstallationDirectory = installationDirectory;
			SettingsDirectory = settingsDirectory;
			DefinitionDirectory = activeDefinitionDirectory;
			AvailableDefinitionDirectories = availableDefinitionDirectories;
		}

		/// <summary>
		///   Gets the installation directory.
		/// </summary>
		public IDirectory InstallationDirectory { get; }

		/// <summary>
		///   Gets the definition directory.
		/// </summary>
		public IDirectory DefinitionDirectory { get; }

		/// <summary>
		///   Gets the available definition directories.
		/// </summary>
		public IReadOnlyList<IDirectory> AvailableDefinitionDirectories { get; }

		/// <summary>
		///   Gets the settings directory;
		/// </summary>
		public IWriteableDirectory SettingsDirectory { get; }

		/// <summary>
		///   Gets the default feature environment.
		/// </summary>
		public static readonly FeatureEnvironment Default = CreateDefault();

		private static FeatureEnvironment CreateDefault()
		{
			IUserFileService userFileService = FileServiceFacade.UserFileService;

			Assembly featureAssembly = typeof(FeatureSet).Assembly;
			// Escapes '#' before building the Uri, because a '#' in the path would otherwise be
			// read as a fragment and truncate LocalPath.
			var uri = new System.Uri(featureAssembly.CodeBase.Replace("#", "%23"));
			var localPath = Path.GetDirectoryName(uri.LocalPath);
			// The installation directory is the parent of the folder holding this assembly.
			IDirectory installationDir = userFileService.GetDirectoryForRead(Path.Combine(localPath, ".."));

			IReadOnlyList<IDirectory> definitionDirs = DefinitionDirectoryProvider.Get(installationDir);

			IDirectory defaultDefinitionDir = FileServiceFacade.FileService.GetDirectoryForRead(default(VirtualFileSystem), @"Meta\Features");

			var installationIdString = InstallationIdGenerator.Generate(featureAssembly).ToString();
			// Settings live under CommonApplicationData in a folder named after a hash of the
			// assembly location. Side-by-side installations therefore keep separate config files.
			IWriteableDirectory configDir = userFileService.GetDirectoryForWrite(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Siemens", "Automation", "Features", installationIdString));

			return new FeatureEnvironment(installationDir, defaultDefinitionDir, definitionDirs, configDir);
		}
	}
}
