using System;
using System.IO;
using System.Linq;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Carries no payload: nothing is written or read, not even the relative path.
    /// </summary>
    [TypeKey("none")]
    class NullFingerprint : Fingerprint
    {
        /// <summary>
        /// Writes nothing into the stream.
        /// </summary>
        /// <param name="writer">Binary writer.</param>
        public override void Write(BinaryWriter writer)
        {
        }

        /// <summary>
        /// Reads nothing from the stream.
        /// </summary>
        /// <param name="reader">Binary reader.</param>
        public override void Read(BinaryReader reader)
        {
        }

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
            // Any NullFingerprint equals any other, whatever its RelativePath.
            return obj is NullFingerprint;
        }
        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object" />.
        /// </returns>
        public override int GetHashCode()
        {
            return 0;
        }
        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return "NullFingerprint";
        }

        #endregion Equality members
    }
}
