/*
 * Failure to obtain project information, in the MultiuserServerException family; its constructors
 * differ in message source and code.
 */
using Siemens.Automation.Multiuser.Powertools.Resources;
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Powertools.Exceptions
{
   [Serializable]
   internal class ProjectInformationException : MultiuserServerException
   {
      /// <summary>
      /// The parameterless form falls back to the general ServerProblem text and code.
      /// </summary>
      internal ProjectInformationException()
         : base(InformMessages.ServerProblem, ErrorCode.ServerProblem)
      {
      }

      internal ProjectInformationException(string message, ErrorCode errorCode) : base(message, errorCode)
      {
      }

      protected ProjectInformationException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }

      /// <summary>
      /// The wrapping form uses the ProjectInformationError text and code and keeps the cause.
      /// </summary>
      internal ProjectInformationException(Exception innerException)
         : base(InformMessages.ProjectInformationError,
              innerException,
               ErrorCode.ProjectInformationError)
      {
      }

      /// <summary>
      /// Appends extra detail on a new line after the ProjectInformationError text. Because it
      /// takes a single string beside the single-Exception overload, a string argument selects this
      /// one, while a bare null literal would be ambiguous and fail to compile.
      /// </summary>
      internal ProjectInformationException(string moreInformation)
         : base(InformMessages.ProjectInformationError + Environment.NewLine + moreInformation,
               ErrorCode.ProjectInformationError)
      {
      }
   }
}
