/*
 * Writes coloured, indented messages to the console and asks yes/no and multiple-choice questions
 * for IFeedback. Two counters carry state across calls. The scope level adds three spaces of
 * indent per level to every written line. The force count makes every question return its caller's
 * default without reading input while any ForceDefaults handle is open. Each output method swaps
 * the foreground colour only for its own write. A Ctrl+C handler, removed again in Dispose, resets
 * the colours so an interrupted prompt does not leave the console tinted.
 */
using System;
using Siemens.Automation.Features.Core.Utils;
using System.Collections.Generic;
using System.Globalization;

namespace Siemens.Automation.Portal.Server.Interactive
{
   internal sealed class ConsoleFeedback : IFeedback
   {
      private const ConsoleColor s_InfoColor = ConsoleColor.White;
      private const ConsoleColor s_WarningColor = ConsoleColor.Yellow;
      private const ConsoleColor s_ErrorColor = ConsoleColor.Red;
      private const ConsoleColor s_SuccessColor = ConsoleColor.Green;

      private const ConsoleColor s_PromptColor = ConsoleColor.Cyan;

      /// <summary>
      /// This is the nesting depth of open BeginScope handles.
      /// </summary>
      private int m_ScopeLevel;
      /// <summary>
      /// This is a count rather than a flag so nested ForceDefaults handles work: forcing stays on
      /// until the last one is disposed.
      /// </summary>
      private int m_ForceCount;

      public ConsoleFeedback()
      {
         Console.CancelKeyPress += ConsoleCancelKeyPressed;
      }

      private void ConsoleCancelKeyPressed(object sender, ConsoleCancelEventArgs e)
      {
         Console.ResetColor();
      }

      private bool Force
      {
         get { return m_ForceCount > 0; }
      }

      public IDisposable ForceDefaults()
      {
         m_ForceCount++;
         return Scope.New(() => m_ForceCount--);
      }

      public IDisposable BeginScope()
      {
         m_ScopeLevel++;
         return Scope.New(() => m_ScopeLevel--);
      }

      public void Info(string message)
      {
         using (new ConsoleForeground(s_InfoColor))
         {
            WriteLine(message);
         }
      }

      public void Success(string message)
      {
         using (new ConsoleForeground(s_SuccessColor))
         {
            WriteLine(message);
         }
      }

      public void Warning(string message)
      {
         using (new ConsoleForeground(s_WarningColor))
         {
            WriteLine(message);
         }
      }

      public void Error(string message)
      {
         using (new ConsoleForeground(s_ErrorColor))
         {
            WriteLine(message);
         }
      }

      public bool Decision(string message, bool defaultDecision)
      {
         if (Force)
         {
            return defaultDecision;
         }

         using (new ConsoleForeground(s_PromptColor))
         {
            // Only the Y key, shifted or not, counts as yes; any other key, Enter included,
            // returns false. The WriteLine afterwards ends the line that ReadKey echoed the key
            // onto.
            Write(message + " Enter 'y' to continue or any other key to cancel: ");
            var key = Console.ReadKey();
            var result = key.Key == ConsoleKey.Y;
            Console.WriteLine();
            return result;
         }
      }

      public bool CriticalDecision(string title, string message, bool defaultDecision)
      {
         if (Force)
         {
            return defaultDecision;
         }

         using (new ConsoleForeground(s_PromptColor))
         {
            Write(message + " Enter 'y' to continue or any other key to cancel: ");
            var key = Console.ReadKey();
            var result = key.Key == ConsoleKey.Y;
            Console.WriteLine();
            return result;
         }
      }

      public string Choice(string message, IDictionary<string, string> choices, string defaultChoice)
      {
         if (Force)
         {
            return defaultChoice;
         }

         using (new ConsoleForeground(s_PromptColor))
         {
            WriteLine(message);
            // The choices are listed one indent level deeper than the question. The scope closes
            // before the input loop, so the prompt returns to the outer level.
            using (BeginScope())
            {
               foreach (var item in choices)
               {
                  WriteLine("[" + item.Key + "] " + item.Value);
               }
            }

            while (true)
            {
               Write("Enter your choice and press <enter> to continue: ");
               // Input is trimmed and lower-cased with the invariant culture before lookup, so " A
               // " matches key "a". With an ordinal comparer, keys containing upper-case letters
               // can never be chosen. The loop ends only on a valid key, and end of input reads as
               // an empty string.
               var choice = (Console.ReadLine() ?? string.Empty).Trim().ToLower(CultureInfo.InvariantCulture);
               if (choices.ContainsKey(choice))
               {
                  return choice;
               }
            }
         }
      }

      public IFeedbackProgress BeginProgress(string message, int numberOfSteps)
      {
         Info(message);
         // ConsoleProgress prints its steps through this same instance, so they pick up the
         // current indent and the info colour.
         return new ConsoleProgress(this, numberOfSteps);
      }

      private void Write(string text)
      {
         Console.Write(ApplyIndent(text));
      }

      private void WriteLine(string text)
      {
         Console.WriteLine(ApplyIndent(text));
      }

      private string ApplyIndent(string text)
      {
         // Example: at scope level 2, "a" + NewLine + "b" becomes six spaces and "a", then
         // NewLine, then six spaces and "b", so continuation lines line up with the first.
         var indent = new string(' ', m_ScopeLevel * 3);
         return indent + text.Replace(Environment.NewLine, Environment.NewLine + indent);
      }

      public void Dispose()
      {
         Console.CancelKeyPress -= ConsoleCancelKeyPressed;
         Console.ResetColor();
      }

      /// <summary>
      /// The constructor captures the active colour and Dispose restores it, so nested uses unwind
      /// to whatever colour each one replaced.
      /// </summary>
      private sealed class ConsoleForeground : IDisposable
      {
         private readonly ConsoleColor m_PreviousForegroundColor;

         public ConsoleForeground(ConsoleColor foregroundColor)
         {
            m_PreviousForegroundColor = Console.ForegroundColor;
            Console.ForegroundColor = foregroundColor;
         }

         public void Dispose()
         {
            Console.ForegroundColor = m_PreviousForegroundColor;
         }
      }
   }
}
