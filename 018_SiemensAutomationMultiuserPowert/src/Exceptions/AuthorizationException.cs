/*
 * Authorization exception built on BaseException; most constructors forward directly to the base,
 * except the message-only overload, which reshapes the message and code.
 */
using Siemens.Automation.Multiuser.Powertools.Resources;
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Powertools.Exceptions
{
   [Serializable]
   internal class AuthorizationException : BaseException
   {
      internal AuthorizationException()
      {
      }

      /// <summary>
      /// Prepends the IOErrorOccured resource text and a newline to the message and tags
      /// ErrorCode.IOProblem; for message "x" the text is that resource line followed by "x".
      /// </summary>
      internal AuthorizationException(string message)
          : base(InformMessages.IOErrorOccured + Environment.NewLine + message, ErrorCode.IOProblem)
      {
      }

      /// <summary>
      /// Unlike the message-only overload, this leaves the text unprefixed and ErrorCode at its
      /// default.
      /// </summary>
      internal AuthorizationException(string message, Exception innerException)
          : base(message, innerException)
      {
      }

      protected AuthorizationException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }

      internal AuthorizationException(string message, ErrorCode errorCode)
          : base(message, errorCode)
      {
      }

      internal AuthorizationException(string message, Exception innerException, ErrorCode errorCode)
          : base(message, innerException, errorCode)
      {
      }
   }
}
