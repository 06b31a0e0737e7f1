namespace Siemens.Automation.Diagnostics.Implementation
{
	/// <summary>
	/// The zip helper under its newer namespace (012 MailSender names it so): zips with
	/// compression rate 9 through <see cref="Siemens.Automation.Diagnostics.ZipHelper"/>.
	/// </summary>
	public static class ZipHelper
	{
		/// <summary>
		/// Compresses the given files into a zip file.
		/// </summary>
		/// <param name="name">Path name of the created zip file.</param>
		/// <param name="pathToRemove">Path to be removed during compression.</param>
		/// <param name="attachments">Array of files that will be included into the zip file.</param>
		/// <returns><i>true</i> if successful, otherwise <i>false</i>.</returns>
		public static bool CreateZip(string name, string pathToRemove, string[] attachments)
		{
			return Siemens.Automation.Diagnostics.ZipHelper.CreateZip(name, pathToRemove, attachments, 9);
		}
	}
}
