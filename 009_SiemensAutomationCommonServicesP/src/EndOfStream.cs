using System.IO;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// The marker written after the last object of a stream. It carries no data; any two markers are
    /// equal.
    /// </summary>
    [TypeKey("eos")]
    internal sealed class EndOfStream : ISerializableObject
    {
        public void Write(BinaryWriter writer)
        {
        }

        public void Read(BinaryReader reader)
        {
        }

        public override bool Equals(object obj)
        {
            return obj is EndOfStream;
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public override string ToString()
        {
            return "EndOfStream";
        }
    }
}
