/*
 * Objects that write and read their own properties on a binary stream, while the caller keeps
 * ownership of the reader and writer.
 */
using System.IO;

using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    [PublicUse]
    [System.CLSCompliant(true)]
    public interface ISerializableObject
    {
        /// <param name="writer">don't close</param>
        void Write(BinaryWriter writer);

        /// <param name="reader">don't close</param>
        void Read(BinaryReader reader);
    }
}
