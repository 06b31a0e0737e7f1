/*
 * Copies a finished report and the attachments already added to it from the report folder to a
 * destination taken from the plug-in's initialization XML, either as loose files or packed into a
 * zip archive. SendData reads the PathInfo and ZipSettings elements into four flags. It then
 * rejects destinations that resolve to the working directory, the report folder or the process
 * location, prepares the destination folder, and hands off to CopyFiles or CreateZipFile. Missing
 * paths, rejected destinations and exceptions from the copy step become warnings instead of
 * exceptions. Settings are read again on each call, and m_WarningWriter is replaced at the start
 * of each call.
 */
using Siemens.Automation.Diagnostics.PlugIn.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Xml.XPath;

namespace Siemens.Automation.Diagnostics.PlugIn
{
    /// <summary>
    /// The explicit ISend members only check arguments and forward to the protected virtual
    /// members, so a subclass overrides those members instead of the interface methods.
    /// </summary>
    public class ReportCopier : PlugInBaseReport, ISend
    {
        #region Member variables

        /// <summary>
        /// Item name for the configuration warnings written by SendData; exception warnings use
        /// m_Exception instead.
        /// </summary>
        private const string m_Name = @"ReportCopier";
        private const string m_TagPathInfo = @"PathInfo";
        private const string m_TagZipSettings = @"ZipSettings";
        private const string m_ZipFileExtension = @".zip";
        /// <summary>
        /// Attribute names read from the PathInfo element; the two zip attributes below are read
        /// from ZipSettings. Each flag is true only when its text equals True in any letter case.
        /// </summary>
        private const string m_CreateFolder = @"CreateReportFolder";
        private const string m_ClearFolderBeforeCopy = @"ClearFolderBeforeCopy";
        private const string m_AttributeZiped = @"ZipAttachments";
        private const string m_AttributeIncludeReport = @"IncludeReport";

        private const string m_Exception = @"Exception";
        private const string m_Warning = @"Warning";
        private const string m_ErrorString = "ReportCopier: Cannot copy report data due to missing source or destination information";
        private const string m_ErrorStringFolder = "ReportCopier: The destination folder cannot be the current folder, the source folder or the process location";


        /// <summary>
        /// Returned by Capacity when the Capacity plug-in attribute is absent or not an integer.
        /// </summary>
        private const int m_DefaultCapacity = 4096;

        #endregion

        #region Member variables

        /// <summary>
        /// Wraps the warnings writer passed to the current SendData call and is replaced on every
        /// call, so the private helpers only see the writer of the call in progress.
        /// </summary>
        private ReportWriterHelper m_WarningWriter;

        #endregion

        #region PlugInBaseReport overrides

        protected override ResourceManager ResourceManager { get { return Properties.ReportCopier.ResourceManager; } }

        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Default constructor for ReportCopier
        /// </summary>
        public ReportCopier()
        {
            // No special initialization code needed
        }

        #endregion

        #region Overrideable methods

