/*
 * Collects written bytes in a memory stream. When closed or disposed, it rewinds the buffer and
 * passes itself to the directory's AddFile under the given simple file name, then drops the
 * buffer. Every Stream member delegates to the memory stream after a disposal check, so data can
 * be read back, sought and truncated before closing.
 */
using System;
using System.IO;
using Siemens.Automation.FileIO.Private.Utilities;

namespace Siemens.Automation.FileIO.Private.MetaPackage
{
    internal sealed class WriteableMetaPackageStream : Stream
    {
        private bool m_Disposed;
        private string m_FileName;
        private MemoryStream m_MemoryStream;
        private IInternalDirectory m_Directory;

        internal WriteableMetaPackageStream(
            MemoryStream localStream,
            IInternalDirectory directory,
            string fileName)
        {
            // A name that fails PathValidation.IsSimpleName is rejected before any state is
            // stored.
            if (!PathValidation.IsSimpleName(fileName))
            {
                throw new NotSupportedException("It is only supported to add an file with a simple name to an mpk.");
            }

            m_MemoryStream = localStream;
            m_Directory = directory;
            m_FileName = fileName;

        }
        #region Overriden method Close

        /// <summary>
        /// Close commits the data first. base.Close then calls Dispose(true), where InternalClose
        /// finds the buffer already null and does nothing.
        /// </summary>
        public override void Close()
        {
            InternalClose();
            base.Close();
        }

        #endregion
        #region Overriden methods Dispose

        protected override void Dispose(bool disposing)
        {
            try
            {
                // m_Disposed is set only after InternalClose, so AddFile can still read this
                // stream through its delegating members.
                if (!m_Disposed)
                {
                    InternalClose();
                    m_Disposed = true;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion
        #region Overriden methods and properties from super class Stream

        public override bool CanRead
        {
            get
            {
                CheckDisposed();
                return m_MemoryStream.CanRead;
            }
        }

        public override bool CanSeek
        {
            get
            {
                CheckDisposed();
                return m_MemoryStream.CanSeek;
            }
        }

        public override bool CanWrite
        {
            get
            {
                CheckDisposed();
                return m_MemoryStream.CanWrite;
            }
        }

        public override void Flush()
        {
            CheckDisposed();
            m_MemoryStream.Flush();
        }

        public override long Length
        {
            get
            {
                CheckDisposed();
                return m_MemoryStream.Length;
            }
        }

        public override long Position
        {
            get
            {
                CheckDisposed();
                return m_MemoryStream.Position;
            }
            set
            {
                CheckDisposed();
                m_MemoryStream.Position = value;
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            CheckDisposed();
            return m_MemoryStream.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            CheckDisposed();
            return m_MemoryStream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            CheckDisposed();
            m_MemoryStream.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            CheckDisposed();

            m_MemoryStream.Write(buffer, offset, count);

        }

        /// <summary>
        /// Position is reset to 0 so that AddFile reads the whole buffer. Setting m_MemoryStream to
        /// null turns later calls into no-ops, so the file is added at most once.
        /// </summary>
        private void InternalClose()
        {
            if (m_MemoryStream != null)
            {
                Position = 0;
                m_Directory.AddFile(m_FileName, this);
                m_MemoryStream.Dispose();
                m_MemoryStream = null;
            }
        }
#endregion
        /// <exception cref="ObjectDisposedException">The method was called after the stream was been disposed.</exception>
        private void CheckDisposed()
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException("The PlatformStream is already disposed");
            }
        }
    }
}
