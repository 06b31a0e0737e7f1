/*
 * Compresses a generated XML document with ZlibDeflateStream, with and without a preset dictionary
 * and at several levels, and checks that decompression restores it byte for byte. Compress writes
 * the document in two calls and returns the bytes of an in-memory target. Decompress copies the
 * stream's output into a second buffer. The tests pair these two with matching and mismatching
 * dictionaries. The last test disposes a stream built with leaveOpen false and checks that its
 * base stream is closed.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Siemens.Automation.Compression;
using CompressionLevel = Siemens.Automation.Compression.CompressionLevel;
using Xunit;

namespace Siemens.Automation.Tests.Archiving
{
    /// <summary>
    /// ZlibDeflateStream as 002 and 032 use it for package entries (with the default dictionary "&lt;./&gt;\r\n").
    /// </summary>
    public sealed class ZlibDeflateStreamTests
    {
        /// <summary>
        /// About 8000 near-identical lines make text that compresses well and is long enough to
        /// span writes larger than the stream's buffer.
        /// </summary>
        private static readonly byte[] s_Xml = Encoding.UTF8.GetBytes(
            "<?xml version=\"1.0\"?>\r\n<root>\r\n" + string.Concat(Enumerable.Range(0, 8000).Select(i => "<item id=\"" + i + "\"/>\r\n")) + "</root>\r\n");

        private static ZlibDeflateDictionary Dictionary(string text)
        {
            return new ZlibDeflateDictionary(Encoding.ASCII.GetBytes(text));
        }

        private static byte[] Compress(ZlibDeflateDictionary dictionary, CompressionLevel level = CompressionLevel.TimeSizeBalanced)
        {
            var target = new MemoryStream();
            using (var deflate = new ZlibDeflateStream(target, CompressionMode.Compress, dictionary, level))
            {
                // Written in pieces smaller and larger than the stream's buffer.
                deflate.Write(s_Xml, 0, 1000);
                deflate.Write(s_Xml, 1000, s_Xml.Length - 1000);
            }
            // The overloads without leaveOpen leave the base stream open.
            Assert.True(target.CanRead);
            return target.ToArray();
        }

        private static byte[] Decompress(byte[] compressed, ZlibDeflateDictionary dictionary)
        {
            using (var deflate = new ZlibDeflateStream(new MemoryStream(compressed), CompressionMode.Decompress, dictionary))
            using (var result = new MemoryStream())
            {
                deflate.CopyTo(result);
                return result.ToArray();
            }
        }

        [Fact]
        public void RoundTripWithAndWithoutPresetDictionary()
        {
            byte[] plain = Compress(null);
            // The result must beat a 5 to 1 ratio, which the repeated item lines allow.
            Assert.True(plain.Length < s_Xml.Length / 5);
            Assert.Equal(s_Xml, Decompress(plain, null));

            byte[] withDictionary = Compress(Dictionary("<./>\r\n"));
            // The zlib header of a stream with a preset dictionary carries a flag and the
            // dictionary's checksum, so the two outputs cannot be equal.
            Assert.NotEqual(plain, withDictionary);
            Assert.Equal(s_Xml, Decompress(withDictionary, Dictionary("<./>\r\n")));

            // Stored blocks add the zlib header, block headers and the trailing checksum to the
            // raw bytes, so the output must be larger than the input.
            Assert.True(Compress(null, CompressionLevel.NoCompression).Length > s_Xml.Length);
            Assert.Equal(s_Xml, Decompress(Compress(null, CompressionLevel.SizeOptimized), null));
        }

        [Fact]
        public void DataWrittenWithADictionaryNeedsTheSameDictionary()
        {
            byte[] withDictionary = Compress(Dictionary("<./>\r\n"));

            // A missing or different dictionary is reported as invalid data instead of yielding
            // wrong bytes.
            Assert.Throws<InvalidDataException>(() => Decompress(withDictionary, null));
            Assert.Throws<InvalidDataException>(() => Decompress(withDictionary, Dictionary("other")));
            // Input that was never compressed is rejected as invalid data as well.
            Assert.Throws<InvalidDataException>(() => Decompress(s_Xml, null));
        }

        [Fact]
        public void LeaveOpenFalseClosesTheBaseStream()
        {
            var target = new MemoryStream();
            var deflate = new ZlibDeflateStream(target, CompressionMode.Compress, false);
            deflate.Dispose();
            // CanRead turning false shows that the MemoryStream was disposed along with the
            // deflate stream.
            Assert.False(target.CanRead);
        }
    }
}
