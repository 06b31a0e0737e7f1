using System;

namespace Siemens.Automation.Compression.Private
{
    /// <summary>
    /// Zlib struct to exchange data with the native library
    /// </summary>
    internal struct ZStream
    {
        #region Defines

        public IntPtr NextIn;     /* next input byte */
        public uint AvailIn;  /* number of bytes available at NextIn */
        public uint TotalIn;  /* total nb of input bytes read so far */
        public IntPtr NextOut;    /* next output byte should be put there */
        public uint AvailOut; /* remaining free space at NextOut */
        public uint TotalOut; /* total nb of bytes output so far */
        public IntPtr Msg;        /* last error message, null if no error */
        public IntPtr State;      /* not visible by applications */

        /// <summary>
        /// Leaving Zalloc, Zfree and Opaque zero makes zlib use its default allocator.
        /// </summary>
        public IntPtr Zalloc;     /* used to allocate the internal state */
        public IntPtr Zfree;      /* used to free the internal state */
        public IntPtr Opaque;     /* private data object passed to Zalloc and Zfree */

        public int DataType;  /* best guess about the data type: ascii or binary */
        public uint Adler;     /* adler32 value of the uncompressed data */
        public uint Reserved;  /* reserved for future use */

        #endregion
    }
}
