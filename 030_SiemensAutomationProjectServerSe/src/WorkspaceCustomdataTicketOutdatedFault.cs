/*
 * Fault data contract carrying one int Id as its only serialized value.
 */
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract]
    public class WorkspaceCustomdataTicketOutdatedFault
    {
        [DataMember]
        public int Id
        {
            get;
            set;
        }
    }
}
