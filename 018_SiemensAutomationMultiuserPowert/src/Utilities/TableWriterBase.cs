/*
 * Base for console table writers that enforces the call order while derived classes produce the
 * text. The writer state goes None, Table, then any number of header, row or footer sections, each
 * returning to Table, and finally Done. Inside an open section the cell state allows repeated
 * single cells or exactly one full-row write. Each public method checks its transition, then calls
 * the matching abstract hook and adds line breaks and separators; header and footer output can be
 * switched off while their calls are still checked.
 */
using System;
using System.IO;

namespace Siemens.Automation.Multiuser.Powertools.Utilities
{
	abstract class TableWriterBase
	{
		protected const int ColumnCapacity = 8;
		protected const int ColumnDefaultWidth = 16;
		protected const int ColumnMaxWidth = 192;
		protected const int ColumnPadding = 1;

		internal TableWriterBase()
		{
			m_IncludeHeader = true;
			m_IncludeFooter = true;
			m_WriterState = WriterState.None;
			m_CellState = CellState.None;
			m_RowsWritten = 0;
		}

		/// <summary>
		/// Read at both the begin and the end of a header, so changing it while a header is open
		/// writes only half of the header.
		/// </summary>
		public bool IncludeHeader
		{
			get { return m_IncludeHeader; }
			set { m_IncludeHeader = value; }
		}

		public bool IncludeFooter
		{
			get { return m_IncludeFooter; }
			set { m_IncludeFooter = value; }
		}

		public int RowsWritten
		{
			get { return m_RowsWritten; }
		}

		public void BeginTable()
		{
			TransitWriterState(WriterState.Table);
			OnBeginTable();
		}

		public void EndTable()
		{
			// Done is accepted only from Table, so any open header, row or footer must be ended
			// first.
			TransitWriterState(WriterState.Done);
			OnEndTable();
		}

		public void BeginHeader()
		{
			TransitWriterState(WriterState.Header);
			// The state changes even when the header is disabled, so call order is checked the
			// same way.
			if (m_IncludeHeader)
			{
				OnBeginHeader();
			}
		}

		public void EndHeader()
		{
			TransitWriterState(WriterState.Table);
			if (m_IncludeHeader)
			{
				OnEndHeader();
				// An enabled header is followed by a line break, the separator row and another
				// line break, placing the separator between header and body.
				DoWriteLineBreak();
				OnWriteRowSeparator();
				DoWriteLineBreak();
			}
		}

		public void BeginRow()
		{
			TransitWriterState(WriterState.Row);
			OnBeginRow();
		}

		public void EndRow()
		{
			TransitWriterState(WriterState.Table);
			OnEndRow();
			DoWriteLineBreak();

			// Counted after the line break; header and footer never raise RowsWritten.
			m_RowsWritten++;
		}

		public void BeginFooter()
		{
			TransitWriterState(WriterState.Footer);
			if (m_IncludeFooter)
			{
				// The separator comes before the footer opens, mirroring the one after the header.
				OnWriteRowSeparator();
				DoWriteLineBreak();
				OnBeginFooter();
			}
		}

		public void EndFooter()
		{
			TransitWriterState(WriterState.Table);
			if (m_IncludeFooter)
			{
				OnEndFooter();
				DoWriteLineBreak();
			}
		}

		public void WriteCells(params object[] values)
		{
			try
			{
				TransitCellState(CellState.FullRow);
				if (ShouldWriteCells)
				{
					OnWriteCells(values);
				}
			}
			finally
			{
				// Runs even when the write throws, leaving the section closed to further cells
				// until it ends.
				TransitCellState(CellState.Done);
			}
		}

		public void WriteCellsFormat( string format, params object[] args)
		{
			try
			{
				TransitCellState(CellState.FullRow);
				if (ShouldWriteCells)
				{
					OnWriteCells(format, args);
				}
			}
			finally
			{
				TransitCellState(CellState.Done);
			}
		}

		public void WriteCell(object value)
		{
			// Single cells may repeat; a full-row write after them in the same section throws.
			TransitCellState(CellState.SingleCell);
			if (ShouldWriteCells)
			{
				OnWriteCell(value);
			}
		}

		private void TransitWriterState(WriterState newState)
		{
			// Allowed moves: None to Table, Table to Header, Row, Footer or Done, and each section
			// back to Table; other moves listed here throw with both state names.
			switch (m_WriterState)
			{
				case WriterState.None:
					CheckNewWriterState(newState, WriterState.Table);
					break;

				case WriterState.Table:
					CheckNewWriterState(newState, WriterState.Header, WriterState.Row, WriterState.Footer, WriterState.Done);
					break;

				case WriterState.Header:
					CheckNewWriterState(newState, WriterState.Table);
					break;

				case WriterState.Row:
					CheckNewWriterState(newState, WriterState.Table);
					break;

				case WriterState.Footer:
					CheckNewWriterState(newState, WriterState.Table);
					break;
			}

			m_WriterState = newState;

			// Reset cell state if returning to table state:
			if ((WriterState.Table == newState) || (WriterState.None == newState) || (WriterState.Done == newState))
			{
				m_CellState = CellState.None;
			}
		}

