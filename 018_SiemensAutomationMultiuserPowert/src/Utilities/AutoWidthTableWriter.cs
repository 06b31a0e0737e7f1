using System.Collections.Generic;
using System.Linq;

namespace Siemens.Automation.Multiuser.Powertools.Utilities
{
    // Writes tables and allows to specify all values per row. Tries to arrange the 
    // longest column per table to be as small as possible, based on the actual data.
    internal sealed class AutoWidthTableWriter : TableWriterBase
    {
        #region Instance Fields

        /// <summary>
        /// Each inner list is one output line of cells. The first line is added in OnBeginTable, so
        /// GetCurrentLine always has a line to return once a table has begun.
        /// </summary>
        private readonly List<List<string>> m_LineBuffer;

        #endregion


        #region Construction 

        internal AutoWidthTableWriter()
        {
            m_LineBuffer = new List<List<string>>(1024);
        } 

        #endregion


        #region Overrides of TableWriterBase

        protected override void OnBeginTable()
        {
            m_LineBuffer.Clear();
            // Starts with one empty line so that cell writes before any line break have a target.
            AddLine();
        }

        /// <summary>
        /// Widths are known only after every line is buffered, so output is deferred until the
        /// table ends.
        /// </summary>
        protected override void OnEndTable()
        {
            // Collect all table cells and columns sizes from the lines first. Then write all
            // cells to the console. This can't be done incrementally.
            var columnSizes = new Dictionary<int, int>(ColumnCapacity);
            foreach (var line in m_LineBuffer)
            {
                // Don't use line merging for missing tokens.
                var singleCellTable = line.Count == 1;
                // Single-cell lines are left out of the column widths so a long message does not
                // widen column 0 for every row.
                if (singleCellTable)
                {
                    continue;
                }

                // Track column sizes.
                for (var i = 0; i < line.Count; i++)
                {
                    var cell = line[i];
                    
                    // Also account for the space that we insert before the next block.
                    var cellSize = cell.Length + 1;
                    int existingCellSize;
                    if (columnSizes.TryGetValue(i, out existingCellSize))
                    {
                        var largerCellSize = cellSize > existingCellSize; 
                        if (largerCellSize)
                        {
                            // A width is capped at 192 only when it grows an existing entry. The
                            // first value seen for a column is stored uncapped.
                            cellSize = System.Math.Min(cellSize, ColumnMaxWidth);
                            columnSizes[i] = cellSize;
                        }
                    }
                    else
                    {
                        columnSizes.Add(i, cellSize);
                    }
                }
            }

            for (var i = 0; i < m_LineBuffer.Count; i++)
            {
                var line = m_LineBuffer[i];
                
                // Check if this is a "missing token" line, which doesn't need alignment.
                var singleCellLine = line.Count == 1;
                if (singleCellLine)
                {
                    var text = line[0];
                    // Single-cell lines take their width from the console width, not from the
                    // columns.
                    var maxAllowedLineLength = GetConsoleWidth(text.Length);
                    var formattedText = AlignCell(text, maxAllowedLineLength);
                    DoWriteToken(formattedText);
                }
                else
                {
                    for (var j = 0; j < line.Count; j++)
                    {
                        var cell = line[j];
                        var cellSize = columnSizes[j];
                        var cellFormatted = AlignCell(cell, cellSize);
                        DoWriteToken(cellFormatted);
                    }
                }

                // Do not write a line break after the last row
                var isLastRow = i + 1 == m_LineBuffer.Count;
                // Suppressing the final break leaves the caller to decide how the table ends.
                if (!isLastRow)
                {
                    base.DoWriteLineBreak();
                }
            }
        }

        protected override void OnBeginHeader()
        {
            // no op, since we have no output at this point.
        }

        protected override void OnEndHeader()
        {
            // no op, since we have no output at this point.
        }

        protected override void OnBeginRow()
        {
            // no op, since we have no output at this point.
        }

        protected override void OnEndRow()
        {
            // no op, since we have no output at this point.
        }

        protected override void OnBeginFooter()
        {
            // no op, since we have no output at this point.
        }

        protected override void OnEndFooter()
        {
            // no op, since we have no output at this point.
        }

        protected override void OnWriteRowSeparator()
        {
            var line = GetCurrentLine();
            var separatorText = GetSeparatorLine();
            line.Add(separatorText);
        }
        
        protected override void OnWriteCells(params object[] values)
        {
            var line = GetCurrentLine();
            foreach (var value in values)
            {
                var content = ObjectToString(value);
                line.Add(content);
            }
        }

        protected override void OnWriteCells(string format, params object[] args)
        {
            var line = GetCurrentLine();
            var content = string.Format(format, args);
            line.Add(content);
        }

        protected override void OnWriteCell(object value)
        {
            var line = GetCurrentLine();
            var content = ObjectToString(value);
            
            // Insert a start character when not at the beginning.
            var insertStartChar = line.Count > 0;
            if (insertStartChar)
            {
                // A "|" token is itself a cell, so it takes its own column slot and shifts the
                // indices of later cells.
                line.Add("|");
            }

            line.Add(content);
        }

        /// <summary>
        /// A line break only starts a new buffered line here. The real break is written by
        /// OnEndTable.
        /// </summary>
        protected override void DoWriteLineBreak()
        {
            AddLine();
        } 

        #endregion


        #region Utilities

        private void AddLine()
        {
            var line = new List<string>(ColumnCapacity);
            m_LineBuffer.Add(line);
        }

        private List<string> GetCurrentLine()
        {
            return m_LineBuffer[m_LineBuffer.Count - 1];
        } 

        #endregion
    }
}
