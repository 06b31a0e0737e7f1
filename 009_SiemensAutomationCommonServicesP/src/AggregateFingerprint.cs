using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ninject;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// <see cref="Fingerprint"/> consisting of sequence of other fingerprints.
    /// </summary>
    [TypeKey("agg")]
    [PublicUse]
    public class AggregateFingerprint : Fingerprint, IEnumerable<Fingerprint>
    {
        /// <summary>
        /// Fingerprints with differing concrete types are stored together. Each one is written
        /// after its type key so that deserialization can rebuild it.
        /// </summary>
        private Fingerprint[] m_Fingerprints;
        private ISerializer m_Serializer;

        /// <summary>
        /// Gets the fingerprints.
        /// </summary>
        /// <returns>Fingerprints.</returns>
        public Fingerprint[] GetFingerprints()
        {
            return m_Fingerprints;
        }

        /// <summary>
        /// Sets the serializer used when deserializing the fingerprint.
        /// </summary>
        /// <param name="serializer">The serializer.</param>
        [Inject]
        internal void SetSerializer(ISerializer serializer)
        {
            m_Serializer = serializer;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AggregateFingerprint" /> class.
        /// </summary>
        public AggregateFingerprint()
            : this(new Fingerprint[0], string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AggregateFingerprint" /> class.
        /// </summary>
        /// <param name="fingerprints">The fingerprints.</param>
        /// <param name="relativePath">The relative path.</param>
        public AggregateFingerprint(IEnumerable<Fingerprint> fingerprints, string relativePath)
        {
            // The input is copied into an array, so later changes to the source sequence do not
            // affect this fingerprint.
            m_Fingerprints = fingerprints.ToArray();
            RelativePath = relativePath;
        }

        #region Implementation of IEnumerable
        
        public IEnumerator<Fingerprint> GetEnumerator()
        {
            return ((IEnumerable<Fingerprint>)GetFingerprints()).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion Implementation of IEnumerable

        #region Read/Write serialization

        /// <summary>
        /// Writes itself into the stream.
        /// </summary>
        /// <param name="writer">Binary writer.</param>
        /// <exception cref="System.ArgumentNullException">writer</exception>
        public override void Write(BinaryWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");

            base.Write(writer);
            var fingerprints = GetFingerprints();

            writer.Write(fingerprints.Count());

            foreach(var fingerprint in fingerprints)
            {
                // The type key goes out before each child. Read relies on the injected serializer
                // to consume the key and the body.
                writer.Write(fingerprint.TypeKey());
                fingerprint.Write(writer);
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

            // Without the injected serializer the children cannot be rebuilt, so an instance
            // created with new cannot be read.
            if (m_Serializer == null) throw new InvalidOperationException("For deserialization an instance of serializer must be injected.");

            base.Read(reader);

            // The count is an Int32 written by Write. A corrupt, negative value makes the array
            // allocation throw.
            var count = reader.ReadInt32();

            m_Fingerprints = new Fingerprint[count];

            for (var i = 0; i < count; i++)
            {
                GetFingerprints()[i] = (Fingerprint) m_Serializer.Deserialize(reader);
            }
        }
        #endregion Read/Write serialization

        #region Equality members

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">other</exception>
        protected bool Equals(AggregateFingerprint other)
        {
            if (other == null) throw new ArgumentNullException("other");

            // Order matters: the same children in a different order are not equal. Aggregates
            // without children are equal only to each other.
            if (GetFingerprints() == null || other.GetFingerprints() == null) return GetFingerprints() == other.GetFingerprints();
            return GetFingerprints().SequenceEqual(other.GetFingerprints());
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
            if (obj.GetType() != this.GetType()) return false;
            return Equals((AggregateFingerprint) obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object" />.
        /// </returns>
        public override int GetHashCode()
        {
            // The children are folded into the hash in sequence, matching the order-sensitive
            // equality.
            return GetFingerprints().Aggregate(base.GetHashCode(), (hash, f) => hash * 397 ^ f.GetHashCode());
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("RelativePath='{0}', Count='{1}'", RelativePath, GetFingerprints().Count());
        }
        #endregion Equality members
    }
}
