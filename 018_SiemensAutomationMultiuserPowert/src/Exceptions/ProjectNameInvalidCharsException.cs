/*
 * Raised when a project name contains characters that are not allowed; the message is the
 * ProjectNameHasInvalidChars resource format filled with the name.
 */
using System;
using Siemens.Automation.Multiuser.Powertools.Resources;

namespace Siemens.Automation.Multiuser.Powertools.Exceptions
{
   [Serializable]
   internal class ProjectNameInvalidCharsException : BaseException
   {
      protected ProjectNameInvalidCharsException(
                     System.Runtime.Serialization.SerializationInfo info,
                     System.Runtime.Serialization.StreamingContext context)
         : base(info, context)
      {
      }

      /// <summary>
      /// The name is passed as a format argument, not as format text, so any braces in it appear
      /// literally and do not act as placeholders.
      /// </summary>
      internal ProjectNameInvalidCharsException(string projectName, Exception innerException, ErrorCode errorCode) : base(string.Format(InformMessages.ProjectNameHasInvalidChars, projectName), innerException, errorCode)
      {
      }
   }
}
