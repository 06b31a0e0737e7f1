/*
 * Creates the underlying zlib stream from a stream, a direction, a leave-open flag, a level and an
 * engine. ZlibDeflateStream gets the factory through BasicServiceLocator and calls it once in each
 * construction.
 */
using System.IO;
using System.IO.Compression;
using Siemens.Automation.ServiceLocator;

namespace Siemens.Automation.Compression
{
    [ImplementedBy("Siemens.Automation.Compression.Impl", "Siemens.Automation.Compression.Private.ZlibDeflateStreamFactory")]
    internal interface IZlibDeflateStreamFactory
    {

        IZlibDeflateStream GetZlibDeflateStream(Stream stream, CompressionMode mode, bool leaveOpen,
            CompressionLevel compressionLevel, CompressionEngine engine);
    }
}
