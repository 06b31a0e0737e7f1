/*
 * Declares another AdministrationException subtype with no extra state; message and inner
 * exception pass straight to the base, so handlers tell this case apart only by type.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Administration
{
    [Serializable]
    public class UserInvalidRoleAdministrationException : AdministrationException
    {
        public UserInvalidRoleAdministrationException() { }
        public UserInvalidRoleAdministrationException(string message) : base(message) { }
        public UserInvalidRoleAdministrationException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Works with the Serializable attribute so the runtime can restore the exception.
        /// </summary>
        protected UserInvalidRoleAdministrationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
