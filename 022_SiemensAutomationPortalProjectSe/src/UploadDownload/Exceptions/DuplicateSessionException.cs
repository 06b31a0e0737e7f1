/*
 * Defines an InvalidOperationException subtype with no state of its own. Each constructor only
 * forwards to the base, and the protected serialization constructor demands
 * serialization-formatter permission before it restores a serialized instance.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Siemens.Automation.Portal.Project.Server.UploadDownload.Exceptions;

[Serializable]
internal class DuplicateSessionException : InvalidOperationException
{
    public DuplicateSessionException()
    {
        //empty
    }

    public DuplicateSessionException(string message)
        : base(message)
    {
        //empty
    }

    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    protected DuplicateSessionException(
        SerializationInfo serializationInfo,
        StreamingContext streamingContext)
        : base(serializationInfo, streamingContext)
    {
        //empty
    }
}
