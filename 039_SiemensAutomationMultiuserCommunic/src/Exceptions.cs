using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Communication
{
    /// <summary>
    /// Base of every fault the communication facade reports: a server fault or a connection failure
    /// translated into the client's terms.
    /// </summary>
    [Serializable]
    public class CommunicationFaultException : Exception
    {
        public CommunicationFaultException()
        {
        }

        public CommunicationFaultException(string message)
            : base(message)
        {
        }

        public CommunicationFaultException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected CommunicationFaultException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The server cannot be reached (not running, wrong address, network down or timed out).
    /// </summary>
    [Serializable]
    public class ServerUnreachableException : CommunicationFaultException
    {
        public ServerUnreachableException()
        {
        }

        public ServerUnreachableException(string message)
            : base(message)
        {
        }

        public ServerUnreachableException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ServerUnreachableException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The server failed to carry out the request.
    /// </summary>
    [Serializable]
    public class ServerFaultException : CommunicationFaultException
    {
        public ServerFaultException()
        {
        }

        public ServerFaultException(string message)
            : base(message)
        {
        }

        public ServerFaultException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ServerFaultException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The server is too busy to take the request now.
    /// </summary>
    [Serializable]
    public class ServerTooBusyException : CommunicationFaultException
    {
        public ServerTooBusyException()
        {
        }

        public ServerTooBusyException(string message)
            : base(message)
        {
        }

        public ServerTooBusyException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ServerTooBusyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The server refused the request as invalid (an argument, or a version the server does not support).
    /// </summary>
    [Serializable]
    public class BadRequestException : CommunicationFaultException
    {
        public BadRequestException()
        {
        }

        public BadRequestException(string message)
            : base(message)
        {
        }

        public BadRequestException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected BadRequestException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The caller has no role that allows the request.
    /// </summary>
    [Serializable]
    public class AccessDeniedException : CommunicationFaultException
    {
        public AccessDeniedException()
        {
        }

        public AccessDeniedException(string message)
            : base(message)
        {
        }

        public AccessDeniedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected AccessDeniedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The client and the server could not agree on a secure connection.
    /// </summary>
    [Serializable]
    public class SecurityNegotiationFailedException : CommunicationFaultException
    {
        public SecurityNegotiationFailedException()
        {
        }

        public SecurityNegotiationFailedException(string message)
            : base(message)
        {
        }

        public SecurityNegotiationFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected SecurityNegotiationFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// No project of that name exists on the server.
    /// </summary>
    [Serializable]
    public class ProjectNotFoundException : CommunicationFaultException
    {
        public ProjectNotFoundException()
        {
        }

        public ProjectNotFoundException(string message)
            : base(message)
        {
        }

        public ProjectNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ProjectNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// A project of that name exists already.
    /// </summary>
    [Serializable]
    public class ProjectExistsException : CommunicationFaultException
    {
        public ProjectExistsException()
        {
        }

        public ProjectExistsException(string message)
            : base(message)
        {
        }

        public ProjectExistsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ProjectExistsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The project name is longer than the server allows.
    /// </summary>
    [Serializable]
    public class ProjectNameTooLongException : CommunicationFaultException
    {
        public ProjectNameTooLongException()
        {
        }

        public ProjectNameTooLongException(string message)
            : base(message)
        {
        }

        public ProjectNameTooLongException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ProjectNameTooLongException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The project name holds characters a project name may not hold.
    /// </summary>
    [Serializable]
    public class ProjectNameHasInvalidChars : CommunicationFaultException
    {
        public ProjectNameHasInvalidChars()
        {
        }

        public ProjectNameHasInvalidChars(string message)
            : base(message)
        {
        }

        public ProjectNameHasInvalidChars(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ProjectNameHasInvalidChars(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The project's state does not allow the request (e.g. it is being deleted or in use).
    /// </summary>
    [Serializable]
    public class ProjectInUseException : CommunicationFaultException
    {
        public ProjectInUseException()
        {
        }

        public ProjectInUseException(string message)
            : base(message)
        {
        }

        public ProjectInUseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ProjectInUseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The request needs the project lock, which the workspace does not hold.
    /// </summary>
    [Serializable]
    public class ProjectLockRequiredException : CommunicationFaultException
    {
        public ProjectLockRequiredException()
        {
        }

        public ProjectLockRequiredException(string message)
            : base(message)
        {
        }

        public ProjectLockRequiredException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ProjectLockRequiredException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The workspace does not exist in the project.
    /// </summary>
    [Serializable]
    public class WorkspaceNotFoundException : CommunicationFaultException
    {
        public WorkspaceNotFoundException()
        {
        }

        public WorkspaceNotFoundException(string message)
            : base(message)
        {
        }

        public WorkspaceNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected WorkspaceNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The revision does not exist (any more) on the server.
    /// </summary>
    [Serializable]
    public class RevisionNotFoundException : CommunicationFaultException
    {
        public RevisionNotFoundException()
        {
        }

        public RevisionNotFoundException(string message)
            : base(message)
        {
        }

        public RevisionNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected RevisionNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The workspace's custom data changed since its ticket was read.
    /// </summary>
    [Serializable]
    public class WorkspaceCustomdataTicketOutdatedException : CommunicationFaultException
    {
        public WorkspaceCustomdataTicketOutdatedException()
        {
        }

        public WorkspaceCustomdataTicketOutdatedException(string message)
            : base(message)
        {
        }

        public WorkspaceCustomdataTicketOutdatedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected WorkspaceCustomdataTicketOutdatedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// A revision of the project cannot be accessed on the server.
    /// </summary>
    [Serializable]
    public class RevisionAccessException : CommunicationFaultException
    {
        public RevisionAccessException()
        {
        }

        public RevisionAccessException(string message)
            : base(message)
        {
        }

        public RevisionAccessException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected RevisionAccessException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// A limit of the server is reached (projects, running projects, workspaces, transfers).
    /// </summary>
    [Serializable]
    public class ResourceLimitReachedException : CommunicationFaultException
    {
        public ResourceLimitReachedException()
        {
        }

        public ResourceLimitReachedException(string message)
            : base(message)
        {
        }

        public ResourceLimitReachedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ResourceLimitReachedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// A path of the transferred project is too long for the server.
    /// </summary>
    [Serializable]
    public class TransferPathTooLongException : CommunicationFaultException
    {
        public TransferPathTooLongException()
        {
        }

        public TransferPathTooLongException(string message)
            : base(message)
        {
        }

        public TransferPathTooLongException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected TransferPathTooLongException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The role operation was refused (e.g. an unknown role).
    /// </summary>
    [Serializable]
    public class UserInvalidRoleException : CommunicationFaultException
    {
        public UserInvalidRoleException()
        {
        }

        public UserInvalidRoleException(string message)
            : base(message)
        {
        }

        public UserInvalidRoleException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected UserInvalidRoleException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The user is not known.
    /// </summary>
    [Serializable]
    public class UnknownUserException : CommunicationFaultException
    {
        public UnknownUserException()
        {
        }

        public UnknownUserException(string message)
            : base(message)
        {
        }

        public UnknownUserException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected UnknownUserException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The user may not be removed from the role (e.g. the service account).
    /// </summary>
    [Serializable]
    public class InvalidUserException : CommunicationFaultException
    {
        public InvalidUserException()
        {
        }

        public InvalidUserException(string message)
            : base(message)
        {
        }

        public InvalidUserException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected InvalidUserException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// A file the project needs is missing (the project database on the server, or an export's files).
    /// </summary>
    [Serializable]
    public class ProjectFileNotFoundException : CommunicationFaultException
    {
        public ProjectFileNotFoundException()
        {
        }

        public ProjectFileNotFoundException(string message)
            : base(message)
        {
        }

        public ProjectFileNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ProjectFileNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The project information file of an exported project cannot be read.
    /// </summary>
    [Serializable]
    public class ProjectInformationFileException : CommunicationFaultException
    {
        public ProjectInformationFileException()
        {
        }

        public ProjectInformationFileException(string message)
            : base(message)
        {
        }

        public ProjectInformationFileException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ProjectInformationFileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The exported project to import holds no revision.
    /// </summary>
    [Serializable]
    public class ProjectRevisionNotFoundException : RevisionNotFoundException
    {
        public ProjectRevisionNotFoundException()
        {
        }

        public ProjectRevisionNotFoundException(string message)
            : base(message)
        {
        }

        public ProjectRevisionNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ProjectRevisionNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

}
