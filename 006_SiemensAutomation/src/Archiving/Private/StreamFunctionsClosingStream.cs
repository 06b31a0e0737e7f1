using System.IO;

namespace Siemens.Automation.Archiving.Private
{
    /// <summary>
    /// Stream callbacks over a stream that the archive opened itself from a path; Free, called once
    /// the native archive is closed, also closes that stream.
    /// </summary>
    internal sealed class StreamFunctionsClosingStream : StreamFunctions
    {
        private readonly Stream m_OwnedStream;

        public StreamFunctionsClosingStream(Stream stream)
            : base(stream)
        {
            m_OwnedStream = stream;
        }

        public override void Free()
        {
            base.Free();
            m_OwnedStream.Dispose();
        }
    }
}
