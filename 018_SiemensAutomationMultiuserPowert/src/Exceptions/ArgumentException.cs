/*
 * Argument-error exception derived from BaseException; each constructor only forwards its
 * arguments to the matching base constructor. The ErrorCode property is set only by the two
 * overloads that take one, and otherwise keeps the enum's default value.
 */
using Siemens.Automation.Multiuser.Powertools.Resources;
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Powertools.Exceptions
{
   [Serializable]
   internal class ArgumentException : BaseException
   {
      internal ArgumentException()
      {
      }

      internal ArgumentException(string message)
          : base(message)
      {
      }

      internal ArgumentException(string message, Exception innerException)
          : base(message, innerException)
      {
      }

      /// <summary>
      /// Used by the runtime serialization infrastructure to rebuild the exception.
      /// </summary>
      protected ArgumentException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }

      internal ArgumentException(string message, ErrorCode errorCode)
          : base(message,  errorCode)
      {
      }

      internal ArgumentException(string message, Exception innerException, ErrorCode errorCode)
          : base(message, innerException, errorCode)
      {
      }
   }
}
