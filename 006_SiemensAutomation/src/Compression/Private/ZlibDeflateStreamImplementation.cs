using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using Siemens.Automation.Archiving.Private;

namespace Siemens.Automation.Compression.Private
{
    /// <summary>
    /// Zlib-format (RFC 1950) compression or decompression of a base stream through the native
    /// library's deflate and inflate functions, one direction per instance.
    /// </summary>
    internal sealed class ZlibDeflateStreamImplementation : IZlibDeflateStream
    {
        private const int s_BufferSize = 32768;
        private const int s_Deflated = 8;
        private const int s_WindowBits = 15;
        private const int s_MemLevel = 8;
        private const int s_DefaultStrategy = 0;
        private const string s_ZlibVersion = "1.2.8";

        private const int s_Ok = 0;
        private const int s_StreamEnd = 1;
        private const int s_NeedDictionary = 2;

        private readonly Stream m_BaseStream;
        private readonly CompressionMode m_Mode;
        private readonly bool m_LeaveOpen;
        private readonly byte[] m_Buffer = new byte[s_BufferSize];
        private ZStream m_ZStream;
        /// <summary>
        /// Decompression only: the dictionary is handed to inflate when the data asks for it.
        /// </summary>
        private ZlibDeflateDictionary m_Dictionary;
        /// <summary>
        /// Decompression only: the start of the unread input in m_Buffer.
        /// </summary>
        private int m_InputOffset;
        private bool m_StreamEnded;
        private bool m_Disposed;

        internal ZlibDeflateStreamImplementation(Stream stream, CompressionMode mode, bool leaveOpen, CompressionLevel compressionLevel)
        {
            m_BaseStream = stream;
            m_Mode = mode;
            m_LeaveOpen = leaveOpen;
            m_ZStream = new ZStream();
            int result;
            switch (mode)
            {
                case CompressionMode.Compress:
                    result = NativeMethods.DeflateInit(ref m_ZStream, (int)compressionLevel, s_Deflated, s_WindowBits, s_MemLevel, s_DefaultStrategy,
                        s_ZlibVersion, Marshal.SizeOf(typeof(ZStream)));
                    break;
                case CompressionMode.Decompress:
                    result = NativeMethods.InflateInit(ref m_ZStream, s_WindowBits, s_ZlibVersion, Marshal.SizeOf(typeof(ZStream)));
                    break;
                default:
                    throw new ArgumentOutOfRangeException("mode", string.Format("Unexpected compression mode value: {0}", mode));
            }
            ThrowOnError(result);
        }

        public Stream BaseStream
        {
            get { return m_BaseStream; }
        }

        public bool CanRead
        {
            get { return !m_Disposed && m_Mode == CompressionMode.Decompress; }
        }

        public bool CanWrite
        {
            get { return !m_Disposed && m_Mode == CompressionMode.Compress; }
        }

        public unsafe void SetDictionary(ZlibDeflateDictionary dictionary)
        {
            ThrowIfDisposed();
            if (m_Mode == CompressionMode.Decompress)
            {
                m_Dictionary = dictionary;
                return;
            }
            byte[] bytes = (byte[])dictionary.Value;
            fixed (byte* dictionaryBytes = bytes)
            {
                ThrowOnError(NativeMethods.DeflateSetDictionary(ref m_ZStream, (IntPtr)dictionaryBytes, (uint)bytes.Length));
            }
        }

        public unsafe int Read(byte[] array, int offset, int count)
        {
            ThrowIfDisposed();
            if (m_Mode != CompressionMode.Decompress)
            {
                throw new NotSupportedException("The stream does not support reading.");
            }
            CheckArguments(array, offset, count);

            int produced = 0;
            fixed (byte* input = m_Buffer)
            fixed (byte* output = array)
            {
                while (produced == 0 && count > 0 && !m_StreamEnded)
                {
                    if (m_ZStream.AvailIn == 0)
                    {
                        int read = m_BaseStream.Read(m_Buffer, 0, s_BufferSize);
                        if (read == 0)
                        {
                            break;
                        }
                        m_InputOffset = 0;
                        m_ZStream.AvailIn = (uint)read;
                    }
                    m_ZStream.NextIn = (IntPtr)(input + m_InputOffset);
                    m_ZStream.NextOut = (IntPtr)(output + offset);
                    m_ZStream.AvailOut = (uint)count;

                    int result = NativeMethods.Inflate(ref m_ZStream, (int)CompressionFlush.NoFlush);

                    m_InputOffset = (int)((byte*)m_ZStream.NextIn - input);
                    produced = count - (int)m_ZStream.AvailOut;
                    if (result == s_NeedDictionary)
                    {
                        if (m_Dictionary == null)
                        {
                            throw new InvalidDataException("The compressed data needs a preset dictionary.");
                        }
                        byte[] bytes = (byte[])m_Dictionary.Value;
                        fixed (byte* dictionaryBytes = bytes)
                        {
                            ThrowOnError(NativeMethods.InflateSetDictionary(ref m_ZStream, (IntPtr)dictionaryBytes, (uint)bytes.Length));
                        }
                    }
                    else if (result == s_StreamEnd)
                    {
                        m_StreamEnded = true;
                    }
                    else if (result != (int)ZlibDllReturnValue.BufError)
                    {
                        ThrowOnError(result);
                    }
                }
            }
            return produced;
        }

