using System;
using System.Collections.Generic;

namespace Siemens.Automation.Compression
{
    /// <summary>
    /// A dictionary of known byte sequences according to the Zlib specification that is used to seed the 
    /// compression algorithm with data structures.
    /// </summary>
    public sealed class ZlibDeflateDictionary
    {
        private readonly byte[] m_DictionaryArray;

        /// <summary>
        /// Gets the number of bytes within dictionary.
        /// </summary>
        public int Length
        {
            get { return m_DictionaryArray.Length; }
        }

        /// <summary>
        /// Gets the array of bytes within dictionary.
        /// </summary>
        public ICollection<byte> Value
        {
            get { return m_DictionaryArray; }
        }

        /// <summary>
        ///  Initializes a new instance of the <see cref="ZlibDeflateDictionary"/> class.
        /// </summary>
        /// <param name="dictionaryArray">The dictionary data which is used to seed the Zlib algorithm.</param>
        public ZlibDeflateDictionary(byte[] dictionaryArray)
        {
            if (dictionaryArray == null)
            {
                throw new ArgumentNullException("dictionaryArray");
            }

            // The deflate window is 32 KiB, so a preset dictionary may hold at most 32768 bytes. A
            // zero-length array passes both checks.
            if (dictionaryArray.Length > 32768) // According to the Zlib specification
            {
                throw new ArgumentException("dictionaryArray has more than 32768 elements.", "dictionaryArray");
            }

            // The array is stored without a copy and Value returns it as is, so later changes to
            // the caller's array change the dictionary.
            m_DictionaryArray = dictionaryArray;
        }
    }
}
