namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Text;

    /// <summary>
    /// Encodes basic data types used for <see cref="TraceEngineWrapper"/>.
    /// </summary>
    internal static class TraceFormatter
    {
        /// <summary>
        /// The maximum size of a trace message buffer.
        /// </summary>
        private const int TraceMessageBufferMaximumSize = 1048576;

        /// <summary>
        /// Encodes the specified object and return the current position in the message buffer byte array.
        /// </summary>
        /// <param name="master">The object to encode.</param>
        /// <param name="bytes">The message buffer byte array.</param>
        /// <param name="byteIndex">The current position of the specified message buffer byte array.</param>
        /// <param name="numberOfComponentsHadLeft">The number of trace data components hadn't been encoded before master.</param>
        /// <returns>The current position in the message buffer byte array.</returns>
        public static int Encode(object master, ref byte[] bytes, int byteIndex, int numberOfComponentsHadLeft)
        {
            // Every record begins with a one-byte type tag followed by little-endian data, and the
            // return value is the index just past the data written.
            int i = byteIndex;

            // The type is matched by its short name, so a user type that happens to be named
            // "Int32" is cast and throws InvalidCastException; a null master throws
            // NullReferenceException.
            switch (master.GetType().Name)
            {
                case "String":
                    string text = (string)master;
                    byte dataLengthBytes = 4;
                    byte dataTypeLengthFormat = 0x00;
                    byte[] lengthBytes = null;

                    // UTF-16 uses two bytes per char, so "abc" needs 6 bytes of data.
                    int length = text.Length * 2;
                    // The limit returned for the whole record has the tag byte and four length
                    // bytes taken off, then is halved to give chars, so the text is cut when the
                    // budget is small.
                    int maxTextLength = (TraceFormatter.CheckTraceMessageBufferSize(byteIndex, 1 + dataLengthBytes + length, numberOfComponentsHadLeft, ref bytes) - 1 - dataLengthBytes) / 2;

                    if (maxTextLength > text.Length)
                    {
                        maxTextLength = text.Length;
                    }

                    // The length prefix takes the smallest width that fits: 1 byte below 256, 2
                    // bytes below 65536, otherwise 4; bits 0x40 and 0x80 in the tag byte record
                    // which width was used.
                    length = maxTextLength * 2;
                    if (length < 0x100)
                    {
                        dataLengthBytes = 1;
                        dataTypeLengthFormat = 0x00;
                        lengthBytes = new byte[1];
                        lengthBytes[0] = (byte)length;
                    }
                    else if (length < 0x10000)
                    {
                        dataLengthBytes = 2;
                        dataTypeLengthFormat = 0x40;
                        lengthBytes = BitConverter.GetBytes((ushort)length);
                    }
                    else
                    {
                        dataLengthBytes = 4;
                        dataTypeLengthFormat = 0x80;
                        lengthBytes = BitConverter.GetBytes((uint)length);
                    }

                    // The string tag 0x08 is combined with the width bits, so a 10-char string is
                    // written as 0x08, then 0x14, then 20 bytes.
                    i = TraceFormatter.GetBytes((byte)(0x08 | dataTypeLengthFormat), bytes, byteIndex);
                    System.Buffer.BlockCopy(lengthBytes, 0, bytes, i, lengthBytes.Length);
                    // The index advances by the prefix width chosen, not by the 4 bytes reserved,
                    // so the unused reserved bytes stay at the end of the buffer.
                    i += dataLengthBytes;
                    Encoding.Unicode.GetBytes(text, 0, maxTextLength, bytes, i);
                    i += length;
                    break;

                case "Int16":
                    // This overload grows the buffer but does not apply the 1 MB cap, so
                    // fixed-size values are always written in full.
                    TraceFormatter.CheckTraceMessageBufferSize(byteIndex, 3, ref bytes);

                    short signedShort = (short)master;
                    i = TraceFormatter.GetBytes((byte)0x01, bytes, byteIndex);
                    i = TraceFormatter.GetBytes(signedShort, bytes, i);
                    break;
                case "Int32":
                    TraceFormatter.CheckTraceMessageBufferSize(byteIndex, 5, ref bytes);

                    int signedInetger = (int)master;
                    i = TraceFormatter.GetBytes((byte)0x02, bytes, byteIndex);
                    i = TraceFormatter.GetBytes(signedInetger, bytes, i);
                    break;
                case "Int64":
                    TraceFormatter.CheckTraceMessageBufferSize(byteIndex, 9, ref bytes);

                    long signedLong = (long)master;
                    i = TraceFormatter.GetBytes((byte)0x03, bytes, byteIndex);
                    i = TraceFormatter.GetBytes(signedLong, bytes, i);
                    break;
                case "UInt16":
                    TraceFormatter.CheckTraceMessageBufferSize(byteIndex, 3, ref bytes);

                    ushort unsignedShort = (ushort)master;
                    i = TraceFormatter.GetBytes((byte)0x04, bytes, byteIndex);
                    i = TraceFormatter.GetBytes(unsignedShort, bytes, i);
                    break;
                case "UInt32":
                    TraceFormatter.CheckTraceMessageBufferSize(byteIndex, 5, ref bytes);

                    uint unsignedInteger = (uint)master;
                    i = TraceFormatter.GetBytes((byte)0x05, bytes, byteIndex);
                    i = TraceFormatter.GetBytes(unsignedInteger, bytes, i);
                    break;
                case "UInt64":
                    TraceFormatter.CheckTraceMessageBufferSize(byteIndex, 9, ref bytes);

                    ulong unsignedLong = (ulong)master;
                    i = TraceFormatter.GetBytes((byte)0x06, bytes, byteIndex);
                    i = TraceFormatter.GetBytes(unsignedLong, bytes, i);
                    break;
                case "Byte":
                    TraceFormatter.CheckTraceMessageBufferSize(byteIndex, 2, ref bytes);

                    byte simpleByte = (byte)master;
                    i = TraceFormatter.GetBytes((byte)0x0b, bytes, byteIndex);
                    i = TraceFormatter.GetBytes(simpleByte, bytes, i);
                    break;
                case "Single":
                    TraceFormatter.CheckTraceMessageBufferSize(byteIndex, 5, ref bytes);

                    float floatNumber = (float)master;
                    i = TraceFormatter.GetBytes((byte)0x09, bytes, byteIndex);
                    i = TraceFormatter.GetBytes(floatNumber, bytes, i);
                    break;
                case "Double":
                    TraceFormatter.CheckTraceMessageBufferSize(byteIndex, 9, ref bytes);

                    double doubleNumber = (double)master;
                    i = TraceFormatter.GetBytes((byte)0x0a, bytes, byteIndex);
                    i = TraceFormatter.GetBytes(doubleNumber, bytes, i);
                    break;
                // Types not listed here, such as enums, bool or char, are written as their
                // ToString text with the string tag.
                default:
                    // if there is no case with the current object (e.g. Enums are classified as "Object") cast it to string
                    master = master.ToString();
                    goto case "String";
            }

            return i;
        }

        /// <summary>
        /// Gets the bytes or a specified signed short.
        /// </summary>
        /// <param name="signedShort">Signed short.</param>
        /// <param name="bytes">The message buffer byte array.</param>
        /// <param name="byteIndex">The current position of the specified message buffer byte array.</param>
        /// <returns>The current position in the message buffer byte array.</returns>
        public static int GetBytes(short signedShort, byte[] bytes, int byteIndex)
        {
            // Bytes are written in little-endian order without a bounds check, so the caller must
            // have sized the buffer first.
            int i = byteIndex;
            bytes[i++] = (byte)(signedShort & 0x000000ff);
            bytes[i++] = (byte)((signedShort & 0x0000ff00) >> 8);

            return i;
        }

        /// <summary>
        /// Gets the bytes of a specified signed integer.
        /// </summary>
        /// <param name="signedInteger">Signed integer.</param>
        /// <param name="bytes">The message buffer byte array.</param>
        /// <param name="byteIndex">The current position of the specified message buffer byte array.</param>
        /// <returns>The current position in the message buffer byte array.</returns>
        public static int GetBytes(int signedInteger, byte[] bytes, int byteIndex)
        {
            int i = byteIndex;
            bytes[i++] = (byte)(signedInteger & 0x000000ff);
            bytes[i++] = (byte)((signedInteger & 0x0000ff00) >> 8);
            bytes[i++] = (byte)((signedInteger & 0x00ff0000) >> 16);
            bytes[i++] = (byte)((signedInteger & 0xff000000) >> 24);

            return i;
        }

        /// <summary>
        /// Gets the bytes of a specified signed long.
        /// </summary>
        /// <param name="signedLong">Signed long.</param>
        /// <param name="bytes">The message buffer byte array.</param>
        /// <param name="byteIndex">The current position of the specified message buffer byte array.</param>
        /// <returns>The current position in the message buffer byte array.</returns>
        public static int GetBytes(long signedLong, byte[] bytes, int byteIndex)
        {
            // BitConverter uses the machine byte order, which matches the hand-written
            // little-endian overloads only on little-endian hardware.
            int i = byteIndex + 8;
            byte[] intBytes = BitConverter.GetBytes(signedLong);
            System.Buffer.BlockCopy(intBytes, 0, bytes, byteIndex, intBytes.Length);

            return i;
        }

        /// <summary>
        /// Gets the bytes of a specified unsigned short.
        /// </summary>
        /// <param name="unsignedShort">Unsigned short.</param>
        /// <param name="bytes">The message buffer byte array.</param>
        /// <param name="byteIndex">The current position of the specified message buffer byte array.</param>
        /// <returns>The current position in the message buffer byte array.</returns>
        public static int GetBytes(ushort unsignedShort, byte[] bytes, int byteIndex)
        {
            int i = byteIndex;
            bytes[i++] = (byte)(unsignedShort & 0x00ff);
            bytes[i++] = (byte)((unsignedShort & 0xff00) >> 8);

            return i;
        }

        /// <summary>
        /// Gets the bytes of a specified unsigned integer.
        /// </summary>
        /// <param name="unsignedInteger">Unsigned integer.</param>
        /// <param name="bytes">The message buffer byte array.</param>
        /// <param name="byteIndex">The current position of the specified message buffer byte array.</param>
        /// <returns>The current position in the message buffer byte array.</returns>
        public static int GetBytes(uint unsignedInteger, byte[] bytes, int byteIndex)
        {
            int i = byteIndex;
            bytes[i++] = (byte)(unsignedInteger & 0xff);
            bytes[i++] = (byte)((unsignedInteger & 0x0000ff00) >> 8);
            bytes[i++] = (byte)((unsignedInteger & 0x00ff0000) >> 16);
            bytes[i++] = (byte)((unsignedInteger & 0xff000000) >> 24);

            return i;
        }

        /// <summary>
        /// Gets the bytes of a specified unsigned long.
        /// </summary>
        /// <param name="unsignedLong">unsigned Long.</param>
        /// <param name="bytes">The message buffer byte array.</param>
        /// <param name="byteIndex">The current position of the specified message buffer byte array.</param>
        /// <returns>The current position in the message buffer byte array.</returns>
        public static int GetBytes(ulong unsignedLong, byte[] bytes, int byteIndex)
        {
            // The masks are long literals but are promoted to ulong, so the top byte is extracted
            // correctly.
            int i = byteIndex;
            bytes[i++] = (byte)(unsignedLong & 0xffL);
            bytes[i++] = (byte)((unsignedLong & 0xff00L) >> 8);
            bytes[i++] = (byte)((unsignedLong & 0xff0000L) >> 16);
            bytes[i++] = (byte)((unsignedLong & 0xff000000L) >> 24);
            bytes[i++] = (byte)((unsignedLong & 0xff00000000L) >> 32);
            bytes[i++] = (byte)((unsignedLong & 0xff0000000000L) >> 40);
            bytes[i++] = (byte)((unsignedLong & 0xff000000000000L) >> 48);
            bytes[i++] = (byte)((unsignedLong & 0xff00000000000000L) >> 56);

            return i;
        }

        /// <summary>
        /// Gets the bytes of a specified float number.
        /// </summary>
        /// <param name="floatNumber">Float number.</param>
        /// <param name="bytes">The message buffer byte array.</param>
        /// <param name="byteIndex">The current position of the specified message buffer byte array.</param>
        /// <returns>The current position in the message buffer byte array.</returns>
        public static int GetBytes(float floatNumber, byte[] bytes, int byteIndex)
        {
            int i = byteIndex + 4;
            byte[] floatBytes = BitConverter.GetBytes(floatNumber);
            System.Buffer.BlockCopy(floatBytes, 0, bytes, byteIndex, floatBytes.Length);
            return i;
        }

        /// <summary>
        /// Gets the bytes of a specified double.
        /// </summary>
        /// <param name="doubleNumber">Double.</param>
        /// <param name="bytes">The message buffer byte array.</param>
        /// <param name="byteIndex">The current position of the specified message buffer byte array.</param>
        /// <returns>The current position in the message buffer byte array.</returns>
        public static int GetBytes(double doubleNumber, byte[] bytes, int byteIndex)
        {
            int i = byteIndex + 8;
            byte[] doubleBytes = BitConverter.GetBytes(doubleNumber);
            System.Buffer.BlockCopy(doubleBytes, 0, bytes, byteIndex, doubleBytes.Length);
            return i;
        }

        /// <summary>
        /// Gets the bytes of a specified GUID.
        /// </summary>
        /// <param name="guid">The GUID.</param>
        /// <param name="bytes">The message buffer byte array.</param>
        /// <param name="byteIndex">The current position of the specified message buffer byte array.</param>
        /// <returns>The current position in the message buffer byte array.</returns>
        public static int GetBytes(Guid guid, byte[] bytes, int byteIndex)
        {
            // A GUID always takes 16 bytes, in the layout of Guid.ToByteArray.
            int i = byteIndex;
            byte[] guidBytes = guid.ToByteArray();
            Array.Copy(guidBytes, 0, bytes, i, guidBytes.Length);
            i += guidBytes.Length;
            return i;
        }

        /// <summary>
        /// Gets the bytes of a specified byte number.
        /// </summary>
        /// <param name="data">The byte number.</param>
        /// <param name="bytes">The message buffer byte array.</param>
        /// <param name="byteIndex">The current position of the specified message buffer byte array.</param>
        /// <returns>The current position in the message buffer byte array.</returns>
        public static int GetBytes(byte data, byte[] bytes, int byteIndex)
        {
            int i = byteIndex;
            bytes[i++] = data;
            return i;
        }

        /// <summary>
        /// Gets the bytes of a specified string.
        /// </summary>
        /// <param name="s">The string to be converted.</param>
        /// <param name="numberOfBytes">The maximum number of bytes that results from converting.</param>
        /// <param name="bytes">The message buffer byte array.</param>
        /// <param name="byteIndex">The current position of the specified message buffer byte array.</param>
        /// <param name="useUnicode">If true, use Unicode encoding otherwise use ASCII encoding.</param>
        /// <returns>The current position in the message buffer byte array.</returns>
        public static int GetBytes(string s, int numberOfBytes, byte[] bytes, int byteIndex, bool useUnicode)
        {
            // The new byte index to return.
            int i = byteIndex;

            // Because the encoding result will always be from zero to set up the real encoded string size, the value
            // is used for the size of the buffer and determines how many bytes of the input string should be used.
            int length = (numberOfBytes - 2) > 0xffff ? 0xffff : numberOfBytes - 2;

            // For Unicode the char budget is half the byte budget; the budget is first capped at
            // 0xffff so the count fits the two-byte prefix.
            Encoding encoding = null;
            if (useUnicode)
            {
                encoding = Encoding.Unicode;
                length /= 2;
            }
            else
            {
                encoding = Encoding.ASCII;
            }

            // A string shorter than the budget is written in full.
            if (length > s.Length)
            {
                length = s.Length;
            }

            // String can be encoded in-place if there is no overlap between the input string and the output buffer (http://msdn.microsoft.com/en-us/library/system.text.encoding.getbytes.aspx)
            int numberOfNewBytes = encoding.GetBytes(s, 0, length, bytes, i + 2);
            // The actual number of bytes encoded is written as a two-byte little-endian prefix in
            // front of the text, which starts two bytes further on.
            bytes[i] = (byte)(numberOfNewBytes & 0x000000ff);
            bytes[i + 1] = (byte)((numberOfNewBytes & 0x0000ff00) >> 8);

            i += numberOfNewBytes + 2;

            return i;
        }

        /// <summary>
        /// Checks the size of the trace message buffer and change the size if necessary.
        /// </summary>
        /// <param name="index">Current index of the buffer.</param>
        /// <param name="numberOfBytes">Number of available bytes to place in the buffer.</param>
        /// <param name="traceMessageBuffer">Trace message buffer, which maybe be increased.</param>
        public static void CheckTraceMessageBufferSize(int index, int numberOfBytes, ref byte[] traceMessageBuffer)
        {
            // A null buffer is treated as empty, so the first write allocates one.
            if (traceMessageBuffer == null)
            {
                traceMessageBuffer = new byte[0];
            }

            // Allocate new bytes to place into the trace data buffer.
            if ((traceMessageBuffer.Length - index < numberOfBytes) && (numberOfBytes > 0))
            {
                // Two bytes are added if a length encoding is required. The bytes will be used sometimes.
                byte[] newTraceMessageBuffer = new byte[index + numberOfBytes + 2];
                // Growing copies the whole old buffer and replaces it through the ref, so callers
                // must use the returned array and drop any reference to the old one.
                System.Buffer.BlockCopy(traceMessageBuffer, 0, newTraceMessageBuffer, 0, traceMessageBuffer.Length);
                traceMessageBuffer = newTraceMessageBuffer;
            }
        }

        /// <summary>
        /// Checks the size of the trace message buffer that each trace source has and change the size if necessary.
        /// </summary>
        /// <param name="index">Current index of the buffer.</param>
        /// <param name="numberOfBytes">Number of available bytes to place in the buffer.</param>
        /// <param name="numberOfComponentsHadLeft">The number of trace data components hadn't been encoded before master.</param>
        /// <param name="traceMessageBuffer">Trace message buffer, which maybe be increased.</param>
        /// <returns>The result number of bytes, which are checked with the actual CurrentMessageBufferSize.</returns>
        public static int CheckTraceMessageBufferSize(int index, int numberOfBytes, int numberOfComponentsHadLeft, ref byte[] traceMessageBuffer)
        {
            // The index is clamped to the range 0 to 1 MB before the free space is worked out.
            if (index > TraceFormatter.TraceMessageBufferMaximumSize)
            {
                index = TraceFormatter.TraceMessageBufferMaximumSize;
            }

            if (index < 0)
            {
                index = 0;
            }

            // Zero or negative counts are treated as one, so the last component may use all the
            // space left.
            if (numberOfComponentsHadLeft <= 0)
            {
                numberOfComponentsHadLeft = 1;
            }

            // The space left under 1 MB is shared equally among the components not yet written;
            // with index 0 and 4 components left, each gets 262144 bytes.
            int max = (TraceFormatter.TraceMessageBufferMaximumSize - index) / numberOfComponentsHadLeft;

            if (numberOfBytes < max)
            {
                // A request below the share is granted with 4 extra bytes, so a 6-byte request
                // returns 10; a larger request is cut down to the share.
                max = numberOfBytes + 4;
            }

            TraceFormatter.CheckTraceMessageBufferSize(index, max, ref traceMessageBuffer);

            return max;
        }
    }
}
