/*
 * Denied server access, in the MultiuserServerException family; its parameterless and wrapping
 * constructors both produce the ServerAccessDenied text and code, so handlers can match on either
 * the type or ErrorCode.
 */
using Siemens.Automation.Multiuser.Powertools.Resources;
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Powertools.Exceptions
{
   [Serializable]
   internal class ServerAccessDeniedException : MultiuserServerException
   {
      internal ServerAccessDeniedException()
         : base(InformMessages.ServerAccessDenied, ErrorCode.ServerAccessDenied)
      {
      }

      /// <summary>
      /// This overload can attach any code, so matching on the type alone is broader than matching
      /// on ErrorCode.ServerAccessDenied.
      /// </summary>
      internal ServerAccessDeniedException(string message, ErrorCode errorCode) : base(message, errorCode)
      {
      }

      protected ServerAccessDeniedException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }

      internal ServerAccessDeniedException(Exception innerException) 
         : base(InformMessages.ServerAccessDenied, innerException, ErrorCode.ServerAccessDenied)
      {
      }
   }
}
