/*
 * Fault data contract with one ExceptionMessage string, declared under its own explicit XML
 * namespace that both ends must share.
 */
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract(Namespace = "http://siemens.com/automation/multiuser/servertoobusy")]
    public class ProjectServerTooBusyFault
    {
        [DataMember]
        public string ExceptionMessage
        {
            get;
            set;
        }
    }
}
