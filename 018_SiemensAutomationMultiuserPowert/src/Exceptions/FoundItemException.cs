/*
 * Raised when a project name already exists; the message is the ProjectExists resource format with
 * the project name filled in.
 */
using System;
using Siemens.Automation.Multiuser.Powertools.Resources;

namespace Siemens.Automation.Multiuser.Powertools.Exceptions
{
   [Serializable]
   internal class FoundItemException : BaseException
   {
      protected FoundItemException(
                     System.Runtime.Serialization.SerializationInfo info,
                     System.Runtime.Serialization.StreamingContext context)
         : base(info, context)
      {
      }

      /// <summary>
      /// projectName is the only format argument, so a placeholder above index 0 in the resource
      /// would make string.Format throw FormatException.
      /// </summary>
      internal FoundItemException(string projectName, Exception innerException, ErrorCode errorCode) : base(string.Format(InformMessages.ProjectExists, projectName), innerException, errorCode)
      {
      }
   }
}
