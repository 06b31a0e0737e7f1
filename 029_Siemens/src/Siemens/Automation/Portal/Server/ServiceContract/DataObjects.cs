using System.Runtime.Serialization;

namespace Siemens.Automation.Portal.Server.ServiceContract
{
    /// <summary>
    ///   Describes the server.
    /// </summary>
    [DataContract]
    public class ServerInfoDo
    {
        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string ShortDescription { get; set; }
    }

    /// <summary>
    ///   A project of the repository with its data.
    /// </summary>
    [DataContract]
    public class ProjectDataDo
    {
        [DataMember]
        public string ProjectName { get; set; }

        [DataMember]
        public string JsonData { get; set; }

        [DataMember]
        public State State { get; set; }

        [DataMember]
        public int ProjectContractVersion { get; set; }
    }
}
