/*
 * Reports an incompatible database version and can carry the current and latest version numbers
 * for callers to compare; only the three-argument constructor sets them, so in every other case
 * both stay 0.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class InCompatibleDatabaseVersionException : Exception
    {
        public int CurrentVersion { get; private set; }

        public int LatestVersion { get; private set; }

        public InCompatibleDatabaseVersionException() { }

        public InCompatibleDatabaseVersionException(string message)
            : base(message) { }

        /// <summary>
        /// For example, currentVersion 3 and latestVesion 5 keep the given message and expose 3 and
        /// 5 through the two properties.
        /// </summary>
        public InCompatibleDatabaseVersionException(int currentVersion, int latestVesion, string message)
            : base(message)
        {
            CurrentVersion = currentVersion;
            LatestVersion = latestVesion;
        }

        /// <summary>
        /// Chains with an empty message, so Message is empty rather than the default text.
        /// </summary>
        public InCompatibleDatabaseVersionException(Exception inner)
            : this(string.Empty, inner) { }

        public InCompatibleDatabaseVersionException(string message, Exception inner)
            : base(message, inner) { }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected InCompatibleDatabaseVersionException(SerializationInfo serializationInfo,
            StreamingContext streamingContext) : base(serializationInfo, streamingContext) { }
    }
}
