/*
 * Raised when a project name is too long, using the ProjectNameLong resource format with the name
 * inserted; ErrorCode comes from the caller.
 */
using System;
using Siemens.Automation.Multiuser.Powertools.Resources;

namespace Siemens.Automation.Multiuser.Powertools.Exceptions
{
   [Serializable]
   internal class ProjectNameLengthException : BaseException
   {
      protected ProjectNameLengthException(
                     System.Runtime.Serialization.SerializationInfo info,
                     System.Runtime.Serialization.StreamingContext context)
         : base(info, context)
      {
      }

      /// <summary>
      /// Only the name is given to string.Format, so the message carries no length or limit unless
      /// the resource text itself states one.
      /// </summary>
      internal ProjectNameLengthException(string projectName, Exception innerException, ErrorCode errorCode) : base(string.Format(InformMessages.ProjectNameLong, projectName), innerException, errorCode)
      {
      }
   }
}