		private void CheckNewWriterState(WriterState desiredState, params WriterState[] allowedStates)
		{
			foreach (var s in allowedStates)
			{
				if (desiredState == s)
				{
					return;
				}
			}

			throw new InvalidOperationException(String.Format("Invalid state transition: {0} -> {1}.", m_WriterState, desiredState));
		}

		private void TransitCellState(CellState newState)
		{
			// Cells may be written only while a header, row or footer is open; in Table or Done
			// state this throws.
			switch (m_WriterState)
			{
				case WriterState.Header:
				case WriterState.Row:
				case WriterState.Footer:
					break;

				default:
					throw new InvalidOperationException("No row has been opened.");
			}

			switch (m_CellState)
			{
				case CellState.None:
					CheckNewCellState(newState, CellState.SingleCell, CellState.FullRow);
					break;

				case CellState.SingleCell:
					CheckNewCellState(newState, CellState.SingleCell, CellState.Done);
					break;

				case CellState.FullRow:
					CheckNewCellState(newState, CellState.Done);
					break;

				case CellState.Done:
					// With no allowed states listed, any cell write after a full-row write throws
					// until the section ends.
					CheckNewCellState(newState);
					break;
			}

			m_CellState = newState;
		}

		private void CheckNewCellState(CellState desiredState, params CellState[] allowedStates)
		{
			foreach (var s in allowedStates)
			{
				if (desiredState == s)
				{
					return;
				}
			}

			throw new InvalidOperationException(String.Format("Invalid state transition: {0} -> {1}.", m_CellState, desiredState));
		}

		protected abstract void OnBeginTable();
		protected abstract void OnEndTable();

		protected abstract void OnBeginHeader();
		protected abstract void OnEndHeader();

		protected abstract void OnBeginRow();
		protected abstract void OnEndRow();

		protected abstract void OnBeginFooter();
		protected abstract void OnEndFooter();

		protected abstract void OnWriteRowSeparator();

		protected abstract void OnWriteCells(params object[] values);
		protected abstract void OnWriteCells(string format, params object[] args);
		protected abstract void OnWriteCell(object value);

		protected string GetSeparatorLine()
		{
			// One dash per usable column: 79 dashes in an 80-column window, or 199 when the width
			// cannot be read.
			return new string('-', GetConsoleWidth(200));
		}

		protected int GetConsoleWidth(int defaultValue)
		{
			try
			{
				// Reading the window width throws IOException when no console window is available,
				// and the fallback then applies.
				return Console.WindowWidth - 1;
			}
			catch (IOException)
			{
				return defaultValue - 1;
			}
		}

		protected string ObjectToString(object value)
		{
			if (value == null)
			{
				// Null values print as the literal (null) instead of failing.
				return "(null)";
			}
			else
			{
				return value.ToString();
			}
		}

		protected string AlignCell(string s, int width)
		{
			// For width 4, abcdef becomes abcd and ab becomes ab plus two spaces.
			if (s.Length > width)
			{
				// If the string is too long to fit inside the cell, we cut off the end:
				s = s.Substring(0, width);
			}
			else
			{
				// If the string is too short, we pad with spaces instead:
				s = s.PadRight(width);
			}
			return s;
		}

		// Write a string to the output:
		protected void DoWriteToken(string s)
		{
			Console.Out.Write(s);
		}

		// Write a format string to the output:
		protected void DoWriteToken(string format, params object[] args)
		{
			try
			{
				var s = String.Format(format, args);
				Console.Out.Write(s);
			}
			catch (FormatException)
			{
				// Typically raised when the format references more columns than values were
				// passed.
				throw new FormatException("The format string is invalid. Does it match the number of columns?");
			}
		}

		// Write a line break to the output:
		protected virtual void DoWriteLineBreak()
		{
			Console.Out.WriteLine(string.Empty);
		}

		// When the writer is in row mode we don't write the cells unless we know that the value should be shown.
		// This is needed for the header and footer rows, which we only want do write if they have been enabled.
		private bool ShouldWriteCells
		{
			get
			{
				switch (m_WriterState)
				{
					case WriterState.Header:
						return m_IncludeHeader;

					case WriterState.Row:
						return true;

					case WriterState.Footer:
						return m_IncludeFooter;

					default:
						return false;
				}
			}
		}

		private enum WriterState
		{
			None,
			Table,
			Header,
			Row,
			Footer,
			Done
		}

		private enum CellState
		{
			None,
			SingleCell,
			FullRow,
			Done
		}

		private bool m_IncludeHeader;
		private bool m_IncludeFooter;
		private WriterState m_WriterState;
		private CellState m_CellState;
		private int m_RowsWritten;
	}
}
