/*
 * Splits an array into consecutive ArraySegment views, each holding as many elements as fit under
 * a size limit, where size is either a caller-supplied measure per element or 1 per element. The
 * enumeration is lazy: each segment's length is computed only when it is requested, starting where
 * the previous one ended. For example, sizes 3, 4, 2, 5 with a limit of 6 give the segments [3],
 * [4, 2] and [5].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Siemens.Automation.Multiuser.Server.Common.Utilities
{
    public static class ArrayExtensions
    {
        public static IEnumerable<ArraySegment<T>> SplitIntoSegments<T>(this T[] array, int maxSegmentSize)
        {
            // With every element counting 1, the limit is simply the maximum number of items per
            // segment.
            return SplitIntoSegments(array, maxSegmentSize, _ => 1);
        }

        public static IEnumerable<ArraySegment<T>> SplitIntoSegments<T>(this T[] array, int maxSegmentSize, Func<T, int> getElementSize)
        {
            // As an iterator, nothing here runs until enumeration, so a null array only throws at
            // the first MoveNext.
            if (array.Length == 0) { yield break; }
            int startIndex = 0;
            while (startIndex < array.Length)
            {
                int itemCount = GetMaxItemCount(array, startIndex, maxSegmentSize, getElementSize);
                yield return new ArraySegment<T>(array, startIndex, itemCount);
                startIndex += itemCount;
            }
        }

        private static int GetMaxItemCount<T>(T[] array, int startIndex, int maxSize, Func<T, int> getElementSize)
        {
            int itemCount = 0;
            int byteCount = 0;
            for (int i = startIndex; i < array.Length; i++)
            {
                int elementSize = getElementSize(array[i]);
                if (byteCount + elementSize > maxSize) { break; }
                ++itemCount;
                byteCount += elementSize;
            }
            // An element larger than the limit still gets a segment of its own, which guarantees
            // progress; with a limit of zero or less every segment holds one element.
            return Math.Max(1, itemCount);
        }
    }
}
