/*
 * Describes an archive to open or create: its format, an optional compression setting and
 * password, and a data source name used inside the assembly. The abstract base holds these values.
 * FileBasedArchiveInfo targets a path on disk and reuses that path as the data source name.
 * StreamBasedArchiveInfo wraps a caller-supplied stream and takes the name as given, which may be
 * null. Both subclasses reject a null target, and the file variant also rejects an empty path;
 * compression and password can still be set after construction.
 */
using System;
using System.IO;
using System.Security;

namespace Siemens.Automation.Archiving
{
    #region ArchiveInfo

    public abstract class ArchiveInfo
    {
        private readonly ArchiveFormat m_ArchiveFormat;
        private readonly string m_DataSourceName;
        /// <summary>
        /// Starts at the enum's zero value, CompressionOption.Normal, until a caller sets it.
        /// </summary>
        private CompressionOption m_CompressionOption;
        /// <summary>
        /// Null until set; the setter stores the reference as given.
        /// </summary>
        private SecureString m_Password;

        protected ArchiveInfo(ArchiveFormat archiveFormat, string dataSourceName)
        {
            m_ArchiveFormat = archiveFormat;
            m_DataSourceName = dataSourceName;
        }

        public ArchiveFormat ArchiveFormat
        {
            get
            {
                return m_ArchiveFormat;
            }
        }

        public CompressionOption CompressionOption
        {
            get
            {
                return m_CompressionOption;
            }
            set
            {
                m_CompressionOption = value;
            }
        }

        public SecureString Password
        {
            get
            {
                return m_Password;
            }
            set
            {
                m_Password = value;
            }
        }

        /// <summary>
        /// For a file-based archive this equals Path; the two shorter stream constructors leave it
        /// null.
        /// </summary>
        internal string DataSourceName
        {
            get { return m_DataSourceName; }
        }
    }

    #endregion

    #region FileBasedArchiveInfo

    public class FileBasedArchiveInfo : ArchiveInfo
    {
        private readonly string m_Path;

        /// <summary>
        /// The base constructor runs before these checks, so the path is stored as the data source
        /// name first; a null or empty path still ends in an exception, and no instance is
        /// returned.
        /// </summary>
        public FileBasedArchiveInfo(string path, ArchiveFormat archiveFormat) : base(archiveFormat, path)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            if(path.Length == 0)
            {
                throw new ArgumentException("The path should not be empty.", nameof(path));
            }

            m_Path = path;
        }

        public string Path
        {
            get { return m_Path; }
        }
    }

    #endregion

    #region StreamBasedArchiveInfo
    
    public class StreamBasedArchiveInfo : ArchiveInfo
    {
        private readonly Stream m_Stream;

        public StreamBasedArchiveInfo(Stream stream, ArchiveFormat archiveFormat, string dataSourceName) : base(archiveFormat, dataSourceName)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            m_Stream = stream;
        }

        /// <summary>
        /// Passes no data source name, so DataSourceName stays null.
        /// </summary>
        public StreamBasedArchiveInfo(Stream stream, ArchiveFormat archiveFormat) : this(stream, archiveFormat, null) { }

        /// <summary>
        /// Uses ArchiveFormat.Default, which is Zip.
        /// </summary>
        public StreamBasedArchiveInfo(Stream stream) : this(stream, ArchiveFormat.Default) { }

        public Stream Stream
        {
            get { return m_Stream; }
        }
    }
    #endregion
}
