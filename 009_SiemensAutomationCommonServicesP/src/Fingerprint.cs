using System;
using System.IO;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Represents a fingerprint of <see cref="ProjectItem"/>. Uses <see cref="ISerializableObject"/> interface for serialization/deserialization.
    /// </summary>
    /// <seealso cref="Siemens.Automation.CommonServices.ProjectDelta.ISerializableObject" />
    [PublicImplements]
    public abstract class Fingerprint: ISerializableObject
    {
        /// <summary>
        /// Shared sentinel for "no fingerprint". It is compared by type, so deserialized instances
        /// are equal to it too.
        /// </summary>
        public static readonly Fingerprint None = new NullFingerprint();

        /// <summary>
        /// Gets or sets the relative path.
        /// </summary>
        /// <value>
        /// The relative path.
        /// </value>
        public string RelativePath { get; set; }

        #region Read/Write serialization

        /// <summary>
        /// Writes itself into the stream.
        /// </summary>
        /// <param name="writer">Binary writer.</param>
        /// <exception cref="System.ArgumentNullException">writer</exception>
        public virtual void Write(BinaryWriter writer)
        {
            if(writer == null) throw new ArgumentNullException("writer");
            // BinaryWriter.Write(string) throws on null, so RelativePath must be set before
            // writing.
            writer.Write(RelativePath);
        }

        /// <summary>
        /// Reads itself from the stream.
        /// </summary>
        /// <param name="reader">Binary reader.</param>
        /// <exception cref="System.ArgumentNullException">reader</exception>
        public virtual void Read(BinaryReader reader)
        {
            if(reader == null) throw new ArgumentNullException("reader");
            RelativePath = reader.ReadString();
        }

        #endregion Read/Write serialization

        #region Equality members

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Equality requires the exact runtime type, so a derived fingerprint never equals its
            // base type.
            if (obj.GetType() != GetType()) return false;

            var other = ((Fingerprint) obj);

            return string.Equals(RelativePath, other.RelativePath);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object" />.
        /// </returns>
        public override int GetHashCode()
        {
            // Throws NullReferenceException when RelativePath is null.
            return RelativePath.GetHashCode();
        }
        #endregion Equality members
    }
}
