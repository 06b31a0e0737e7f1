/*
 * Generic operation failure derived from BaseException; its constructors forward unchanged, so the
 * message is whatever the caller passes, and ErrorCode is set only through the overloads that take
 * one.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Powertools.Exceptions
{
   [Serializable]
   internal class OperationException : BaseException
   {
      internal OperationException()
      {
      }

      internal OperationException(string message)
          : base(message)
      {
      }

      internal OperationException(string message, Exception innerException)
          : base(message, innerException)
      {
      }

      protected OperationException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }

      /// <summary>
      /// Sets ErrorCode without an inner exception, for failures detected directly rather than
      /// caught.
      /// </summary>
      internal OperationException(string message, ErrorCode errorCode)
          : base(message, errorCode)
      {
      }

      internal OperationException(string message, Exception innerException, ErrorCode errorCode)
          : base(message, innerException, errorCode)
      {
      }
   }
}
