/*
 * Directory-not-found exception whose message is always the DirectoryNotFound resource text;
 * callers supply only the underlying cause and an ErrorCode.
 */
using System;
using Siemens.Automation.Multiuser.Powertools.Resources;

namespace Siemens.Automation.Multiuser.Powertools.Exceptions
{
   [Serializable]
   internal class DirectoryException : BaseException
   {
      protected DirectoryException(
                     System.Runtime.Serialization.SerializationInfo info,
                     System.Runtime.Serialization.StreamingContext context) 
         : base(info, context)
      {
      }

      /// <summary>
      /// Takes no message parameter, so any extra context must come from innerException.
      /// </summary>
      internal DirectoryException(Exception innerException, ErrorCode errorCode) : base(InformMessages.DirectoryNotFound, innerException, errorCode)
      {           
      }
   }
}
