using System;
using System.IO;
using System.Linq;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Represents a command for writing a block of data into the previously opened file.
    /// </summary>
    [TypeKey("write")]
    [PublicUse]
    public sealed class WriteDiffCommand : DiffCommand
    {
        /// <summary>
        /// The array is held by reference; changing the caller's array afterwards changes this
        /// command's payload.
        /// </summary>
        private byte[] m_Data;

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <returns>Data.</returns>
        public byte[] GetData()
        {
            return m_Data;
        }

        /// <summary>
        /// Gets the type of the command.
        /// </summary>
        /// <value>
        /// The type of the command.
        /// </value>
        public sealed override DiffCommandType CommandType { get { return DiffCommandType.Write; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="WriteDiffCommand"/> class.
        /// </summary>
        public WriteDiffCommand()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WriteDiffCommand"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public WriteDiffCommand(byte[] data)
        {
            m_Data = data;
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
            // The payload is framed by its Int32 length, so Read knows how many bytes follow. A
            // command with no data set fails here.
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
            // ReadBytes returns fewer bytes than requested if the stream ends early, so a
            // truncated payload comes back shorter without an error.
            var length = reader.ReadInt32();
            m_Data = reader.ReadBytes(length);
        }

        /// <summary>
        /// Executes this command on the specified <seealso cref="ExecutionState.Context" />.
        /// </summary>
        /// <param name="state">The execution state (context of the opened stream).</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">state</exception>
        /// <exception cref="System.InvalidOperationException">Invalid state; call Write only after Open or Create.</exception>
        public override DeltaResult Execute(ExecutionState state)
        {
            if (state == null) throw new ArgumentNullException("state");

            var stream = state.Context as Stream;

            if (stream == null) 
                throw new InvalidOperationException("Invalid state; call Write only after Open or Create.");

            // Writes at the stream's current position, so write commands must be executed in the
            // order they were produced.
            stream.Write(GetData(), 0, GetData().Length);

            return new DeltaResult(state.RelativePath, DeltaAction.Update);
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
            if (!base.Equals(obj)) return false;
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((WriteDiffCommand) obj);
        }



        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object" />.
        /// </returns>
        public override int GetHashCode()
        {
            // Only the first byte feeds the hash. Equal payloads still hash equally, but payloads
            // that start with the same byte collide.
            return (base.GetHashCode() * 397) ^ (GetData() != null ? BytesGetHashCode(GetData()) : 0);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("CommandType='{0}', DataSize='{1}'", CommandType, GetData().Length);
        }


        private bool Equals(WriteDiffCommand other)
        {
            // Payloads are compared byte by byte, so two commands with the same content are equal
            // even if they hold different arrays.
            return GetData().SequenceEqual(other.GetData());
        }

        private int BytesGetHashCode(byte[] data)
        {
            // performance shouldn't be an issue here
            return data.Length > 0 ? data[0].GetHashCode() : 0;
        }
        #endregion Equality members
    }
}
