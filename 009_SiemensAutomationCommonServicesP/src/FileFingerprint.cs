using System;
using System.IO;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    [PublicImplements]
    public abstract class FileFingerprint: Fingerprint
    {
        private DateTime m_FileLastWrite;

        public long FileSize { get; set; }
        public DateTime FileLastWrite
        {
            get => m_FileLastWrite;
            set
            {
                // Only UTC values are accepted, so ticks written and read back compare equal
                // regardless of the local time zone.
                if (value.Kind != DateTimeKind.Utc)
                    throw new ArgumentException("The specified value must be a UTC time.", nameof(value));

                m_FileLastWrite = value;
            }
        }

        public long Position { get; set; }

        /// <summary>
        /// Writes itself into the stream.
        /// </summary>
        /// <param name="writer">Binary writer.</param>
        /// <exception cref="System.ArgumentNullException">writer</exception>
        public override void Write(BinaryWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");

            base.Write(writer);
            writer.Write(FileSize);
            // Only the ticks are stored. Read restores the Utc kind explicitly, so the setter
            // check passes.
            writer.Write(FileLastWrite.Ticks);
            writer.Write(Position);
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
            FileSize = reader.ReadInt64();
            FileLastWrite = new DateTime(reader.ReadInt64(), DateTimeKind.Utc);
            Position = reader.ReadInt64();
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
        protected bool Equals(FileFingerprint other)
        {
            if (other == null) throw new ArgumentNullException("other");

            // Size, last write time and prefix position must all match; content is not compared at
            // this level.
            return FileSize == other.FileSize && FileLastWrite.Equals(other.FileLastWrite) && Position == other.Position;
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
            return Equals((FileFingerprint) obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object" />.
        /// </returns>
        public override int GetHashCode()
        {
            return (((base.GetHashCode()*397) ^ FileSize.GetHashCode())*397 ^ FileLastWrite.GetHashCode())*397 ^
                   Position.GetHashCode();
        }
        #endregion Equality members
    }
}
