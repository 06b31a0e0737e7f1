using System;
using System.Text;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Provides helper methods for processing strings.
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// Encodes the string, means unicode control chars are replaced by inline chars.
        /// </summary>
        /// <param name="inputString">
        /// The input data. 
        /// </param>
        /// <returns>
        /// Returns the processed input string object.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// input string object is null.
        /// </exception>
        public static string EncodeString(string inputString)
        {
            #region Parameter validation
            if (inputString == null)
            {
                throw new ArgumentNullException("inputString");
            }
            #endregion

            // With no character at or below 0x1F the input string itself is returned and no
            // builder is allocated.
            int charPos = IndexOfControlChars(inputString, 0);
            if (charPos == -1)
            {
                return inputString;
            }

            // The extra four characters leave room for roughly one escape before the builder has
            // to grow.
            StringBuilder builder = new StringBuilder(inputString.Length + 4);
            int inputLength = inputString.Length;
            int startIndex = 0;
            do
            {
                if (charPos > startIndex)
                {
                    builder.Append(inputString, startIndex, charPos - startIndex);
                }

                builder.Append("&#x");
                // Each control character becomes a hex character reference with four upper-case
                // digits, for example a tab (9) is written as &#x0009; and a line feed (10) as &#x000A;.
                builder.Append(string.Format("{0:X4}", (int)inputString[charPos]));
                builder.Append(";");

                startIndex = charPos + 1;
                // A control character in the last position ends the loop here, and the final
                // append then adds nothing.
                if (startIndex >= inputLength)
                {
                    break;
                }

                charPos = IndexOfControlChars(inputString, startIndex);
            }
            while (charPos != -1);

            // Appends whatever follows the last escaped character; when the loop broke early this
            // length is zero.
            builder.Append(inputString, startIndex, inputLength - startIndex);
            return builder.ToString();
        }

        /// <summary>
        /// Evaluates the IndexOfControlChars.
        /// </summary>
        /// <param name="inputString">
        /// The input data. 
        /// </param>
        /// <param name="startPosition">
        /// The start position data. 
        /// </param>
        /// <returns>
        /// Returns the evaluated integer. 
        /// </returns>
        private static int IndexOfControlChars(string inputString, int startPosition)
        {
            for (int i = startPosition; i < inputString.Length; i++)
            {
                // Only code points 0 to 0x1F count; DEL (0x7F) and all other characters are passed
                // through unchanged.
                if (inputString[i] <= '\x001f')
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
