/*
 * Intermediate base for server-side failures: derives from BaseException and forwards every
 * constructor unchanged. Subclasses such as ServerProblemException, ServerNotReachableException
 * and SessionFileInvalidException supply fixed resource messages and ErrorCode values through its
 * two code-taking overloads.
 */
using Siemens.Automation.Multiuser.Powertools.Resources;
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Powertools.Exceptions
{
   [Serializable]
   internal class MultiuserServerException : BaseException
   {
      /// <summary>
      /// Leaves the message to Exception's default and ErrorCode at its default value.
      /// </summary>
      internal MultiuserServerException()
      {
      }

      internal MultiuserServerException(string message)
          : base(message)
      {
      }

      internal MultiuserServerException(string message, Exception innerException)
          : base(message, innerException)
      {
      }

      protected MultiuserServerException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }

      internal MultiuserServerException(string message, ErrorCode errorCode)
          : base(message, errorCode)
      {
      }

      internal MultiuserServerException(string message, Exception innerException, ErrorCode errorCode)
          : base(message , innerException, errorCode)
      {
      }
   }
}
