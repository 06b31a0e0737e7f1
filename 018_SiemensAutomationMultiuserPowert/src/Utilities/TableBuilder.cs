/*
 * Wraps a table writer in disposable scopes: constructing a builder runs its begin step on the
 * writer and disposing it runs the matching end step once. TableBuilder opens and closes the whole
 * table, and the header, row and footer builders it hands out share that writer, so each must be
 * disposed before the next is defined or the writer's state checks throw. The Write...Cells
 * helpers open one such scope, write the values and close it.
 */
using System;

namespace Siemens.Automation.Multiuser.Powertools.Utilities
{
	abstract class TableBuilderBase : IDisposable
	{
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214", Justification = "Not critical.")]
		protected TableBuilderBase(TableWriterBase writer)
		{
			m_TableWriter = writer;
			// Calls the overridable begin step from the constructor, so it runs before any derived
			// constructor body.
			OnBegin(m_TableWriter);
		}

		void IDisposable.Dispose()
		{
			// Clearing the writer makes a second Dispose do nothing, so the end step is written
			// once.
			if (m_TableWriter != null)
			{
				OnEnd(m_TableWriter);
				m_TableWriter = null;
			}
		}

		protected abstract void OnBegin(TableWriterBase writer);
		protected abstract void OnEnd(TableWriterBase writer);

		protected TableWriterBase Writer
		{
			get { return m_TableWriter; }
		}

		TableWriterBase m_TableWriter;
	}

	sealed class TableBuilder : TableBuilderBase
	{
		public TableBuilder(TableWriterBase tableWriter)
			: base(tableWriter)
		{

		}

		public TableBuilder()
			: this(new AutoWidthTableWriter())
		{

		}

		protected override void OnBegin(TableWriterBase writer)
		{
			writer.BeginTable();
		}

		protected override void OnEnd(TableWriterBase writer)
		{
			writer.EndTable();
		}

		public HeaderBuilder DefineHeader()
		{
			return new HeaderBuilder(Writer);
		}

		public RowBuilder DefineRow()
		{
			return new RowBuilder(Writer);
		}

		public FooterBuilder DefineFooter()
		{
			return new FooterBuilder(Writer);
		}

		public int RowsWritten
		{
			// Counts only body rows finished by EndRow; header and footer are not included.
			get { return Writer.RowsWritten; }
		}

		public void WriteHeaderCells(params object[] values)
		{
			using (var builder = DefineHeader())
			{
				foreach (var v in values)
				{
					builder.WriteCell(v);
				}
			}
		}

		public void WriteHeaderCellsFormat( string format, params object[] values )
		{
			using (var builder = DefineHeader())
			{
				// The whole section goes through one format call, which cannot be combined with
				// single cells in the same section.
				builder.WriteCellsFormat(format, values);
			}
		}

		public void WriteRowCells(params object[] values)
		{
			using( var builder = DefineRow())
			{
				foreach( var v in values)
				{
					builder.WriteCell(v);
				}
			}
		}

		public void WriteRowCellsFormat(string format, params object[] values)
		{
			using( var builder = DefineRow())
			{
				builder.WriteCellsFormat(format, values);
			}
		}

		public void WriteFooterCells(params object[] values)
		{
			using (var builder = DefineFooter())
			{
				foreach (var v in values)
				{
					builder.WriteCell(v);
				}
			}
		}

		public void WriteFooterCellsFormat(string format, params object[] values)
		{
			using (var builder = DefineFooter())
			{
				builder.WriteCellsFormat(format, values);
			}
		}
	}

	abstract class RowBuilderBase : TableBuilderBase
	{
		protected RowBuilderBase(TableWriterBase writer)
			: base(writer)
		{

		}

		/// <summary>
		/// May be called repeatedly within one section; following it with WriteCellsFormat in the
		/// same section makes the writer throw.
		/// </summary>
		public void WriteCell(object value)
		{
			Writer.WriteCell(value);
		}

		public void WriteCellsFormat(string format, params object[] values)
		{
			Writer.WriteCellsFormat(format, values);
		}
	}

	sealed class HeaderBuilder : RowBuilderBase
	{
		internal HeaderBuilder(TableWriterBase writer)
			: base(writer)
		{

		}

		protected override void OnBegin(TableWriterBase writer)
		{
			writer.BeginHeader();
		}

		protected override void OnEnd(TableWriterBase writer)
		{
			writer.EndHeader();
		}
	}

	sealed class RowBuilder : RowBuilderBase
	{
		internal RowBuilder(TableWriterBase writer)
			: base(writer)
		{

		}

		protected override void OnBegin(TableWriterBase writer)
		{
			writer.BeginRow();
		}

		protected override void OnEnd(TableWriterBase writer)
		{
			writer.EndRow();
		}
	}

	sealed class FooterBuilder : RowBuilderBase
	{
		internal FooterBuilder(TableWriterBase writer)
			: base(writer)
		{

		}

		protected override void OnBegin(TableWriterBase writer)
		{
			writer.BeginFooter();
		}

		protected override void OnEnd(TableWriterBase writer)
		{
			writer.EndFooter();
		}
	}
}
