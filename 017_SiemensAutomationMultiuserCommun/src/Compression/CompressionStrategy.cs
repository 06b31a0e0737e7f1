/*
 * Chunks of a transfer are packed and unpacked by shared singleton strategies that Get picks by
 * name. Compress reads a slice of a caller's buffer and returns a new array holding just the
 * packed slice. Decompress turns such an array back into the original bytes. Both sides must use
 * the same strategy, because the packed data carries no mark of which one made it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Siemens.Automation.Multiuser.Communication.Common.Compression
{
    /// <summary>
    /// How the chunks of an upload or download are packed on the wire. A client names the
    /// strategy in its transfer options; Get resolves the name.
    /// </summary>
    public abstract class CompressionStrategy
    {
        /// <summary>
        /// Size of the uncompressed data that goes into one chunk.
        /// </summary>
        public const int DefaultMaximumChunkSize = 1024 * 1024;

        public static readonly CompressionStrategy NoCompression = new NoCompressionStrategy();

        public static readonly CompressionStrategy Deflate = new DeflateCompressionStrategy();

        /// <summary>
        /// Static field initializers run in the order they are written, so NoCompression and
        /// Deflate already exist when this array is built. Moving this line above them would fill
        /// the array with nulls.
        /// </summary>
        private static readonly CompressionStrategy[] s_All = { NoCompression, Deflate };

        protected CompressionStrategy(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// Neither strategy here overrides this, so both put at most 1,048,576 uncompressed bytes
        /// into a chunk.
        /// </summary>
        public virtual int MaximumChunkSize => DefaultMaximumChunkSize;

        /// <summary>
        /// Reads count bytes starting at offset and returns a new array holding only the packed
        /// result.
        /// </summary>
        public abstract byte[] Compress(byte[] buffer, int offset, int count);

        public abstract byte[] Decompress(byte[] buffer);

        /// <summary>
        /// Resolves a strategy by name (case-insensitive); a null or empty name means no
        /// compression. An unknown name throws UnsupportedCompressionStrategyException, which
        /// lists the names that are supported.
        /// </summary>
        public static CompressionStrategy Get(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return NoCompression;
            }

            // The names are distinct, so at most one strategy can match. For example, "deflate"
            // and "DEFLATE" both resolve to Deflate.
            var strategy = s_All.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            if (strategy == null)
            {
                throw new UnsupportedCompressionStrategyException($"Compression strategy '{name}' is not supported.")
                {
                    SupportedCompressionStrategies = s_All.Select(x => x.Name).ToArray()
                };
            }
            return strategy;
        }

        public override string ToString() => Name;

        private sealed class NoCompressionStrategy : CompressionStrategy
        {
            public NoCompressionStrategy() : base("NoCompression")
            {
            }

            public override byte[] Compress(byte[] buffer, int offset, int count)
            {
                // The slice is copied so the result holds only these bytes. For example, offset
                // 1024 and count 10 give a 10-byte array.
                var result = new byte[count];
                Buffer.BlockCopy(buffer, offset, result, 0, count);
                return result;
            }

            /// <summary>
            /// The same array instance comes back, with no copy.
            /// </summary>
            public override byte[] Decompress(byte[] buffer) => buffer;
        }

        private sealed class DeflateCompressionStrategy : CompressionStrategy
        {
            public DeflateCompressionStrategy() : base("Deflate")
            {
            }

            public override byte[] Compress(byte[] buffer, int offset, int count)
            {
                using (var output = new MemoryStream())
                {
                    // Disposing the DeflateStream writes its final block, so ToArray must come
                    // after this inner using ends. leaveOpen keeps output from being disposed
                    // here, since the outer using owns it.
                    using (var deflate = new DeflateStream(output, CompressionLevel.Fastest, leaveOpen: true))
                    {
                        deflate.Write(buffer, offset, count);
                    }
                    return output.ToArray();
                }
            }

            public override byte[] Decompress(byte[] buffer)
            {
                using (var input = new MemoryStream(buffer))
                using (var deflate = new DeflateStream(input, CompressionMode.Decompress))
                using (var output = new MemoryStream())
                {
                    // The unpacked size is not stored, so the stream is read to its end into a
                    // growing MemoryStream.
                    deflate.CopyTo(output);
                    return output.ToArray();
                }
            }
        }
    }
}
