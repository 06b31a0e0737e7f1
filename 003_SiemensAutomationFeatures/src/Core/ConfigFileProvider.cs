/*
 * Finds or creates the Config.json settings file in a given directory; TryGet reports a missing
 * file with false and a null file instead of throwing.
 */
using System.IO;
using Siemens.Automation.FileIO;

namespace Siemens.Automation.Features.Core
{
	/// <summary>
	///   Provides access to config files.
	/// </summary>
	internal static class ConfigFileProvider
	{
		private const string s_ConfigFileName = "Config.json";

		public static bool TryGet(IDirectory settingsDir, out IFile configFile)
		{
			if (settingsDir.FileExists(s_ConfigFileName))
			{
				configFile = settingsDir.GetFile(s_ConfigFileName);
				return true;
			}

			configFile = null;
			return false;
		}

		public static IWriteableFile Create(IWriteableDirectory settingsDir)
		{
			// Makes sure the settings directory itself exists before the file is created in it.
			settingsDir.CreateDirectory(".");
			return settingsDir.CreateFile(s_ConfigFileName);
		}
	}
}
