namespace Siemens.Automation.FileIO.Private
{
    using Siemens.Automation.Archiving.Internal;
    using Siemens.Automation.FileIO.Private.MetaPackage;
    using System;
    using System.IO;

    /// <summary>
    /// A file stored inside a .mpk package; it does not own the package, which stays open in the
    /// directory that created it.
    /// </summary>
    internal class ReadableMpkFile : IFile
    {
        #region Member

        /// <summary>
        /// path from the file with container + file like "c:/plcsim/1.mpk/1.job"
        /// </summary>
        private readonly string m_AbsolutePath;

        /// <summary>
        /// the corresponding mpk container
        /// </summary>
        private readonly IMetaPackageAccess m_MetaPackage;

        /// <summary>
        /// the position in the mpk containers zip archiv
        /// </summary>
        private readonly ZipArchivedFileInfo m_Position;

        #endregion Member

        #region Constructor

        internal ReadableMpkFile(string absolutePath, IMetaPackageAccess metaPackage, ZipArchivedFileInfo position)
        {
            m_AbsolutePath = absolutePath;
            m_MetaPackage = metaPackage;
            m_Position = position;
        }

        #endregion Constructor

        #region IDisposable Members

        public void Dispose()
        {
            // nothing to do here.
            // if the mpk container in the ReadableMpkDirectory will be disposed the content will not be accessable anymore.
        }

        #endregion IDisposable Members

        #region IFile Members

        public string Name
        {
            // the real file name
            get { return Path.GetFileName(m_AbsolutePath); }
        }

        public string DiagnosticsPath
        {
            get { return m_AbsolutePath; }
        }

        /// <summary>
        /// Size and modified time are not available for package entries and throw.
        /// </summary>
        public long Size
        {
            get { throw new NotImplementedException(); }
        }

        public DateTime ModifiedTime
        {
            get { throw new NotImplementedException(); }
        }

        public Stream OpenRead()
        {
            // The entry is found by its stored position together with the file name, not by the
            // full path.
            return m_MetaPackage.OpenStream(Name, m_Position);
        }

        #endregion IFile Members
    }
}
