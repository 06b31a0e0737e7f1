/*
 * Missing project file, in the MultiuserServerException family; the parameterless and wrapping
 * constructors both fix the ProjectFileMissing text and ErrorCode.ProjectFileNotFound.
 */
using Siemens.Automation.Multiuser.Powertools.Resources;
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Powertools.Exceptions
{
   [Serializable]
   internal class ProjectFileMissingException : MultiuserServerException
   {
      internal ProjectFileMissingException()
         : base(InformMessages.ProjectFileMissing, ErrorCode.ProjectFileNotFound)

      {
      }

      /// <summary>
      /// Lets a caller override both message and code, so an instance of this type does not
      /// guarantee the ProjectFileNotFound code.
      /// </summary>
      internal ProjectFileMissingException(string message, ErrorCode errorCode) : base(message, errorCode)
      {
      }

      protected ProjectFileMissingException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }

      internal ProjectFileMissingException(Exception innerException)
         : base( InformMessages.ProjectFileMissing, innerException, ErrorCode.ProjectFileNotFound)
      {
      }
   }
}
