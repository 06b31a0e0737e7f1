/*
 * A stream command that sets the written file's modification time. Its data is the time as Ticks
 * after the base fields. Read restores it with UTC kind. Executing it flushes the open file first,
 * then maps I/O errors to delta exceptions.
 */
using System;
using System.IO;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Sets the last write time (UTC) of the file, before it is closed.
    /// </summary>
    [PublicUse]
    [TypeKey("settime")]
    public sealed class SetFileDateTimeDiffCommand : PathDiffCommand
    {
        /// <summary>
        /// Used before Read; LastWrite stays default(DateTime) until Read fills it.
        /// </summary>
        public SetFileDateTimeDiffCommand(StreamFactory factory)
            : base(factory)
        {
        }

        public SetFileDateTimeDiffCommand(StreamFactory factory, string relativePath, DateTime lastWrite)
            : base(factory, relativePath)
        {
            LastWrite = lastWrite;
        }

        public DateTime LastWrite { get; private set; }

        /// <summary>
        /// Write is the command type that DiffCommand.Equals and GetHashCode compare.
        /// </summary>
        public override DiffCommandType CommandType => DiffCommandType.Write;

        public override DeltaResult ExecuteCore(ExecutionState state)
        {
            if (state == null) throw new ArgumentNullException("state");

            try
            {
                // Buffered data written later would change the time again.
                state.Context?.Flush();
                File.SetLastWriteTimeUtc(state.GetFullPath(), LastWrite);
            }
            catch (IOException x)
            {
                // Only IOException is mapped, to DiskFullException for a full disk and
                // ProjectDeltaException otherwise; an UnauthorizedAccessException, for example,
                // passes through unchanged.
                throw IOExceptionHandler.DecodeIOException(x);
            }

            return new DeltaResult(RelativePath, DeltaAction.SetFileTime);
        }

        public override void Write(BinaryWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");

            base.Write(writer);
            // The Kind is not written, so Read marks the ticks as UTC whatever they were; a Local
            // time would come back shifted, so callers should pass UTC.
            writer.Write(LastWrite.Ticks);
        }

        public override void Read(BinaryReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");

            base.Read(reader);
            LastWrite = new DateTime(reader.ReadInt64(), DateTimeKind.Utc);
        }

        public override string ToString()
        {
            // "o" is the round-trip format, so ticks and kind show in full.
            return base.ToString() + $", LastWrite='{LastWrite:o}'";
        }
    }
}
