namespace Siemens.Automation.FileIO.Private
{
    using Siemens.Automation.FileIO.Private.Access;
    using System;
    using System.IO;

    /// <summary>
    /// Class to access to files on the disk.
    /// This class checks the 'absolutes' path information in the constructor to validate the directory contains the file.
    /// if at the disk is an case like <code>"c:\aa\file.txt"</code> or <code>"c:/aa/file.txt"</code> is C#, C++ or other file access functions to access to the content
    /// will also work and delivers the content of the file
    /// </summary>
    internal class ReadableFile : IFile
    {
        #region Member

        /// <summary>
        /// the name of the file
        /// </summary>
        private readonly string m_AbsoluteFileName;

        /// <summary>
        /// service to check and access to the local filesystem for the file
        /// </summary>
        private readonly IFileAccess m_FileAccess;

        #endregion Member

        #region Property

        /// <summary>
        /// service to check and access to the local filesystem for the file``
        /// </summary>
        protected IFileAccess FileAccess
        {
            get
            {
                return m_FileAccess;
            }
        }

        /// <summary>
        /// the name of the file
        /// </summary>
        protected string AbsoluteFileName
        {
            get
            {
                return m_AbsoluteFileName;
            }
        }

        #endregion Property

        #region Constructor

        /// <summary>
        ///   Initializes an instance of a file class that represents a file
        /// </summary>
        /// <param name="absoluteFileName">
        ///   The absolute path to a file. (Format: "c:/aa/file.txt")
        /// </param>
        /// <param name="fileAccess">
        ///   service to check and access to the local filesystem for the file``
        /// </param>
        internal ReadableFile(string absoluteFileName, IFileAccess fileAccess)
        {
            // Nothing is opened here, so a missing file shows up only on the first Size,
            // ModifiedTime or OpenRead call.
            m_AbsoluteFileName = absoluteFileName;
            m_FileAccess = fileAccess;
        }

        #endregion Constructor

        #region IDisposable Members

        /// <summary>
        /// Releases the file handle and the managed resources.
        /// </summary>
        void IDisposable.Dispose()
        {
            // donothing
        }

        #endregion

        #region IFile Members

        /// <summary>
        /// The simple file name.
        /// Without any path information.
        /// Format is extendet.pattern
        /// </summary>
        string IFile.Name
        {
            get { return Path.GetFileName(m_AbsoluteFileName); }
        }

        /// <summary>
        /// The absolute path information
        /// </summary>
        string IFile.DiagnosticsPath
        {
            get { return m_AbsoluteFileName; }
        }

        /// <summary>
        /// Method to get the files size from the local filesystem.
        /// This method returns the sie from the local filesystem
        /// </summary>
        long IFile.Size
        {
            // Read from disk on every call and not cached, so it follows later changes to the
            // file.
            get { return m_FileAccess.GetSizeFromFile(m_AbsoluteFileName); }
        }

        /// <summary>
        /// Method to get the files modified time from the local filesystem.
        /// This method returns the modified time from the local filesystem
        /// </summary>
        DateTime IFile.ModifiedTime
        {
            get { return m_FileAccess.GetModifiedTimeFromFile(m_AbsoluteFileName); }
        }

        /// <summary>
        /// Method to get an file stream to the local file system.
        /// This method gives directly a stream to the file on the local filesystem whitout copying the file.
        /// </summary>
        /// <returns>
        /// File stream to the local file system
        /// </returns>
        Stream IFile.OpenRead()
        {
            return m_FileAccess.OpenRead(m_AbsoluteFileName);
        }

        #endregion
    }
}
