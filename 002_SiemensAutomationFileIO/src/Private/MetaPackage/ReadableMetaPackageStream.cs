/*
 * Wraps a decompressed entry stream as a read-only stream that only moves forward. Read and
 * CanRead pass through to the inner stream. Seeking, Length, Position, writing, Flush and the
 * Begin/End asynchronous methods throw NotSupportedException. Disposing the wrapper disposes the
 * inner stream once, after which Read and CanRead throw ObjectDisposedException.
 */
using System;
using System.IO;

namespace Siemens.Automation.FileIO.Private.MetaPackage
{
    internal sealed class ReadableMetaPackageStream : Stream
    {
        /// <summary>
        /// Set by the creator; MetaPackageImplementation always passes false.
        /// </summary>
        private readonly bool m_ClearText;
        /// <summary>
        /// Owned by this wrapper and disposed together with it.
        /// </summary>
        private readonly Stream m_FileStream;

        private bool m_Disposed;


        internal ReadableMetaPackageStream(Stream fileStream, bool clearText)
        {
            if (fileStream == null)
            {
                throw new ArgumentNullException("fileStream");
            }
            m_FileStream = fileStream;
            m_ClearText = clearText;
        }

        public bool IsClearText
        {
            get
            {
                return m_ClearText;
            }
        }

        #region overriden properties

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
        #region overriden methods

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

        //Obsolete -> do not override
        public static Stream Synchronized(Stream stream)
        {
            // Static, so it hides Stream.Synchronized instead of overriding it; a call made
            // through Stream still reaches the base method.
            throw new NotSupportedException("The method Synchronized() is not supported.");
        }

        #endregion
        #region  overriden methods of class Write

        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Flush also throws, even though the stream is read-only, so code that flushes every
        /// stream must skip this one.
        /// </summary>
        public override void Flush()
        {
            throw new NotSupportedException("The method Flush() is not supported.");
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("The method Write() is not supported.");
        }

        #endregion

#region  overriden methods of class Read

        public override bool CanRead
        {
            get
            {
                // After disposal, CanRead throws instead of returning false.
                CheckDisposed();
                return m_FileStream.CanRead;
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            CheckDisposed();
            return m_FileStream.Read(buffer, offset, count);
        }

        /// <summary>
        /// The inner stream is disposed only on the first call; base.Dispose runs in the finally
        /// block even if that throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!m_Disposed)
                {
                    m_FileStream.Dispose();

                    m_Disposed = true;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }




        /// <exception cref="ObjectDisposedException">The method was called after the stream was been disposed.</exception>
        private void CheckDisposed()
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException("The PlatformStream is already disposed");
            }

        }
#endregion

    }
}
