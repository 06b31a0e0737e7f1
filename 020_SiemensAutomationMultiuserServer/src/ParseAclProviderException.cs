using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    /// <summary>
    /// The ACL backup file could not be read or holds no usable ACL.
    /// </summary>
    [Serializable]
    public class ParseAclProviderException : Exception
    {
        public ParseAclProviderException()
        {
        }

        public ParseAclProviderException(string message)
            : base(message)
        {
        }

        public ParseAclProviderException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ParseAclProviderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
