/*
 * Fault data contract carrying only the int WorkspaceId of the workspace concerned.
 */
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract]
    public class ProjectLockRequiredFault
    {
        [DataMember]
        public int WorkspaceId
        {
            get;
            set;
        }
    }
}
