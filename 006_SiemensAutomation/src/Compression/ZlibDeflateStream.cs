using System;
using System.IO;
using System.IO.Compression;
using Siemens.Automation.ServiceLocator;

namespace Siemens.Automation.Compression
{
    /// <summary>
    /// Stream for zlib compression/decompression. 
    /// </summary>
    /// <example>
    /// Compressing a memory stream with zlib and decompressing it afterwards:
    /// <code language="cs">
    /// using (MemoryStream memoryStream = new MemoryStream())
    /// {
    ///     using(ZlibDeflateStream compressedStream = 
    ///             new ZlibDeflateStream(memoryStream, CompressionMode.Compress))
    ///     using(MemoryStream uncompressedStream = new MemoryStream())
    ///     {
    ///         // Write data into uncompressedStream ..
    ///
    ///         // Copy uncompressed data into compressedStream.
    ///         uncompressedStream.WriteTo(compressedStream);
    ///     }
    ///     // Stream memoryStream now contains the zlib-compressed content of uncompressedStream.
    ///
    ///     using (ZlibDeflateStream uncompressedStream = 
    ///             new ZlibDeflateStream(memoryStream, CompressionMode.Decompress))
    ///     // Read uncompressed data from uncompressedStream ..
    /// }
    /// </code>
    /// </example>
    public sealed class ZlibDeflateStream : Stream
    {
        /// <summary>
        /// Level used when a constructor takes none: 5 on the zlib 0 to 9 scale. It only matters
        /// when compressing.
        /// </summary>
        private const CompressionLevel s_DefaultLevel = CompressionLevel.TimeSizeBalanced;
        /// <summary>
        /// Engine used when none is given; Zlib is the only value of CompressionEngine.
        /// </summary>
        private const CompressionEngine s_DefaultEngine = CompressionEngine.Zlib;
        /// <summary>
        /// Typed as the abstract base, so this class only forwards to it. The concrete core is
        /// created in the constructor.
        /// </summary>
        private readonly StreamBasedStream m_ZlibDeflateStreamCore;

        /// <summary>
        /// Gets an underlying stream.
        /// </summary>
        public Stream BaseStream
        {
            get { return m_ZlibDeflateStreamCore.BaseStream; }
        }

        /// <summary>
        ///  Initializes a new instance of the <see cref="ZlibDeflateStream"/> class.
        /// </summary>
        /// <param name="stream">The stream to read or write to.</param>
        /// <param name="mode">The compression/decompression behavior.</param>
        public ZlibDeflateStream(Stream stream, CompressionMode mode)
            : this(stream, mode, null, true, s_DefaultLevel, s_DefaultEngine)
        { }

        /// <summary>
        ///  Initializes a new instance of the <see cref="ZlibDeflateStream"/> class.
        /// </summary>
        /// <param name="stream">The stream to read or write to.</param>
        /// <param name="mode">The compression/decompression behavior.</param>
        /// <param name="leaveOpen">Specifies whether the stream is to be kept open.</param>
        public ZlibDeflateStream(Stream stream, CompressionMode mode, bool leaveOpen)
            : this(stream, mode, null, leaveOpen, s_DefaultLevel, s_DefaultEngine)
        { }

        /// <summary>
        ///  Initializes a new instance of the <see cref="ZlibDeflateStream"/> class.
        /// </summary>
        /// <param name="stream">The stream to read or write to.</param>
        /// <param name="mode">The compression/decompression behavior.</param>
        /// <param name="dictionary">The dictionary used to seed the compression, or null.</param>
        public ZlibDeflateStream(Stream stream, CompressionMode mode, ZlibDeflateDictionary dictionary)
            : this(stream, mode, dictionary, true, s_DefaultLevel, s_DefaultEngine)
        { }

        /// <summary>
        ///  Initializes a new instance of the <see cref="ZlibDeflateStream"/> class.
        /// </summary>
        /// <param name="stream">The stream to read or write to.</param>
        /// <param name="mode">The compression/decompression behavior.</param>
        /// <param name="dictionary">The dictionary used to seed the compression, or null.</param>
        /// <param name="leaveOpen">Specifies whether the stream is to be kept open.</param>
        public ZlibDeflateStream(Stream stream, CompressionMode mode, ZlibDeflateDictionary dictionary, bool leaveOpen)
            : this(stream, mode, dictionary, leaveOpen, s_DefaultLevel, s_DefaultEngine)
        { }

