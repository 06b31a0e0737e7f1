using System;
using System.IO;
using System.Linq;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// <see cref="Fingerprint"/> of a file comparable to another <see cref="DataFingerprint"/> regarding data.
    /// </summary>
    [PublicImplements]
    public abstract class DataFingerprint: FileFingerprint
    {
        private byte[] m_Data;
        /// <summary>
        /// Limit on the data size, in bytes, enforced by SetData, including during deserialization.
        /// </summary>
        private const int s_MaxFingerprintDataSize = 1024;

        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <param name="value"></param>
        /// <exception cref="System.ArgumentNullException">value</exception>
        /// <exception cref="System.InvalidOperationException"></exception>
        public void SetData(byte[] value)
        {
            if (value == null) throw new ArgumentNullException("value");
            if (value.Length > s_MaxFingerprintDataSize) throw new InvalidOperationException(string.Format("Fingerprint data exceeds maximum allowed size of [{0}]", s_MaxFingerprintDataSize));

            m_Data = value;
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <returns></returns>
        public byte[] GetData()
        {
            return m_Data;
        }

        /// <summary>
        /// Writes itself into the stream.
        /// </summary>
        /// <param name="writer">Binary writer.</param>
        /// <exception cref="System.ArgumentNullException">writer</exception>
        public override void Write(BinaryWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");

            base.Write(writer);            
            // Requires data to have been set; GetData returns null until SetData is called.
            writer.Write(GetData().Length);
            writer.Write(GetData());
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
            // Read goes through SetData, so data read from the stream is also checked against the
            // 1024-byte limit.
            SetData(reader.ReadBytes(length));
        }

        #region Equality members

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">other</exception>
        protected bool Equals(DataFingerprint other)
        {
            if (other == null) throw new ArgumentNullException("other");

            // Data is compared byte by byte; fingerprints without data are equal only to each
            // other.
            if (GetData() == null || other.GetData() == null) return GetData() == other.GetData();
            return GetData().SequenceEqual(other.GetData());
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
            if (!base.Equals(obj)) return false;
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((DataFingerprint)obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object" />.
        /// </returns>
        public override int GetHashCode()
        {
            return (base.GetHashCode() * 397) ^ (GetData() != null ? BytesGetHashCode(GetData()) : 0);
        }

        /// <summary>
        /// Calculates the hash code.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        protected int BytesGetHashCode(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("data");

            // performance shouldn't be an issue here
            return data.Length > 0 ? data[0].GetHashCode() : 0;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("TypeKey='{0}', Position='{1}', FileSize='{2}', FileLastWrite='{3}', RelativePath='{4}'", this.TypeKey(), Position, FileSize, FileLastWrite, RelativePath);
        }

        #endregion Equality members
    }
}
