using Siemens.Automation.Archiving;

namespace AdvDiagAddon
{
	/// <summary>
	/// Zips a folder into a zip file (the add-on ZipHelper calls), through the archiving
	/// library's directory archiving helper.
	/// </summary>
	internal class AdvZip
	{
		private readonly string m_SourceFolder;
		private readonly string m_ZipFile;

		/// <summary>
		/// Prepares zipping the contents of <paramref name="sourceFolder"/> into <paramref name="zipFile"/>.
		/// </summary>
		public AdvZip(string sourceFolder, string zipFile)
		{
			m_SourceFolder = sourceFolder;
			m_ZipFile = zipFile;
		}

		/// <summary>
		/// Creates the zip file; errors are thrown to the caller.
		/// </summary>
		/// <returns><i>true</i> when the zip file was written.</returns>
		public bool CreateZipFile()
		{
			ArchivingServiceFacade.DirectoryArchivingHelper.ArchiveDirectory(m_SourceFolder, m_ZipFile);
			return System.IO.File.Exists(m_ZipFile);
		}
	}
}
