/*
 * Revision-related server failure in the MultiuserServerException family; the parameterless and
 * wrapping constructors both use the RevisionProblem text with ErrorCode.RevisionNotFound.
 */
using Siemens.Automation.Multiuser.Powertools.Resources;
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Powertools.Exceptions
{
   [Serializable]
   internal class ProjectRevisionException : MultiuserServerException
   {
      internal ProjectRevisionException()
         : base(InformMessages.RevisionProblem, ErrorCode.RevisionNotFound)
      {
      }

      /// <summary>
      /// A caller-supplied message and code replace those defaults entirely.
      /// </summary>
      internal ProjectRevisionException(string message, ErrorCode errorCode) : base(message, errorCode)
      {
      }

      protected ProjectRevisionException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }

      internal ProjectRevisionException(Exception innerException)
         : base(InformMessages.RevisionProblem, innerException, ErrorCode.RevisionNotFound)
      {
      }
   }
}
