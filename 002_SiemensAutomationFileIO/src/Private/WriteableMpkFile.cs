namespace Siemens.Automation.FileIO.Private
{
    using Siemens.Automation.FileIO.Private.MetaPackage;
    using System;
    using System.IO;

    /// <summary>
    /// Class to implement the interface <see cref="Siemens.Automation.FileIO.Private.IWriteableFile"/> for ...
    /// </summary>
    internal class WriteableMpkFile : IWriteableFile
    {
        #region Member

        /// <summary>
        /// The Writeable Mpk Directory of <see cref="Siemens.Automation.FileIO.Private.WriteableMpkDirectory"/> class.
        /// </summary>
        private IInternalDirectory m_Directory;

        /// <summary>
        /// File name
        /// </summary>
        private String m_FileName;

        #endregion Member

        #region Constructor

        /// <summary>
        /// Holds no resource of its own; content is written only through streams returned by
        /// OpenWrite.
        /// </summary>
        public WriteableMpkFile(IInternalDirectory directory, String fileName)
        {
            m_Directory = directory;
            m_FileName = fileName;
        }

        #endregion Constructor

        #region IDisposable Members

        public void Dispose()
        {
            // donothing
        }

        #endregion IDisposable Members

        #region IWriteableFile Members

        public String Name
        {
            // the real file name
            get { return m_FileName; }
        }

        public String DiagnosticsPath
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public Int64 Size
        {
            get { throw new InvalidOperationException("It is not allowed to access a readable method during the Write of an MetaPackage."); }
        }

        public DateTime ModifiedTime
        {
            get
            {
                throw new InvalidOperationException("It is not allowed to access a readable method during the Write of an MetaPackage.");
            }
        }

        public Stream OpenRead()
        {
            throw new InvalidOperationException("It is not allowed to access a readable method during the Write of an MetaPackage.");
        }

        /// <summary>
        /// Each call buffers into a new MemoryStream, so the whole file is held in memory until the
        /// stream passes it to the directory; the package is not touched while writing.
        /// </summary>
        public Stream OpenWrite()
        {
            // return a <see cref="Siemens.Automation.FileIO.Private.MetaPackage.WriteableMetaPackageStream"/> for segregating the
            // <see cref="Siemens.Automation.FileIO.Private.WriteableMpkFile"/> IO requests within the <see cref="Siemens.Automation.FileIO.Private.MetaPackage.MetaPackageWriteableFileAccess"/>  outside of I
            // the MPK file actual I/O access locking
            return new WriteableMetaPackageStream(new MemoryStream(), m_Directory, m_FileName);
        }

        #endregion IWriteableFile Members
    }
}
