/*
 * Defines the exception types for administration failures: AdministrationException extends
 * Exception, and two access-denied types extend it. Callers can catch the base type to handle all
 * three, or a subclass to handle one case. Each type has the same four constructors and passes
 * every argument straight to its base.
 */
namespace Siemens.Automation.Multiuser.Administration
{
   using System;
   using System.Runtime.Serialization;
  
   /// <summary>
   /// Raised when access is denied in general; the target-path type below is a sibling, not a
   /// subclass, so catching one does not catch the other.
   /// </summary>
   public class AccessDeniedAdministrationException : AdministrationException
   {
      public AccessDeniedAdministrationException()
      {
      }
      
      public AccessDeniedAdministrationException(string message)
         : base(message)
      {
      }
      
      public AccessDeniedAdministrationException(string message, Exception innerException)
         : base(message, innerException)
      {
      }
      
      protected AccessDeniedAdministrationException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }
   }
   
   public class AccessDeniedToTargetPathAdministrationException : AdministrationException
   {
      public AccessDeniedToTargetPathAdministrationException()
      {
      }
      
      public AccessDeniedToTargetPathAdministrationException(string message)
         : base(message)
      {
      }
      
      public AccessDeniedToTargetPathAdministrationException(string message, Exception innerException)
         : base(message, innerException)
      {
      }
      
      protected AccessDeniedToTargetPathAdministrationException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }
   }
   
   public class AdministrationException : Exception
   {
      public AdministrationException()
      {
      }
      
      public AdministrationException(string message) : base(message)
      {
      }
      
      public AdministrationException(string message, Exception innerException) : base(message, innerException)
      {
      }
      
      /// <summary>
      /// This deserialization constructor rebuilds the message and inner exception from the
      /// serialized data; both subclasses route theirs through it.
      /// </summary>
      protected AdministrationException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }
   }
}