        /// <summary>
        ///  Initializes a new instance of the <see cref="ZlibDeflateStream"/> class.
        /// </summary>
        /// <param name="stream">The stream to read or write to.</param> 
        /// <param name="mode">The compression/decompression behavior.</param>
        /// <param name="leaveOpen">Specifies whether the stream is to be kept open.</param>
        /// <param name="compressionLevel">The compression level used for compression (is not used for decompression).</param>
        public ZlibDeflateStream(Stream stream, CompressionMode mode, bool leaveOpen, CompressionLevel compressionLevel)
            : this(stream, mode, null, leaveOpen, compressionLevel, s_DefaultEngine) 
        { }

        /// <summary>
        ///  Initializes a new instance of the <see cref="ZlibDeflateStream"/> class.
        /// </summary>
        /// <param name="stream">The stream to read or write to.</param>
        /// <param name="mode">The compression/decompression behavior.</param>
        /// <param name="engine">The compression engine to use for (de)compression.</param>
        public ZlibDeflateStream(Stream stream, CompressionMode mode, CompressionEngine engine)
            : this(stream, mode, null, true, s_DefaultLevel, engine)
        { }

        /// <summary>
        ///  Initializes a new instance of the <see cref="ZlibDeflateStream"/> class.
        /// </summary>
        /// <param name="stream">The stream to read or write to.</param>
        /// <param name="mode">The compression/decompression behavior.</param>
        /// <param name="leaveOpen">Specifies whether the stream is to be kept open.</param>
        /// <param name="engine">The compression engine to use for (de)compression.</param>
        public ZlibDeflateStream(Stream stream, CompressionMode mode, bool leaveOpen, CompressionEngine engine)
            : this(stream, mode, null, leaveOpen, s_DefaultLevel, engine)
        { }

        /// <summary>
        ///  Initializes a new instance of the <see cref="ZlibDeflateStream"/> class.
        /// </summary>
        /// <param name="stream">The stream to read or write to.</param>
        /// <param name="mode">The compression/decompression behavior.</param>
        /// <param name="dictionary">The dictionary used to seed the compression, or null.</param>
        /// <param name="engine">The compression engine to use for (de)compression.</param>
        public ZlibDeflateStream(Stream stream, CompressionMode mode, 
                ZlibDeflateDictionary dictionary, CompressionEngine engine)
            : this(stream, mode, dictionary, true, s_DefaultLevel, engine)
        { }

        /// <summary>
        ///  Initializes a new instance of the <see cref="ZlibDeflateStream"/> class.
        /// </summary>
        /// <param name="stream">The stream to read or write to.</param>
        /// <param name="mode">The compression/decompression behavior.</param>
        /// <param name="dictionary">The dictionary used to seed the compression, or null.</param>
        /// <param name="leaveOpen">Specifies whether the stream is to be kept open.</param>
        /// <param name="engine">The compression engine to use for (de)compression.</param>
        public ZlibDeflateStream(Stream stream, CompressionMode mode, 
                ZlibDeflateDictionary dictionary, bool leaveOpen, CompressionEngine engine)
            : this(stream, mode, dictionary, leaveOpen, s_DefaultLevel, engine)
        { }

        /// <summary>
        ///  Initializes a new instance of the <see cref="ZlibDeflateStream"/> class.
        /// </summary>
        /// <param name="stream">The stream to read or write to.</param>
        /// <param name="mode">The compression/decompression behavior.</param>
        /// <param name="leaveOpen">Specifies whether the stream is to be kept open.</param>
        /// <param name="compressionLevel">The compression level used for compression (is not used for decompression).</param>
        /// <param name="engine">The compression engine to use for (de)compression.</param>
        public ZlibDeflateStream(Stream stream, CompressionMode mode, 
                bool leaveOpen, CompressionLevel compressionLevel, CompressionEngine engine)
            : this(stream, mode, null, leaveOpen, compressionLevel, engine)
        { }

