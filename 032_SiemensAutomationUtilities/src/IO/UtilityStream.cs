namespace Siemens.Automation.Utilities.IO
{
    using System;
    using System.IO;
    using Siemens.Automation.ComponentContracts;
    using Siemens.Automation.Utilities.PackagingService;

    /// <summary>
    /// This is a System.IO.Stream  like implementation based upon a 
    /// ardiscryption.AcidArchiving.AcidStream
    ///
    /// There is a restriction when working with AcidStreams and any relative 
    /// implementation.
    /// Only calls to Read(), Write(), Dispose() and Close() may happen on 
    /// objects of type AcidStream. All other methods or properties are not 
    /// implemented and if used just throw an exception.
    /// Any implementation getting an acidStream MUST NOT make use of unsupported
    /// functions.
    /// </summary>
    [PublicUse]
    public sealed class UtilityStream : Stream
    {
        #region Private Fields
        private PackagingImplementationBase m_PackagingImplementation;
        private Stream m_PackageStream;
        private Stream m_FileStream;
        private bool m_Disposed;
        private bool m_ClearText;
        #endregion
        #region Constructors
        /// <summary>
        /// packagingImplementation may be null, as Configuration passes for change-set content.
        /// clearText decides whether GetInnerStream hands out the wrapped stream.
        /// </summary>
        internal UtilityStream(PackagingImplementationBase packagingImplementation, Stream fileStream, bool clearText)
        {
            this.m_PackagingImplementation = packagingImplementation;
            this.m_FileStream = fileStream;
            this.m_ClearText = clearText;
        }
        #endregion
        #region Public Properties

        /// <summary>
        /// Checks if the member AcidStream is an instance of AcidStream.
        /// It indicates if the stream is Clear Text 
        /// and not into an archive.
        /// </summary>
        public bool IsClearText
        {
            get
            {
                return this.m_ClearText;
            }
        }

        /// <summary>
        /// This method is working only if an instance of AcidStream holds as a member a stream 
        /// (e.g. If it holds an archived file or a clear text file, in any case only if it is an 
        /// entry in a file system). If the file is from a package this vaulue will be NULL.
        /// Calling a GetInnerStream if the AcidenStream is not supported
        /// will throw an InvalidOperationException.
        /// GetInnerStream is mostly used in the Bootstrapping to provide a Stream to the 
        /// Load() function of the Config or a Branding.
        /// </summary>
        /// <returns></returns>
        public Stream GetInnerStream()
        {
            if (!m_ClearText)
            {
                throw new InvalidOperationException("It is not allowed to request the innerstream when the PlatformStream is base on an archive.");
            }
            // The returned stream is still owned by this wrapper and is disposed with it. After
            // Close or Dispose this returns null.
            return m_FileStream;
        }
        #endregion

        #region Stream Members
        #region Unsupported Properties
        /// <summary>
        /// Seeking, Length, Position and the async calls all throw, so callers must read the stream
        /// front to back in one pass.
        /// </summary>
        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }
        public override long Length
        {
            get
            {
                throw new NotSupportedException("The property Length is not supported.");
            }
        }
        public override long Position
        {
            get
            {
                throw new NotSupportedException("The property Position is not supported.");
            }
            set
            {
                throw new NotSupportedException("The property Position is not supported.");
            }
        }
        #endregion

        #region Unsupported Methods
        public override IAsyncResult BeginRead(byte[] array, int offset, int length, AsyncCallback callback, object state)
        {
            throw new NotSupportedException("The method BeginRead is not supported.");
        }

        public override IAsyncResult BeginWrite(byte[] array, int offset, int length, AsyncCallback callback, object state)
        {
            throw new NotSupportedException("The method BeginWrite is not supported.");
        }

        public override int EndRead(IAsyncResult asyncResult)
        {
            throw new NotSupportedException("The method EndRead is not supported.");
        }

        public override void EndWrite(IAsyncResult asyncResult)
        {
            throw new NotSupportedException("The method EndWrite is not supported.");
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException("The method Seek() is not supported.");
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException("The method SetLength() is not supported.");
        }

        /// <summary>
        /// Being static and declared with new, this only hides Stream.Synchronized when called
        /// through UtilityStream. A call through Stream still reaches the base method.
        /// </summary>
        public static new Stream Synchronized(Stream stream)
        {
            throw new NotSupportedException("The method Synchronized() is not supported.");
        }
        #endregion

        #region Supported Properties
        /// <summary>
        /// Flush and Write below always throw, so this wrapper can only be read.
        /// </summary>
        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region Supported Methods
        public override void Flush()
        {
            throw new NotSupportedException("The method Flush() is not supported.");
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("The method Write() is not supported.");
        }
        #endregion
        #endregion

        #region MarshalByRefObject Members
        public override bool CanRead
        {
            get
            {
                // After Dispose or Close this throws ObjectDisposedException rather than returning
                // false.
                this.CheckDisposed();
                return m_FileStream.CanRead;
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            this.CheckDisposed();
            return m_FileStream.Read(buffer, offset, count);
        }

        /// <summary>
        /// If InternalClose throws, m_Disposed stays false and a later Dispose runs it again, while
        /// the finally still lets the base class finish its own cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!this.m_Disposed)
                {
                    InternalClose();
                    this.m_Disposed = true;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Stream.Close calls Dispose(true), so InternalClose runs twice on this path and
        /// m_Disposed is set by that second pass.
        /// </summary>
        public override void Close()
        {
            try
            {
                InternalClose();
            }
            finally
            {
                base.Close();
            }
        }
        #endregion
        #region Private Methods
        private void CheckDisposed()
        {
            if (this.m_Disposed)
            {
                throw new ObjectDisposedException("The PlatformStream is already disposed");
            }
        }

        /// <summary>
        /// Each stream field is nulled once disposed, so a second pass does not dispose the same
        /// stream again.
        /// </summary>
        private void InternalClose()
        {
            if (m_FileStream != null)
            {
                m_FileStream.Dispose();
                this.m_FileStream = null;
            }

            if (m_PackageStream != null)
            {
                m_PackageStream.Dispose();
                this.m_PackageStream = null;
            }

            if (m_PackagingImplementation != null)
            {
                ((IDisposable)m_PackagingImplementation).Dispose();
            }
        }
        #endregion
    }
}
