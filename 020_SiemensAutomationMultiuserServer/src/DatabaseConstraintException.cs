using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    /// <summary>
    /// A write broke a database constraint (SQLite result code 19), e.g. a name or id that is
    /// already taken.
    /// </summary>
    [Serializable]
    public class DatabaseConstraintException : Exception
    {
        public DatabaseConstraintException()
        {
        }

        public DatabaseConstraintException(string message)
            : base(message)
        {
        }

        public DatabaseConstraintException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected DatabaseConstraintException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
