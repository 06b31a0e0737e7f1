using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Siemens.Automation.Portal.Project.Server.UploadDownload.Exceptions;

/// <summary>
/// The exception that is thrown when there is an exception while accessing local folders on the client server.
/// </summary>
[Serializable]
internal class RevisionAccessException : InvalidOperationException
{
    private readonly string m_FolderFullName;

    public RevisionAccessException(string message)
        : base(message)
    {
        //empty
    }

    /// <summary>
    /// The message embeds the folder name, and the original error is kept as the inner exception.
    /// </summary>
    public RevisionAccessException(string folderFullName, Exception innerException)
        : base($"Unable to access the folder / file :{folderFullName}", innerException)
    {
        m_FolderFullName = folderFullName;
    }

    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    protected RevisionAccessException(
        SerializationInfo serializationInfo,
        StreamingContext streamingContext)
        : base(serializationInfo, streamingContext)
    {
        //empty
    }

    public string FolderFullName
    {
        get
        {
            return m_FolderFullName;
        }
    }
}
