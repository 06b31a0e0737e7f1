using System;
using System.IO;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Represents a command for changing the length of previously opened file.
    /// </summary>
    [TypeKey("setlen")]
    [PublicUse]
    public sealed class SetFileLengthDiffCommand : DiffCommand
    {
        /// <summary>
        /// Gets or sets the size of file. 
        /// </summary>
        /// <value>
        /// The size of file.
        /// </value>
        public long FileSize { get; set; }

        /// <summary>
        /// Setting the length is reported as a write-type command, like WriteDiffCommand.
        /// </summary>
        public sealed override DiffCommandType CommandType { get { return DiffCommandType.Write; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetFileLengthDiffCommand"/> class.
        /// </summary>
        public SetFileLengthDiffCommand()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetFileLengthDiffCommand"/> class.
        /// </summary>
        /// <param name="fileSize">Size of the file.</param>
        public SetFileLengthDiffCommand(long fileSize)
        {
            // Any value is kept as given; a negative size only fails later, when Stream.SetLength
            // rejects it.
            FileSize = fileSize;
        }

        /// <summary>
        /// Writes itself into the stream.
        /// </summary>
        /// <param name="writer">Binary writer.</param>
        /// <exception cref="System.ArgumentNullException">writer</exception>
        public override void Write(BinaryWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");

            // The base part is written before the size, and Read consumes the fields in the same
            // order.
            base.Write(writer);
            // The size goes out as a fixed eight-byte Int64, so Read must use ReadInt64 to stay in
            // step.
            writer.Write(FileSize);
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
        }

        /// <summary>
        /// Executes this command on the specified <seealso cref="ExecutionState.Context"/>.
        /// </summary>
        /// <param name="state">The execution state (context of the opened stream).</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">state</exception>
        /// <exception cref="System.InvalidOperationException">Invalid state; call SetLength only after Open.</exception>
        public override DeltaResult Execute(ExecutionState state)
        {
            if (state == null) throw new ArgumentNullException("state");

            // The context holds a stream only after an open or create command has run; otherwise
            // it is null or some other object.
            var stream = state.Context as Stream;

            if (stream == null) 
                throw new InvalidOperationException("Invalid state; call SetLength only after Open.");

            try
            {
                // Truncates or extends the open file to the target size before the write commands
                // fill in the data.
                stream.SetLength(FileSize);
                return new DeltaResult(state.RelativePath, DeltaAction.SetFileLength);
            }
            catch(IOException x)
            {
                // IO failures are rethrown in translated form, so callers see the exception
                // DecodeIOException builds, not the raw IOException.
                throw IOExceptionHandler.DecodeIOException(x);
            }
        }


        #region Equality members

        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified object is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // The base comparison runs first, so commands the base class considers different never
            // reach the size check.
            if (!base.Equals(obj)) return false;
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((SetFileLengthDiffCommand) obj);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // The base hash is mixed with the size using the factor 397, the same scheme the other
            // command and fingerprint types use.
            return (base.GetHashCode() * 397) ^ FileSize.GetHashCode();
        }



        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("CommandType='{0}', FileSize='{1}'", CommandType, FileSize);
        }



        private bool Equals(SetFileLengthDiffCommand other)
        {
            return FileSize == other.FileSize;
        }
        #endregion Equality members
    }
}
