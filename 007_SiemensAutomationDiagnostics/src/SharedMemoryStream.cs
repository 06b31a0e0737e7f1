using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// This header occupies the first 16 bytes of every mapping, and stream byte 0 follows it.
    /// nSize counts the header plus the data bytes, not the rounded mapping size. nMaxSizeUsed is
    /// the stream length, shared by every stream that maps the same name.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 16)]
    internal class SHAREDMEMORYHEADER
    {
        [FieldOffset(0)]
        internal int nSize;
        [FieldOffset(4)]
        internal int flProtect;
        [FieldOffset(8)]
        internal int dwDesiredAccess;
        [FieldOffset(12)]
        internal int nMaxSizeUsed;
     
    }

    /// <summary>
    /// The shared memory stream
    /// </summary>
    public class SharedMemoryStream : Stream
    {
        private SafeMemoryMappedFileHandle m_MemoryMappedFileHandle = null;
        private SafeMemoryMappedViewHandle m_MemoryMappedViewHandle = null;
        private readonly Int32 m_FileProtect = 0;
        private readonly Int32 m_DesAccess = 0;

        private readonly Int64 m_Size = 0;
        private Int64 m_Position = 0;
        private bool m_IsOpen = false;
 

        /// <summary>
        /// The size is computed once by marshalling and matches the declared Size of 16.
        /// </summary>
        private static readonly Lazy<Int32> s_LazyHeaderSize = new Lazy<Int32>(() => Marshal.SizeOf(new SHAREDMEMORYHEADER()));

        /// <summary>
        /// nSize includes the header, so the usable data size is always nSize - HeaderSize.
        /// </summary>
        private SharedMemoryStream(
            SafeMemoryMappedFileHandle memoryMappedFileHandle,
            SafeMemoryMappedViewHandle memoryMappedViewHandle,
            Int64 nSize,
            Int32 fileProtect,
            Int32 desiredAccess)
        {
            m_MemoryMappedFileHandle = memoryMappedFileHandle;
            m_MemoryMappedViewHandle = memoryMappedViewHandle;
            m_FileProtect = fileProtect;
            m_DesAccess = desiredAccess;
            m_Size = nSize;
            m_IsOpen = true;

        }

        /// <summary>
        /// Destructor 
        /// </summary>
        ~SharedMemoryStream()
        {
            // Passing false leaves the safe handles to their own finalization, and only marks the
            // stream closed.
            Dispose(false);
        }

        /// <summary>
        /// Create a new SharedMemoryStream from name and capacity
        /// </summary>
        /// <param name="name">unique name for shared memory</param>
        /// <param name="capacity">capacity of shared memory</param>
        /// <returns></returns>
        public static SharedMemoryStream Create(string name, Int64 capacity)
        {
            if (name == null)
                throw new ArgumentNullException("name", "The parameter cannot be null!");
            if (name.Length == 0)
                throw new ArgumentException("The parameter cannot be an empty string!", "name");
            if (capacity < 0)
                throw new ArgumentOutOfRangeException("capacity", "Only positive values up to MaxStreamSize are allowed!");

            // For example, a capacity of 1000 gives an actual size of 1016. Only the mapping is
            // rounded up to the allocation granularity, while the header and the stream keep 1016,
            // so the slack is never used.
            Int64 ulActualSize = capacity + HeaderSize;
            capacity += HeaderSize;
            if (capacity % GetAllocationGranularity() != 0)
            { 
                // With a granularity of 65536: (1016 / 65536 + 1) * 65536 = 65536.
                capacity = (capacity / GetAllocationGranularity() + 1) * GetAllocationGranularity(); 
            }    
           
            // A file handle of -1 makes the mapping backed by the paging file instead of a disk
            // file. Passing false means that handle is never closed. If the name already exists,
            // the existing mapping is opened.
            SafeMemoryMappedFileHandle safeMemoryMappedFileHandle = UnsafeNativeMethods.CreateFileMapping(new SafeFileHandle(new IntPtr(-1), false), IntPtr.Zero, 4, 0, (int)capacity, name);
            if (safeMemoryMappedFileHandle.IsInvalid)
                return null;

            // An offset of 0 and a size of 0 map a view over the whole mapping.
            SafeMemoryMappedViewHandle safeMemoryMappedViewHandle = UnsafeNativeMethods.MapViewOfFile(safeMemoryMappedFileHandle, UnsafeNativeMethods.FILE_MAP_ALL_ACCESS, 0, 0, 0);
            if (safeMemoryMappedViewHandle.IsInvalid)
                return null;

            if (GetMappedSize(name) < ulActualSize)
            {
                safeMemoryMappedViewHandle.Dispose();
                safeMemoryMappedFileHandle.Dispose();
                return null;
            }

            // The header is written before any other process can open the stream and validate
            // nSize. A nMaxSizeUsed of 0 gives the new stream Length 0, even if an existing
            // mapping of that name held data.
            Marshal.StructureToPtr(
                new SHAREDMEMORYHEADER { nSize = (int)ulActualSize, flProtect = 4, dwDesiredAccess = UnsafeNativeMethods.FILE_MAP_ALL_ACCESS, nMaxSizeUsed = 0 },
                 safeMemoryMappedViewHandle.DangerousGetHandle(), false);
            return new SharedMemoryStream(safeMemoryMappedFileHandle, safeMemoryMappedViewHandle, ulActualSize, 4, UnsafeNativeMethods.FILE_MAP_ALL_ACCESS);
        }

        /// <summary>
        /// Open an  SharedMemoryStream from name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static SharedMemoryStream Open(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name", "The parameter cannot be null!");
            if (name.Length == 0)
                throw new ArgumentException("The parameter cannot be an empty string!", "name");

            SafeMemoryMappedFileHandle safeMemoryMappedFileHandle = UnsafeNativeMethods.OpenFileMapping(6, false, name);
            if (safeMemoryMappedFileHandle.IsInvalid)
                return null;

            SafeMemoryMappedViewHandle safeMemoryMappedViewHandle = UnsafeNativeMethods.MapViewOfFile(safeMemoryMappedFileHandle, UnsafeNativeMethods.FILE_MAP_ALL_ACCESS, 0, 0, 0);
            if (safeMemoryMappedViewHandle.IsInvalid)
                return null;

            SHAREDMEMORYHEADER header = new SHAREDMEMORYHEADER();
            // nSize, flProtect and the access value come from the creator's header, not from this
            // process.
            Marshal.PtrToStructure(safeMemoryMappedViewHandle.DangerousGetHandle(), header);

            Int64 mappedSize = GetMappedSize(name);
            // Every read and write is bounded by nSize, so nSize must fit inside the real view.
            // When GetMappedSize returns -1, every nSize of 16 or more exceeds it, and Open
            // returns null.
            if (header.nSize < HeaderSize || header.nSize > mappedSize)
            {
                safeMemoryMappedViewHandle.Dispose();
                safeMemoryMappedFileHandle.Dispose();
                return null;
            }

            return new SharedMemoryStream(safeMemoryMappedFileHandle, safeMemoryMappedViewHandle, header.nSize, header.flProtect, header.dwDesiredAccess);
        }

        /// <summary>
        /// Gets the size of a view over the whole named shared memory
        /// </summary>
        /// <param name="name">unique name for shared memory</param>
        /// <returns>size of the mapped view in bytes, or -1 if it cannot be determined</returns>
        private static Int64 GetMappedSize(string name)
        {
            try
            {
                // A view size of 0 covers the whole mapping, so Capacity here is the rounded
                // mapping size, for example 65536, not nSize.
                using (MemoryMappedFile mappedFile = MemoryMappedFile.OpenExisting(name, MemoryMappedFileRights.ReadWrite))
                using (MemoryMappedViewAccessor accessor = mappedFile.CreateViewAccessor(0, 0))
                {
                    return accessor.Capacity;
                }
            }
            catch (IOException)
            {
                return -1;
            }
            catch (UnauthorizedAccessException)
            {
                return -1;
            }
        }

        #region Stream overrides
        
        /// <summary>
        /// Gets a value indicating whether the current stream supports reading.
        /// </summary>
        public override bool CanRead
        {
            get
            {
                if (!m_IsOpen)
                    return false;

                // The flags are the stored header values. For a stream from Create, flProtect is
                // 4, and 4 & 6 and 4 & 4 are both nonzero, so it can both read and write.
                if ((m_FileProtect & 6) == 0)
                    return false;

                if ((m_DesAccess & UnsafeNativeMethods.FILE_MAP_ALL_ACCESS) == 0)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current stream supports seeking.
        /// </summary>
        public override bool CanSeek
        {
            get
            {
                if (!m_IsOpen)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current stream supports writing.
        /// </summary>
        public override bool CanWrite
        {
            get
            {
                if (!m_IsOpen)
                    return false;

                if ((m_FileProtect & 4) == 0)
                    return false;

                if ((m_DesAccess & UnsafeNativeMethods.FILE_MAP_ALL_ACCESS) == 0)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Gets the capacity of the stream in bytes.
        /// </summary>
        public int Capacity
        {
            get
            {
                if (!m_IsOpen)
                    throw new ObjectDisposedException("Stream is already closed!");
                // This is the data size without the header, for example 1016 - 16 = 1000.
                return (int)(m_Size - HeaderSize);
            }
        }

        /// <summary>
        /// Gets the length of the stream in bytes.
        /// </summary>
        public override Int64 Length
        {
            get
            {
                if (!m_IsOpen)
                    throw new ObjectDisposedException("Stream is already closed!");
                // Length is re-read from the shared header on each call, so it reflects writes and
                // SetLength by any stream on the same mapping. It is the highest written or set
                // size, not the position.
                return MaxSizeUsed;
            }
        }

        /// <summary>
        /// Gets or sets position of the stream
        /// </summary>
        public override Int64 Position
        {
            get
            {
                if (!m_IsOpen)
                    throw new ObjectDisposedException("Stream is already closed!");
                return m_Position;
            }
            set
            {
                Seek(value, SeekOrigin.Begin);
            }
        }

        /// <summary> 
        /// Flushes the buffer, writing any data that may be cached by the underlying 
        /// device to that device. 
        /// </summary> 
        public override void Flush()
        {
            // Writes go straight into mapped memory, so there is nothing to flush.
            if (!m_IsOpen)
                throw new ObjectDisposedException("Stream is already closed");
        }

        /// <summary> 
        /// Reads one byte from stream by advancing the current position. 
        /// </summary> 
        /// <returns> 
        /// The unsigned byte cast to an int, or -1 if the end of the stream has  
        /// been reached. 
        /// </returns> 
        /// <exception cref="ArgumentOutOfRangeException" /> 
        /// <exception cref="NotSupportedException" /> 
        /// <exception cref="ObjectDisposedException" /> 
        public override int ReadByte()
        {
            if (!m_IsOpen)
                throw new ObjectDisposedException("Stream is already closed");
            if (!CanRead)
                throw new IOException("Stream does not allow reading!");

            // The position can lie past Length after a Seek, so both the capacity and the length
            // limits are checked.
            if (m_Position >= m_Size - HeaderSize)
                return -1;
            if (m_Position >= MaxSizeUsed)
                return -1;

            // The offset is shifted by HeaderSize so that stream byte 0 lands right after the
            // header.
            byte retVal = Marshal.ReadByte(m_MemoryMappedViewHandle.DangerousGetHandle(), (int)(m_Position + HeaderSize));
            m_Position++;

            // This keeps the stream, and through it the view handle, reachable until the raw
            // pointer is no longer used.
            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary> 
        /// Reads bytes from stream and puts them into the buffer 
        /// by advancing the current position. 
        /// <para>  
        /// This method reads up to count bytes from the current stream  
        /// and copies them into the buffer at the given offset.  
        /// Upon returning, the position of the stream is advanced by  
        /// the number of bytes actually read.  
        /// Normally, the total number of bytes read should equal the  
        /// number of bytes requested, but this may not always be the case.  
        /// To find out whether the end of the file has been reached, inspect  
        /// the value returned by the stream.Length property.  
        /// </para>  
        /// Although you can set the file pointer to a location beyond the  
        /// current end of the file, Read will always return 0 (indicating 
        /// the end of the file) until there is something written at that location. 
        /// </summary> 
        /// <param name="buffer">Destination byte array</param> 
        /// <param name="offset">Offset into buffer to write data</param> 
        /// <param name="count">Maximum number of bytes to read</param> 
        /// <returns>Total number of bytes actually read</returns> 
        /// <exception cref="ArgumentException" /> 
        /// <exception cref="ArgumentNullException" /> 
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (!m_IsOpen)
                throw new IOException("Stream is already closed");
            if (!CanRead)
                throw new IOException("Stream does not allow reading!");

            if (buffer == null)
                throw new ArgumentNullException("buffer", "Object value not set!");
            if (offset < 0)
                throw new ArgumentOutOfRangeException("offset", "The value cannot be negative!");
            if (count < 0)
                throw new ArgumentOutOfRangeException("count", "The value cannot be negative!");
            if (offset + count > buffer.Length)
                throw new ArgumentException("Offset and count bigger than buffer length");

            // The count is clamped first to the capacity and then to Length. For example, with
            // Length 10, position 8 and count 5, only 2 bytes are read. A position past Length
            // makes count negative, and the else branch turns it into 0.
            if (count > m_Size - HeaderSize - m_Position)
                count = (int)(m_Size - HeaderSize - m_Position);
            if (m_Position + count > MaxSizeUsed)
                count = (int)(MaxSizeUsed - m_Position);

            if (count > 0)
            {
                if (IntPtr.Size == 4)
                    Marshal.Copy(new IntPtr(m_MemoryMappedViewHandle.DangerousGetHandle().ToInt32() + m_Position + HeaderSize), buffer, offset, count);
                else
                    Marshal.Copy(new IntPtr(m_MemoryMappedViewHandle.DangerousGetHandle().ToInt64() + m_Position + HeaderSize), buffer, offset, count);
                m_Position += count;
            }
            else
            {
                count = 0;
            }

            GC.KeepAlive(this);
            return count;
        }

        /// <summary> 
        /// Writes bytes from the buffer to the stream and advances 
        /// the current position by the number of bytes written. 
        /// <para> 
        /// This method copies count bytes from buffer to the current  
        /// stream, using the current position as the beginning point at  
        /// which to start copying the bytes. Upon returning, the position 
        /// of the stream is advanced by the number of bytes actually written. 
        /// If not all bytes are written (due to error), and exception is 
        /// thrown and the position of the stream is unknown. 
        /// </para> 
        /// </summary> 
        /// <param name="buffer">Source of data bytes</param> 
        /// <param name="offset">Offset into buffer to read data from</param> 
        /// <param name="count">Number of bytes to write</param> 
        /// <exception cref="ArgumentException" /> 
        /// <exception cref="ArgumentNullException" /> 
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (!m_IsOpen)
                throw new IOException("Stream is already closed");
            if (!CanWrite)
                throw new IOException("Stream does not allow reading!");
            if (buffer == null)
                throw new ArgumentNullException("buffer", "Object value not set!");
            if (offset < 0)
                throw new ArgumentOutOfRangeException("offset", "The value cannot be negative!");
            if (count < 0)
                throw new ArgumentOutOfRangeException("count", "The value cannot be negative!");
            if (offset + count > buffer.Length)
                throw new ArgumentException("Offset and count bigger than buffer length");

            // The whole write must fit, and there are no partial writes. For example, with
            // capacity 1000, position 998 and count 5, this throws before anything is copied, and
            // the position is left unchanged.
            if (count + m_Position + HeaderSize > m_Size)
                throw new ArgumentException("Stream to small for additional count bytes");

            if (IntPtr.Size == 4)
                Marshal.Copy(buffer, offset, new IntPtr(m_MemoryMappedViewHandle.DangerousGetHandle().ToInt32() + m_Position + HeaderSize), count);
            else
                Marshal.Copy(buffer, offset, new IntPtr(m_MemoryMappedViewHandle.DangerousGetHandle().ToInt64() + m_Position + HeaderSize), count);
            m_Position += count;
            // Length only grows. Overwriting bytes inside the current length leaves it unchanged,
            // while writing past a gap left by Seek counts the gap bytes too.
            if (m_Position > MaxSizeUsed)
                MaxSizeUsed = (int)m_Position;

            GC.KeepAlive(this);
        }

        /// <summary> 
        /// Writes one byte from value into the stream at the current  
        /// position and advances the current position by one. 
        /// </summary> 
        /// <param name="value">Byte to write</param> 
        /// <exception cref="ArgumentOutOfRangeException" /> 
        /// <exception cref="NotSupportedException" /> 
        /// <exception cref="ObjectDisposedException" /> 
        public override void WriteByte(byte value)
        {
            if (!m_IsOpen)
                throw new ObjectDisposedException("Stream is already closed");
            if (!CanWrite)
                throw new IOException("Stream does not allow reading!");

            // Unlike ReadByte, which returns -1, this throws at the end of capacity.
            if (m_Position >= m_Size - HeaderSize)
                throw new IOException("End of file reached before write!");

            Marshal.WriteByte(m_MemoryMappedViewHandle.DangerousGetHandle(), (int)(m_Position + HeaderSize), value);
            m_Position++;

            if (m_Position > MaxSizeUsed)
                MaxSizeUsed = (int)m_Position;

            GC.KeepAlive(this);
        }

        /// <summary> 
        /// Sets the current position in the file to the indicated  
        /// value, using origin as the reference point. 
        /// 
        /// Origin can be Begin (the beginning of the file),  
        /// Current (the current read/write position), or  
        /// End (the end of the file). 
        /// 
        /// Although you can set the file pointer to a location beyond the current end of the file, Read will return 0  
        /// (indicating that there are no bytes left to be read) until there is something written at that location.  
        /// </summary> 
        /// <param name="offset">Bytes to seek beyond origin</param> 
        /// <param name="origin">Origin of seek operation</param> 
        /// <returns>Final stream position</returns> 
        /// <exception cref="ArgumentException" /> 
        /// <exception cref="ArgumentOutOfRangeException" /> 
        public override Int64 Seek(Int64 offset, SeekOrigin origin)
        {
            if (!m_IsOpen)
                throw new IOException("Stream is already closed");
            if (!CanSeek)
                throw new IOException("Stream does not allow reading!");

            Int64 newPos = 0;
            switch (origin)
            {
                case SeekOrigin.Begin:
                    newPos = offset;
                    break;
                case SeekOrigin.Current:
                    newPos = m_Position + offset;
                    break;
                case SeekOrigin.End:
                    // End is measured from the capacity, not from Length. With capacity 1000 and
                    // Length 10, Seek(0, End) gives 1000.
                    newPos = (m_Size - HeaderSize) + offset;
                    break;
                default:
                    break;
            }

            if (newPos < 0)
                throw new ArgumentOutOfRangeException("offset", "Cannot seek before the starting of the stream!");
            // Seeking exactly to the capacity is allowed, and reads there return 0 or -1.
            if (newPos > (m_Size - HeaderSize))
                throw new ArgumentOutOfRangeException("offset", "Cannot seek past the stream!");

            m_Position = newPos;

            return m_Position;
        }

        /// <summary> 
        /// Sets the length of this stream to the given value. 
        /// Thie method can only set the max of streame length in 
        /// memory mapped file creation. 
        /// </summary> 
        /// <param name="value">Length of the stream</param> 
        /// <exception cref="ArgumentOutOfRangeException" /> 
        public override void SetLength(Int64 value)
        {
            if (!m_IsOpen)
                throw new IOException("Stream is already closed");
            if (!CanWrite)
                throw new IOException("Stream does not allow reading!");
            if (!CanSeek)
                throw new IOException("Stream does not allow reading!");

            if (value < 0)
                throw new ArgumentOutOfRangeException("value", "Cannot be a negative value!");
            if (value > Capacity)
                throw new ArgumentOutOfRangeException("value", "Value may not exceed capacity!");

            // Only the shared length in the header changes: no bytes are cleared and the position
            // is not moved. After shrinking, bytes beyond the new length become unreadable, and
            // the position may sit past Length.
            MaxSizeUsed = (int)value;
        }

        /// <summary>
        /// Close this stream
        /// </summary>
        public override void Close()
        {
            // Close and Dispose both end in Dispose(true).
            Dispose(true);
        }

        /// <summary>
        /// Clean up resources
        /// </summary>
        /// <param name="disposing">true if dispose managed resource is true</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (m_MemoryMappedViewHandle != null)
                    {
                        // Handles are released in the reverse order of acquisition and set to
                        // null, so a repeated Dispose skips them.
                        m_MemoryMappedViewHandle.Dispose();
                        m_MemoryMappedViewHandle = null;
                    }
                    if (m_MemoryMappedFileHandle != null)
                    {
                        m_MemoryMappedFileHandle.Dispose();
                        m_MemoryMappedFileHandle = null;
                    }
                }

                // This is cleared on both paths, so the Can properties report false and the
                // members throw after closing.
                m_IsOpen = false;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion

        /// <summary>
        /// Get system allocation granularity
        /// </summary>
        /// <returns>system allocation granularity</returns>
        private static int GetAllocationGranularity()
        {
            SYSTEM_INFO info;
            // The granularity is queried on each call, and Create calls this up to three times.
            UnsafeNativeMethods.GetSystemInfo(out info);
            return info.dwAllocationGranularity; 
        }

        /// <summary>
        /// Gets shared memory header size
        /// </summary>
        private static int HeaderSize
        {
            get
            {
                return s_LazyHeaderSize.Value;
            }
        }

        /// <summary>
        /// Gets or Sets max size have been used of shared memory
        /// </summary>
        private Int32 MaxSizeUsed
        {
            get
            {
                SHAREDMEMORYHEADER header = new SHAREDMEMORYHEADER();
                // The header is read from shared memory on every access, with no copy cached in
                // this object.
                Marshal.PtrToStructure(m_MemoryMappedViewHandle.DangerousGetHandle(), header);
                return header.nMaxSizeUsed;
            }

            set
            {
                // The whole 16-byte header is rewritten, not only nMaxSizeUsed. nSize, flProtect
                // and the access value are taken from this stream's fields, which for an opened
                // stream are the values read at Open.
                Marshal.StructureToPtr(new SHAREDMEMORYHEADER { nSize = (int)m_Size, flProtect = m_FileProtect, dwDesiredAccess = m_DesAccess, nMaxSizeUsed = value }, m_MemoryMappedViewHandle.DangerousGetHandle(), false);
                GC.KeepAlive(this);
            }
        }
    }
}
