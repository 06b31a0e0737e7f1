/*
 * Prints rows one screen at a time: each page fits as many rows as the window leaves below the
 * cursor, then pads with blank lines and waits for a key before the next page. Print resets the
 * remaining count and first-pass flag, derives the row height from the first row's line breaks,
 * then alternates computing the page size and printing. The fields carry this state between pages,
 * so paging depends on the console's window height and cursor position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Pagination
{
    internal class Paginator : IPaginator
    {
        private readonly int m_PressAnyKeyOffset = 2;
        private int m_NumberOfItemsToBePrinted;
        private int m_StartingIndexOfPrintingItems;
        private bool m_IsFirstIterationOfPrinting;
        private int m_ReduntantLineNumber;
        private int m_AvailableRowNumberOnTheDisplay;
        private int m_SingleRowHeight;

        public void Print(IList<string> rows, int numberOfSkippedLines)
        {
            PrepareConsole(rows.Count);
            var row = rows.First();
            // Every row is assumed to take as many lines as the first one: a row with two '\n'
            // counts as 3 lines. An empty list makes First throw.
            m_SingleRowHeight = row.Count(c => c == '\n') + 1;
            do
            {
                m_AvailableRowNumberOnTheDisplay = GetAvailableRowNumberInThePage(numberOfSkippedLines);
            }
            while (PrintRows(rows, numberOfSkippedLines));
        }

        private void PrepareConsole(int rowCount)
        {
            SetBufferSize();
            m_NumberOfItemsToBePrinted = rowCount;
            m_IsFirstIterationOfPrinting = true;
        }

        private void SetBufferSize()
        {
            try
            {
                // Widens the buffer to the largest possible window width and keeps its height.
                Console.SetBufferSize(Console.LargestWindowWidth, Console.BufferHeight);
            }
            catch (NotImplementedException)
            {
                // A terminal (Mono's console) has no buffer apart from its window: nothing to widen.
            }
        }

        /// <summary>
        /// Which row number can be shown on the display
        /// </summary>
        private int GetAvailableRowNumberInThePage(int numberOfSkippedLines)
        {
            var windowHeight = Console.WindowHeight;
            var cursorY = Console.CursorTop;
            int writabledisplaySize;

            // A cursor below the window height means the console has already scrolled. A terminal
            // (Mono's console, whose buffer is its window) keeps the cursor on its last line then.
            if (cursorY > windowHeight || (cursorY == windowHeight - 1 && Console.BufferHeight == windowHeight))
            {
                // Once scrolled, the first page leaves room for the header, twice the skipped
                // lines minus 2, and later pages use the whole window but one line.
                writabledisplaySize = GetAvailableRowPageWhenCursorHigherThanWindowSize(windowHeight, numberOfSkippedLines);
            }
            else if (cursorY==windowHeight)
            {
                writabledisplaySize = windowHeight;
            }
            else
            {
                writabledisplaySize = windowHeight - cursorY;
            }

            // The prompt's two lines are reserved only when the rest won't fit. Example: window
            // 30, cursor 10, 50 rows one line high: 20 < 50, so 18 rows; with two-line rows, 18 /
            // 2 = 9.
            if (writabledisplaySize < m_NumberOfItemsToBePrinted*m_SingleRowHeight)
            {
                writabledisplaySize -= m_PressAnyKeyOffset;
            }

            return writabledisplaySize/m_SingleRowHeight;
        }

        private int GetAvailableRowPageWhenCursorHigherThanWindowSize(int windowHeight, int numberOfSkippedLines)
        {
            if (m_IsFirstIterationOfPrinting)
            {
                m_IsFirstIterationOfPrinting = false;
                return windowHeight - numberOfSkippedLines*2 + 2;
            }

            return windowHeight - 1;
        }

        private bool PrintRows(IList<string> printList,int offset)
        {
            // When all remaining rows fit, Skip with Take(Count) prints everything left and the
            // false result ends the loop in Print.
            if (m_AvailableRowNumberOnTheDisplay >= m_NumberOfItemsToBePrinted)
            {
                PrintList(new List<string>(
                    printList.Skip(m_StartingIndexOfPrintingItems).Take(printList.Count)));

                return false;
            }

            PrintList(new List<string>(
                printList.Skip(m_StartingIndexOfPrintingItems).Take(m_AvailableRowNumberOnTheDisplay)));

            PrepareForNextPage(offset);

            return true;
        }

        private void PrepareForNextPage(int offset)
        {
            // The remaining count and start index both advance by the rows just printed.
            m_NumberOfItemsToBePrinted -= m_AvailableRowNumberOnTheDisplay;
            m_StartingIndexOfPrintingItems += m_AvailableRowNumberOnTheDisplay;
            var windowHeight = Console.WindowHeight;
            m_ReduntantLineNumber = windowHeight - (m_AvailableRowNumberOnTheDisplay*m_SingleRowHeight);

            // Blank lines push the prompt to the window's bottom. Example: window 30, 18 one-line
            // rows, offset 1: 12 spare lines, 12 - 2 - 1 = 9 blank lines.
            for (var i = 0; i < m_ReduntantLineNumber - m_PressAnyKeyOffset - offset; i++)
            {
                Console.WriteLine(string.Empty);
            }

            Console.WriteLine(Resources.InformMessages.PressAnyKeyToContinue);
            // Passing true keeps the pressed key from being echoed into the output.
            Console.ReadKey(true);
        }

        private static void PrintList(List<string> list)
        {
            foreach (var item in list)
            {
                Console.WriteLine(item);
            }  
        }
    }
}
