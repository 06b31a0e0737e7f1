/*
 * Unreachable-server failure under MultiuserServerException; the parameterless and wrapping
 * constructors fix the ServerNotReachable message and ErrorCode, while the two-argument overload
 * takes both from the caller.
 */
using Siemens.Automation.Multiuser.Powertools.Resources;
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Powertools.Exceptions
{
   [Serializable]
   internal class ServerNotReachableException : MultiuserServerException
   {
      internal ServerNotReachableException()
         : base(InformMessages.ServerNotReachable, ErrorCode.ServerNotReachable)
      {
      }

      internal ServerNotReachableException(string message, ErrorCode errorCode) : base(message, errorCode)
      {
      }

      protected ServerNotReachableException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }

      /// <summary>
      /// Wraps the low-level failure, keeping it as InnerException while the message stays the
      /// fixed resource text.
      /// </summary>
      internal ServerNotReachableException(Exception innerException)
         : base(InformMessages.ServerNotReachable,
                innerException,
               ErrorCode.ServerNotReachable)
      {
      }
   }
}
