/*
 * Defines an InvalidOperationException subtype that must be created with a message, since there is
 * no parameterless constructor. The protected constructor restores serialized instances under a
 * serialization-formatter permission demand.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Siemens.Automation.Portal.Project.Server.UploadDownload.Exceptions;

[Serializable]
internal class RevisionNotFoundException : InvalidOperationException
{
    public RevisionNotFoundException(string message)
        : base(message)
    {
        //empty
    }

    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    protected RevisionNotFoundException(
          SerializationInfo serializationInfo,
          StreamingContext streamingContext)
          : base(serializationInfo, streamingContext)
    {
        //empty
    }
}
