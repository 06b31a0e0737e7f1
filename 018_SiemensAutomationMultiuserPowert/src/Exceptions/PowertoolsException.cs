/*
 * General tool-level exception under BaseException, mirroring the standard Exception constructor
 * set plus two overloads that also record an ErrorCode; no text or code is fixed here.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Powertools.Exceptions
{
   [Serializable]
   internal class PowertoolsException : BaseException
   {
      internal PowertoolsException()
      {
      }

      internal PowertoolsException(string message)
          : base(message)
      {
      }

      internal PowertoolsException(string message, Exception innerException)
          : base(message, innerException)
      {
      }

      protected PowertoolsException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }

      internal PowertoolsException(string message, ErrorCode errorCode)
          : base(message, errorCode)
      {
      }

      /// <summary>
      /// Keeps the caught exception as InnerException alongside the code, so both the cause and the
      /// classification travel with it.
      /// </summary>
      internal PowertoolsException(string message, Exception innerException, ErrorCode errorCode)
          : base(message, innerException, errorCode)
      {
      }
   }
}
