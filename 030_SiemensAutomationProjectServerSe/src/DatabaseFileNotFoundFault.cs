/*
 * Fault data contract carrying one string, ProjectName, as its only serialized payload.
 */
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract]
    public class DatabaseFileNotFoundFault
    {
        [DataMember]
        public string ProjectName
        {
            get;
            set;
        }
    }
}
