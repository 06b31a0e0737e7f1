using System;
using System.IO;

namespace Siemens.Automation.Portal.Server.Administration
{
	/// <summary>
	/// Represent a file in the application data directory of a users account
	/// </summary>
	public class SettingsFile
	{
		/// <summary>
		/// The directory name includes the product version, so each version keeps separate
		/// settings. For example, "15SP1" and "16" do not share files.
		/// </summary>
		private static readonly string s_Directory = 
			System.IO.Path.Combine("Northwind", "Automation", "Multiuser Administration", ProductInfo.Version);

		/// <summary>
		/// Gets the full name of the file
		/// </summary>
		public string FullName { get; } 

		/// <summary>
		/// Gets a value indicating whether the file exists.
		/// </summary>
		public bool Exists => File.Exists(FullName);

		/// <summary>
		/// Initializes a new instance of the <see cref="SettingsFile"/> class.
		/// </summary>
		/// <param name="name">The name of the settings file without directory information</param>
		public SettingsFile(string name)
		{
			// The path is fixed at construction, but the application data folder is resolved again
			// on each write.
			FullName = Path.Combine(GetDirectoryPath(), name);
		}

		/// <summary>
		/// Tries the read all text from the settings file.
		/// </summary>
		/// <param name="text">The text of the file; null when false is returned.</param>
		/// <returns>true if the text could be read, false if the file doesn't exist.</returns>
		public bool TryReadAllText(out string text)
		{
			// A file deleted between the existence check and the read still throws from
			// ReadAllText.
			if (Exists)
			{
				text = File.ReadAllText(FullName);
				return true;
			}

			text = null;
			return false;
		}

		/// <summary>
		/// Writes the text to the settings file.
		/// Will create the directory when it doesn't exists.
		/// </summary>
		/// <param name="text">The text to write to the file.</param>
		public void WriteAllText(string text)
		{
			string directory = GetDirectoryPath();

			if (!Directory.Exists(directory))
			{
				// Writing would fail if the directory were missing, so it is created first,
				// including any missing parents.
				Directory.CreateDirectory(directory);
			}

			File.WriteAllText(FullName, text);
		}

		private string GetDirectoryPath()
		{
			string aplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			return System.IO.Path.Combine(aplicationDataPath, s_Directory);
		}
	}
}
