/*
 * Fault data contract whose only serialized value is the int WorkspaceId it reports.
 */
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract]
    public class DeltaStreamInterruptedFault
    {
        [DataMember]
        public int WorkspaceId
        {
            get;
            set;
        }
    }
}
