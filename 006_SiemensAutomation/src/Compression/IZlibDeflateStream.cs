/*
 * The minimal stream contract behind the zlib wrapper. It reads or writes bytes, reports its
 * direction, exposes the wrapped stream and accepts a preset dictionary. ZlibDeflateStreamCore
 * forwards each of these members to it.
 */
using System;
using System.IO;
using Siemens.Automation.ServiceLocator;

namespace Siemens.Automation.Compression
{
    internal interface IZlibDeflateStream : IDisposable
    {
        /// <summary>
        /// Gets an underlying stream.
        /// </summary>
        Stream BaseStream { get; }

        void SetDictionary(ZlibDeflateDictionary dictionary);

        bool CanRead { get; }

        bool CanWrite { get; }

        int Read(byte[] array, int offset, int count);

        void Write(byte[] array, int offset, int count);
    }
}
