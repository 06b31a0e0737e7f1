/*
 * Gives read or write access to a zip-format package through the archiving service, compressing
 * each entry separately with zlib deflate. The constructor opens the package stream once. For
 * writing it creates the file if missing and starts a new archive; for reading it retries while
 * the file stays busy. Entries with .xml, .txt, .log or .config extensions use a preset deflate
 * dictionary when IsDictionaryUsed is set. Add and DoOpenStream apply the same rule, so a package
 * must be read with the dictionary settings it was written with. Dispose releases the archive and
 * then the stream beneath it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.Threading;
using Siemens.Automation.Archiving;
using Siemens.Automation.Archiving.Internal;
using Siemens.Automation.Compression;
using Siemens.Automation.FileIO.Private.Access;


namespace Siemens.Automation.FileIO.Private.MetaPackage
{
    internal sealed class MetaPackageImplementation : IMetaPackageAccess, IDisposable
    {
        #region Private

        /// <summary>
        /// The preset dictionary used when the parameter's Dictionary is empty; StringToByteArray
        /// turns it into bytes.
        /// </summary>
        private const string s_DefaultDictionary = "<./>\r\n";

        private readonly string m_PackageFilePath;
        private readonly Siemens.Automation.Archiving.IDirectory m_Package;
        /// <summary>
        /// Set by InitializePackage to the file stream the archive works on, and disposed after the
        /// archive in DisposeMe.
        /// </summary>
        private Stream m_PackageStream;
        private readonly MetaPackageParameter m_PackagingParameter;

        private bool m_Disposed;
        #endregion


        /// <summary>
        /// Creates the target folder when it is missing, before the chained constructor opens the
        /// package at the combined path.
        /// </summary>
        internal MetaPackageImplementation(string absolutePath, string packageName, MetaPackageParameter parameter
            , IDirectoryAccess directoryAccess
            , IFileAccess fileAccess
            )
            :
                this(Path.Combine(CreateDirectoryIfMissing(absolutePath, directoryAccess), packageName), parameter, fileAccess)
        {
        }

        /// <summary>
        /// Static so that it can run inside the constructor chain before the other constructor. It
        /// returns its argument unchanged so it can sit inside Path.Combine.
        /// </summary>
        private static string CreateDirectoryIfMissing(string absolutePath, IDirectoryAccess directoryAccess)
        {
            if (!directoryAccess.DirectoryExists(absolutePath))

            {
                directoryAccess.CreateDirectory(absolutePath);
            }
            return absolutePath;
        }

        /// <summary>
        /// Uppercase extensions, compared with the uppercased entry extension in IsClearTextFile.
        /// </summary>
        readonly string[] m_FileExtensions = new string[]{".XML", ".TXT", ".LOG", ".CONFIG"};

        #region Internal
        internal MetaPackageImplementation(string absolutePackagePath,  MetaPackageParameter parameter, IFileAccess fileAccess)
        {
        
            m_PackageFilePath = absolutePackagePath;

            // A null parameter gives the defaults: password protection and dictionary are on.
            // Without a Password, InitializePackage attaches none, and without a Dictionary the
            // default one applies.
            m_PackagingParameter = parameter ?? new MetaPackageParameter(); // empty by default
            
            IArchivingService archivingService = ArchivingServiceFacade.ArchivingService;
            if (m_PackagingParameter.ForWriting)
            {
               // For writing an empty .mpk should exist
               if (!fileAccess.FileExists(m_PackageFilePath))
                {
                    // An empty file is created first so that OpenWrite has a file to open.
                    fileAccess.CreateFile(m_PackageFilePath);
                }
               m_Package = archivingService.CreateNew( InitializePackage(fileAccess.OpenWrite(m_PackageFilePath) ) );
            }
            else
            {
                #region An outstream is opened once at a time, so we retry while a write process is still working
                //an outstream is opened once at a time, so we have to make some synchronizing mechanism temporarily working up a write process
                const int timeoutTriesMax = 60; //nearly  minute default value
                const int timeoutTriesDurationMilliseconds = 1000; // each second we try to connect to busy out stream once
                // Attempts run with tryCounter 0 through 60 and sleep one second after each
                // failure. That allows up to 61 attempts over about a minute before the last
                // IOException is rethrown, wrapped.
                for (int tryCounter = 0; true; ++tryCounter)
                {
                    try
                    {
                        // Each attempt opens a new file stream. Only IOException leads to a retry;
                        // any other exception leaves the constructor at once.
                        m_Package = archivingService.OpenRead(InitializePackage(fileAccess.OpenRead(m_PackageFilePath)));
                        break;
                    }
                    catch (System.IO.IOException ioe)
                    {
                        if (tryCounter >= timeoutTriesMax)
                        {
                            throw new System.IO.IOException("Could not open stream to the file:" + m_PackageFilePath, ioe);
                        }
                        System.Threading.Thread.Sleep(timeoutTriesDurationMilliseconds);
                    }
                }
                #endregion
            }
        }

        #endregion

        #region Destructor / IDisposable
        ~MetaPackageImplementation()
        {
            DisposeMe();
        }

        void IDisposable.Dispose()
        {
            DisposeMe();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// m_Disposed lets the finalizer and Dispose run the cleanup only once. The archive is
        /// disposed before the stream it reads or writes.
        /// </summary>
        private void DisposeMe()
        {
            if (m_Disposed)
            {
                return;
            }
            // Either is null when the constructor failed before it was set; the finalizer still runs.
            ((IDisposable)m_Package)?.Dispose();
            m_PackageStream?.Dispose();
            m_Disposed = true;
        }
        #endregion

        #region IMetaPackageAccess

        #region Properties

        string IMetaPackageAccess.PackageFilePath
        {
            get { return m_PackageFilePath; }
        }

        #endregion

        bool IMetaPackageAccess.Exists(string fileName)
        {
            // A linear scan over the entry names that ignores case; GetFiles throws after
            // disposal.
            foreach (string zippedFileName in GetFiles())
            {
                if (string.Compare(fileName, zippedFileName, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        IList<string> IMetaPackageAccess.GetFiles()
        {
            return GetFiles(); //beide gleichen Inhalts (IList<>    und  string[])
        }

        IDictionary<string, ZipArchivedFileInfo> IMetaPackageAccess.GetFilePositions()
        {
            if (m_Disposed)
            {
                throw new InvalidOperationException("MetaPackageReader is closed");
            }
            // Copies the extractor's positions into a new dictionary. The cast needs the package
            // object to implement IZipExtractor, and a duplicate key would make Add throw.
            IDictionary<string, ZipArchivedFileInfo> result = new Dictionary<string, ZipArchivedFileInfo>();

            foreach (var K in ((IZipExtractor)m_Package).GetFileInfos())
            {
                result.Add(K.Key, K.Value);
            }

            return result;
        }

        ReadableMetaPackageStream IMetaPackageAccess.OpenStream(string fileName)
        {

            // The lambda delays the entry lookup until DoOpenStream has checked for disposal.
            return DoOpenStream(fileName, () => m_Package.GetFile(fileName));
            
        }

        ReadableMetaPackageStream IMetaPackageAccess.OpenStream(string fileName, ZipArchivedFileInfo position)
        {
            // Opens the entry by a position from GetFilePositions instead of by name; the name
            // still decides whether the dictionary applies.
            return DoOpenStream(fileName, () => ((IZipExtractor)m_Package).GetFile(position));
        }

        void IMetaPackageAccess.Add(string fileName, Stream stream)
        {
            if (m_Disposed)
            {
                throw new InvalidOperationException("MetaPackageReader is closed");
            }

            // IsClearTextFile throws for a name without an extension, so such names fail before
            // any entry is created.
            Func<Stream, ZlibDeflateStream> createStreamSnippet;

            // Zip entries of text format files (like .xml) can be compressed more efficiently
            // if the ASCII dictionary is used
            if (!IsClearTextFile(fileName) || !m_PackagingParameter.IsDictionaryUsed)
            {
                createStreamSnippet = (partStream) =>
                                          {
                                              return new ZlibDeflateStream(partStream,
                                                  CompressionMode.Compress);
                                          };
            }
            else
            {
                createStreamSnippet = (partStream) =>
                                          {
                                              return new ZlibDeflateStream(partStream,
                                                  CompressionMode.Compress,
                                                  new ZlibDeflateDictionary(StringToByteArray(string.IsNullOrEmpty(m_PackagingParameter.Dictionary) ? s_DefaultDictionary : m_PackagingParameter.Dictionary)));
                                          };
            }

            // The nested usings dispose the deflate stream first, then the entry stream, then the
            // entry. Whatever the deflate stream writes on disposal therefore reaches the entry
            // before it is closed.
            using (Siemens.Automation.Archiving.IWriteableFile partStream = ((Siemens.Automation.Archiving.IWriteableDirectory)m_Package).CreateFile(fileName))
            {
                      
                using (Stream localStream =  partStream.OpenWrite())
                {
                    using (ZlibDeflateStream zlibStream = createStreamSnippet(localStream))
                    {
                        // Copies from the caller's stream, starting at its current position, in 32
                        // KB chunks; the caller keeps ownership of stream.
                        stream.CopyTo(zlibStream, 32768);
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// This method is
        /// - Reading a stream from an entry of m_Package
        /// - handled ZlibDeflate in the correct way
        /// - shortened by an common 'encapsulation'
        /// </summary>
        private ReadableMetaPackageStream DoOpenStream(string entryName, Func<Siemens.Automation.Archiving.IFile> createFile)
        {
            if (m_Disposed)
            {
                throw new InvalidOperationException("MetaPackageReader is closed");
            }

            // The entry stream goes into the deflate stream and, through it, into the returned
            // wrapper. Disposing the wrapper disposes the deflate stream.
            Stream partStream = createFile().OpenRead();

            Stream zlibStream;
            if (IsClearTextFile(entryName) && m_PackagingParameter.IsDictionaryUsed)
            {
                zlibStream = new ZlibDeflateStream(partStream,
                    CompressionMode.Decompress,
                    new ZlibDeflateDictionary(StringToByteArray(string.IsNullOrEmpty(m_PackagingParameter.Dictionary) ? s_DefaultDictionary : m_PackagingParameter.Dictionary)));
            }
            else
            {
                zlibStream = new ZlibDeflateStream(partStream, CompressionMode.Decompress);
            }
            // The wrapper always reports IsClearText as false.
            return new ReadableMetaPackageStream(zlibStream, /* ClearText */ false);
        }



        private ArchiveInfo InitializePackage(Stream packageStream)
        {
            m_PackageStream = packageStream;
            // Records the stream for disposal and describes it as a zip archive. A password is
            // attached only when protection is on and a password is set.
            var result = new StreamBasedArchiveInfo(m_PackageStream, ArchiveFormat.Zip)
                             {
                                 CompressionOption = CompressionOption.AlgorithmSpecific
                             };
            if (m_PackagingParameter.IsPasswordProtected && !string.IsNullOrEmpty(m_PackagingParameter.Password))
            {
                var securePassword = new SecureString();
                var password = m_PackagingParameter.Password;
                // The password is copied character by character into a SecureString, which is made
                // read-only before it is attached.
                for (int i = 0; i < password.Length; i++)
                {
                    char ch = password[i];
                    securePassword.AppendChar(ch);
                }
                securePassword.MakeReadOnly();


                result.Password = securePassword;
            }
            return result;
        }

        /// <exception cref="InvalidOperationException">The method was called after the package was been disposed.</exception>
        private string[] GetFiles()
        {
            if (m_Disposed)
            {
                throw new InvalidOperationException("MetaPackageReader is closed");
            }

            // Copies the entry names into an array, so callers get a snapshot.
            IList<string> _Entries = new List<string>();
            foreach (var entry in m_Package.GetFiles())
            {
                _Entries.Add(entry.Name);
            }
            var result = new string[_Entries.Count];
            _Entries.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Each character is cast to a byte, keeping only its low 8 bits. The default dictionary's
        /// six ASCII characters map to six bytes of the same values.
        /// </summary>
        private static byte[] StringToByteArray(string dictionary)
        {
            int count = dictionary.Length;
            byte[] ByteArray = new byte[count];

            for (int i = 0 ; i < count ; i++)
            {
                ByteArray[i] = (byte)dictionary[i];
            }

            return ByteArray;
        }

        private bool IsClearTextFile(string entryName)
        {
            // Example: Data.Xml gives .XML and matches, while image.png does not. A name with no
            // extension throws, and Add and DoOpenStream let that exception propagate.
            var extension = Path.GetExtension(entryName);
            if (String.IsNullOrEmpty(extension))
            {
                throw new InvalidOperationException("The file extension could not be determined.");
            }

            string upperCaseExtension = extension.ToUpperInvariant();

            foreach (string fileExtension in m_FileExtensions)
            {
                if (String.Equals(upperCaseExtension, fileExtension, StringComparison.InvariantCulture))
                {
                    return true;
                }
            }

            return false;
        }

        public override string ToString()
        {
            return string.Format("PackagingImplementation(PackageFilePath={0})", m_PackageFilePath);
        }

    }
}
