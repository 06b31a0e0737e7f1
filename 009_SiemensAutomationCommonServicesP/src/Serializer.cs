using System;
using System.IO;

using Ninject;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Writes each object as its type key string followed by its own properties. On reading, it
    /// resolves the key to a Ninject binding and lets that instance read the rest.
    /// </summary>
    internal class Serializer : ISerializer
    {
        private readonly IKernel m_Kernel;

        public Serializer(IKernel kernel)
        {
            this.m_Kernel = kernel;
        }

        /// <exception cref="InvalidDeltaStreamException">Cannot locate SerializableObject of type string.
        ///     -or-
        ///     Cannot deserialize SerializableObject of type string.
        /// </exception>
        /// <exception cref="DeltaStreamInterruptedException">
        /// Unexpected end of stream while reading SerializableObject of type string.
        /// </exception>
        public T Deserialize<T>(BinaryReader reader)
        {
            return (T)this.Deserialize(reader);
        }

        /// <exception cref="InvalidDeltaStreamException">Cannot locate SerializableObject of type string.
        ///     -or-
        ///     Cannot deserialize SerializableObject of type string.
        /// </exception>
        /// <exception cref="DeltaStreamInterruptedException">
        /// Unexpected end of stream while reading SerializableObject of type string.
        /// </exception>
        public ISerializableObject Deserialize(BinaryReader reader)
        {
            ISerializableObject item = null;
            // The key is kept for the error message if the lookup fails.
            var typeKey = string.Empty;

            try
            {
                // BinaryReader.ReadString reads a length-prefixed string, so a truncated or
                // malformed prefix ends up in one of the catches below.
                typeKey = reader.ReadString(); // 'typeKey' '\0'
            }
            catch (EndOfStreamException ex)
            {
                throw new DeltaStreamInterruptedException("Can't read properties of a SerializableObject.", ex);
            }
            catch (FormatException ex)
            {
                throw new DeltaStreamInterruptedException("Can't read properties of a SerializableObject.", ex);
            }

            try
            {
                // The key is the binding name, so each serializable type needs an
                // ISerializableObject binding named with its TypeKey.
                item = this.m_Kernel.Get<ISerializableObject>(typeKey);
            }
            catch (Ninject.ActivationException ex)
            {
                throw new InvalidDeltaStreamException($"Can't create SerializableObject with key [{typeKey}].", ex);
            }

            try
            {
                // Property layout is owned by each type; it has to read exactly what its Write
                // produced, or the next type key is read from the wrong position.
                item.Read(reader);
            }
            catch (EndOfStreamException ex)
            {
                throw new DeltaStreamInterruptedException("Can't read properties of a SerializableObject.", ex);
            }
            catch (FormatException ex)
            {
                throw new DeltaStreamInterruptedException("Can't read properties of a SerializableObject.", ex);
            }

            return item;
        }

        /// <exception cref="System.IO.IOException">
        /// An I/O error occurred. (= type key or props)
        /// </exception>
        public void Serialize<T>(BinaryWriter writer, T obj)
            where T : ISerializableObject
        {
            this.Serialize(writer, (ISerializableObject)obj);
        }

        public void Serialize(BinaryWriter writer, ISerializableObject obj)
        {
            // Throws InvalidOperationException for a type without a TypeKey attribute, before
            // anything is written for that object.
            var typeKey = TypeKeyAndPatternAttributeExtension.GetTypeKey(obj.GetType());
            writer.Write(typeKey);
            obj.Write(writer);
        }
    }
}
