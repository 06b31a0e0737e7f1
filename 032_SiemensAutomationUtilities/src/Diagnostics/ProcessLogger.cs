using Siemens.Automation.ComponentContracts;
using System;
using System.Text;

namespace Siemens.Automation.Utilities.Diagnostics
{
   /// <summary>
   /// This class is to log the output and error data, raised from a process.
   /// Also, has the functionality to parse the progress information.    
   /// </summary>
   [PublicUse]
   public sealed class ProcessLogger
   {
      private Action<int> m_Onprogress;

      public string OutputLoggingDetails
      {
         get { return m_StdOutput.ToString(); }
      }

      public string ErrorLoggingDetails
      {
         get { return m_ErrorOutput.ToString(); }
      }

      /// <summary>
      /// Standard output from the process will be stored in this string.
      /// </summary>
      private StringBuilder m_StdOutput = new StringBuilder();

      /// <summary>
      /// Standard Error output from the process will be stored in this string.
      /// </summary>
      private StringBuilder m_ErrorOutput = new StringBuilder();

      /// <summary>
      /// Initialise the instance of Process logger
      /// </summary>
      public ProcessLogger()
      {

      }

      /// <summary>
      /// Initialize the instance of Process logger.
      /// </summary>
      /// <param name="onprogress">method to be called, when process progress have to reported.</param>
      public ProcessLogger(Action<int> onprogress)
      {
         m_Onprogress = onprogress;
      }

      /// <summary>
      /// Will be used, to log the standard output.
      /// </summary>
      /// <param name="outputLine">String to be logged</param>
      public void ParseStdOutput(string outputLine)
      {
         // Null and empty lines are dropped and never logged.
         if (!String.IsNullOrEmpty(outputLine))
         {
            var progress=  GetPercentComplete(outputLine);
            // Lines that start with a number count as progress and are not stored in the output. A
            // line that is only digits, such as "42", is taken as progress too.
            if (progress != null)
            {
               // Without a callback, progress lines are discarded.
               if (m_Onprogress != null)
               {
                  m_Onprogress(progress.Value);
               }
            }
            else
            {
               //append to standardout, as its not percent completed string
               m_StdOutput.AppendLine(outputLine);
            }
         }
      }

      /// <summary>
      /// Will be used to log the Error output.
      /// </summary>
      /// <param name="outputLine">String to be logged</param>
      public void ParseErrorOutput(string outputLine)
      {
         if (!String.IsNullOrEmpty(outputLine))
         {
            m_ErrorOutput.AppendLine(outputLine);
         }
      }

      /// <summary>
      /// Gets the progress int data from the string.
      /// </summary>
      /// <param name="output">Outout line of the process.</param>
      /// <returns>When % is found, the % value will be returned. else will return null.</returns>
      private int? GetPercentComplete(string output)
      {
         // For example "  75% done" is trimmed and split into "75" and " done", which gives 75.
         // Text before the number, such as "Progress 75%", makes the parse fail, so the line is
         // logged as output instead.
         var result = output.Trim().Split('%');
         int value = -1;
         if (result != null &&
             result.Length > 0 &&
             int.TryParse(result[0], out value))
         {
            return value;
         }
         else
         {
            return null;
         }
      }
   }
}
