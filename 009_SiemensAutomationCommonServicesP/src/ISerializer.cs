/*
 * Turns serializable objects into a type-keyed binary record and back; the generic overloads only
 * add a cast.
 */
using System.IO;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    internal interface ISerializer
    {
        T Deserialize<T>(BinaryReader reader);

        ISerializableObject Deserialize(BinaryReader reader);

        void Serialize<T>(BinaryWriter writer, T obj) where T : ISerializableObject;

        void Serialize(BinaryWriter writer, ISerializableObject obj);
    }
}
