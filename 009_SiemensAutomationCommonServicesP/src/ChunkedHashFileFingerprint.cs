using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Stateless file fingerprint containing chunks of hashes of the file data.
    /// </summary>
    [TypeKey("chunkFprint")]
    [PublicUse]
    public class ChunkedHashFileFingerprint: FileFingerprint
    {
        /// <summary>
        /// Starts out empty rather than null, so Write and the hash code work before any hashes are
        /// assigned.
        /// </summary>
        private IReadOnlyList<byte[]> m_Hashes = Array.Empty<byte[]>();

        public IReadOnlyList<byte[]> Hashes
        {
            get => m_Hashes;
            // All hashes must be non-null and the same length, because Write stores one shared
            // length for all of them.
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));

                // Stays null until the first array, so the first hash sets the required length.
                int? length = null;
                foreach(var byteArr in value)
                {
                    if(byteArr == null)
                        throw new InvalidOperationException($"all hashes need to be non-null");

                    if(length != null && length != byteArr.Length)
                        throw new InvalidOperationException("all hashes need to be of same size");

                    length = byteArr.Length;
                }

                m_Hashes = value;
            }
        }

        /// <summary>
        /// Writes itself into the stream.
        /// </summary>
        /// <param name="writer">Binary writer.</param>
        public override void Write(BinaryWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");

            base.Write(writer);

            int count = Hashes.Count;
            writer.Write(count);

            if (count > 0)
            {
                // The shared hash length is written once. With zero hashes it is omitted, and Read
                // skips it too.
                writer.Write(Hashes[0].Length);

                foreach (var hash in Hashes)
                {
                    writer.Write(hash);
                }
            }
        }

        /// <summary>
        /// Reads itself from the stream.
        /// </summary>
        /// <param name="reader">Binary reader.</param>
        /// <exception cref="System.ArgumentNullException">reader</exception>
        public override void Read(BinaryReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");

            base.Read(reader);

            var length = reader.ReadInt32();
            // A negative length from corrupt data throws here, in the List constructor.
            var hashes = new List<byte[]>(length);

            if (length > 0)
            {
                var hashLength = reader.ReadInt32();

                for (var i = 0; i < length; i++)
                {
                    var hash = reader.ReadBytes(hashLength);
                    hashes.Add(hash);
                }
            }

            // Bypasses the setter's checks; ReadBytes may return shorter arrays at the end of the
            // stream.
            m_Hashes = hashes;
        }

        #region Equality members

        /// <summary>
        /// Determines whether the specified other is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified other is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        protected bool Equals(ChunkedHashFileFingerprint other)
        {
            if (other == null)
                throw new ArgumentNullException(nameof(other));

            if (ReferenceEquals(other, this))
                return true;

            if (Hashes.Count != other.Hashes.Count)
                return false;

            for (var i = 0; i < Hashes.Count; i++)
            {
                if (!Hashes[i].SequenceEqual(other.Hashes[i]))
                    return false;
            }
            
            return true;
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // The base check confirms the exact type before the cast, so the cast cannot fail.
            return base.Equals(obj) && Equals((ChunkedHashFileFingerprint) obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object" />.
        /// </returns>
        public override int GetHashCode()
        {
            return base.GetHashCode()*397 ^ HashesGetHashCode();
        }

        private int HashesGetHashCode()
        {
            var hashCode = 1234;

            foreach (var hash in Hashes)
            {
                var result = 0;

                // Only the first four bytes of each hash count. Example: bytes 01 02 give 0x0201.
                for (int i = 0; i < Math.Min(hash.Length, 4); i++)
                    result += hash[i] << i * 8; 

                hashCode = hashCode * 397 ^ result;
            }

            return hashCode;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return base.ToString() + string.Format(", HashOfAllHashes='{0}'", HashesGetHashCode());
        }
        #endregion Equality members
    }
}
