namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// Buffer pool that holds a pool of recycled buffers.
    /// </summary>
    internal class TraceMessageBufferPool : ITraceMessageBufferPool
    {
        /// <summary>
        /// The key for reading "max memory" from XML settings file.
        /// </summary>
        private const string MMaxMemoryNode = @"MaxMemoryTraceMessageBufferPool";

        /// <summary>
        /// The key for reading "max pool" from XML settings file.
        /// </summary>
        private const string MMaxPoolNode = @"MaxTraceMessageBufferPool";

        /// <summary>
        /// The minimum memory size.
        /// </summary>
        private const int MMinMemorySize = 2097152;

        /// <summary>
        /// The minimum pool size.
        /// </summary>
        private const int MMinPoolSize = 5;

        /// <summary>
        /// The lock object
        /// </summary>
        private static readonly object SLockObject = new object();

        /// <summary>
        /// The linked list holding the free BufferAdapter's.
        /// </summary>
        private LinkedList<IBufferAdapter> m_BufferPoolList;

        /// <summary>
        /// The current buffer size.
        /// </summary>
        private int m_CurrentBufferSize;

        /// <summary>
        /// The average used size
        /// </summary>
        private int m_AverageUsedSize;

        /// <summary>
        /// The maximum buffer pool size in bytes.
        /// </summary>
        private int m_BufferPoolMaxSize;

        /// <summary>
        /// The number of buffers in the pool.
        /// </summary>
        private int m_PoolSize;

        /// <summary>
        /// The half buffer pool size.
        /// </summary>
        private int m_HalfBufferPoolSize;

        /// <summary>
        /// Gets or sets the linked list of buffers.
        /// </summary>
        /// <value>
        /// The linked list of buffers.
        /// </value>
        internal LinkedList<IBufferAdapter> List
        {
            get
            {
                return m_BufferPoolList;
            }

            set
            {
                m_BufferPoolList = value;
            }
        }

        /// <summary>
        /// Gets or sets the size of the current buffer.
        /// </summary>
        /// <value>
        /// The size of the current buffer.
        /// </value>
        internal int CurrentBufferSize
        {
            get
            {
                return m_CurrentBufferSize;
            }

            set
            {
                m_CurrentBufferSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the size of the average used.
        /// </summary>
        /// <value>
        /// The size of the average used.
        /// </value>
        internal int AverageUsedSize
        {
            get
            {
                return m_AverageUsedSize;
            }

            set
            {
                m_AverageUsedSize = value;
            }
        }

        /// <summary>
        /// Gets the current pool size.
        /// </summary>
        /// <value>
        /// The size of the pool.
        /// </value>
        internal int PoolSize
        {
            get { return m_PoolSize; }
        }

        /// <summary>
        /// Gets the maximum size of the buffer pool.
        /// </summary>
        /// <value>
        /// The maximum size of the buffer pool.
        /// </value>
        internal int BufferPoolMaxSize
        {
            get { return m_BufferPoolMaxSize; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceMessageBufferPool"/> class.
        /// Reads the settings in from XML file and prepares the trace message buffer pool.
        /// </summary>
        /// <param name="fileSream">The xml settings file stream or null.</param>
        internal TraceMessageBufferPool(Stream fileSream)
        {
            // Defaults are set first, so a file that leaves out a node keeps the default value for
            // it.
            this.CreateDefaultSettings();

            if (fileSream != null)
            {
                this.ParseXmlFile(fileSream);
            }

            // allocate list
            this.m_BufferPoolList = new LinkedList<IBufferAdapter>();

            // allocate pool
            for (int i = 0; i < this.m_PoolSize; i++)
            {
                // Every buffer starts at 1 KB, which matches the starting CurrentBufferSize of
                // 1024 times the pool size.
                this.m_BufferPoolList.AddLast(new BufferAdapter(1024));
            }

            // Worked out again after parsing, so the half mark follows the max size read from the
            // file.
            this.m_HalfBufferPoolSize = (int)(this.m_BufferPoolMaxSize * 0.5);
            this.m_AverageUsedSize = 1024;
            this.m_CurrentBufferSize = 1024 * this.m_PoolSize;
        }

        /// <summary>
        /// Acquires a buffer.
        /// </summary>
        /// <returns>
        /// A buffer from the pool or from the GC.
        /// </returns>
        public IBufferAdapter Acquire()
        {
            IBufferAdapter bufferAdapter;

            lock (SLockObject)
            {
                // Buffers are taken from the front and given back at the back, so the front holds
                // the buffer that has been idle longest.
                if (this.m_BufferPoolList.Count > 0)
                {
                    // buffer is still there
                    bufferAdapter = this.m_BufferPoolList.First.Value;
                    this.m_CurrentBufferSize -= bufferAdapter.BufferLength;
                    this.m_BufferPoolList.RemoveFirst();
                }
                else
                {
                    // pool of buffers is empty, take a new one with the average used size
                    bufferAdapter = new BufferAdapter(this.m_AverageUsedSize);
                }
            }

            return bufferAdapter;
        }

        /// <summary>
        /// Releases a buffer.
        /// </summary>
        /// <param name="bufferAdapter">The buffer which should be released.</param>
        public void Release(IBufferAdapter bufferAdapter)
        {
            lock (SLockObject)
            {
                // Past the byte limit, the buffer is not pooled and is dropped; the pool is then
                // trimmed.
                if ((this.m_CurrentBufferSize + bufferAdapter.BufferLength) <= this.m_BufferPoolMaxSize)
                {
                    // buffer will still fit into pool, put it back
                    this.m_CurrentBufferSize += bufferAdapter.BufferLength;
                    this.m_BufferPoolList.AddLast(bufferAdapter);
                }
                else
                {
                    // buffer is still there, but will not fit into pool anymore, so we clean up the pool and the given buffer object
                    this.CleanUpLinkedList();
                }

                // A running average that halves the weight of older values: 1024 followed by a use
                // of 200 gives 612, which sets the size of new buffers.
                this.m_AverageUsedSize = (this.m_AverageUsedSize + bufferAdapter.UsedBytes) / 2;
            }
        }

        /// <summary>
        /// Cleans the up linked list.
        /// </summary>
        /// <remarks>The method should only be called within a lock.</remarks>
        private void CleanUpLinkedList()
        {
            // The pool is trimmed until it holds no more than PoolSize buffers and less than half
            // the byte limit; this ends at the latest when the list is empty.
            while ((this.m_BufferPoolList.Count > this.m_PoolSize) || (this.m_CurrentBufferSize >= this.m_HalfBufferPoolSize))
            {
                // Remove the least recently used buffer adapter
                IBufferAdapter bufferAdapter = this.m_BufferPoolList.First.Value;
                this.m_CurrentBufferSize -= bufferAdapter.BufferLength;
                this.m_BufferPoolList.RemoveFirst();
            }
        }

        /// <summary>
        /// Reads the values from the file stream.
        /// </summary>
        /// <param name="fileStream">The file stream.</param>
        [SuppressMessage("Siemens.Usage", "USA1026", Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        private void ParseXmlFile(Stream fileStream)
        {
            bool setToDefaults = false;

            using (XmlReader reader = new XmlTextReader(fileStream) { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null })
            {
                try
                {
                    reader.MoveToContent();

                    // Only the direct children of the root element are read, and parsing stops at
                    // the first end tag.
                    while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement))
                    {
                        if (reader.Name == TraceMessageBufferPool.MMaxMemoryNode)
                        {
                            // ReadInnerXml moves past the element, so a following sibling node is
                            // seen by the check below without another Read.
                            this.m_BufferPoolMaxSize = int.Parse(reader.ReadInnerXml());
                        }

                        if (reader.Name == TraceMessageBufferPool.MMaxPoolNode)
                        {
                            this.m_PoolSize = int.Parse(reader.ReadInnerXml());
                        }
                    }
                }
                catch (ArgumentNullException)
                {
                    setToDefaults = true;
                }
                catch (FormatException)
                {
                    setToDefaults = true;
                }
                catch (OverflowException)
                {
                    setToDefaults = true;
                }
                catch (XmlException)
                {
                    setToDefaults = true;
                }
                catch (IOException)
                {
                    setToDefaults = true;
                }
            }

            // discard settings in all errorneous cases
            if ((this.m_PoolSize < TraceMessageBufferPool.MMinPoolSize) || (this.m_BufferPoolMaxSize < TraceMessageBufferPool.MMinMemorySize))
            {
                setToDefaults = true;
            }

            if (setToDefaults)
            {
                this.CreateDefaultSettings();
            }
        }

        /// <summary>
        /// Creates the default settings.
        /// </summary>
        private void CreateDefaultSettings()
        {
            this.m_BufferPoolMaxSize = 10 * 1024 * 1024; // -> 10MB
            this.m_PoolSize = 20;
            // The half mark is worked out again together with the max size so the two stay
            // consistent.
            this.m_HalfBufferPoolSize = (int)(this.m_BufferPoolMaxSize * 0.5);
        }
    }
}