        public unsafe void Write(byte[] array, int offset, int count)
        {
            ThrowIfDisposed();
            if (m_Mode != CompressionMode.Compress)
            {
                throw new NotSupportedException("The stream does not support writing.");
            }
            CheckArguments(array, offset, count);
            if (count == 0)
            {
                return;
            }

            fixed (byte* input = array)
            {
                m_ZStream.NextIn = (IntPtr)(input + offset);
                m_ZStream.AvailIn = (uint)count;
                while (m_ZStream.AvailIn > 0)
                {
                    Deflate(CompressionFlush.NoFlush);
                }
            }
        }

        /// <summary>
        /// Runs deflate once into the output buffer and writes what it produced to the base stream.
        /// Returns true when deflate reports the end of the compressed stream.
        /// </summary>
        private unsafe bool Deflate(CompressionFlush flush)
        {
            fixed (byte* output = m_Buffer)
            {
                m_ZStream.NextOut = (IntPtr)output;
                m_ZStream.AvailOut = s_BufferSize;
                int result = NativeMethods.Deflate(ref m_ZStream, (int)flush);
                if (result != (int)ZlibDllReturnValue.BufError)
                {
                    ThrowOnError(result);
                }
                int produced = s_BufferSize - (int)m_ZStream.AvailOut;
                if (produced > 0)
                {
                    m_BaseStream.Write(m_Buffer, 0, produced);
                }
                return result == s_StreamEnd;
            }
        }

        /// <summary>
        /// Compression finishes the zlib stream here, so its last block and checksum reach the base
        /// stream before it is closed (unless it is left open).
        /// </summary>
        public void Dispose()
        {
            if (m_Disposed)
            {
                return;
            }
            try
            {
                if (m_Mode == CompressionMode.Compress)
                {
                    try
                    {
                        m_ZStream.AvailIn = 0;
                        while (!Deflate(CompressionFlush.Finish))
                        {
                        }
                    }
                    finally
                    {
                        NativeMethods.DeflateEnd(ref m_ZStream);
                    }
                }
                else
                {
                    NativeMethods.InflateEnd(ref m_ZStream);
                }
            }
            finally
            {
                m_Disposed = true;
                if (!m_LeaveOpen)
                {
                    m_BaseStream.Dispose();
                }
            }
        }

        private void ThrowOnError(int result)
        {
            if (result >= s_Ok)
            {
                return;
            }
            string message = m_ZStream.Msg != IntPtr.Zero ? Marshal.PtrToStringAnsi(m_ZStream.Msg) : null;
            switch (result)
            {
                case (int)ZlibDllReturnValue.DataError:
                    throw new InvalidDataException(string.Format("Data error while decompressing ({0}).", message ?? "invalid data"));
                default:
                    throw new IOException(string.Format("zlib error {0} ({1}).", result, message ?? "no message"));
            }
        }

        private static void CheckArguments(byte[] array, int offset, int count)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            if (offset < 0 || count < 0 || array.Length - offset < count)
            {
                throw new ArgumentOutOfRangeException("count", "Offset and count do not describe a range of the array.");
            }
        }

        private void ThrowIfDisposed()
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException("ZlibDeflateStream");
            }
        }

        private static class NativeMethods
        {
            [DllImport(ZlibDllWrapper.AssemblyName, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, EntryPoint = "deflateInit2_")]
            internal static extern int DeflateInit(ref ZStream stream, int level, int method, int windowBits, int memLevel, int strategy,
                [MarshalAs(UnmanagedType.LPStr), In] string version, int streamSize);

            [DllImport(ZlibDllWrapper.AssemblyName, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, EntryPoint = "deflate")]
            internal static extern int Deflate(ref ZStream stream, int flush);

            [DllImport(ZlibDllWrapper.AssemblyName, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, EntryPoint = "deflateSetDictionary")]
            internal static extern int DeflateSetDictionary(ref ZStream stream, IntPtr dictionary, uint dictionaryLength);

            [DllImport(ZlibDllWrapper.AssemblyName, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, EntryPoint = "deflateEnd")]
            internal static extern int DeflateEnd(ref ZStream stream);

            [DllImport(ZlibDllWrapper.AssemblyName, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, EntryPoint = "inflateInit2_")]
            internal static extern int InflateInit(ref ZStream stream, int windowBits,
                [MarshalAs(UnmanagedType.LPStr), In] string version, int streamSize);

            [DllImport(ZlibDllWrapper.AssemblyName, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, EntryPoint = "inflate")]
            internal static extern int Inflate(ref ZStream stream, int flush);

            [DllImport(ZlibDllWrapper.AssemblyName, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, EntryPoint = "inflateSetDictionary")]
            internal static extern int InflateSetDictionary(ref ZStream stream, IntPtr dictionary, uint dictionaryLength);

            [DllImport(ZlibDllWrapper.AssemblyName, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, EntryPoint = "inflateEnd")]
            internal static extern int InflateEnd(ref ZStream stream);
        }
    }
}
