using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Server.Common.Security.Exceptions
{
    /// <summary>
    /// A role that must not be taken away (the service account, the administrators).
    /// </summary>
    [Serializable]
    public class RemoveAccessRuleException : Exception
    {
        public RemoveAccessRuleException()
        {
        }

        public RemoveAccessRuleException(string message)
            : base(message)
        {
        }

        public RemoveAccessRuleException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected RemoveAccessRuleException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
