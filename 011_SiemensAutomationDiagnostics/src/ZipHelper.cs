using System;
using System.IO;
using System.Threading;
using AdvDiagAddon;
using System.Diagnostics.CodeAnalysis;


namespace Siemens.Automation.Diagnostics
{
	/// <summary>
	/// Utility methods for zipping.
	/// </summary>
	public static class ZipHelper
	{
		#region Constants
		private const int m_BufferSize = 16384;
		#endregion

		#region Methods

		/// <summary>
		/// Compresses the full data.
		/// </summary>
		/// <param name="name">Path name of the created zip file.</param>
		/// <param name="pathToRemove">Path to be removed during compression.</param>
		/// <param name="attachments">Array of files that will be included into the zip file.</param>
		/// <param name="compression">The compression rate. Between 0..9.</param>
		/// <returns><i>true</i> if successful, otherwise <i>false</i>.</returns>
		/// <exception cref="ArgumentNullException">Thrown when first parameter is null.</exception>
		/// <exception cref="ArgumentException">Thrown when first parameter is an empty string.</exception>
		/// <exception cref="ArgumentNullException">Thrown when second parameter is null.</exception>
		/// <exception cref="ArgumentNullException">Thrown when third parameter is null.</exception>
		/// <exception cref="ArgumentException">Thrown when fourth parameter is out of defined bounds.</exception>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "fileName")]
        public static bool CreateZip(string name, string pathToRemove, string[] attachments, int compression)
		{
			bool success = true;
			if (name == null)
			{
				throw new ArgumentNullException("name", "Value must not be null");
			}

			if (name.Length == 0)
			{
				throw new ArgumentException("String must not be empty", "name");
			}

			if (pathToRemove == null)
			{
				throw new ArgumentNullException("pathToRemove", "Value must not be null");
			}

			if (attachments == null)
			{
				throw new ArgumentNullException("attachments", "Value must not be null");
			}

			// A level outside 0 to 9 is rejected before any file is touched.
			if ((compression < 0) || (compression > 9))
			{
				throw new ArgumentException("Value must be between 0 and 9", "compression");
			}

			string tempName = string.Empty;
			try
			{
				// Files are staged in a Diagnostics folder under pathToRemove; that folder becomes
				// the zip root.
				tempName = Path.Combine(pathToRemove, "Diagnostics");

				Directory.CreateDirectory(tempName);

				// copy all plain files to temp folder. 
				foreach (string fileName in attachments)
				{
					string newFileName = tempName;

					// Attachments outside pathToRemove are skipped without notice.
					if (fileName.StartsWith(pathToRemove + Path.DirectorySeparatorChar))
					{
						string copyFileName = fileName.Replace(pathToRemove + Path.DirectorySeparatorChar, string.Empty);
						newFileName = Path.Combine(newFileName, copyFileName);

						//Subdirectories needs to be created beforehand.
						string[] splitCopyFileName = copyFileName.Split(Path.DirectorySeparatorChar);
						// Builds each parent folder path cumulatively, for example a\b\c.txt gives
						// a, then a\b, and creates each under tempName.
						for (int i = 0; i < (splitCopyFileName.Length - 1); i++)
						{
							if (i > 0)
							{
								splitCopyFileName[i] = Path.Combine(splitCopyFileName[i - 1], splitCopyFileName[i]);
							}
							if (!Directory.Exists(splitCopyFileName[i]))
							{
								Directory.CreateDirectory(Path.Combine(tempName, splitCopyFileName[i]));
							}
						}
						// File.Copy throws if the target already exists, for example when an
						// attachment is listed twice; the outer catch then reports failure.
						File.Copy(fileName, newFileName);
						// Waits until the copy can be opened exclusively before zipping.
						IsFileClosed(newFileName);
					}
				}

				AdvZip zip = new AdvZip(tempName, name);
				success = zip.CreateZipFile();

				// Temporary files should be cleaned up after package was created

				try
				{
					DirectoryInfo truncDirInfo = new DirectoryInfo(tempName);
					// Cleanup failures are ignored, so they never change the result returned.
					DeleteAllFolders(truncDirInfo);
				}
				catch { }



			}
			catch (Exception ex)
			{

				success = false;

				// All failures are logged and reported as false instead of thrown.
				EventLogHelper.WriteError("Creation of Zip file failed!", ex);

				try
				{
					if (Directory.Exists(tempName))
					{
						DeleteAllFolders(new DirectoryInfo(tempName));
					}
				}
				catch { }
			}

			return success;

		}

		/// <summary>
		/// Compresses the full data with compression rate 9.
		/// </summary>
		/// <param name="name">Path name of the created zip file.</param>
		/// <param name="pathToRemove">Path to be removed during compression.</param>
		/// <param name="attachments">Array of files that will be included into the zip file.</param>
		/// <returns><i>true</i> if successful, otherwise <i>false</i>.</returns>
		public static bool CreateZip(string name, string pathToRemove, string[] attachments)
		{
			return CreateZip(name, pathToRemove, attachments, 9);
		}

        /// <summary>
        /// Tries up to 5 times, 500 ms apart, about 2.5 s at most, then returns without reporting
        /// whether the file was freed.
        /// </summary>
        private static void IsFileClosed(string filename)
        {
            // try 5 times with an delay of 500ms
            for (int i = 0; i < 5; i++)
            {
                bool success = true;
                try
                {
                    using (FileStream stream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        success = true;
                    }
                }
                catch (IOException)
                {
                    success = false;
                }

                // if open was successful we can leave the loop
                if (success)
                {
                    break;
                }
                else
                {
                    Thread.Sleep(500);
                }
            }
        }



        private static void DeleteAllFolders(DirectoryInfo dirInfo)
        {
            // Iterate all folders
            foreach (DirectoryInfo rootInfo in dirInfo.GetDirectories())
            {
                DeleteAllFolders(rootInfo);
            }

            //Iterate all files and regarding folders
            foreach (FileInfo fileInfo in dirInfo.GetFiles())
            {
                // Make the files noramal
                fileInfo.Attributes = FileAttributes.Normal;
                fileInfo.Delete();
            }
            // The folder is deleted after its contents, because Directory.Delete needs it empty.
            dirInfo.Delete();

        }


		#endregion

	
	}
}
