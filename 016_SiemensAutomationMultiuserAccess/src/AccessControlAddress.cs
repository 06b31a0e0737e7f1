namespace Siemens.Automation.Multiuser.AccessControl.ServiceContract
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Net;
    using Siemens.Automation.Multiuser.Server.Common;
    /// <summary>
    /// The Server Address class
    /// </summary>
    public sealed class AccessControlAddress : IEquatable<AccessControlAddress>, IAddress
    {  
        /// <summary>
        /// Initializes a new instance of the AccessControlAddress class.
        /// </summary>
        /// <param name="scheme">http or net.tcp</param>
        /// <param name="host">Address of the AccessControl Server</param>
        /// <param name="accessControlPortNumber">Port on which the Security Server is listening</param>
        public AccessControlAddress(string scheme, string host, int accessControlPortNumber)
        {
            // The arguments are stored as given, with no validation of the scheme, host or port
            // range.
            this.Port = accessControlPortNumber;
            this.Scheme = scheme;
            this.Host = host;
        }

        /// <summary>
        /// Gets the Security Server URL.
        /// </summary>
        public string Host { get; }

        /// <summary>
        /// Gets the Security Server Credentials.
        /// </summary>
        public NetworkCredential Credentials { get; }

        /// <summary>
        /// Gets the Security Server port number.
        /// </summary>
        public int Port { get; }

        /// <summary>
        /// Gets the scheme.
        /// </summary>
        public string Scheme { get; }

        /// <summary>
        /// Checks if two Server Address are equal.
        /// </summary>
        /// <param name="other">Address with which equality is to be checked.</param>
        /// <returns>True if the addresses are equal, false otherwise.</returns>
        public bool Equals(AccessControlAddress other)
        {
            if (other == null)
            {
                return false;
            }

            // The same instance is always equal, so the field comparison is skipped.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Port, Scheme and Host are compared.
            // Scheme must be non-null on this instance or the comparison throws; the scheme match
            // is case-sensitive ordinal.
            return this.Port.Equals(other.Port) && this.Scheme.Equals(other.Scheme) && string.Equals(this.Host, other.Host);
        }

        /// <summary>
        /// This method is used when the output of the address is required in the String format.
        /// </summary>
        /// <returns>SecurityServerAddress in string format.</returns>
        public override string ToString()
        {
            // Only the host appears in the text, so two addresses with different schemes or ports
            // can print alike. For host "srv01" this returns "(Server=srv01)".
            return string.Format(@"(Server={0})", this.Host);
        }
    }
}