        /// <summary>
        /// Copy the added report files and attachments to the destination folder
        /// </summary>
        /// <param name="warnings">Container for warnings to be shown in report</param>
        /// <param name="attachments">Container for attachments already added to report</param>
        protected virtual void SendData(IReportWriter warnings, IAttachmentReader attachments)
        {
            // Created before the configuration check so that every later warning goes to the
            // writer of this call.
            m_WarningWriter = new ReportWriterHelper(warnings);
            // Without plug-in configuration nothing is copied and no warning is written.
            if (IsPlugInConfigurationPresent)
            {
                // Defaults used when an attribute or its element is missing: copy into a subfolder
                // named after the report folder, keep existing destination content, zip the
                // attachments, and copy the report file next to the zip instead of into it.
                bool createFolder = true;
                bool clearFolder = false;
                bool zipAttachments = true;
                bool includeReportInZip = false;

                string destinationFolder = null;
                string sourceFolder = GlobalConfiguration.ReportFolder;

                if (PlugInConfiguration.Initialization != null)
                {
                    XPathNavigator nav = PlugInConfiguration.Initialization.CreateNavigator();
                    if (nav.MoveToChild(m_TagPathInfo, nav.NamespaceURI))
                    {
                        // Resolved by FileHelper from the PathInfo element, with the current
                        // directory passed as the base.
                        destinationFolder = FileHelper.GetPathInformation(Directory.GetCurrentDirectory(), nav);
                        string attribute = nav.GetAttribute(m_CreateFolder, string.Empty);
                        if (attribute != null && attribute.Length > 0)
                        {
                            // Any non-empty value other than True in any letter case, for example
                            // "yes" or "1", turns the flag off.
                            createFolder = (string.Compare(attribute, bool.TrueString, true, CultureInfo.InvariantCulture) == 0);
                            attribute = null; // release memory
                        }
                        attribute = nav.GetAttribute(m_ClearFolderBeforeCopy, string.Empty);
                        if (attribute != null && attribute.Length > 0)
                        {
                            clearFolder = (string.Compare(attribute, bool.TrueString, true, CultureInfo.InvariantCulture) == 0);
                            attribute = null; // release memory
                        }
                    }

                    // MoveToChild left the previous navigator on PathInfo, so a fresh navigator
                    // from the root is needed to find ZipSettings as its sibling.
                    nav = PlugInConfiguration.Initialization.CreateNavigator();
                    if (nav.MoveToChild(m_TagZipSettings, nav.NamespaceURI))
                    {
                        string attribute = nav.GetAttribute(m_AttributeZiped, string.Empty);
                        if (attribute != null && attribute.Length > 0)
                        {
                            zipAttachments = (string.Compare(attribute, bool.TrueString, true, CultureInfo.InvariantCulture) == 0);
                            attribute = null; // release memory
                        }
                        attribute = nav.GetAttribute(m_AttributeIncludeReport, string.Empty);
                        if (attribute != null && attribute.Length > 0)
                        {
                            includeReportInZip = (string.Compare(attribute, bool.TrueString, true, CultureInfo.InvariantCulture) == 0);
                            attribute = null; // release memory
                        }
                    }
                }

                // Both paths must be non-empty; otherwise the else branch only writes
                // m_ErrorString as a warning and returns.
                if ((destinationFolder != null && destinationFolder.Length > 0) && (sourceFolder != null && sourceFolder.Length > 0))
                {
                    string processLocation = GlobalConfiguration.ProcessLocation;
                    string compareFolder = destinationFolder;

                    // With createFolder the files land in a subfolder, so that folder is checked
                    // as well: destination D:\Out and report folder C:\Reports\R1 give
                    // compareFolder D:\Out\R1.
                    if (createFolder)
                    {
                        compareFolder = Path.Combine(destinationFolder, Path.GetFileName(sourceFolder));
                    }

                    // The comparison uses full paths, ignores letter case and trailing separators.
                    if (SamePath(destinationFolder, Directory.GetCurrentDirectory()) ||
                        SamePath(destinationFolder, sourceFolder) ||
                        SamePath(destinationFolder, processLocation) ||
                        SamePath(compareFolder, Directory.GetCurrentDirectory()) ||
                        SamePath(compareFolder, sourceFolder) ||
                        SamePath(compareFolder, processLocation))
                    {
                        // Returns before anything is created or deleted, so the clearing step
                        // below can never remove the working directory, the report folder or the
                        // program folder.
                        m_WarningWriter.AddProperty(m_Name, m_Warning, ReportCopier.m_ErrorStringFolder);
                        return;
                    }

                    // Exceptions from creating, clearing, copying or zipping land in the catch
                    // below and become a single warning carrying the exception message.
                    try
                    {
                        if (!Directory.Exists(destinationFolder))
                        {
                            Directory.CreateDirectory(destinationFolder);
                        }
                        else
                        {
                            // Attributes are reset first so read-only or hidden files do not stop
                            // the recursive delete; the folder is then created again, empty, just
                            // below.
                            if (clearFolder)
                            {
                                List<string> files = FileHelper.GetFiles(destinationFolder);
                                foreach (string file in files)
                                {
                                    File.SetAttributes(file, FileAttributes.Normal);
                                }
                                Directory.Delete(destinationFolder, true);
                            }

                            // Does nothing when the folder was kept, and is needed when it was
                            // just deleted.
                            Directory.CreateDirectory(destinationFolder);
                        }

                        // Four outcomes for D:\Out and report folder R1: zip without subfolder
                        // writes D:\Out\R1.zip; zip with subfolder writes D:\Out\R1\R1.zip;
                        // copying with subfolder fills D:\Out\R1; copying without subfolder fills
                        // D:\Out directly.
                        if (zipAttachments && !createFolder)
                        {
                            CreateZipFile(sourceFolder, destinationFolder, includeReportInZip, attachments);
                        }
                        else
                        {
                            if (createFolder)
                            {
                                // The same path that was checked as compareFolder above.
                                destinationFolder = Path.Combine(destinationFolder, Path.GetFileName(sourceFolder));
                                Directory.CreateDirectory(destinationFolder);
                            }

                            if (zipAttachments)
                            {
                                CreateZipFile(sourceFolder, destinationFolder, includeReportInZip, attachments);
                            }
                            else
                            {
                                CopyFiles(sourceFolder, destinationFolder, attachments);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Only the message is kept; files already copied or folders already
                        // created before the failure stay in place.
                        m_WarningWriter.AddProperty(m_Exception, m_Warning, e.Message);
                        return;
                    }
                }
                else
                {
                    m_WarningWriter.AddProperty(m_Name, m_Warning, m_ErrorString);
                    return;
                }
            }
        }

        /// <summary>
        /// Maximum capacity in bytes this service plug-in will add to the report
        /// </summary>
        protected virtual int Capacity
        {
            get
            {
                // Read from the plug-in configuration on every access: "8192" yields 8192, while
                // "8k" or a missing attribute yields m_DefaultCapacity.
                string result = PlugInConfiguration.GetPlugInAttribute("Capacity");

                if (result != null)
                {
                    try
                    {
                        return int.Parse(result, CultureInfo.InvariantCulture);
                    }
                    catch (FormatException)
                    {
                        // Isn't an integer; just return default value.
                        return m_DefaultCapacity;
                    }
                }

                // No value existing; return default.
                return m_DefaultCapacity;
            }
        }

        #endregion

        #region ISend members

        void ISend.SendData(IReportWriter warnings, IAttachmentReader attachments)
        {
            // Both arguments are checked here so the protected SendData can rely on them.
            if (warnings == null)
            {
                throw new ArgumentNullException("warnings", "Value must not be null");
            }

            if (attachments == null)
            {
                throw new ArgumentNullException("attachments", "Value must not be null");
            }

            SendData(warnings, attachments);
        }

        int ISend.Capacity
        {
            get
            {
                // Forwards to the virtual property so an override also applies through the
                // interface.
                return Capacity;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Copy files in sourceFolder to destinationFolder
        /// </summary>
        /// <param name="sourceDir">Source folder</param>
        /// <param name="destDir">Destination folder</param>
        /// <param name="attachments">List of attachments</param>
        private void CopyFiles(string sourceDir, string destDir, IAttachmentReader attachments)
        {
            // Only the file name part of ReportFileSend is used; it is looked up in the source
            // folder and overwrites any file of that name in the destination.
            string filePath = Path.Combine(sourceDir, Path.GetFileName(base.ReportConfiguration.ReportFileSend));
            string filePathDest = Path.Combine(destDir, Path.GetFileName(base.ReportConfiguration.ReportFileSend));
            File.Copy(filePath, filePathDest, true);
            foreach (IAttachmentDescriptor attachment in attachments.Attachments)
            {
                // The attachment's location below the source folder, as computed by FileHelper, is
                // rebuilt under destDir, and missing subfolders are created before the copy.
                filePath = Path.Combine(attachment.FilePath, attachment.FileName);
                filePathDest = FileHelper.GetRelativeAttachmentFilePath(filePath, sourceDir);
                filePathDest = Path.Combine(destDir, filePathDest);
                if (!Directory.Exists(Path.GetDirectoryName(filePathDest)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filePathDest));
                }
                File.Copy(filePath, filePathDest, true);
            }
        }

        /// <summary>
        /// Creates a zip file from the files in soruceFolder
        /// </summary>
        /// <param name="sourceDir">The folder where the files are</param>
        /// <param name="destDir">The destination folder for the zip file</param>
        /// <param name="includeReport">Specifies that the product report is to be zipped.</param>
        /// <param name="attachments">The list of attachments that's to be zipped</param>
        private void CreateZipFile(string sourceDir, string destDir, bool includeReport, IAttachmentReader attachments)
        {
            ArrayList files = new ArrayList();
            // Named after the report folder rather than after sourceDir: report folder
            // C:\Reports\R1 gives R1.zip inside destDir.
            string zipFilename = Path.GetFileName(GlobalConfiguration.ReportFolder);
            zipFilename = zipFilename + ReportCopier.m_ZipFileExtension;
            zipFilename = Path.Combine(destDir, zipFilename);

            string filePath = Path.Combine(sourceDir, Path.GetFileName(base.ReportConfiguration.ReportFileSend));
            string filePathDest = Path.Combine(destDir, Path.GetFileName(base.ReportConfiguration.ReportFileSend));

            // With includeReport the report file goes into the archive; otherwise it is copied
            // uncompressed next to the archive.
            if ( includeReport )
            {
               files.Add( filePath );
            }
            else
            {
               File.Copy( filePath, filePathDest, true );
            }

            // Each attachment is added by its full path; none is copied separately.
            foreach (IAttachmentDescriptor attachment in attachments.Attachments)
            {
                files.Add(Path.Combine(attachment.FilePath, attachment.FileName));
            }

            // The parent of the report folder, C:\Reports in the example, is passed to ZipHelper
            // as the root folder together with the file list.
            string rootFolder = Path.GetDirectoryName(GlobalConfiguration.ReportFolder);
            ZipHelper.CreateZip(zipFilename, rootFolder, (string[])files.ToArray(typeof(String)), 9);
        }

        private static bool SamePath(string first, string second)
        {
            // Two nulls count as equal and one null as different, without touching the file
            // system.
            if (first == null || second == null)
            {
                return first == second;
            }
            // Relative inputs are resolved against the current directory, so "." matches the
            // working directory's full path and "C:\Out\" matches "c:\out".
            string a = Path.GetFullPath(first).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string b = Path.GetFullPath(second).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return string.Compare(a, b, true, CultureInfo.InvariantCulture) == 0;
        }
        #endregion
    }
}
