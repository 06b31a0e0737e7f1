/*
 * Fault data contract carrying one Message string and no other serialized state.
 */
using System.Runtime.Serialization;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    [DataContract]
    public class UnknownProjectUserFault
    {
        [DataMember]
        public string Message
        {
            get;
            set;
        }
    }
}
