 /*
  * Opens a ZIP-format package through the archiving service, either over a stream the caller
  * supplies or from a file path. Its entries are exposed as zlib deflate streams, with a preset
  * dictionary for clear-text extensions when the parameters enable one. Every constructor ends by
  * building an open-archive strategy and running it through GetOrRetry, which repeats attempts
  * that fail with IOException. For the path constructor, the stream itself also comes from a
  * retrying file strategy. m_PackageStreamAdapter records the stream that was opened, so the
  * constructor's failure path and Dispose can close it. m_Package is the archive object that the
  * read, list and add calls need, and after Dispose those calls throw.
  */
 using System;
 using System.IO;
 using System.Security;
 using System.IO.Compression;
 using Siemens.Automation.Archiving;
 using Siemens.Automation.Archiving.Internal;
 using Siemens.Automation.ComponentContracts;
 using Siemens.Automation.Compression;
 using Siemens.Automation.Utilities.IO;
using ArchivingServiceFacade = Siemens.Automation.Archiving.ArchivingServiceFacade;

 namespace Siemens.Automation.Utilities.PackagingService
 {
     [PublicUse]
    /// <summary>
    /// This class allows the client to open a whole package for processing, making it possible 
    /// to unify the processing of small data packages, like system protocol drops and large download or upload packages.
    /// <remarks>This is an abstract class and can't be instantiated.
    /// </remarks>
   /// </summary>
   public abstract class PackagingImplementationBase : IDisposable
    {
        /// <summary>
        /// Used with s_TimeoutBetweenAttempts: GetOrRetry makes up to 60 calls and sleeps 100 ms
        /// after each IOException. An open that keeps failing therefore gives up after about 6
        /// seconds of sleeping for each retried operation.
        /// </summary>
        private const int s_AttemptsLimit = 60;
        private const int s_TimeoutBetweenAttempts = 100;
        /// <summary>
        /// Fallback preset dictionary on both the write and read side, used when dictionaries are
        /// enabled but Dictionary is null or empty.
        /// </summary>
        private const string s_DefaultDictionary = "<./>\r\n";
        private readonly string m_PackageFilePath;
        /// <summary>
        /// Holds the caller's stream or null at first. GetArchiveInfo overwrites it with the stream
        /// actually handed to the archive, and Dispose closes whatever it holds at that point.
        /// </summary>
        private readonly IValueAdapter<Stream> m_PackageStreamAdapter;
        private readonly IDirectory m_Package;
        private readonly PackagingParameterBase m_PackagingParameters;
        /// <summary>
        /// Set only by the path constructor; Dispose invalidates it.
        /// </summary>
        private readonly IFileSystemCache m_FileSystemCache;
        private bool m_Disposed;
        
        /// <summary>
        /// An operation run by GetOrRetry. Get is retried on IOException, and the message and
        /// DataSourceName go into the PackagingException thrown after the last attempt.
        /// </summary>
        internal interface IGetOrRetryStrategy<out T>
        {
            T Get();
            string CreateExceptionMessage();

            string DataSourceName
            {
                get;
            }
        }

        /// <summary>
        /// Stream-based construction with no file path, so DataSourceName and PackageFilePath are
        /// null.
        /// </summary>
        internal PackagingImplementationBase(Stream packagingStream, PackagingParameterBase parameters, FileAccess access)
            :this(null, packagingStream, parameters, access)
        {
        }

        /// <summary>
        /// Write mode is chosen when access includes the Write flag (Write or ReadWrite); Read
        /// alone opens the archive for reading.
        /// </summary>
        internal PackagingImplementationBase(string absolutePackagePath, Stream packagingStream, PackagingParameterBase parameters, FileAccess access)
            : this(absolutePackagePath, packagingStream, parameters, CreateOpenArchiveStrategyProvider(access))
        {
        }

        internal PackagingImplementationBase(string absolutePackagePath, Stream packagingStream, PackagingParameterBase parameters, IOpenArchiveStrategyProvider openArchiveStrategyProvider)
            : this(absolutePackagePath, parameters)
        {
            m_PackageStreamAdapter = new SimpleValueAdapter<Stream>(packagingStream);

            // The given stream is returned as is on every archive attempt, so all retries use the
            // same stream object.
            var streamProvider = new ConstantStreamProvider(packagingStream);
            var archiveStrategy = openArchiveStrategyProvider.GetOpenArchiveStrategy(streamProvider, absolutePackagePath, parameters, m_PackageStreamAdapter);
            m_Package = GetOrRetry(archiveStrategy);
        }

        internal PackagingImplementationBase(string absolutePackagePath, PackagingParameterBase parameters, IOpenArchiveStrategyProvider openArchiveStrategyProvider, IFileSystemCache cache)
            : this(absolutePackagePath, parameters)
        {
            m_PackageStreamAdapter = new SimpleValueAdapter<Stream>(null);
            m_FileSystemCache = cache;

            // If opening fails after a stream was obtained, the stream recorded in the adapter is
            // closed before rethrowing, because the caller never receives an object to dispose.
            try
            {
                // Retries are nested: each archive attempt asks RobustStreamProvider for a stream,
                // and that provider retries the file open up to 60 times by itself.
                var streamProvider = new RobustStreamProvider(openArchiveStrategyProvider.GetOpenFileStrategy(absolutePackagePath));
                var archiveStrategy = openArchiveStrategyProvider.GetOpenArchiveStrategy(streamProvider, absolutePackagePath, parameters, m_PackageStreamAdapter);
                m_Package = GetOrRetry(archiveStrategy);
            }
            catch
            {
                m_PackageStreamAdapter.GetValue()?.Dispose();
                throw;
            }
        }

        private PackagingImplementationBase(string absolutePackagePath, PackagingParameterBase parameters)
        {
            m_PackageFilePath = absolutePackagePath;
            m_PackagingParameters = parameters;
        }

        ~PackagingImplementationBase()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The body runs only once. m_Package is disposed on both the Dispose and finalizer paths,
        /// while the stream and the cache are only touched when disposing is true. The archive
        /// object is disposed before its underlying stream.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                m_Package?.Dispose();
                if (disposing)
                {
                    m_PackageStreamAdapter.GetValue()?.Dispose();
                    m_FileSystemCache?.Invalidate();
                }
                m_Disposed = true;
            }
        }

        internal string PackageFilePath => m_PackageFilePath;

        internal UtilityStream OpenStream(string entryName)
        {
            // Passes null as the package to UtilityStream, whereas the Reference variants pass
            // this instance.
            return CreateUtilityStream(null, DoOpenStream(entryName));
        }

        internal UtilityStream OpenStreamReferencePackage(string entryName)
        {
            return CreateUtilityStream(this, DoOpenStream(entryName));
        }

        internal UtilityStream OpenStreamReferencePackageWithPosition(string entryName, ZipArchivedFileInfo p)
        {
            ThrowIfDisposed();
            // The archive object must implement IZipExtractor, or the cast throws
            // InvalidCastException. p comes from GetFilesWithPositions.
            var part = ((IZipExtractor)m_Package).GetFile(p);
            return CreateUtilityStream(this, CreateDecompressionStream(part, entryName));
        }

        /// <summary>
        /// Both names are upper-cased with the invariant culture and compared ordinally, so
        /// "Data.XML" matches an entry named "data.xml". Each call scans the full entry list, and
        /// after Dispose it throws through GetFiles.
        /// </summary>
        internal bool Exists(string entryName)
        {
            var hasEntry = false;
            var upperEntryName = entryName.ToUpperInvariant();
            foreach (var t in GetFiles(null))
            {
                if (0 != string.CompareOrdinal(upperEntryName, t.ToUpperInvariant()))
                {
                    continue;
                }
                hasEntry = true;
                break;
            }
            return hasEntry;
        }

        internal void AddFile(string filename, Stream stream)
        {
            ThrowIfDisposed();
            // The dictionary is null unless the name has a clear-text extension and dictionaries
            // are enabled. Reading the entry later needs the same dictionary, which
            // CreateDecompressionStream derives from the same parameters.
            var dictionary = CreateDeflateDictionary(filename);
            InitializeDeflateStream(stream, filename, dictionary);
        }

        internal System.Collections.Generic.IList<string> GetFiles()
        {
            return GetFiles(null);
        }

        internal string[] GetFiles(string filter)
        {
            ThrowIfDisposed();
            var list = new System.Collections.Generic.List<string>();
            // The filter is compared with Path.GetExtension, so it must include the dot and match
            // case: ".xml" selects "a\b.xml" but not "b.XML". A null filter selects every entry.
            foreach (var file in m_Package.GetFiles())
            {
                var name = file.Name;
                if (IsFilterMatching(filter, name))
                {
                    list.Add(name);
                }
            }
            return list.ToArray();
        }

        internal System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, ZipArchivedFileInfo>> GetFilesWithPositions(string filter)
        {
            // This is an iterator, so the disposed check and the cast run on the first MoveNext,
            // not when the method is called.
            ThrowIfDisposed();
            var readArchivedFileInfo = ((IZipExtractor)m_Package).GetFileInfos();
            foreach (var kv in readArchivedFileInfo)
            {
                if (IsFilterMatching(filter, kv.Key))
                {
                    yield return kv;
                }
            }
        }

        public override string ToString()
        {
            return "PackagingImplementation(PackageFilePath=" + m_PackageFilePath + ")";
        }

        private sealed class OpenReadOnlyFileStrategy: IGetOrRetryStrategy<Stream>
        {
            private readonly string m_AbsolutePackagePath;

            public OpenReadOnlyFileStrategy(string absolutePackagePath)
            {
                m_AbsolutePackagePath = absolutePackagePath;
            }

            Stream IGetOrRetryStrategy<Stream>.Get()
            {
                // File.OpenRead opens the file with read sharing. An IOException, such as a
                // sharing violation, is retried by GetOrRetry.
                return File.OpenRead(m_AbsolutePackagePath);
            }

            string IGetOrRetryStrategy<Stream>.CreateExceptionMessage()
            {
                return $"Could not open file '{m_AbsolutePackagePath}' for reading";
            }

            public string DataSourceName => m_AbsolutePackagePath;
        }

        private sealed class OpenReadWriteFileStrategy: IGetOrRetryStrategy<Stream>
        {
            private readonly string m_AbsolutePackagePath;

            public OpenReadWriteFileStrategy(string absolutePackagePath)
            {
                m_AbsolutePackagePath = absolutePackagePath;
            }

            Stream IGetOrRetryStrategy<Stream>.Get()
            {
                // Creates the file when it is missing; otherwise opens the existing file
                // read-write without truncating it.
                return !File.Exists(m_AbsolutePackagePath) 
                    ? File.Create(m_AbsolutePackagePath) 
                    : File.Open(m_AbsolutePackagePath, FileMode.Open, FileAccess.ReadWrite);
            }

            string IGetOrRetryStrategy<Stream>.CreateExceptionMessage()
            {
                return $"Could not open file '{m_AbsolutePackagePath}' for writing";
            }

            public string DataSourceName => m_AbsolutePackagePath;
        }

        private abstract class OpenArchiveStrategyBase : IGetOrRetryStrategy<IDirectory>
        {
            private readonly IValueProvider<Stream> m_PackageStreamProvider;
            private readonly string m_AbsolutePackagePath;
            private readonly SecureString m_Password;
            private readonly IValueAdapter<Stream> m_StreamAdapter;

            protected abstract IDirectory Get();
            protected abstract string CreateExceptionMessage();

            /// <summary>
            /// The password is copied into a read-only SecureString only when IsPasswordProtected
            /// is true and Password is non-empty. Otherwise m_Password stays null, and ArchiveInfo
            /// gets a null Password.
            /// </summary>
            protected OpenArchiveStrategyBase(IValueProvider<Stream> packageStreamProvider, string absolutePackagePath, PackagingParameterBase parameters, IValueAdapter<Stream> streamAdapter)
            {
                m_PackageStreamProvider = packageStreamProvider;
                m_AbsolutePackagePath = absolutePackagePath;
                m_StreamAdapter = streamAdapter;
                if (parameters != null && parameters.IsPasswordProtected)
                {
                    var str = parameters.Password;
                    if (!string.IsNullOrEmpty(str))
                    {
                        var ss = new SecureString();
                        foreach (char c in str)
                        {
                            ss.AppendChar(c);
                        }
                        ss.MakeReadOnly();
                        m_Password = ss;
                    }
                }
            }

            /// <summary>
            /// Pulls a stream from the provider on every call, so each retry of Get may open a new
            /// stream. The stream is recorded in the adapter before the archive description is
            /// built.
            /// </summary>
            protected ArchiveInfo GetArchiveInfo()
            {
                var stream = m_PackageStreamProvider.GetValue();
                m_StreamAdapter.SetValue(stream);

                var info = new StreamBasedArchiveInfo(stream, ArchiveFormat.Zip, m_AbsolutePackagePath)
                {
                    CompressionOption = CompressionOption.Breakable,
                    Password = m_Password
                };

                return info;
            }

            IDirectory IGetOrRetryStrategy<IDirectory >.Get()
            {
                return Get();
            }

            string IGetOrRetryStrategy<IDirectory>.CreateExceptionMessage()
            {
                return CreateExceptionMessage();
            }

            string IGetOrRetryStrategy<IDirectory>.DataSourceName => m_AbsolutePackagePath;

            protected string AbsolutePackagePath => m_AbsolutePackagePath;
        }

        private sealed class OpenArchiveForReadingStrategy : OpenArchiveStrategyBase
        {
            public OpenArchiveForReadingStrategy(IValueProvider<Stream> packageStreamProvider, string absolutePackagePath, PackagingParameterBase parameters, IValueAdapter<Stream> streamAdapter)
                : base(packageStreamProvider, absolutePackagePath, parameters, streamAdapter)
            {
            }

            protected override IDirectory Get()
            {
                return ArchivingServiceFacade.ArchivingService.OpenRead(GetArchiveInfo());
            }

            protected override string CreateExceptionMessage()
            {
                return $"Could not open MPK archive '{AbsolutePackagePath}' for reading.";
            }
        }

        private sealed class OpenArchiveForWritingStrategy : OpenArchiveStrategyBase
        {
            public OpenArchiveForWritingStrategy(IValueProvider<Stream> packageStreamProvider, string absolutePackagePath, PackagingParameterBase parameters, IValueAdapter<Stream> streamAdapter)
                : base(packageStreamProvider, absolutePackagePath, parameters, streamAdapter)
            {
            }

            protected override IDirectory Get()
            {
                return ArchivingServiceFacade.ArchivingService.CreateNew(GetArchiveInfo());
            }

            protected override string CreateExceptionMessage()
            {
                return $"Could not open MPK archive '{AbsolutePackagePath}' for writing.";
            }
        }

        /// <summary>
        /// Returns the same stream on every call, with no retry involved.
        /// </summary>
        private sealed class ConstantStreamProvider : IValueProvider<Stream>
        {
            private readonly Stream m_Stream;

            public ConstantStreamProvider(Stream stream)
            {
                m_Stream = stream;
            }

            Stream IValueProvider<Stream>.GetValue()
            {
                return m_Stream;
            }
        }

        /// <summary>
        /// Each GetValue runs the file strategy through GetOrRetry, so a locked file is retried
        /// before the archive layer sees an error.
        /// </summary>
        private sealed class RobustStreamProvider : IValueProvider<Stream>
        {
            private readonly IGetOrRetryStrategy<Stream> m_Strategy;

            public RobustStreamProvider(IGetOrRetryStrategy<Stream> strategy)
            {
                m_Strategy = strategy;
            }

            Stream IValueProvider<Stream>.GetValue()
            {
                return GetOrRetry(m_Strategy);
            }
        }

        /// <summary>
        /// Pairs a file-open strategy with the matching archive strategy. The writing provider
        /// creates or opens the file read-write and creates a new archive. The reading provider
        /// opens the file read-only and opens the existing archive.
        /// </summary>
        internal interface IOpenArchiveStrategyProvider
        {
            IGetOrRetryStrategy<Stream> GetOpenFileStrategy(string absolutePackagePath);
            IGetOrRetryStrategy<IDirectory> GetOpenArchiveStrategy(IValueProvider<Stream> packageStreamProvider, string absolutePackagePath, PackagingParameterBase parameters, IValueAdapter<Stream> streamAdapter);
        }

        internal sealed class OpenArchiveForWritingStrategyProvider : IOpenArchiveStrategyProvider
        {
            IGetOrRetryStrategy<Stream> IOpenArchiveStrategyProvider.GetOpenFileStrategy(string absolutePackagePath)
            {
                return new OpenReadWriteFileStrategy(absolutePackagePath);
            }

            IGetOrRetryStrategy<IDirectory> IOpenArchiveStrategyProvider.GetOpenArchiveStrategy(IValueProvider<Stream> packageStreamProvider, string absolutePackagePath, PackagingParameterBase parameters, IValueAdapter<Stream> streamAdapter)
            {
                return new OpenArchiveForWritingStrategy(packageStreamProvider, absolutePackagePath, parameters, streamAdapter);
            }
        }

        internal sealed class OpenArchiveForReadingStrategyProvider : IOpenArchiveStrategyProvider
        {
            IGetOrRetryStrategy<Stream> IOpenArchiveStrategyProvider.GetOpenFileStrategy(string absolutePackagePath)
            {
                return new OpenReadOnlyFileStrategy(absolutePackagePath);
            }

            IGetOrRetryStrategy<IDirectory> IOpenArchiveStrategyProvider.GetOpenArchiveStrategy(IValueProvider<Stream> packageStreamProvider, string absolutePackagePath, PackagingParameterBase parameters, IValueAdapter<Stream> streamAdapter)
            {
                return new OpenArchiveForReadingStrategy(packageStreamProvider, absolutePackagePath, parameters, streamAdapter);
            }
        }

        private static IOpenArchiveStrategyProvider CreateOpenArchiveStrategyProvider(FileAccess access)
        {
            if ((access & FileAccess.Write) != 0)
            {
                return new OpenArchiveForWritingStrategyProvider();
            }

            return new OpenArchiveForReadingStrategyProvider();
        }

        /// <summary>
        /// Trace: v starts at 1 and rises after each IOException, and the loop runs while v &lt;=
        /// 60. Get is therefore called at most 60 times, and the sleep also follows the final
        /// failure. Other exception types pass straight through, and the last IOException becomes
        /// the inner exception.
        /// </summary>
        private static T GetOrRetry<T>(IGetOrRetryStrategy<T> getWithRetryStrategy)
        {
            Exception e;
            var v = 1;
            do
            {
                try
                {
                    return getWithRetryStrategy.Get();
                }
                catch (IOException ioexception)
                {
                    e = ioexception;
                    v = v + 1;
                    System.Threading.Thread.Sleep(s_TimeoutBetweenAttempts);
                }
            } while (v <= s_AttemptsLimit);
            throw new PackagingException(getWithRetryStrategy.CreateExceptionMessage(), e)
            {
                PackageFileName = getWithRetryStrategy.DataSourceName
            };
        }

        private ZlibDeflateDictionary CreateDeflateDictionary(string filename)
        {
            // IsClearTextFile is evaluated first, so a name without an extension throws
            // InvalidOperationException even when dictionaries are disabled.
            if(!IsClearTextFile(filename) || !m_PackagingParameters.IsDictionaryUsed)
            {
                return null;
            }
            var str = m_PackagingParameters.Dictionary;
            if (string.IsNullOrEmpty(str))
            {
                str = s_DefaultDictionary;
            }
            return new ZlibDeflateDictionary(StringToByteArray(str));
        }

        private void InitializeDeflateStream(Stream stream, string filename, ZlibDeflateDictionary dictionary)
        {
            var writeableDirectory = (IWriteableDirectory)m_Package;
            IWriteableFile file;
            try
            {
                file = writeableDirectory.CreateFile(filename);
            }
            catch (DuplicateDirectoryElementNameException exception)
            {
                // Adding a second file with the same name is reported as a PackagingException that
                // carries the package path.
                throw new PackagingException("Failed to add file " + filename + " to the package " + m_PackageFilePath, exception)
                {
                    PackageFileName = m_PackageFilePath
                };
            }
            // Copies the caller's stream in 32 KB chunks from its current position to its end; the
            // source is neither rewound nor closed here. The inner using ends first, so the
            // deflate stream is disposed before the entry stream it writes into.
            var buffer = new byte[32768];
            using (var fileStream = file.OpenWrite())
            {
                using (var deflateStream = new ZlibDeflateStream(fileStream, CompressionMode.Compress, dictionary))
                {
                    while (true)
                    {
                        var n = stream.Read(buffer, 0, 32768);
                        if (0 == n)
                        {
                            break;
                        }
                        deflateStream.Write(buffer, 0, n);
                    }
                }
            }
        }

        private Stream DoOpenStream(string entryName)
        {
            ThrowIfDisposed();
            return CreateDecompressionStream(m_Package.GetFile(entryName), entryName);
        }

        private Stream CreateDecompressionStream(IFile part, string entryName)
        {
            var fileStream = part.OpenRead();
            // Mirrors CreateDeflateDictionary with the same extension test, the same enable flag
            // and the same default fallback, so entries written with a dictionary are read with
            // the same bytes.
            if (IsClearTextFile(entryName) && m_PackagingParameters.IsDictionaryUsed)
            {
                return new ZlibDeflateStream(fileStream, CompressionMode.Decompress, new ZlibDeflateDictionary(
                    StringToByteArray(string.IsNullOrEmpty(m_PackagingParameters.Dictionary) ? s_DefaultDictionary : m_PackagingParameters.Dictionary)));
            }
            return new ZlibDeflateStream(fileStream, CompressionMode.Decompress);
        }

        private static UtilityStream CreateUtilityStream(PackagingImplementationBase packaging, Stream stream)
        {
            return new UtilityStream(packaging, stream, false);
        }

        private static bool IsFilterMatching(string filter, string file)
        {
            return filter == null || 0 == string.CompareOrdinal(filter, Path.GetExtension(file));
        }

        private static byte[] StringToByteArray(string dictionary)
        {
            var length = dictionary.Length;
            var result = new byte[length];
            for (var i = 0; i < length; i++)
            {
                // Each char keeps only its low 8 bits: '<' (0x3C) stays 0x3C, while U+0100 becomes
                // 0x00. The 6-char default dictionary yields 6 bytes.
                result[i] = (byte) dictionary[i];
            }
            return result;
        }

        /// <summary>
        /// The entries are upper-case and are matched against the upper-cased extension, so ".Xml"
        /// and ".log" also qualify.
        /// </summary>
        private static readonly string[] s_ClearTextFileExtensions = {".XML", ".TXT", ".LOG", ".CONFIG" };

        private static bool IsClearTextFile(string entryName)
        {
            var extension = Path.GetExtension(entryName);
            if (string.IsNullOrEmpty(extension))
            {
                // Names without any extension are rejected here, so AddFile and opening such an
                // entry both throw.
                throw new InvalidOperationException("The file extension could not be determined.");
            }
            var upperCase = extension.ToUpperInvariant();
            foreach (var item in s_ClearTextFileExtensions)
            {
                if (0 == string.CompareOrdinal(upperCase, item))
                {
                    return true;
                }
            }
            return false;
        }

        private void ThrowIfDisposed()
        {
            if (m_Disposed)
            {
                throw new InvalidOperationException("MetaPackageReader is closed");
            }
        }
    }
}
