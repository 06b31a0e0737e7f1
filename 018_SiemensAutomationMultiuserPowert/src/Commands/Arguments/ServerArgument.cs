/*
 * Holds the -s server URL and, in Validate, requires it to be present and to be an absolute URL
 * that has a host. Each failure throws an ArgumentException with its own error code.
 */
using System;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using ArgumentException = Siemens.Automation.Multiuser.Powertools.Exceptions.ArgumentException;

namespace Siemens.Automation.Multiuser.Powertools.Commands.Arguments
{
    internal class ServerArgument : IServerArgument
    {
        public ServerArgument(string serverUri)
        {
            ServerUri = serverUri;
        }

        public string ServerUri { get; }

        public void Validate()
        {
            if (string.IsNullOrWhiteSpace(ServerUri))
            {
                throw new ArgumentException("The server URL is missing. " + InformMessages.Help, ErrorCode.MissingArgument);
            }

            Uri uri;
            if (!Uri.TryCreate(ServerUri, UriKind.Absolute, out uri) || string.IsNullOrEmpty(uri.Host))
            {
                throw new ArgumentException("The server URL '" + ServerUri + "' is not valid (for example net.tcp://server:8735). " + InformMessages.Help, ErrorCode.InvalidArgument);
            }
        }
    }
}
