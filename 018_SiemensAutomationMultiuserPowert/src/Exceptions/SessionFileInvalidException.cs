/*
 * Invalid session file, in the MultiuserServerException family; its constructors choose between
 * the generic ServerProblem pair and the SessionFileInvalid text and code.
 */
using Siemens.Automation.Multiuser.Powertools.Resources;
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Powertools.Exceptions
{
   [Serializable]
   internal class SessionFileInvalidException : MultiuserServerException
   {
      /// <summary>
      /// The parameterless form reports ServerProblem rather than SessionFileInvalid, so handlers
      /// switching on ErrorCode see the general code.
      /// </summary>
      internal SessionFileInvalidException()
         : base(InformMessages.ServerProblem, ErrorCode.ServerProblem)
      {
      }

      internal SessionFileInvalidException(string message, ErrorCode errorCode) : base(message, errorCode)
      {
      }

      protected SessionFileInvalidException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }

      /// <summary>
      /// The wrapping form keeps the cause and uses the SessionFileInvalid text and code.
      /// </summary>
      internal SessionFileInvalidException(Exception innerException)
         : base(InformMessages.SessionFileInvalid,
                innerException,
               ErrorCode.SessionFileInvalid)
      {
      }

      /// <summary>
      /// Takes only the inner exception's message text, not the exception object, and appends it on
      /// a new line, so no InnerException or original stack trace is attached.
      /// </summary>
      internal SessionFileInvalidException(string innerExceptionMessage)
         : base(InformMessages.SessionFileInvalid 
                + Environment.NewLine 
                + innerExceptionMessage,
               ErrorCode.SessionFileInvalid)
      {
      }
   }
}
