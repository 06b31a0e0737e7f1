/*
 * File-operation failure in the MultiuserServerException family, so handlers catching that base
 * also catch it.
 */
using Siemens.Automation.Multiuser.Powertools.Resources;
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Powertools.Exceptions
{
   [Serializable]
   internal class FileOperationException : MultiuserServerException

   {
      /// <summary>
      /// The parameterless form reports the general ServerProblem text and code rather than a
      /// file-specific one.
      /// </summary>
      internal FileOperationException()
         : base(InformMessages.ServerProblem, ErrorCode.ServerProblem)
      {
      }

      internal FileOperationException(string message, ErrorCode errorCode) : base(message, errorCode)
      {
      }

      protected FileOperationException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }

      /// <summary>
      /// The wrapping form uses the FileAccessError resource text and code and keeps the cause as
      /// InnerException.
      /// </summary>
      internal FileOperationException(Exception innerException)
         : base(InformMessages.FileAccessError,
                innerException,
               ErrorCode.FileAccessError)
      {
      }
   }
}
