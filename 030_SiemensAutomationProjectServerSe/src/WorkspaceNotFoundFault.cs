/*
 * Fault data contract whose only value is the int Id that was not found.
 */
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract]
    public class WorkspaceNotFoundFault
    {
        [DataMember]
        public int Id
        {
            get;
            set;
        }
    }
}
