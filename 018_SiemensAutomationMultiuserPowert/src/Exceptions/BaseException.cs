/*
 * Common root of the tool's exceptions: extends Exception with an ErrorCode, which derived classes
 * supply through the two internal constructors that take one. The public constructors leave it at
 * the enum's default value.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Powertools.Exceptions
{
   [Serializable]
   public class BaseException: Exception
   {
      /// <summary>
      /// Internal, so code outside the assembly cannot read or set it; assigned in the constructor
      /// only when an overload passes a code.
      /// </summary>
      internal ErrorCode ErrorCode { get; set; }

      public BaseException()
      {

      }

      public BaseException(string message)
         : base(message)
      {

      }

      public BaseException(string message, System.Exception innerException)
         : base(message, innerException)
      {

      }

      protected BaseException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
      {
      }

      internal BaseException(string message, ErrorCode errorCode)
         : base(message)
      {
         ErrorCode = errorCode;
      }

      internal BaseException(string message, System.Exception innerException, ErrorCode errorCode)
         : base(message, innerException)
      {
         ErrorCode = errorCode;
      }
   }
}
