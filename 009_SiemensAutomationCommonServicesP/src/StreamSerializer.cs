/*
 * Writes serializable objects to a stream as consecutive type-keyed records closed by an
 * EndOfStream marker, and reads such a stream back up to that marker. Neither direction closes the
 * caller's stream, and text uses UTF-8 without a byte-order mark, throwing on invalid bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    internal class StreamSerializer
    {
        private readonly ISerializer m_Serializer;
        private readonly EndOfStream m_EndOfStream;

        public StreamSerializer(ISerializer serializer)
        {
            this.m_Serializer = serializer;
            this.m_EndOfStream = new EndOfStream();
        }

        public void Write(Stream stream, IEnumerable<ISerializableObject> objects, CancellationToken token, IProgress<string> progress = null)
        {
            token.ThrowIfCancellationRequested();
            using (var writer = new BinaryWriter(stream, new UTF8Encoding(false, true), true)) // doesn't close underlying stream
            {
                foreach (var obj in objects)
                {
                    // Cancelling inside the loop leaves the stream without the end marker, so a
                    // later Read runs into the end of the stream.
                    token.ThrowIfCancellationRequested();
                    progress?.Report(obj.ToString());
                    this.m_Serializer.Serialize(writer, obj);
                }

                // Read stops on this marker; without it, reading fails at the stream's end.
                this.m_Serializer.Serialize(writer, this.m_EndOfStream);
            }
        }

        public IEnumerable<ISerializableObject> Read(Stream stream)
        {
            // As an iterator, the reader is only created on the first MoveNext.
            using (var reader = new BinaryReader(stream, new UTF8Encoding(false, true), true)) // doesn't close underlying stream
            {
                while (true)
                {
                    var obj = this.m_Serializer.Deserialize(reader);

                    // Stops on the first object equal to the marker, which is not yielded.
                    if (obj.Equals(this.m_EndOfStream))
                    {
                        break;
                    }

                    yield return obj;
                }
            }
        }
    }
}
