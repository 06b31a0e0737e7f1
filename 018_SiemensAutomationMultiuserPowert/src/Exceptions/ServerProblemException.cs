/*
 * General server failure under MultiuserServerException; its default and wrapping constructors use
 * the ServerProblem text and code, the same pair several other exceptions here fall back to when
 * built without arguments.
 */
using Siemens.Automation.Multiuser.Powertools.Resources;
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Powertools.Exceptions
{
   [Serializable]
   internal class ServerProblemException : MultiuserServerException
   {
      internal ServerProblemException()
         : base(InformMessages.ServerProblem, ErrorCode.ServerProblem)

      {
      }

      /// <summary>
      /// Allows a specific message and code while keeping the ServerProblemException type.
      /// </summary>
      internal ServerProblemException(string message, ErrorCode errorCode) : base(message, errorCode)
      {
      }

      protected ServerProblemException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }

      internal ServerProblemException(Exception innerException)
         : base(InformMessages.ServerProblem, innerException, ErrorCode.ServerProblem)
      {
      }
   }
}
