/*
 * Adapts an IZlibDeflateStream to System.IO.Stream, and ZlibDeflateStream holds it in that form.
 * Read, Write, CanRead, CanWrite and BaseStream pass straight through to the implementation. Seek,
 * SetLength, Length, Position and the Begin/End asynchronous methods all throw
 * NotSupportedException, and Flush does nothing. A dictionary, if one is supplied, is applied in
 * the constructor before the object can be used. Disposal releases the implementation at most
 * once.
 */
using System;
using System.IO;

namespace Siemens.Automation.Compression
{
    internal sealed class ZlibDeflateStreamCore : StreamBasedStream
    {
        private readonly IZlibDeflateStream m_Implementation;

        /// <summary>
        /// The dictionary is set before the constructor returns, so no Read or Write can come
        /// before it; a null dictionary skips the step entirely.
        /// </summary>
        internal ZlibDeflateStreamCore(
            IZlibDeflateStream zlibDeflateStream, ZlibDeflateDictionary dictionary)
        {
            m_Implementation = zlibDeflateStream;

            if (dictionary != null)
            {
                SetDictionary(dictionary);
            }
        }

        public override Stream BaseStream
        {
            get { return m_Implementation.BaseStream; }
        }

        ~ZlibDeflateStreamCore()
        {
            Dispose(false);
        }

        /// <summary>
        /// Set on the first Dispose call, so a repeated Dispose never disposes the implementation a
        /// second time.
        /// </summary>
        private bool m_Disposed;
        protected override void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                // Only an explicit Dispose releases the implementation; the finalizer path, with
                // disposing false, only marks the object disposed.
                if (disposing)
                {
                    m_Implementation.Dispose();
                }
                m_Disposed = true;
            }
            // Base disposal runs on every call, including repeated ones after the flag is set.
            base.Dispose(disposing);
        }

        public override bool CanRead
        {
            get { return m_Implementation.CanRead; }
        }

        /// <summary>
        /// Always false, matching Seek, Length and Position, which all throw.
        /// </summary>
        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return m_Implementation.CanWrite; }
        }

        public override long Length
        {
            get { throw new NotSupportedException("The property Length is not supported."); }
        }

        public override long Position
        {
            get { throw new NotSupportedException("The property Position is not supported."); }
            set { throw new NotSupportedException("The property Position is not supported."); }
        }

        public override IAsyncResult BeginRead(
            byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            throw new NotSupportedException("The method BeginRead is not supported.");
        }

        public override IAsyncResult BeginWrite(
            byte[] buffer, int offset, int count, AsyncCallback callback, object state)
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

        public override void Flush()
        {
            // Flushing is a no-op because we cannot write a sync-flush marker and later continue to
            // write compressed data, so using the Flush() method to write sync-flush markers is not allowed.
        }

        /// <summary>
        /// Arguments go to the implementation unchanged, so the implementation's rules decide the
        /// bounds and the byte count returned.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            return m_Implementation.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException("The method Seek() is not supported.");
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException("The method SetLength() is not supported.");
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            m_Implementation.Write(buffer, offset, count);
        }

        /// <summary>
        /// Called only from the constructor, and only with a non-null dictionary, so this guard
        /// does not fire on that path.
        /// </summary>
        private void SetDictionary(ZlibDeflateDictionary dictionary)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

            m_Implementation.SetDictionary(dictionary);
        }
    }
}
