/*
 * Fault data contract carrying an exception's type name and message as two strings. The contract
 * sets its own explicit XML namespace, so both ends must use the same one.
 */
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract(Namespace = "http://siemens.com/automation/multiuser/invalidprojectargument")]
    public class InvalidProjectArgumentFault
    {
        [DataMember]
        public string ExceptionType
        {
            get;
            set;
        }

        [DataMember]
        public string ExceptionMessage
        {
            get;
            set;
        }
    }
}