        /// <summary>
        ///  Initializes a new instance of the <see cref="ZlibDeflateStream"/> class.
        /// </summary>
        /// <param name="stream">The stream to read or write to.</param>
        /// <param name="mode">The compression/decompression behavior.</param>
        /// <param name="dictionary">The dictionary used to seed the compression, or null.</param>
        /// <param name="compressionLevel">The compression level used for compression (is not used for decompression).</param>
        public ZlibDeflateStream(Stream stream, CompressionMode mode, 
                ZlibDeflateDictionary dictionary, CompressionLevel compressionLevel)
            : this(stream, mode, dictionary, true, compressionLevel, s_DefaultEngine)
        { }

        /// <summary>
        /// All public overloads end here. Where an overload takes no leaveOpen it passes true, so
        /// the caller keeps ownership of stream and must dispose it. The dictionary defaults to
        /// null, the level to TimeSizeBalanced and the engine to Zlib.
        /// </summary>
        private ZlibDeflateStream(Stream stream, CompressionMode mode, ZlibDeflateDictionary dictionary, bool leaveOpen, 
            CompressionLevel compressionLevel, CompressionEngine engine)
        {
            // Only stream is checked here; mode, level and engine reach the factory unchecked.
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // The factory is resolved at runtime by the service locator from the ImplementedBy
            // names on IZlibDeflateStreamFactory, and one is requested for every stream.
            IZlibDeflateStreamFactory zlibDeflateStreamFactory = BasicServiceLocator.CreateInstance<IZlibDeflateStreamFactory>();
            IZlibDeflateStream zlibDeflateStream = zlibDeflateStreamFactory.GetZlibDeflateStream(
                    stream, mode, leaveOpen, compressionLevel, engine);
            // Wrapping applies the dictionary, if any, before this constructor returns, so it
            // always precedes the first Read or Write.
            m_ZlibDeflateStreamCore = new ZlibDeflateStreamCore(zlibDeflateStream, dictionary);
        }

        /// <summary>
        /// Only base cleanup runs on this path. The core has its own finalizer and is not touched
        /// here, since it may already be finalized.
        /// </summary>
        ~ZlibDeflateStream()
        {
            Dispose(false);
        }

        /// <summary>
        /// The core guards against a second disposal, so disposing this stream twice disposes the
        /// implementation once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_ZlibDeflateStreamCore.Dispose();
            }
            base.Dispose(disposing);
        }

        #region System.IO.Stream overrides

        /// <summary>
        /// Forwarded; the implementation decides which direction is available.
        /// </summary>
        public override bool CanRead
        {
            get { return m_ZlibDeflateStreamCore.CanRead; }
        }

        /// <summary>
        /// Compressed data has no random access, so Seek, SetLength, Length and Position all throw
        /// NotSupportedException.
        /// </summary>
        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return m_ZlibDeflateStreamCore.CanWrite; }
        }

        public override long Length
        {
            get { throw new NotSupportedException("The property Length is not supported."); }
        }

        public override long Position
        {
            get { throw new NotSupportedException("The property Position is not supported."); }
            set { throw new NotSupportedException("The property Position is not supported."); }
        }

        /// <summary>
        /// Only synchronous Read and Write are offered; all Begin and End methods throw.
        /// </summary>
        public override IAsyncResult BeginRead(
            byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            throw new NotSupportedException("The method BeginRead is not supported.");
        }

        public override IAsyncResult BeginWrite(
            byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            throw new NotSupportedException("The method BeginWrite is not supported.");
        }

        public override int EndRead(IAsyncResult asyncResult)
        {
            throw new NotSupportedException("The method EndRead is not supported.");
        }

        public override void EndWrite(IAsyncResult asyncResult)
        {
            throw new NotSupportedException("The method EndWrite is not supported.");
        }

        public override void Flush()
        {
            // Flushing is a no-op because we cannot write a sync-flush marker and later continue to 
            // write compressed data, so using the Flush() method to write sync-flush markers is not allowed.
        }

        /// <summary>
        /// Returns whatever the implementation returns. Buffer, offset and count are not validated
        /// at this layer.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            return m_ZlibDeflateStreamCore.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException("The method Seek() is not supported.");
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException("The method SetLength() is not supported.");
        }

        /// <summary>
        /// Compressed output reaches the base stream as the implementation produces it; Flush does
        /// not force it out.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            m_ZlibDeflateStreamCore.Write(buffer, offset, count);
        }

        #endregion
    }
}
