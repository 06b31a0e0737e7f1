/*
 * Fault data contract whose only payload is a free-text Message string.
 */
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract]
    public class ProjectUserRoleFault
    {
        [DataMember]
        public string Message
        {
            get;
            set;
        }
    }
}
