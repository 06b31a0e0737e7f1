/*
 * Splits the console into a scrolling message area and an input area below a separator five rows
 * from the bottom. WriteLeft and WriteRight wrap text to three quarters of the window width,
 * scroll older lines up and print each line left- or right-aligned, then a blank line. ReadLine
 * clears and redraws the input area before reading.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Siemens.Automation.Multiuser.Powertools.Utilities
{
	class ChatWindow
	{
		public ChatWindow()
		{
			m_SeparatorY = Console.WindowHeight - 5;
			// For an 80-column window this gives 60; the window size is read only here.
			m_MessageWidth = (int) Math.Truncate(Console.WindowWidth*0.75);
		}

		public void Init()
		{
			Console.Clear();
			Console.SetBufferSize(Console.WindowWidth, Console.WindowHeight);
		}

		private void CleanInputArea()
		{
			var width = Console.WindowWidth;
			var emptystring = new string(' ', width);

			for (var i = m_SeparatorY - 1; i < Console.WindowHeight; i++)
			{
				Console.SetCursorPosition(0, i);
				// The last row is one character shorter so writing it does not push the cursor
				// past the end of a buffer that Init sized to the window.
				Console.Write(i == Console.WindowHeight - 1 ? emptystring.Substring(1) : emptystring);
			}

			Console.SetCursorPosition(0, m_SeparatorY);
			Console.Write(new string('_', width));
			Console.SetCursorPosition(0, m_SeparatorY + 1);
		}

		private void WriteLine(string line)
		{
			var col = Console.CursorLeft;
			var row = Console.CursorTop;

			// Shifts rows 1 to m_SeparatorY-2 up by one; with 25 rows the separator is row 20 and
			// the new line lands on row 18, then the cursor returns to where the user was typing.
			Console.MoveBufferArea(0, 1, Console.WindowWidth, m_SeparatorY - 2, 0, 0);

			Console.SetCursorPosition(0, m_SeparatorY - 2);
			Console.Write(line);

			Console.SetCursorPosition(col, row);
		}

		public void WriteLeft(string text)
		{
			Write(text, false);
		}

		public void WriteRight(string text)
		{
			Write(text, true);
		}

		private void Write(string text, bool right)
		{
			foreach (var line in GetLines(text))
			{
				var width = Console.WindowWidth;
				var paddedLine = right ? line.PadLeft(width) : line.PadRight(width);

				WriteLine(paddedLine);
			}
			WriteLine(string.Empty);
		}

		IEnumerable<string> GetLines(string text)
		{
			var words = GetWords(text);
			var buffer = new StringBuilder();
			foreach (var word in words)
			{
				if (buffer.Length + word.Length + 1 < m_MessageWidth)
					buffer.Append(word).Append(" ");
				else
				{
					yield return buffer.ToString();
					buffer.Clear();
					buffer.Append(word).Append(" ");
				}
			}
			yield return buffer.ToString();
		}

		IEnumerable<string> GetWords(string text)
		{
			foreach (var word in text.Split(' '))
			{
				var w = word;
				// Overlong words are cut into pieces of width-1 characters plus a hyphen; at width
				// 60 a 130-character word yields 59, 59 and 12 characters.
				while (w.Length > m_MessageWidth)
				{
					yield return w.Substring(0, m_MessageWidth - 1) + "-";
					w = w.Substring(m_MessageWidth - 1);
				}
				yield return w;
			}
		}

		public string ReadLine()
		{
			CleanInputArea();
			return Console.ReadLine() ?? string.Empty;
		}

		private readonly int m_SeparatorY;
		private readonly int m_MessageWidth;
	}
}
