using System.Runtime.Serialization;

namespace Siemens.Automation.Portal.Server.ServiceContract
{
    /// <summary>
    ///   An argument of a repository operation was invalid.
    /// </summary>
    [DataContract]
    public class InvalidPortalArgumentFault
    {
        [DataMember]
        public string ExceptionType { get; set; }

        [DataMember]
        public string ExceptionMessage { get; set; }
    }

    /// <summary>
    ///   The server cannot take the request now.
    /// </summary>
    [DataContract]
    public class PortalServerTooBusyFault
    {
        [DataMember]
        public string ExceptionMessage { get; set; }
    }

    /// <summary>
    ///   A project of that name exists already.
    /// </summary>
    [DataContract]
    public class ProjectExistsFault
    {
        [DataMember]
        public string Name { get; set; }
    }

    /// <summary>
    ///   No project of that name exists.
    /// </summary>
    [DataContract]
    public class ProjectNotFoundFault
    {
        [DataMember]
        public string Name { get; set; }
    }

    /// <summary>
    ///   The project name is longer than the server allows.
    /// </summary>
    [DataContract]
    public class ProjectNameTooLongFault
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int MaximumNameLength { get; set; }
    }

    /// <summary>
    ///   The repository holds as many projects as it may.
    /// </summary>
    [DataContract]
    public class MaxProjectsLimitReachedFault
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int MaxProjectNumber { get; set; }
    }

    /// <summary>
    ///   As many project servers run as may run at once.
    /// </summary>
    [DataContract]
    public class MaxRunningProjectsLimitReachedFault
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int MaxRunningProjectNumber { get; set; }
    }

    /// <summary>
    ///   The role operation was refused.
    /// </summary>
    [DataContract]
    public class PortalUserRoleFault
    {
        [DataMember]
        public string Message { get; set; }
    }

    /// <summary>
    ///   The user is not known.
    /// </summary>
    [DataContract]
    public class UnknownPortalUserFault
    {
        [DataMember]
        public string Message { get; set; }
    }

    /// <summary>
    ///   The access rule may not be removed.
    /// </summary>
    [DataContract]
    public class RemovePortalAccessRuleFault
    {
    }

    /// <summary>
    ///   The server does not support the requested project contract version.
    /// </summary>
    [DataContract]
    public class UnsupportedProjectContractVersionFault
    {
        [DataMember]
        public int RequestedVersion { get; set; }

        [DataMember]
        public int[] SupportedVersions { get; set; }
    }

    /// <summary>
    ///   The project's state does not allow the requested change.
    /// </summary>
    [DataContract]
    public class InvalidTransitionRequestFault
    {
        [DataMember]
        public State CurrentState { get; set; }
    }
}
